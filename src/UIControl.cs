using UnityEngine;
using UnityEngine.UI;

public class UIControl : MonoSingleton<UIControl>
{
    //UI
    public Transform CoinTran;
    public Text coinText;

    void Start()
    {
        coinText.text = DataManager.Instance.GoldCnt.ToString();
    }

    /// <summary>
    /// Adds _cnt coins to the saved gold and shows the new total; _type is the kind of reward
    /// (callers pass 1, coins).
    /// </summary>
    public void RefreshCoins(int _type, int _cnt)
    {
        DataManager.Instance.SyncGoldStar(_cnt);
        coinText.text = DataManager.Instance.GoldCnt.ToString();
    }

    /// <summary>
    /// Back from the chapter screens to the map.
    /// </summary>
    public void DisplayMap()
    {
        MonoSingleton<MapControl>.Instance.cg.alpha = 1;
        MonoSingleton<MapControl>.Instance.cg.blocksRaycasts = true;
    }
}
