/*
 * End-of-song results screen. Refresh is the entry point: it saves the result, picks the song for
 * the Next button, and plays a DOTween sequence that reveals score, best score, reward, a
 * suggested song item and then the buttons. Back, Again and Next each leave for another scene
 * through SceneControl, passing Close as the callback, and a shared one-shot flag lets only the
 * first of them run.
 */
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Localization;
using System.Collections.Generic;

public class UI_Settlement : UIBase
{
    public GameObject prefab;
    public Transform prefabParent;
    SongConfig sc;
    SongConfig nextsc;
    public StarControl starCtl;

    public CanvasGroup RewardCanvasG;
    public CanvasGroup BestCanvasG;
    public CanvasGroup CoreCanvasG;
    public RectTransform AdsBgL;

    public GameObject BackObj;
    public TouchSingleControl adsTouch;
    public GameObject AgainFromStartObj;
    public GameObject NextBtn;

    public RectTransform BtnBg;
    Vector2 oldBtnBgPos;
    public LocalizationText Nametex;
    public Text Coretex;
    public Text Besttex;
    public Text Rewardtex;

    bool _couldGetAll;
    int starCnt;
    public override void Start()
    {
        base.Start();
        EventTriggerListener.Get(NextBtn).onClick = NextAction;
        EventTriggerListener.Get(BackObj).onClick = OnBackAction;
        EventTriggerListener.Get(AgainFromStartObj).onClick = OnAgainFromStartAction;
    }

    /// <summary>
    /// Shared by OnBackAction, OnAgainFromStartAction and PlayNewSong, so only the first of them
    /// runs; nothing in this class resets it.
    /// </summary>
    bool _once;

    public void OnBackAction(GameObject go)
    {
        if (_once == true)
            return;
        _once = true;

        SoundController.Instance.PlaySe("bonus_gold", false);
        SceneControl.instance.TransiteScene(SceneControl.MainCity, false, Close);
    }

    /// <summary>
    /// nextsc is null until Refresh has run, so a press before then does nothing.
    /// </summary>
    public void NextAction(GameObject go)
    {
        if (nextsc == null)
            return;

        RealNextSong();
    }

    public void RealNextSong()
    {
        PlayNewSong(nextsc.id);
    }

    public void OnAgainFromStartAction(GameObject go)
    {
        if (_once == true)
            return;
        _once = true;

        SoundController.Instance.PlaySe("bonus_gold", false);
        SceneControl.instance._fromSettlement = true;
        SceneControl.instance.TransiteScene(SceneControl.Fight, false, Close);
    }

    /// <summary>
    /// An id missing from SongCsvDic throws KeyNotFoundException. Format 2 sets Method_Mp3 and uses
    /// the song's name as the music origin; any other format uses DataManager's OriginNoteStr. The
    /// config is handed on through GlobalManager.sc_temp.
    /// </summary>
    public void PlayNewSong(int _id)
    {
        if (_once == true)
            return;
        _once = true;

        SoundController.Instance.PlaySe("bonus_gold", false);
        SongConfig newsc = SimpleSingleton<CsvConfigTables>.Instance.SongCsvDic[_id];

	 SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3 = newsc.musicformat == 2;

        if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3 == true)
        {
            SimpleSingleton<MusicPool>.Instance.SetDefaultOrigin(newsc.name, false);
        }
        else
        {
            SimpleSingleton<MusicPool>.Instance.SetDefaultOrigin(SimpleSingleton<DataManager>.Instance.STD.OriginNoteStr, false);
        }
        SimpleSingleton<GlobalManager>.Instance.sc_temp = newsc;

        SceneControl.instance._fromSettlement = true;
        SceneControl.instance.TransiteScene(SceneControl.Fight, false,Close);

    }

    /// <summary>
    /// Undoes Refresh's display: clears star effects, closes this UI and hides the parent of the 3D
    /// root that Refresh showed.
    /// </summary>
    public void Close()
    {
        starCtl.ClearEffect();
        SimpleSingleton<UIManager>.Instance.Close("Prefabs/UI/UI_Settlement");
        ParentRoot.FindParent(ParentRoot.RootType.ParentRoot3D).parent.gameObject.SetActive(false);
    }

    public void Refresh(SongConfig _sc, int _starcnt, int _core)
    {     
        ParentRoot.FindParent(ParentRoot.RootType.ParentRoot3D).parent.gameObject.SetActive(true);

        SoundController.Instance.PlaySe(_starcnt == 3 ? "game_over" : "game_over_fail", false);

        SimpleSingleton<DataManager>.Instance.SyncGradeData(_starcnt, 0);
        sc = _sc;
        AdsBgL.gameObject.SetActive(false);
        bool refresh = false;
         
        // One pass over the first custom song list finds the first song with no saved data and a
        // nonzero lock_type, shown as a SongItem at y -117, and sets nextsc to the first other
        // song after the one whose name matches sc.
        SongConfig nextNotPlaySongConfig=null;
        List<SongConfig> tempLockedSongConfig=new List<SongConfig>();
        TypeSongCls tsc = SimpleSingleton<SongListManager>.Instance.customDic[0]; 
        for (int i = 0; i < tsc.list.Count; i++)
        {
            SongConfig tsc2 = tsc.list[i];
            if (SimpleSingleton<DataManager>.Instance.FindSingleSongData(tsc2.id) == null
                    &&tsc2.lock_type!=0)
            {
                if (nextNotPlaySongConfig == null)
                {
                    nextNotPlaySongConfig = tsc2;
                    var tObj = SimpleSingleton<LoadManager>.Instance.LoadObj(prefabParent, prefab, true);
                    tObj.transform.localPosition = Vector3.up * -117;
                    tObj.GetComponent<SongItem>().SetData(nextNotPlaySongConfig);
                    tObj.GetComponent<SongItem>().HideNeiTui();
                }
           }
            else 
            {
            // refresh survives skipped locked songs, so with A (current), B (locked, unplayed), C
            // in order, Next goes to C.
            if (refresh == true)
            {
                refresh = false;
                nextsc = tsc2;
            }
            if (tsc2.name == sc.name)
            {
                refresh = true;
            }
        }
        } 

        // With no later song found, Next wraps to the list's first entry.
        if (nextsc == null)
        {
            nextsc = tsc.list[0]; 
        }
        starCnt = _starcnt;
        Nametex.keyString = sc.name;
        starCtl.SetStarState(0);
        Coretex.text = "";

        CoreCanvasG.alpha = 0;
        BestCanvasG.alpha = 0;
        RewardCanvasG.alpha = 0;

        // Holds the button panel's anchored position; PopBtnAction slides it back there from -900.
        oldBtnBgPos = BtnBg.anchoredPosition;
        BtnBg.anchoredPosition = new Vector2(oldBtnBgPos.x, -900);
        prefabParent.localScale = Vector3.zero;
         
        starCtl.SpecialEffect(_starcnt);
         
        var sq = DOTween.Sequence();
        // Waits 0.5 s per star, so 1.5 s for 3 stars, before the score fades in.
        sq.AppendInterval(0.5f * _starcnt);
        sq.Append(CoreCanvasG.DOFade(1, 0.2f));
        // Counts the score text up from 0 to _core over 0.5 s, truncating each value to an int.
        sq.Append(DOTween.To((x) => { Coretex.text = ((int)x).ToString(); }, 0, _core, 0.5f).SetEase(Ease.InExpo));

        int besttemp = 0;
        // Read before SyncSongData below, so besttemp is the best from earlier plays and the shown
        // best is the larger of it and _core.
        var data = SimpleSingleton<DataManager>.Instance.FindSingleSongData(_sc.id);
        if (data != null)
        {
            besttemp = data.maxCore;
        }
         
        SimpleSingleton<DataManager>.Instance.SyncSongData(sc, _starcnt, _core, false); 

        Besttex.text = _core > besttemp ? _core.ToString() : besttemp.ToString();

        // Reward is 10 plus 15 per star, e.g. 3 stars give 55.
        int rewardcnttemp = (10 + starCnt * 15);
        Rewardtex.text = "+" + rewardcnttemp.ToString();
        SimpleSingleton<DataManager>.Instance.SyncGoldStar(rewardcnttemp, 1);
        sq.Append(BestCanvasG.DOFade(1, 0.24f));
        sq.Append(RewardCanvasG.DOFade(1, 0.24f));
        sq.AppendInterval(0.1f);
        sq.AppendCallback(() => { 
            prefabParent.localScale = Vector3.one;
            // prefabParent was shrunk to zero above; here it is shown while its fourth child is
            // set to zero so the next step scales it in, so prefabParent needs at least four
            // children.
            prefabParent.GetChild(3).localScale = Vector3.zero;
        });
        sq.Append(prefabParent.GetChild(3).DOScale(1, 0.3f));
        sq.AppendInterval(0.5f);
        sq.AppendCallback(() => { 
            PopBtnAction();
        });
    }

    /// <summary>
    /// Runs the 0.3 s slide with snapping to whole pixels, and hands the navigation manager
    /// OnBackAction as the callback for the Settlement view.
    /// </summary>
    public void PopBtnAction()
    {
        DOTween.Sequence().Join(BtnBg.DOAnchorPosY(oldBtnBgPos.y, 0.3f, true));
        MonoSingleton<NavigationManager>.Instance.SetLocalView(NavigationManager.LocalView.Settlement, () =>
        {
            OnBackAction(gameObject);
        });
    }
}
