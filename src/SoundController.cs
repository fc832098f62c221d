using UnityEngine;

/// <summary>
/// Plays sound effects by name from Resources/Sounds on a kept object.
/// </summary>
public class SoundController : SimpleSingleton<SoundController>
{
    public const string se_common_click = "common_click";
    public const string BoxShot2 = "BoxShot2";
    public const string step = "step";
    public const string successClip = "success";
    public const string coincollect = "coincollect";

    private AudioSource seSource;
    private AudioSource bgmSource;

    private void Init()
    {
        if (seSource == null)
        {
            GameObject go = new GameObject("SoundController");
            Object.DontDestroyOnLoad(go);
            seSource = go.AddComponent<AudioSource>();
            bgmSource = go.AddComponent<AudioSource>();
        }
    }

    /// <summary>
    /// Effects play once; no caller loops one.
    /// </summary>
    public void PlaySe(string _name, bool _loop = false)
    {
        Init();
        AudioClip clip = Resources.Load<AudioClip>("Sounds/" + _name);
        seSource.PlayOneShot(clip);
    }

    public void StopBgmImmediately()
    {
        Init();
        bgmSource.Stop();
    }
}
