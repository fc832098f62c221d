using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The score counter: shows the number and gives it a small pop.
/// </summary>
public class PopNumber : MonoBehaviour
{
    public Text text;

    public void Pop(int _num)
    {
        text.text = _num.ToString();
        transform.DOKill(false);
        transform.localScale = Vector3.one * 1.2f;
        transform.DOScale(1f, 0.15f);
    }
}
