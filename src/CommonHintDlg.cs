using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// A short message box that fades in, stays a second and fades out.
/// </summary>
public class CommonHintDlg : MonoBehaviour
{
    public static CommonHintDlg instance;
    public Text hintText;
    public CanvasGroup cg;

    void Awake()
    {
        instance = this;
    }

    public void OpenHintBox(string _text, EHintBoxStyle _style, float _fadeIn, float _fadeOut)
    {
        hintText.text = _text;
        cg.DOKill();
        cg.alpha = 0;
        Sequence sq = DOTween.Sequence();
        sq.Append(cg.DOFade(1, _fadeIn));
        sq.AppendInterval(1);
        sq.Append(cg.DOFade(0, _fadeOut));
    }
}
