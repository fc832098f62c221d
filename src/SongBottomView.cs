using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The strip under the start tile: the song's name, and in a guide the hint to tap the tiles.
/// It is hidden once play starts.
/// </summary>
public class SongBottomView : MonoBehaviour
{
    public Text nameText;
    public GameObject guideHint;

    private RectTransform _rtran;

    public RectTransform rtran
    {
        get
        {
            if (_rtran == null)
            {
                _rtran = GetComponent<RectTransform>();
            }
            return _rtran;
        }
    }

    public void Refresh(int _id, bool _guide, string _name)
    {
        nameText.text = _name;
        guideHint.SetActive(_guide);
        SetState(true);
    }

    public void SetState(bool _show)
    {
        gameObject.SetActive(_show);
    }
}
