using UnityEngine;

/// <summary>
/// The player's saved data, kept in PlayerPrefs.
/// </summary>
public partial class DataManager : SimpleSingleton<DataManager>
{
    public int GoldCnt
    {
        get { return PlayerPrefs.GetInt("gold", 0); }
    }

    public int StarCnt
    {
        get { return PlayerPrefs.GetInt("star", 0); }
    }

    /// <summary>
    /// Adds to the saved gold and stars.
    /// </summary>
    public void SyncGoldStar(int _gold, int _star = 0)
    {
        PlayerPrefs.SetInt("gold", GoldCnt + _gold);
        PlayerPrefs.SetInt("star", StarCnt + _star);
    }
}
