using UnityEngine;

/// <summary>
/// A view shown and hidden through its CanvasGroup.
/// </summary>
public class UIBase : MonoBehaviour
{
    public virtual void Start()
    {
    }

    /// <summary>
    /// A hidden view (alpha 0) also stops taking presses.
    /// </summary>
    public void SetCG(float _alpha)
    {
        CanvasGroup cg = GetComponent<CanvasGroup>();
        cg.alpha = _alpha;
        cg.blocksRaycasts = _alpha > 0;
    }
}
