/*
 * Touch area for a note that reports pointer-down positions in the display frame's coordinates and
 * passes pointer-up events through unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class TouchControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {  
    private Empty4Raycast _image;
    public Empty4Raycast image
    {
        get
        {
            if (_image == null)
            {
                _image = GetComponent<Empty4Raycast>();
            }
            return _image;
        }
    }

    Action<Vector3> downCB;
    Action<PointerEventData> upCB;

    void Start()
    {
        if (image != null)
        {
            // Sizes the raycast area from SongManager's sprite: a 100×200 sprite puts it at y -100
            // with size 150×400.
            image.transform.localPosition = new Vector3(0, -SongManager.instance.spriteHeight * 0.5f, 0);
            image.rectTransform.sizeDelta = new Vector2(SongManager.instance.spriteWidth * 1.5f, SongManager.instance.spriteHeight * 2);
        }
    }

    /// <summary>
    /// Replaces any earlier callbacks rather than adding to them.
    /// </summary>
    public void RegisterCB(Action<Vector3> _downcb, Action<PointerEventData> _upcb)
    {
        downCB = _downcb;
        upCB = _upcb;
    }
     
    public void OnPointerDown(PointerEventData eventData)
    {
        if (downCB != null)
        {
            // The screen position is scaled per axis into frame units, then made relative to the
            // frame's lower-left base position.
            Vector3 v = new Vector3(eventData.position.x * SongManager.displayFrame.RectToScreenScaleFactor[0],
                                    eventData.position.y * SongManager.displayFrame.RectToScreenScaleFactor[1], 0);
            
            v -= SongManager.displayFrame.frameBasePosRelativeLB;

            downCB(v);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (upCB != null)
        {
            upCB(eventData);
        }
    }
}
