using UnityEngine;

/// <summary>
/// The player's saved data, kept in PlayerPrefs: gold and stars, and the song game's best scores,
/// grades and guides done.
/// </summary>
public class DataManager : SimpleSingleton<DataManager>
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

    public SongToneData STD = new SongToneData();

    /// <summary>
    /// The song's saved data, or null when it was never played.
    /// </summary>
    public SingleSongData FindSingleSongData(int _id)
    {
        if (!PlayerPrefs.HasKey("song" + _id))
        {
            return null;
        }
        return JsonUtility.FromJson<SingleSongData>(PlayerPrefs.GetString("song" + _id));
    }

    /// <summary>
    /// Keeps the song's best score; _reward counts a reward taken for it.
    /// </summary>
    public void SyncSongData(SongConfig _sc, int _star, int _core, bool _reward)
    {
        SingleSongData _data = FindSingleSongData(_sc.id) ?? new SingleSongData();
        _data.maxCore = Mathf.Max(_data.maxCore, _core);
        if (_reward)
        {
            _data.rewardCnt++;
        }
        PlayerPrefs.SetString("song" + _sc.id, JsonUtility.ToJson(_data));
    }

    /// <summary>
    /// Adds the stars of a result to the grade total of kind _type.
    /// </summary>
    public void SyncGradeData(int _star, int _type)
    {
        PlayerPrefs.SetInt("grade" + _type, PlayerPrefs.GetInt("grade" + _type, 0) + _star);
    }

    public void SyncGuide(int _id, int _state)
    {
        PlayerPrefs.SetInt("guide" + _id, _state);
    }

    public int GuideState(int _id)
    {
        return PlayerPrefs.GetInt("guide" + _id, 0);
    }
}

public class SingleSongData
{
    public int maxCore;
    public int rewardCnt;
}

//the note set the tiles play with
public class SongToneData
{
    public string OriginNoteStr = "piano";
}
