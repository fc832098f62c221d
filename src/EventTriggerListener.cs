/*
 * Get returns the object's listener, adding one only when absent, so every caller sets onClick on
 * one shared component that forwards pointer clicks.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Hands a click on its object to onClick, with the object.
/// </summary>
public class EventTriggerListener : EventTrigger
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    public static EventTriggerListener Get(GameObject _go)
    {
        EventTriggerListener _listener = _go.GetComponent<EventTriggerListener>();
        if (_listener == null)
        {
            _listener = _go.AddComponent<EventTriggerListener>();
        }
        return _listener;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        // A click before onClick is set, or after it is cleared to null, does nothing.
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }
}
