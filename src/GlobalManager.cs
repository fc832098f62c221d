using UnityEngine;

/// <summary>
/// Values shared across scenes: progress in the path puzzle, the state of play and the song
/// game's values.
/// </summary>
public class GlobalManager : SimpleSingleton<GlobalManager>
{
    public int level = 1;
    public int idxinLevel = 1;
    public int maxLevel = 7;
    public int maxidxinLevel = 30;
    public bool GameStart;

    /// <summary>
    /// The furthest page saved, counted as MapControl counts pages: (chapter-1)*maxidxinLevel+page.
    /// </summary>
    public int curTopLevelNum
    {
        get
        {
            return (PlayerPrefs.GetInt("level", 1) - 1) * maxidxinLevel + PlayerPrefs.GetInt("idxinLevel", 1);
        }
    }

    public string[] levelNames = new string[]
    {
        "初出茅庐", "小试牛刀", "渐入佳境", "一笔入门", "曲径通幽",
        "峰回路转", "柳暗花明", "纵横交错", "迷踪寻路", "步步为营",
        "环环相扣", "千回百转", "登堂入室", "游刃有余", "妙笔生花",
        "出神入化", "炉火纯青", "一气呵成", "登峰造极", "天下无双"
    };

    //the song the Fight scene plays; set by a song choice
    public SongConfig sc_temp;
    public bool isAutoPlay;
    //frames over which the fall speed is read as rows
    public int ConstFrameCnt = 60;
    //seconds by which the MP3 music starts before its note reaches the line
    public float MusicDelayOffset;
    //the reference canvas; canvas units per screen pixel (the screen is the reference size)
    public Vector2 canvasValue = new Vector2(720, 1280);
    public Vector2 scaleRateToScene = Vector2.one;
    public Vector2 scaleRateToReference = Vector2.one;
    public bool useEffect;

    public bool isGuided(int _id)
    {
        return SimpleSingleton<DataManager>.Instance.GuideState(_id) > 0;
    }
}
