using UnityEngine;

/// <summary>
/// Sits in the Fight scene: opens the song view and starts GlobalManager.sc_temp, before any
/// choice the first song of the list.
/// </summary>
public class FightStarter : MonoBehaviour
{
    private void Start()
    {
        SongManager _view = SimpleSingleton<UIManager>.Instance.Open<SongManager>("Prefabs/UI/SongManagerView",
            EUILayer.MainUI, ParentRoot.FindParent(ParentRoot.RootType.SongDisplayParentRoot));
        // The results moved the view off-screen.
        _view.transform.localPosition = Vector3.zero;
        SongConfig _sc = SimpleSingleton<GlobalManager>.Instance.sc_temp;
        _view.StartSongAction(_sc ?? SimpleSingleton<SongListManager>.Instance.customDic[0].list[0]);
    }
}
