/*
 * Base for popups that are shown and hidden by turning their object on and off; Hide runs its
 * callback after hiding.
 */
using System;
using UnityEngine;

public class Popup : MonoBehaviour
{
    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide(Action _onHidden)
    {
        gameObject.SetActive(false);
        if (_onHidden != null)
        {
            _onHidden();
        }
    }
}
