// Stand-in for the ad network. There is no ad network here: no rewarded video is loaded and no ad is
// due, so a show ends at once in its failure or close callback. Only a test's own call may load a video
// or make an ad due (videoLoaded, adDue), to follow the reward paths.
using System;

public class AdsManager : MonoSingleton<AdsManager>
{
    public enum GameAdType { Full, HexVideo, MusicVideo }

    public bool videoLoaded;
    public bool adDue;
    Action onDone, onFail, onClose, onFullFail;

    public bool IsRewardBasedVideoLoaded() => videoLoaded;

    public bool IsTimeToAD(GameAdType _type) => adDue;

    public void RegisterEvent(Action _onDone = null, Action _onFail = null)
    {
        onDone = _onDone;
        onFail = _onFail;
    }

    public void RegisterEventFullScreen(Action _onClose = null, Action _onFail = null)
    {
        onClose = _onClose;
        onFullFail = _onFail;
    }

    // A loaded video plays to its end at once and rewards; without one the show fails.
    public void ShowRewardBasedVideo()
    {
        var cb = videoLoaded ? onDone : onFail;
        onDone = onFail = null;
        UnityEngine.Debug.Log("ad: rewarded video " + (videoLoaded ? "watched" : "not loaded"));
        cb?.Invoke();
    }

    public void ShowInterstitial() => ShowLowInterstitial();

    public void ShowLowInterstitial()
    {
        var cb = adDue ? onClose : onFullFail;
        onClose = onFullFail = null;
        UnityEngine.Debug.Log("ad: interstitial " + (adDue ? "shown" : "not due"));
        cb?.Invoke();
    }
}
