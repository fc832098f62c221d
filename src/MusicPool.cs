using UnityEngine;

/// <summary>
/// Holds the music clip of the song: its own recording in MP3 mode, else the note set's
/// accompaniment. Clips are read from Resources/Music by name.
/// </summary>
public class MusicPool : SimpleSingleton<MusicPool>
{
    public AudioClip audioclip;
    private string origin;

    public void SetDefaultOrigin(string _name, bool _load = true)
    {
        origin = _name;
        if (_load)
        {
            PreLoad();
        }
    }

    public void PreLoad()
    {
        audioclip = Resources.Load<AudioClip>("Music/" + origin);
    }
}
