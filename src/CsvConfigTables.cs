using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The config tables read from Resources/Config. SongCsvDic holds the song table by id, in table
/// order.
/// </summary>
public class CsvConfigTables : SimpleSingleton<CsvConfigTables>
{
    public Dictionary<int, SongConfig> SongCsvDic = new Dictionary<int, SongConfig>();

    public CsvConfigTables()
    {
        string[] _lines = Resources.Load<TextAsset>("Config/Song").text.Split('\n');
        // The first line names the columns: id,name,bpm,musicformat,lock_type.
        for (int i = 1; i < _lines.Length; i++)
        {
            string[] _cells = _lines[i].Trim().Split(',');
            if (_cells.Length < 5)
            {
                continue;
            }

            SongConfig _sc = new SongConfig();
            _sc.id = int.Parse(_cells[0]);
            _sc.name = _cells[1];
            _sc.bpm = float.Parse(_cells[2], System.Globalization.CultureInfo.InvariantCulture);
            _sc.musicformat = int.Parse(_cells[3]);
            _sc.lock_type = int.Parse(_cells[4]);
            SongCsvDic[_sc.id] = _sc;
        }
    }
}
