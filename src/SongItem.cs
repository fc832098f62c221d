using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A song entry: its name, and the "recommended" tag that HideNeiTui hides.
/// </summary>
public class SongItem : MonoBehaviour
{
    public Text nameText;
    public GameObject neiTui;

    public void SetData(SongConfig _sc)
    {
        nameText.text = _sc.name;
    }

    public void HideNeiTui()
    {
        neiTui.SetActive(false);
    }
}
