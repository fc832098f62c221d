/// <summary>
/// One row of the song table. musicformat 2 plays the song's own recording (MP3 mode); a
/// lock_type other than 0 marks a song that is still to be unlocked.
/// </summary>
[System.Serializable]
public class SongConfig
{
    public int id;
    public string name;
    public float bpm;
    public int musicformat;
    public int lock_type;
}
