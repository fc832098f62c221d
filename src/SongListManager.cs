using System.Collections.Generic;

/// <summary>
/// The song lists by category. Category 0 holds every song of the table, in table order.
/// </summary>
public class SongListManager : SimpleSingleton<SongListManager>
{
    public Dictionary<int, TypeSongCls> customDic = new Dictionary<int, TypeSongCls>();

    public SongListManager()
    {
        TypeSongCls _all = new TypeSongCls();
        _all.list.AddRange(SimpleSingleton<CsvConfigTables>.Instance.SongCsvDic.Values);
        customDic[0] = _all;
    }
}

public class TypeSongCls
{
    public List<SongConfig> list = new List<SongConfig>();
}
