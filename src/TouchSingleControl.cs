/*
 * Forwards pointer clicks on this object to one callback; Register replaces the previous one, and
 * null stops forwarding.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class TouchSingleControl : MonoBehaviour, IPointerClickHandler, IPointerDownHandler
{
    Action<PointerEventData> fOnPointerClick;
     
    public void Register(Action<PointerEventData> _OnPointerClick)
    {
        fOnPointerClick = _OnPointerClick;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (fOnPointerClick != null)
        {
            fOnPointerClick(eventData);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }
}
