using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// One tile of the path puzzle. The press on the board goes to MapControl.PointDown/PointUp;
/// the tile joins the path itself when the pointer enters it while the press is held.
/// </summary>
public class UnitMap : MonoBehaviour, IPointerEnterHandler
{
    public UnitJson unitJson;
    public RectTransform tran;
    //连线: hRTran covers the new tile's span, lRtran joins the two centres
    public RectTransform hRTran;
    public RectTransform lRtran;
    //起点标记, a child of the tile
    public GameObject special;
    public Image img;
    public Color normalColor = Color.white;
    public Color fillColor = Color.red;

    //边缘点, in the tiles' parent space
    public Vector3 left;
    public Vector3 right;
    public Vector3 top;
    public Vector3 bottom;

    public void SetData(UnitJson _uj, int _row, int _col, int _count, int _basew)
    {
        unitJson = _uj;
        // Rows count down from the top, columns to the right, the grid centred on the parent.
        float x = (_uj.n_col - (_col - 1) * 0.5f) * _basew;
        float y = ((_row - 1) * 0.5f - _uj.n_row) * _basew;
        tran.localPosition = new Vector3(x, y, 0);
        tran.sizeDelta = new Vector2(_uj.width, _uj.height) * _basew;
        left = tran.localPosition + Vector3.left * _basew * 0.5f;
        right = tran.localPosition + Vector3.right * _basew * 0.5f;
        top = tran.localPosition + Vector3.up * _basew * 0.5f;
        bottom = tran.localPosition + Vector3.down * _basew * 0.5f;
        // Connectors draw in their own layers of the map, placed in the tiles' parent space.
        hRTran.SetParent(MonoSingleton<MapControl>.Instance.highParent, false);
        lRtran.SetParent(MonoSingleton<MapControl>.Instance.lineParent, false);
        Reset();
    }

    public void Reset()
    {
        SetState(false, true);
        SetSpecialState(false, false);
        hRTran.sizeDelta = new Vector2(0, hRTran.sizeDelta.y);
        lRtran.sizeDelta = new Vector2(0, lRtran.sizeDelta.y);
    }

    /// <summary>
    /// _fill: the tile is in the path; _line: its connectors follow.
    /// </summary>
    public void SetState(bool _fill, bool _line)
    {
        img.color = _fill ? fillColor : normalColor;
        if (_line)
        {
            hRTran.gameObject.SetActive(_fill);
            lRtran.gameObject.SetActive(_fill);
        }
    }

    /// <summary>
    /// The start marker shows while the path has not left the start tile; _line as in SetState
    /// (callers pass false: the connectors stay as they are).
    /// </summary>
    public void SetSpecialState(bool _passed, bool _line)
    {
        special.SetActive(unitJson.state == 1 && !_passed);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (Input.GetMouseButton(0) && MonoSingleton<MapControl>.Instance.mapping)
        {
            MonoSingleton<MapControl>.Instance.SetFillState(FillState.Move, this);
        }
    }
}
