using DG.Tweening;
using UnityEngine;

/// <summary>
/// The "perfect" text of MP3 mode: it pops up when a tile is hit on the line, then fades.
/// </summary>
public class PopTextSpecial : MonoBehaviour
{
    public CanvasGroup cg;

    public void CompleteActionInMp3()
    {
        cg.DOKill(false);
        cg.alpha = 0;
    }

    public void PopInMp3()
    {
        CompleteActionInMp3();
        cg.alpha = 1;
        transform.localScale = Vector3.one * 0.5f;
        transform.DOScale(1f, 0.2f);
        cg.DOFade(0, 0.4f).SetDelay(0.4f);
    }
}
