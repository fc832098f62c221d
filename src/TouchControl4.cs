/*
 * Forwards pointer down, drag and up events from the EventSystem to delegates set through
 * RegisterCB. An event with no delegate set is dropped.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TouchControl4 : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    // 事件监听面板
    public Empty4Raycast image
    {
        // Looks up the Empty4Raycast component once and caches it.
        get
        {
            if (_image == null)
            {
                _image = GetComponent<Empty4Raycast>();
            }
            return _image;
        }
    }

    void Start()
    {
        // Reads the property so the component is cached at start.
        var v = image != null;
    }
    private Empty4Raycast _image;
    private Action<PointerEventData> dragCB;
    private Action<PointerEventData> downCB;
    private Action<PointerEventData> upCB;

    /// <summary>
    /// Replaces all three delegates at once; a null argument turns that event off.
    /// </summary>
    public void RegisterCB(Action<PointerEventData> _downcb, Action<PointerEventData> _upcb,
        Action<PointerEventData> _dragcb)
    {
        dragCB = _dragcb;
        downCB = _downcb;
        upCB = _upcb;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (downCB != null)
            downCB(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (dragCB != null)
            dragCB(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (upCB != null)
            upCB(eventData);
    }
}
