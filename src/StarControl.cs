/*
 * Lit stars are full white and unlit ones are at 30% alpha, always counted from the first image.
 * SetStarStateWithAmount sets the count during play, SpecialEffect schedules the reveal on the
 * results, and ClearEffect stops the pop tweens.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Three stars: in play one lights per third of the notes reached, on the results they light one
/// after another.
/// </summary>
public class StarControl : MonoBehaviour
{
    public List<Image> stars;

    public int SetStarStateWithAmount(float _amount, bool _clear)
    {
        if (_clear)
        {
            ResetStarStateInPlay();
        }

        // The 0.001 lets a third that float rounding leaves just short still count: 0.3333333
        // gives 1.0009, so 1 star. A value of 0.5 gives 1.501, also 1 star, and anything from 1 up
        // is capped at 3.
        int _cnt = Mathf.Min(3, Mathf.FloorToInt(_amount * 3 + 0.001f));
        SetStarState(_cnt);
        return _cnt;
    }

    public void SetSingleStarEffect(int _cnt)
    {
        Transform _star = stars[_cnt - 1].transform;
        _star.localScale = Vector3.one * 1.5f;
        _star.DOScale(1f, 0.3f);
    }

    public void ResetStarStateInPlay()
    {
        SetStarState(0);
    }

    public void SetStarState(int _cnt)
    {
        for (int i = 0; i < stars.Count; i++)
        {
            stars[i].color = i < _cnt ? Color.white : new Color(1, 1, 1, 0.3f);
        }
    }

    public void SpecialEffect(int _cnt)
    {
        Sequence effect = DOTween.Sequence();
        for (int i = 1; i <= _cnt; i++)
        {
            int _n = i;
            // Star n lights at 0.5·n seconds after the call, so the third star lights at 1.5 s.
            effect.AppendInterval(0.5f);
            effect.AppendCallback(() =>
            {
                SetStarState(_n);
                SetSingleStarEffect(_n);
            });
        }
    }

    public void ClearEffect()
    {
        foreach (Image _star in stars)
        {
            _star.transform.DOKill(false);
            _star.transform.localScale = Vector3.one;
        }
    }
}
