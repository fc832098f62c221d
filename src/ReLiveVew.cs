using UnityEngine;

/// <summary>
/// The offer to watch a video and go on after a death. A watched video resumes the song; refusing
/// it, or a video that fails, shows the results.
/// </summary>
public class ReLiveVew : MonoBehaviour
{
    public void Clear()
    {
        gameObject.SetActive(false);
    }

    public void Refresh()
    {
        gameObject.SetActive(true);
    }

    public void OnContinueAction()
    {
        MonoSingleton<AdsManager>.Instance.RegisterEvent(() =>
        {
            Clear();
            SongManager.instance.OnAgainAction();
        }, () =>
        {
            Clear();
            SongManager.instance.DisplaySettlementView();
        });
        MonoSingleton<AdsManager>.Instance.ShowRewardBasedVideo();
    }

    public void OnCloseAction()
    {
        Clear();
        SongManager.instance.DisplaySettlementViewFromAD();
    }
}
