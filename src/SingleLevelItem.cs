using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One page of a chapter on the second level screen; a click plays that page.
/// </summary>
public class SingleLevelItem : MonoBehaviour
{
    //数值
    private int level;
    private int page;
    //UI
    public Image img;
    public Text pageText;

    public void SetData(int _level, int _page, Sprite _spr)
    {
        level = _level;
        page = _page;
        img.sprite = _spr;
        pageText.text = _page.ToString();
    }

    public void ClickAction()
    {
        MonoSingleton<MapControl>.Instance.GenerateMap(level, page);
        MonoSingleton<LevelUIControl>.Instance.BackFirst();
    }
}
