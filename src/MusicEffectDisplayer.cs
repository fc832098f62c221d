using DG.Tweening;
using UnityEngine;

/// <summary>
/// The flash behind the board on each hit.
/// </summary>
public class MusicEffectDisplayer : MonoBehaviour
{
    public CanvasGroup cg;

    public void TweenAction()
    {
        cg.DOKill(false);
        cg.alpha = 1;
        cg.DOFade(0, 0.3f);
    }
}
