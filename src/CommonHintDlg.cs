using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// A short message box that fades in, stays a second and fades out; a new message restarts it.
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
        StopAllCoroutines();
        cg.DOKill();
        StartCoroutine(Fade(_fadeIn, _fadeOut));
    }

    private IEnumerator Fade(float _fadeIn, float _fadeOut)
    {
        cg.alpha = 0;
        cg.DOFade(1, _fadeIn);
        yield return new WaitForSeconds(_fadeIn + 1);
        cg.DOFade(0, _fadeOut);
    }
}
