using UnityEngine;

/// <summary>
/// Values shared across scenes: progress in the path puzzle and the state of play.
/// </summary>
public partial class GlobalManager : SimpleSingleton<GlobalManager>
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
}
