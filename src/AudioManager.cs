using UnityEngine;

/// <summary>
/// Plays the song's music on one AudioSource: a muted test start while the song waits, then the
/// real start. In MP3 mode later loops raise its pitch.
/// </summary>
public class AudioManager : MonoSingleton<AudioManager>
{
    private AudioSource bgm;

    public float pitch
    {
        get { return bgm.pitch; }
        set { bgm.pitch = value; }
    }

    public void Initialize()
    {
        if (bgm == null)
        {
            bgm = gameObject.AddComponent<AudioSource>();
        }
        bgm.Stop();
    }

    public void TestBgm(AudioClip _clip)
    {
        // Started muted, so that the real start later has no stall.
        bgm.clip = _clip;
        bgm.volume = 0;
        bgm.Play();
    }

    public void PlayBgm(AudioClip _clip, bool _loop)
    {
        bgm.clip = _clip;
        bgm.loop = _loop;
        bgm.volume = 1;
        bgm.Play();
    }

    public void PauseBgm()
    {
        bgm.Pause();
    }

    public void StopBgm()
    {
        bgm.Stop();
    }
}
