/*
 * Result panel shown after a round. Refresh resets and reveals the panel, shows an interstitial
 * with no callbacks, and on success credits 20 coins and enables Next. GoToMain leaves through
 * SceneControl, and GoToNext only advances progress through MapControl.SetNextMap.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_FillSettlement : UIBase
{
    public Button adsBtn;
    public Button defaultBtn;
    public CanvasGroup AgainBtn;
    public CanvasGroup NextBtn;
    public CanvasGroup normalCG;
    public CanvasGroup throuthCG;
    public override void Start()
    {
        base.Start();
    }
    void Update()
    {

    }
    public void Refresh(bool _success)
    {
        SimpleSingleton<GlobalManager>.Instance.GameStart = false;
        throuthCG.alpha = 0;
        normalCG.alpha = 1;
        normalCG.blocksRaycasts = true;
        gameObject.SetActive(true);
        SetCG(1);
        MonoSingleton<AdsManager>.Instance.RegisterEventFullScreen(null, null);
        MonoSingleton<AdsManager>.Instance.ShowInterstitial();
        if (_success)
        {
            MonoSingleton<UIControl>.Instance.RefreshCoins(1, 20);
            NextBtn.alpha = 1;
            NextBtn.blocksRaycasts = true;
        }
        else
        {
            // A failed result disables Next; a later success enables it again.
            NextBtn.alpha = 0.3f;
            NextBtn.blocksRaycasts = false;
        }
        // This compares the saved progress in GlobalManager, not the round just played, so the
        // completion panel replaces the normal one whenever the save sits on the last stage of
        // maxLevel.
        if (SimpleSingleton<GlobalManager>.Instance.maxLevel ==
            SimpleSingleton<GlobalManager>.Instance.level && SimpleSingleton<GlobalManager>.Instance.maxidxinLevel
            == SimpleSingleton<GlobalManager>.Instance.idxinLevel)
        {
            throuthCG.alpha =1;
            normalCG.alpha = 0;
            normalCG.blocksRaycasts = false;
        }
    }
    public void OnAgainFromStartAction()
    {

    }
    public void GoToMain()
    {
        MonoSingleton<AdsManager>.Instance.ShowLowInterstitial();
        SceneControl.instance.TransiteScene(SceneControl.MainCity,true,null);
    }
    public void GoToNext()
    {
        MonoSingleton<MapControl>.Instance.SetNextMap();
    }
    public void GetDefaultReward()
    {
    }
    public void GetRewardWithAds()
    {
    }
    public void Close()
    {
        SetCG(0);
    }
}
