using UnityEngine;

/// <summary>
/// Offers a revive for a rewarded video when the round ends: a watched video revives, a refusal or
/// a failed video ends the round.
/// </summary>
public class ReliveView : MonoBehaviour
{
    public void OnWatchButtonPressed()
    {
        SoundController.Instance.PlaySe(SoundController.se_common_click);
        MonoSingleton<AdsManager>.Instance.RegisterEvent(() => Result(true), () => Result(false));
        MonoSingleton<AdsManager>.Instance.ShowRewardBasedVideo();
    }

    public void OnRefuseButtonPressed()
    {
        SoundController.Instance.PlaySe(SoundController.se_common_click);
        Result(false);
    }

    private void Result(bool state)
    {
        SimpleSingleton<UIManager>.Instance.Close("Prefabs/ReliveView");
        MonoSingleton<GameControl>.Instance.ReliveResult(state);
    }
}
