using UnityEngine;

/// <summary>
/// The song game's shared values.
/// </summary>
public partial class GlobalManager
{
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
