/*
 * Forwards click, drag and pointer down/up events to callbacks set by two Register overloads, one
 * for click and drag and one for down and up. Boolean flags record which callbacks are set so
 * handlers skip the missing ones, and a drag in progress blocks clicks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

using System;

public class TouchControl2 : EventTrigger
{
    Action<PointerEventData> fOnPointerClick;
    Action<PointerEventData> fOnBeginDrag;
    Action<PointerEventData> fOnDrag;
    Action<PointerEventData> fOnEndDrag;

    Action<PointerEventData> fOnPointerDown;
    Action<PointerEventData> fOnPointerUp; 

    bool _click ;
    bool _bdrag ;
    bool _drag ;
    bool _edrag ;
    /// <summary>
    /// Cleared on begin drag and set again on end drag, so a click delivered while a drag is in
    /// progress is dropped.
    /// </summary>
    bool clickvisiable = true;//cause two-part touch(a composed touch action)
    bool _down;
    bool _up;

    /// <summary>
    /// Each call replaces all four callbacks of its group; passing null turns that event off.
    /// </summary>
    public void Register(Action<PointerEventData> _OnPointerClick,
                         Action<PointerEventData> _OnBeginDrag,
                         Action<PointerEventData> _OnDrag,
                         Action<PointerEventData> _OnEndDrag)
    {
        fOnPointerClick = _OnPointerClick;
        fOnBeginDrag = _OnBeginDrag;
        fOnDrag = _OnDrag;
        fOnEndDrag = _OnEndDrag;
        _click = fOnPointerClick != null;
        _bdrag = fOnBeginDrag != null;
        _drag = fOnDrag != null;
        _edrag = fOnEndDrag != null;
    }

    public void Register(Action<PointerEventData> _OnPointerDown,Action<PointerEventData> _OnPointerUp)
    {
        _down = _OnPointerDown != null;
        _up = _OnPointerUp != null;
        fOnPointerDown = _OnPointerDown;
        fOnPointerUp = _OnPointerUp;
    }

    /// <summary>
    /// These overrides don't call base, so entries configured on the EventTrigger component itself
    /// are not run for these events.
    /// </summary>
    public override void OnPointerClick(PointerEventData eventData)
    {
        if (clickvisiable == false)
        {
            return;
        }

        if (!_click)
        {
            return;
        }
        fOnPointerClick(eventData);
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        clickvisiable = false;

        if (!_bdrag)
        {
            return;
        }
        fOnBeginDrag(eventData);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (!_drag)
        {
            return;
        }
        fOnDrag(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        clickvisiable = true;

        if (!_edrag)
        {
            return;
        }
        fOnEndDrag(eventData);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        if (!_down)
        {
            return;
        }
        fOnPointerDown(eventData);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        if (!_up)
        {
            return;
        }
        fOnPointerUp(eventData);
    }
}
