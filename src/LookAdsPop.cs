/*
 * Popup that offers coins for watching a rewarded video. Show greys out and disables the button
 * when no video is loaded. The callback registered before playback grants 100 coins, animated
 * toward the coin counter, and then closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class LookAdsPop : Popup
{
    public Button adsBtn;
    public override void Show()
    {
        base.Show();
        bool videoLoad = MonoSingleton<AdsManager>.Instance.IsRewardBasedVideoLoaded();
        adsBtn.GetComponent<CanvasGroup>().interactable = videoLoad;
        adsBtn.GetComponent<CanvasGroup>().alpha = videoLoad ? 1 : 0.5f;
    }
    public void AdsForContinue()
    {
        SoundController.Instance.PlaySe(SoundController.se_common_click, false);
        MonoSingleton<AdsManager>.Instance.RegisterEvent(()=>
        {
            LookRewardVideoCallB();
        }, null);
        MonoSingleton<AdsManager>.Instance.ShowRewardBasedVideo();
    }
    public void LookRewardVideoCallB()
    {
        MonoSingleton<RewardControl>.Instance.Display(MonoSingleton<UIControl>.Instance.CoinTran.position,100);
        Hide(null);
    }
}
