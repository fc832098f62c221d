/*
 * Runs one rhythm-game song session: it loads a song model, feeds its notes one at a time onto the
 * note field, and drives the game through its phases. The phases are starting, playing, game over,
 * revive or settlement, endless loops and a three-song guide. Note creation is a chain.
 * StartChapter, StartPeriods and DisplayNextNote each advance their own index and roll over into
 * the next level when their list runs out. DisplayNextNote is called again with the note just
 * shown, so each new note is placed relative to that note. SPE, circleCnt and Method_Mp3 are read
 * almost everywhere and decide branches. In MP3 mode the music is started by a marker note
 * reaching a line at startY, not by the phase change alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UITools;
using UnityEngine;
using UnityEngine.UI;

public class SongManager : UIBase
{
    #region 基础变量
    public const bool TimeCountWithFrame = false;
    //常规贴图
    public const string NoteImagePath = "NoteImage";
    public const string NoteLongImagePath = "NoteLongImage";
    public const string CenterCardImagePath = "CenterCard";
    public const string ChorusImagePath = "Chorus";
    public const string NoteBackImagePath = "BackImage";
    public const string GuidePath = "Guide";

    //姿势：飘字
    public const string PopTexPath = "PopTex";
    public const string PopTexImgPath = "PopTexImg";
    public const string PopTextSpecial = "PopTextSpecial";
    public const string PopTextSpecialImMp3 = "PopTextSpecialImMp3";
    public const string AttachNoteTex = "AttachNoteTex";
    public const string AttachUINull = "AttachUINull";

    //姿势：特效
    public const string PopEffPath = "wenzi_1";
    public const string LongEffPath = "changkuai_2";
    public const string StarEffectPath1 = "xingxing_1";
    public const string StarEffectPath2 = "xingxing_2";

    /// <summary>
    /// Position of the current note within the song; StartSongAction sets it to 0 in guide mode and
    /// to -1 otherwise, and DelayEndless sets it to 0 at the start of every loop.
    /// </summary>
    public static int IndexInAllNotes;
    /// <summary>
    /// Set in Awake; other code reaches this manager through this static reference.
    /// </summary>
    public static SongManager instance;
    /// <summary>
    /// Created once by Init and kept across songs, since it is static and only built while null.
    /// </summary>
    public static DisplayFrame displayFrame;

    public bool isText;
    public NotePlay startNotePlay; //首次进入音源后持续运动至标记线的note
    public bool isSongAutoDisplay;

    //死亡判定相关
    public SongPhase SPE; //状态机不在运行时  ACTION都不会执行

    public SongOverType soType; //死亡类型

    //死亡过渡效果

    public float upLen;
    public int upCnt;

    //时间计数器
    private int realFrame;
    public float inv_baseDur;

    //下落速度相关
    public float Speed;

    public float BSpeed;
    public float DSpeed;

    //抖动相关
    public bool shakeOver;

    //界面相关
    public ReLiveVew rlv;

    public SongBottomView sbv;

    public Vector3 TheUIStartPos;

    public Transform noteParent;
    public Transform centerParent;
    Transform exteralParent;

    GameObject BackGround;
    GameObject ListenSongObj;
    public Transform OverCanvas;
    public SongModel sm;
    public SongConfig sc;
    SongConfig sc_record;
    public RectTransform MusicLine;
    public CanvasGroup MusicCG;
    public CustomTimer cTimer;

    //IN GUIDE
    public bool isInGuide;
    public bool guideAfter;

    private bool isInit;

    private int guideidx;

    private int circleCnt;

    //mp3 相关

    public Action MemoryActionInMP3;

    //常规组件
    private BackNote _backNote;

    /// <summary>
    /// Half of the current chapter's baseBeats, set by StartChapter; a note's row length is its
    /// VerseDur divided by this value.
    /// </summary>
    public int baseDur = 16;

    /// <summary>
    /// Resolved lazily from the pooled background object, so it stays null until
    /// InitDynamicDetailAboutSong has created BackGround.
    /// </summary>
    public BackNote backNote
    {
        get
        {
            if (_backNote == null)
            {
                if (BackGround != null)
                {
                    _backNote = BackGround.GetComponent<BackNote>();
                }
            }
            return _backNote;
        }
    }

    private RectTransform _rtran;

    public RectTransform rtran
    {
        get
        {
            if (_rtran == null)
            {
                _rtran = GetComponent<RectTransform>();
            }
            return _rtran;
        }
    }

    //TempNM

    public NotePlay AssistNP;

    private SongModel.NoteModel _tempNM;

    /// <summary>
    /// Placeholder note model built on first use, with name "#a" and a duration string for baseDur.
    /// AddAssistNote gives it to every assist note, so they all share this one instance.
    /// </summary>
    public SongModel.NoteModel TempNM
    {
        get
        {
            if (_tempNM == null)
            {
                _tempNM = new SongModel.NoteModel();
                _tempNM.VerseDurStr = SongModel.GetDurationStr(baseDur);
                _tempNM.VerseNameStr = "#a";
            }
            return _tempNM;
        }
    }

    /// <summary>
    /// Width of one column in canvas units, read from the shared displayFrame, so it is only valid
    /// after Init.
    /// </summary>
    public int spriteWidth
    {
        get { return displayFrame.singleWidth; }
    }

    public int spriteHeight
    {
        get { return displayFrame.singleHeight; }
    }

    //视图相关

    public CanvasGroup normalBgCg;

    public CanvasGroup tempNormalBgCg;

    public Image bgImage;

    public Image tempBgImage;

    public List<Sprite> bgSprites;

    public Image botImage;

    public Image tempbotImage;

    public List<Sprite> botSprites; 

    #endregion 基础变量


    //活跃态Note
    private NotePlay curNotePlay;

    /// <summary>
    /// Canvas y of the MP3 timing line. It is set when the first note of the first loop is placed,
    /// and later loops, assist notes and CalcMP3Core measure against it.
    /// </summary>
    public float startY;
    /// <summary>
    /// Set by AddAssistNote; this file only writes and logs it.
    /// </summary>
    public int startNoteIdx = -1;
    public int mp3StartNoteIdx = -1;
    /// <summary>
    /// Time.frameCount at the moment GameOver ran.
    /// </summary>
    public int theFrameOfGameOver;

    //乐谱
    private List<SongModel.NoteModel> NoteModelList = new List<SongModel.NoteModel>();

    /// <summary>
    /// Chapter, period and note cursors. Each starts at -1 and is incremented before use, so a
    /// value of 0 means the first item is current.
    /// </summary>
    private int chapterIdx = -1;
    private int periodsIdx = -1;
    private int noteIdx = -1;

    //数字
    private int posIdx;

    public int bestCore;
    public int totalCore;
    public Text coreText;
    public PopNumber pnr;
    public Transform coreTran;

    public Transform popParent;

    #region 动态介入

    private List<GameObject> lineList = new List<GameObject>();

    /// <summary>
    /// The last four columns chosen by RandomBornPos; -1 marks a slot with no pick yet.
    /// </summary>
    private int[] lastposs = new int[] {-1, -1, -1, -1};

    public  MusicEffectDisplayer effectDisplayer;
    
    PopTextSpecial mp3Pop;
    GameObject attachTex;

    public int starcnt;
    /// <summary>
    /// Number of notes used for star progress. It starts as sm.noteCnt and grows when
    /// VerseNullAction splits a chord into parts.
    /// </summary>
    int totalcnt;


    private List<SongConfig> Guides = new List<SongConfig>();

    public StarControl starCtl;
    /// <summary>
    /// Star progress per displayed note, equal to 1 / totalcnt; see CaluAmount.
    /// </summary>
    private float totalBaseAmount;

    #endregion

    #region 生命周期

    /// <summary>
    /// Makes the effect warm-up in PreInstance run only once per instance.
    /// </summary>
    private bool _preLoadInstance;


    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Timer that Update polls for the speed ramp; DelayEndless and Update restart it with
        // SetTime(1, 0).
        base.Start();
        cTimer = new CustomTimer(false);
        Input.multiTouchEnabled = true;
    }

    private void Update()
    {
        if (SPE == SongPhase.PLAYING)
        {
            // Speed ramps up only in non-MP3 songs from the second loop on, one step each time the
            // timer fires. In MP3 mode note timing follows the audio, so the speed must stay
            // fixed.
            if (!SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3  && circleCnt >= 2 && cTimer.isToTime)
            {
                float accelerate = 0.0003f;
                // Speed is in canvas units. Multiplying by ConstFrameCnt and dividing by row
                // height turns it into rows, so the bands below do not depend on screen size.
                var val = Speed * SimpleSingleton<GlobalManager>.Instance.ConstFrameCnt / displayFrame.singleHeight;
                // Faster speeds get smaller steps. For example, with val = 6.8 the step is 0.00015
                // rows, so Speed grows by 0.00015 * singleHeight.
                if (val < 5)
                {
                    accelerate = 0.0003f;
                }
                else if (val >= 5 && val < 6)
                {
                    accelerate = 0.00025f;
                }
                else if (val >= 6 && val < 6.7)
                {
                    accelerate = 0.0002f;
                }
                else if (val >= 6.7 && val < 7.2)
                {
                    accelerate = 0.00015f;
                }
                else if (val >= 7.2)
                {
                    accelerate = 0.0001f;
                }

                Speed += accelerate * displayFrame.singleHeight;
                cTimer.SetTime(1, 0);
            }


            // In MP3 mode the music starts only when the marker note from the first loop, born
            // above the line, falls to startY plus the delay offset scaled by Speed. The note is
            // then dropped so this fires once.
            if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3 && startNotePlay != null)
            {
                if (startNotePlay.tran.localPosition.y + displayFrame.singleHeight * 0.5f <=
                    startY + SimpleSingleton<GlobalManager>.Instance.MusicDelayOffset * Speed)
                {
                    startNotePlay = null;
                    MP3ReAgain();
                }
            }
        }
    }

    private void OnDestroy()
    {
        sm = null;
    }

    #endregion

    #region 开始歌曲

    /// <summary>
    /// Restarts a song from a config and returns false if its JSON model cannot be loaded. The
    /// order matters. Method_Mp3 must be set before the music origin, preload and speed steps,
    /// which branch on it. sc must be set before InitDynamicDetailAboutSong, which reads sc.id and
    /// sc.bpm. Init must run before anything reads displayFrame. The phase is set before
    /// StartChapter, because StartPeriods only adds the lead-in note while the phase is STARTING.
    /// </summary>
    public bool StartSongAction(SongConfig _sc)
    {
        SetBgImageState(0, false);
        starCtl.ResetStarStateInPlay();
        // A musicformat of 2 selects MP3 mode, where an audio file drives the timing. Any other
        // value uses note-by-note sounds.
        SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3 = _sc.musicformat == 2;
        //测试提前资源加载
        if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
        {
            MusicPool.Instance.SetDefaultOrigin(_sc.name);
        }
        else
        {
            MusicPool.Instance.SetDefaultOrigin(SimpleSingleton<DataManager>.Instance.STD.OriginNoteStr);
        }

        MusicLine.gameObject.SetActive(false);
        MusicCG = MusicLine.GetComponent<CanvasGroup>();
        sc = _sc;
        sm = SimpleSingleton<LoadManager>.Instance.LoadJsonFile(_sc.name);
        if (sm == null)
        {
            // At this point sc has already been replaced and the music line hidden, but no other
            // state has been reset.
            return false;
        }


        isSongAutoDisplay = SimpleSingleton<GlobalManager>.Instance.isAutoPlay;
        MonoSingleton<AudioManager>.Instance.Initialize();
        MusicPool.Instance.PreLoad();
        MonoSingleton<AudioManager>.Instance.pitch = 1f;
        if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
        {
            // Started by name so that MP3ReAgain and ImmediateGameOver can cancel it with
            // StopCoroutine("DelayTestBgm").
            StartCoroutine("DelayTestBgm");
        }

        GameObjPool2.Instance.PreLoad();
        curNotePlay = null;

        MemoryActionInMP3 = null;

        circleCnt = 1;
        startNoteIdx = -1;
        mp3StartNoteIdx = -1; //重来时x,歌曲PLAYING后清空，此处重置
        MemoryActionInMP3 = null;

        // Guide songs count notes from 0, while normal songs start at -1.
        IndexInAllNotes = isInGuide || guideAfter ? 0 : -1;


        
        exteralParent = ParentRoot.FindParent(ParentRoot.RootType.ExteralParentRoot);
        // Moves the external parent far below the screen, so anything attached to it is out of
        // view.
        exteralParent.position = Vector3.down * 10000;
        GameObjPool2.Instance.ReInitPool();
        Init();
        InitDynamicDetailAboutSong();
        #region 乐谱解析展示

        totalcnt = sm.noteCnt;
        SetStarState(0, true, false);
        RealTimeRefreshCore(Vector3.zero, 0, true, false);

        rlv.Clear();
        sbv.Refresh(sc.id, isInGuide, sc.name);
        if (guideAfter)
        {
            sbv.SetState(false);
        }

        soType = SongOverType.Null;

        // Guide songs skip the STARTING phase. This means they get no lead-in note and no
        // DelayTestBgm playback.
        SPE = isInGuide || guideAfter ? SongPhase.PLAYING : SongPhase.STARTING;
        chapterIdx = -1;
        StartChapter();
        TheUIStartPos = transform.position;
        PreInstance();
        return true;
        #endregion
    }

    /// <summary>
    /// Plays the test music only if, after 0.1 s, the song is still waiting to start.
    /// </summary>
    private IEnumerator DelayTestBgm()
    {
        yield return new WaitForSeconds(0.1f);
        if (SPE == SongPhase.STARTING)
        {
            MonoSingleton<AudioManager>.Instance.TestBgm(MusicPool.Instance.audioclip);
        }
    }



    /// <summary>
    /// Runs once per instance. It builds the static display frame if needed and lays out passCnt +
    /// 1 vertical column lines. For example, if passCnt is 4, five lines sit at -2, -1, 0, 1 and 2
    /// column widths from the centre.
    /// </summary>
    public void Init()
    {
        if (isInit)
        {
            return;
        }

        isInit = true;
        if (displayFrame == null)
        {
            int scale = (int) SimpleSingleton<GlobalManager>.Instance.canvasValue.x;
            int scaleH = (int) SimpleSingleton<GlobalManager>.Instance.canvasValue.y;
            float[] _t = new float[]
            {
                SimpleSingleton<GlobalManager>.Instance.scaleRateToScene.x,
                SimpleSingleton<GlobalManager>.Instance.scaleRateToScene.y
            };
            displayFrame = new DisplayFrame(scale, scaleH, 4,
                new Vector3(Screen.width * 0.5f, Screen.height * 0.5f), _t);
            displayFrame.scaleRateToReference = SimpleSingleton<GlobalManager>.Instance.scaleRateToReference;
        }
        Transform exteralStaticParent = ParentRoot.FindParent(ParentRoot.RootType.ExteralStaticParentRoot);
        //背景线绘制
        SimpleSingleton<LoadManager>.Instance.LoadSeed(lineList, exteralStaticParent, displayFrame.passCnt + 1, "Prefabs/LineImage", true);
        for (int i = 0; i < lineList.Count; i++)
        {
            lineList[i].SetActive(true);
            lineList[i].transform.localPosition = new Vector3((i - displayFrame.passCnt * 0.5f) * displayFrame.singleWidth, 0, 0);
            lineList[i].GetComponent<RectTransform>().sizeDelta = new Vector2(13, displayFrame.height);
        }

        coreTran = coreText.transform;
    }

    /// <summary>
    /// Per-song setup of the pooled attach texture, the MP3 hit pop (created once and kept), the
    /// background note and the best score. It ends with RefreshSpeed, so sc.bpm must already be
    /// set.
    /// </summary>
    private void InitDynamicDetailAboutSong()
    {
        popParent = ParentRoot.FindParent(ParentRoot.RootType.PopParentRoot); 
        attachTex = GameObjPool2.Instance.New(AttachNoteTex); 
        MyTools.BindChild(OverCanvas, attachTex);
        // Parks the texture one display width to the right, out of view, until PopAttachTex shows
        // it.
        attachTex.transform.localPosition = Vector3.right * displayFrame.width; 
        if (mp3Pop == null)
        {
            mp3Pop = GameObjPool2.Instance.NewNoStore(PopTextSpecialImMp3).GetComponent<PopTextSpecial>();
            MyTools.BindChild(OverCanvas, mp3Pop.gameObject);
            mp3Pop.transform.localPosition = Vector3.up * 200;
            mp3Pop.CompleteActionInMp3();
        }

        BackGround = GameObjPool2.Instance.New(NoteBackImagePath);
        MyTools.BindChild(noteParent, BackGround);
        BackGround.SetActive(true);
        backNote.Reset();
        
        SingleSongData tempSing = SimpleSingleton<DataManager>.Instance.FindSingleSongData(sc.id);
        // A song with no saved data counts as a best score of 0.
        bestCore = tempSing == null ? 0 : tempSing.maxCore;
        RefreshSpeed();
    }
    #endregion
    #region 速度相关
    /// <summary>
    /// Base fall speed is two rows per beat, in canvas units per second. For example, at 60 bpm
    /// Speed is 2 * singleHeight. In MP3 mode the note times in the model are recomputed from that
    /// speed. The _sample argument is not read.
    /// </summary>
    public void RefreshSpeed(bool _sample = false)
    {
        realFrame = SimpleSingleton<GlobalManager>.Instance.ConstFrameCnt;
        Speed = (sc.bpm * 2 * displayFrame.singleHeight) / 60;
        if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
        {
            sm.RefreshNoteTime(Speed, spriteHeight);
        }
        // DSpeed is fixed at twice the base speed. BSpeed keeps the base value, so it is not
        // affected when Update later ramps Speed.
        DSpeed = Speed * 2;
        BSpeed = Speed;
    }

    #endregion

    #region 唱下复唱衔接规则

    //循环的前面已经有歌词时，请忽略后续章节开始时展示的第一个主歌框
    public void EndLessAction(bool _exteral)
    {
        // Guide songs never loop.
        if (isInGuide)
        {
            return;
        }

        // The call from outside (_exteral true) goes on only in the first loop or in MP3 mode. The
        // call from StartChapter, after the last chapter, goes on only in later loops of non-MP3
        // songs. So each case starts the next loop exactly once.
        if (_exteral)
        {
            if (circleCnt != 1 && !SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
            {
                return;
            }
        }
        else
        {
            if (circleCnt == 1 || SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
            {
                return;
            }
        }

        StartCoroutine("DelayEndless");
    }

    /// <summary>
    /// Starts the next loop. After the first loop it shows the endless popup between two 1.5 s
    /// pauses; MP3 loops wait 1 s instead. It then waits out any game-over phase before resetting
    /// the cursors and restarting the music.
    /// </summary>
    private IEnumerator DelayEndless()
    {
        if (circleCnt == 1)
        {
            yield return new WaitForSeconds(1.5f);
            PopEndless();
            // With no current note, the first note of the next loop has no predecessor, so it is
            // placed from the bottom view and not stacked on the old note.
            curNotePlay = null;
            yield return new WaitForSeconds(1.5f);
        }
        else if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
        {
            curNotePlay = null;
            yield return new WaitForSeconds(1f);
        }
        while (SPE == SongPhase.OVER || SPE == SongPhase.PREOVER)
        {
            yield return null;
        }
        circleCnt++;
        IndexInAllNotes = 0;

        #region 乐谱解析展示

        totalcnt = sm.noteCnt;

        #endregion
        chapterIdx = -1;

        cTimer.SetTime(1, 0);
        // Each new MP3 loop plays 10% faster by compounding the pitch. For example, the third loop
        // runs at 1.1 * 1.1 = 1.21.
        MonoSingleton<AudioManager>.Instance.pitch *= SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3 ? 1.1f : 1f;
        MonoSingleton<AudioManager>.Instance.PlayBgm(MusicPool.Instance.audioclip, false);
        StartChapter();
    }
    #endregion




    /// <summary>
    /// Advances to the next chapter and recomputes baseDur from it. After the last chapter it
    /// finishes the current note and asks EndLessAction to loop.
    /// </summary>
    public void StartChapter()
    {
        chapterIdx++;
        if (chapterIdx >= sm.chapters.Count)
        {
            // Assumes at least one note has been shown, since curNotePlay is called without a null
            // check.
            curNotePlay.ExteralInvokeFinish();
            EndLessAction(false);
            return;
        }

        baseDur = sm.chapters[chapterIdx].baseBeats / 2;
        inv_baseDur = 1f / baseDur;
        periodsIdx = -1;
        StartPeriods();
    }

    /// <summary>
    /// Advances to the next period and rolls into StartChapter when the chapter has none left. It
    /// then rebuilds the working note list and shows its first note.
    /// </summary>
    public void StartPeriods()
    {
        periodsIdx++; 
        if (periodsIdx >= sm.chapters[chapterIdx].periods.Count)
        {
            StartChapter();
            return;
        }

        NoteModelList.Clear();
        // Only the first period of the first loop, while the song has not started yet, gets a
        // leading one-row "#a" note.
        if (SPE == SongPhase.STARTING && periodsIdx == 0 && circleCnt == 1)
        {
            var tempModel = new SongModel.NoteModel();
            tempModel.VerseDurStr = SongModel.GetDurationStr(baseDur);
            tempModel.VerseNameStr = "#a";
            NoteModelList.Add(tempModel);
        }

        NoteModelList.AddRange(sm.chapters[chapterIdx].periods[periodsIdx].NoteModelList);

        // Set to -1 so that DisplayNextNote's increment lands on index 0.
        noteIdx = -1;
        DisplayNextNote(curNotePlay);
    }


  

    /// <summary>
    /// Reports whether the cursors are past the last chapter or on the final note of the final
    /// period. The note count comes from the model's period list, not the working list.
    /// </summary>
    public bool CheckSongNoteEnd()
    {
        if (chapterIdx > sm.chapters.Count - 1)
        {
            return true;
        }

        if (chapterIdx == sm.chapters.Count - 1 &&
            periodsIdx == sm.chapters[chapterIdx].periods.Count - 1 &&
            noteIdx == sm.chapters[chapterIdx].periods[periodsIdx].NoteModelList.Count - 1)
        {
            return true;
        }

        return false;
    }


    #region 背景更换


    /// <summary>
    /// Shows background set idx and preloads set idx + 1 on the hidden overlay. Since idx goes up
    /// to 2, both sprite lists need at least four entries. With isTween the overlay fades in over
    /// 1.8 s before the swap, so the change looks like a crossfade.
    /// </summary>
    public void SetBgImageState(int idx, bool isTween)
    {
        if (idx >= 3)
        {
            return;
        }
        if (isTween)
        {
            tempNormalBgCg.DOFade(1, 1.8f).OnComplete(() =>
            {
                bgImage.sprite = bgSprites[idx];
                botImage.sprite = botSprites[idx];

                tempBgImage.sprite = bgSprites[idx + 1];
                tempbotImage.sprite = botSprites[idx + 1];

                tempNormalBgCg.alpha = 0;

                
            });
        }
        else
        {
            bgImage.sprite = bgSprites[idx];
            botImage.sprite = botSprites[idx];

            tempBgImage.sprite = bgSprites[idx + 1];
            tempbotImage.sprite = botSprites[idx + 1];
            tempNormalBgCg.alpha = 0;
        }
    }
    #endregion 背景更换




    #region 核心行为



    #region 展示单个Note
    //请求显示一行NoteBar
    public void DisplayNextNote(NotePlay last)
    {
        // Once every note in the working list has been shown, the request is passed up to
        // StartPeriods.
        noteIdx++;
        if (noteIdx >= NoteModelList.Count)
        {
            StartPeriods();
            return;
        }

        // Deferred by a coroutine, so each note is created after the frame ends.
        StartCoroutine(DisplayNextNoteInTheEndFrame(last));
    }


    //增加协程，保证动态创建的note由RightUpdate管理
    IEnumerator DisplayNextNoteInTheEndFrame(NotePlay last)
    {
        yield return new WaitForEndOfFrame();

        string _noteBar;
        SongModel.NoteModel senseNoteModel = null;
        // Called before rowLen is computed because it may replace a chord entry with its first
        // part.
        SongModel.NoteModel NM_self = VerseNullAction(noteIdx, NoteModelList);

        var rowLen = NM_self.VerseDur * inv_baseDur;
        _noteBar = rowLen > 1 ? NoteLongImagePath : NoteImagePath;
        curNotePlay = GameObjPool2.Instance.New<NotePlay>(_noteBar);
        MyTools.BindChild(noteParent, curNotePlay.gameObject);
        curNotePlay.idx_sidebyside = 0;
        curNotePlay.sideNP = null;

        //当前可依赖的最高点
        float _baseY = displayFrame.BornInY[1] + sbv.rtran.sizeDelta.y + sbv.rtran.anchoredPosition.y;
        NotePlay preNote = last;
        int _idx_2D = 0;

        if (last != null)
        {
            // A short, non-empty note after a slot-1 note completes the pair. The previous note
            // records this note's model and becomes its partner. Any other note cancels the
            // pending pair by resetting the previous note to slot 0.
            if (last.idx_sidebyside == 1)
            {
                if (rowLen < 1 && !NM_self.isVerseNull)
                {
                    curNotePlay.idx_sidebyside = 2;
                    curNotePlay.sideNP = last;
                    last.sideNP = curNotePlay;
                    last.propModel = NM_self;
                    last.Record();
                    senseNoteModel = last.noteModel;
                    _idx_2D = 2;
                    preNote = last.fatherNP;
                }
                else
                {
                    last.idx_sidebyside = 0;
                }
            }

            if (preNote != null)
            {
                // Stacks the new note on the top edge of the note it follows. If there is no such
                // note, it shares the previous note's y.
                _baseY = preNote.rtran.anchoredPosition.y + preNote.sizeDelta.y;
            }
            else
            {
                _baseY = last.rtran.anchoredPosition.y;
            }

            // A note following a completed pair gets pair value 3. RandomBornPos then accepts a
            // column 1 or 3 away from the last one.
            if (last.idx_sidebyside == 2)
            {
                _idx_2D = 3;
            }
        }

        //创建滑动判定框
        if (rowLen < 1f)
        {
            // A short note starts a new pair unless it is the partner set above, or a verse-null
            // note. Either way it is drawn one row tall.
            if (last == null || last.idx_sidebyside != 1)
            {
                if (!NM_self.isVerseNull)
                {
                    curNotePlay.idx_sidebyside = 1;
                    _idx_2D = 1;
                }
            }

            rowLen = 1f;
        }

        int rows = Mathf.CeilToInt(rowLen); //超出一行的块数


        //出生高度设定

        float _bornY = circleCnt == 2 && periodsIdx == 0 && noteIdx == 0 || isInGuide && noteIdx == 0 ? displayFrame.BornInY[0] : _baseY;



        if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
        {
            // MP3 timing anchors to the first period of the first chapter. In the first loop its
            // first note sets startY half a row above its base and shows the music line there; in
            // later loops that note is born on startY. The second note of the first loop becomes
            // the marker that Update waits on.
            if (chapterIdx == 0 && periodsIdx == 0)
            {
                if (noteIdx == 0)
                {
                    if (circleCnt > 1)
                    {
                        _bornY = startY;
                    }
                    else
                    {
                        startY = _baseY + spriteHeight * 0.5f;
                        MusicLine.gameObject.SetActive(true);
                        MusicLine.anchoredPosition = new Vector2(0, startY);
                    }
                }
                else if (noteIdx == 1 && circleCnt == 1)
                {
                    startNotePlay = curNotePlay;

                    //当note从屏幕外到达startY位置，若刷新乐谱数据，note底部会灰
                    _bornY = startY + spriteHeight * 3f; //随便给的值，出生点、完美清晰
                }
            }
        }

        // The first note after the guide finishes restarts play directly. In MP3 it sits on the
        // line with the music started; otherwise it uses the top spawn height. guideAfter is
        // cleared at the end of this method, so this happens once.
        if (guideAfter)
        {
            if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
            {
                _bornY = startY;
                MonoSingleton<AudioManager>.Instance.PlayBgm(MusicPool.Instance.audioclip, false);
            }
            else
            {
                _bornY = displayFrame.BornInY[0];
            }
        }

        curNotePlay.rtran.anchoredPosition = new Vector3(displayFrame.BornInX[RandomBornPos(_idx_2D)],
            _bornY);


        curNotePlay.UniqueAction(rowLen <= 1);
        curNotePlay.Reset(NM_self, senseNoteModel,
            new Vector2(spriteWidth, spriteHeight * rows),
            preNote, rows);
        curNotePlay.OnlyOnceAction();
        curNotePlay.Record();
        guideAfter = false;
    }

    /// <summary>
    /// Spawns a one-row placeholder note in column 1, half a row below the MP3 line, tagged with
    /// the given note index. Used when play resumes in MP3 mode.
    /// </summary>
    public NotePlay AddAssistNote(int _id_idx)
    {
        startNoteIdx = _id_idx;
        Debug.Log(startNoteIdx + "              ADDASSIST");
        AssistNP = GameObjPool2.Instance.New<NotePlay>(NoteImagePath);
        MyTools.BindChild(noteParent, AssistNP.gameObject);
        AssistNP.idx_sidebyside = 0;
        AssistNP.fatherNP = null;
        AssistNP.sideNP = null;


        AssistNP.rtran.anchoredPosition =
            new Vector3(displayFrame.BornInX[1], startY - spriteHeight * 0.5f);
        AssistNP.UniqueAction(true);
        AssistNP.idx_in_notes = _id_idx;
        AssistNP.Reset(TempNM, null,
            new Vector2(spriteWidth, spriteHeight),
            null, 1);
        AssistNP.OnlyOnceAction();
        return AssistNP;
    }

    #endregion


    #region 影响分列现实的自然段落

    //和弦本身不作为判断条件，解析长度到每个分量上
    //另，模式1为自然和弦，模式2为重复播放的分量

    public SongModel.NoteModel VerseNullAction(int _idx, List<SongModel.NoteModel> _list)
    {
        SongModel.NoteModel result = _list[_idx];
        if (!SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
        {
            if (result.isVerseNull && !result.isChorusNull)
            {
                _list.Remove(result);
                totalcnt--;
                for (int i = 0; i < result.ChorusNames.Count; i++)
                {
                    SongModel.NoteModel _temp = new SongModel.NoteModel();
                    _temp.VerseNameStr = result.ChorusNames[i];
                    _temp.VerseDurStr = SongModel.GetDurationStr(result.ChorusLens[i]);
                    _list.Insert(_idx + i, _temp);
                    totalcnt++;
                }

                CaluAmount();
                result = _list[_idx];
            }
        }

        return result;
    }

    #endregion

    /// <summary>
    /// Resume after a revive. In MP3 mode an assist note is placed at the remembered index before
    /// the continue broadcast, and the index is then cleared.
    /// </summary>
    public void OnAgainAction()
    {
        if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
        {
            instance.AddAssistNote(mp3StartNoteIdx);
        }

        SimpleSingleton<SongRuntimeManager>.Instance.BroadCastContinueGame();
        mp3StartNoteIdx = -1;
    }

    /// <summary>
    /// Moves the song into PLAYING and does nothing if it is already playing. The music starts here
    /// unless an MP3 marker note is still falling; in that case Update starts it when the marker
    /// reaches the line.
    /// </summary>
    public void ReAgain()
    {
        if (SPE == SongPhase.STARTING)
        {
            sbv.SetState(false);
        }

        if (SPE == SongPhase.PLAYING)
        {
            return;
        }

        SPE = SongPhase.PLAYING;
        soType = SongOverType.Null;
        if (startNotePlay == null)
        {
            MonoSingleton<AudioManager>.Instance.PlayBgm(MusicPool.Instance.audioclip, false);
        }
    }

    /// <summary>
    /// Starts MP3 playback. It first runs the stored one-shot action and clears it, then cancels
    /// the pending test playback so the track is not started twice.
    /// </summary>
    public void MP3ReAgain()
    {
        if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
        {
            if (instance.MemoryActionInMP3 != null)
            {
                instance.MemoryActionInMP3();
                instance.MemoryActionInMP3 = null;
            }

            StopCoroutine("DelayTestBgm");
            MonoSingleton<AudioManager>.Instance.PlayBgm(MusicPool.Instance.audioclip, false);
        }
    }

    /// <summary>
    /// 回主界面点出，不展示小游戏
    /// </summary>
    public void ImmediateGameOver()
    {
        if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
        {
            MusicCG.DOKill(false);
            StopCoroutine("DelayTestBgm");
            MonoSingleton<AudioManager>.Instance.StopBgm();
        }


        // In the guide this moves on to the next guide song (or back to the real song) after one
        // frame, and no scene change happens.
        if (isInGuide)
        {
            StartCoroutine("DelayGuide");
            SimpleSingleton<SongRuntimeManager>.Instance.BroadCastConfirmGameOver();
            return;
        }

        // Outside the guide, only a song still in STARTING returns to the main city; in any other
        // phase only the MP3 audio stop above takes effect.
        if (SPE != SongPhase.STARTING)
        {
            return;
        }

        SimpleSingleton<SongRuntimeManager>.Instance.BroadCastGameOver();
        SimpleSingleton<SongRuntimeManager>.Instance.BroadCastConfirmGameOver();
        SceneControl.instance.TransiteScene(SceneControl.MainCity, false, null);
    }

    /// <summary>
    /// Once guideidx is past the last guide song, this leaves the guide, marks it done and restarts
    /// the song recorded when the guide began. Otherwise it starts the current guide song.
    /// </summary>
    private IEnumerator DelayGuide()
    {
        yield return null;
        if (guideidx >= Guides.Count)
        {
            isInGuide = false;
            guideAfter = true;
            SimpleSingleton<DataManager>.Instance.SyncGuide(1, 1);
            StartSongAction(sc_record);
            sc_record = null;
        }
        else
        {
            StartSongAction(Guides[guideidx]);
        }
    }

    /// <summary>
    /// Ends the song once; repeat calls while OVER are ignored. It resets the overstep and shake
    /// state that DelayDisplayGameOver waits on. Any end except a normal End pauses the music and
    /// plays an error sound.
    /// </summary>
    public void GameOver(SongOverType _overType)
    {
        if (SPE == SongPhase.OVER)
        {
            return;
        }

        upCnt = 0;
        upLen = 0f;
        shakeOver = false;
        soType = _overType;
        SPE = SongPhase.OVER;
        theFrameOfGameOver = Time.frameCount;
        SimpleSingleton<SongRuntimeManager>.Instance.BroadCastGameOver();

        if (soType != SongOverType.End)
        {
            MonoSingleton<AudioManager>.Instance.PauseBgm();
            SoundController.Instance.PlaySe("error_piano");
        }

        StartCoroutine("DelayDisplayGameOver");
    }
    
    public void RegisterBackGroundPressCB(Action<Vector2> _cb)
    {
        backNote.RegisterBroadCast(_cb);
    }

    /// <summary>
    /// A press on the empty background ends the song as Red, then lets the background note show the
    /// result for the note passed in.
    /// </summary>
    public void BackGroundPressResult(NotePlay np)
    {
        if (SPE == SongPhase.OVER)
        {
            return;
        }

        GameOver(SongOverType.Red);
        backNote.BackGroundPressResult(np);
    }


    /// <summary>
    /// Chooses what follows a game over. A normal end waits 0.3 s, then moves to the next guide
    /// song or to settlement. A failure first waits upCnt frames (OverStep only), then until
    /// shakeOver is set. After that it starts the guide if guide 1 is not done, offers a revive if
    /// a reward video is loaded, and otherwise settles.
    /// </summary>
    IEnumerator DelayDisplayGameOver()
    {
        yield return new WaitForEndOfFrame();
        if (soType == SongOverType.End)
        {
            yield return new WaitForSeconds(0.3f);
            if (isInGuide)
            {
                guideidx++;
                ImmediateGameOver();
            }
            else
            {
                DisplaySettlementViewFromAD();
            }
        }
        else
        {
            if (soType == SongOverType.OverStep)
            {
                for (int i = 0; i < upCnt; i++)
                {
                    yield return null;
                }
            }


            while (!shakeOver)
            {
                yield return null;
            }

            if (!SimpleSingleton<GlobalManager>.Instance.isGuided(1))
            {
                // Only the first failure stores the song to return to, so guide songs failing
                // later do not overwrite it.
                if (sc_record == null)
                {
                    sc_record = sc;
                }
                InitGuide();
                ImmediateGameOver();
            }
            else if (MonoSingleton<AdsManager>.Instance.IsRewardBasedVideoLoaded())
            {
                rlv.Refresh();
            }
            else
            { DisplaySettlementViewFromAD();
            }
        }
    }

    /// <summary>
    /// Shows a video ad or an interstitial before settlement when one is due. Settlement is
    /// registered for both callbacks, so it opens whether or not the ad completes.
    /// </summary>
    public void DisplaySettlementViewFromAD()
    {
        if (MonoSingleton<AdsManager>.Instance.IsTimeToAD(AdsManager.GameAdType.MusicVideo))
        {
            MonoSingleton<AdsManager>.Instance.RegisterEvent(DisplaySettlementView, DisplaySettlementView);
            MonoSingleton<AdsManager>.Instance.ShowRewardBasedVideo();
        }
        else if (MonoSingleton<AdsManager>.Instance.IsTimeToAD(AdsManager.GameAdType.Full))
        {
            MonoSingleton<AdsManager>.Instance.RegisterEventFullScreen(DisplaySettlementView, DisplaySettlementView);
            MonoSingleton<AdsManager>.Instance.ShowLowInterstitial();
        }
        else
        {
            DisplaySettlementView();
        }
    }
    public void DisplaySettlementView()
    {
        if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
        {
            MusicCG.DOKill(false);
            MonoSingleton<AudioManager>.Instance.StopBgm();
        }
        SimpleSingleton<SongRuntimeManager>.Instance.BroadCastConfirmGameOver();
        SimpleSingleton<UIManager>.Instance.Hide("Prefabs/UI/SongManagerView");
        // Moves this view far to the right instead of destroying it, so it can be reused for the
        // next song.
        this.transform.position = Vector3.right * 10000;
        UI_Settlement _view = SimpleSingleton<UIManager>.Instance.Open<UI_Settlement>("Prefabs/UI/UI_Settlement",
            EUILayer.Panel1, ParentRoot.FindParent(ParentRoot.RootType.SongDisplayParentRoot));
        _view.Refresh(sc, starcnt, totalCore);
        _view.SetCG(1);
    }

    /// <summary>
    /// Picks a column from 0 to 3 that differs from the previous pick. For _delta 0 any such column
    /// is accepted. Otherwise the distance must equal _delta or _delta / 3 in integer division: 1
    /// needs distance 1, 2 needs 2, and 3 accepts 3 or 1. For example, with _delta 2 and last
    /// column 3, only column 1 qualifies. The pick is stored in the next slot of the four-slot
    /// ring.
    /// </summary>
    public int RandomBornPos(int _delta)
    {
        int pos;
        int _halfDelta = _delta / 3;

        int len =lastposs.Length;
        while (true)
        {
            pos = UnityEngine.Random.Range(0, 4);

            if (pos != lastposs[posIdx])
            {
                if (_delta == 0)
                {
                    break;
                }
                int d = Mathf.Abs(pos - lastposs[posIdx]);
                if (d == _delta || d == _halfDelta)
                {
                    break;
                }
            }
        }

        posIdx = ++posIdx > (len - 1) ? 0 : posIdx;

        lastposs[posIdx] = pos;

        return pos;
    }

    #endregion

    #region Popwindow

    //定制Pop,和弦现在不是默认增加1择的，而是包含所有叠加部分：暂定每一个循环和弦额外算2择（共计4）

    #region 实时成绩刷新

    public void RealTimeRefreshCore(Vector3 pos, int _core, bool _clear, bool _pop)
    {
        if (_clear)
        {
            totalCore = 0;
        }

        totalCore += _core;
        pnr.Pop(totalCore);
        //暂用core做引导数据

        if (totalCore >= 10)
        {
            if (!SimpleSingleton<GlobalManager>.Instance.isGuided(1))
            {
                SimpleSingleton<DataManager>.Instance.SyncGuide(1, 1);
            }
        }
    }

    #endregion

    #region 光效与小星星

    /// <summary>
    /// Shows the endless hint for about 1.8 s. It scales up from 0.02 while fading in over 0.2 s,
    /// holds for 1 s, fades out over 0.6 s while shrinking, then destroys itself.
    /// </summary>
    public void PopEndless()
    {
        GameObject _end = SimpleSingleton<LoadManager>.Instance.LoadObj(OverCanvas, "Prefabs/UI/EndlessHintDlg");
        _end.transform.localPosition = Vector3.up * 200;
        _end.transform.localScale = Vector3.one * 0.02f;
        CanvasGroup _cg = _end.GetComponent<CanvasGroup>();
        Sequence _seq = DOTween.Sequence();
        _seq.Append(_cg.DOFade(1f, 0.2f));
        _seq.Join(_end.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack));
        _seq.AppendInterval(1f);
        _seq.Append(_cg.DOFade(0f, 0.6f));
        _seq.Join(_end.transform.DOScale(Vector3.zero, 0.2f));
        _seq.OnComplete(() => { Destroy(_end); });
    }


    /// <summary>
    /// Shows the attach texture at pos with an endless 1.3x pulse, or parks it off-screen and stops
    /// its tweens. Guide songs skip it.
    /// </summary>
    public void PopAttachTex(Vector3 pos, bool _disp)
    {
        if (isInGuide || guideAfter)
        {
            return;
        }

        //飘头像及持续动效
        if (_disp)
        {
            attachTex.transform.localPosition = pos;
            attachTex.transform.DOScale(Vector3.one * 1.3f, 0.4f).SetLoops(-1, LoopType.Yoyo);
        }
        else
        {
            if (attachTex != null)
            {
                attachTex.transform.localPosition = Vector3.right * displayFrame.width;
                attachTex.transform.localScale = Vector3.one;
                attachTex.transform.DOKill(false);
            }
        }
    }

    //the star and the lens of notes state refresh with star image
    public void SetStarState(int _idx, bool _clear, bool _over)
    {
        if (_clear)
        {
            starcnt = -1;
            CaluAmount();
        }
        else if (isInGuide){
            return;
        }

        int _last = this.starcnt;
        if (circleCnt == 1)
        {
            //由star控件决策
            var amount = totalBaseAmount * _idx;
            starcnt = starCtl.SetStarStateWithAmount(amount, _clear);
        }

        if (_over || circleCnt >= 2)
        {
            starcnt = 3;
        }

        if (starcnt > _last && starcnt > 0)
        {
            starCtl.SetSingleStarEffect(starcnt);
            SetBgImageState(starcnt, true);
        }
    }


    #endregion

    #region 自定义计算单元

    //普通note变成和弦，String.Split将推高计数变量，决定不了当前position
    //支持新的数据模型---和弦模式1 ---处理后分量分模式2 两种解析方式不同，总数一定
    public void CaluAmount()
    {
        totalBaseAmount = 1f / totalcnt;
    }

    /// <summary>
    /// Always plays the effect tween. In MP3 mode it also shows the hit pop when the note centre
    /// (_y plus half a row) is within 90 units of startY. For example, with startY 500 and row
    /// height 100, a _y of 420 gives a centre of 470, which is a hit.
    /// </summary>
    public void CalcMP3Core(float _y)
    {
        effectDisplayer.TweenAction();
        if (!SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
        {
            return;
        }

        _y += spriteHeight * 0.5f;
        if (_y <= startY + 90 && _y >= startY - 90)
        {
            mp3Pop.PopInMp3();
        }
    }

    #endregion


    #region 冷启动特效预启动

    /// <summary>
    /// The first call warms up the effects; every later call only clears the scene-loading flag at
    /// once.
    /// </summary>
    public void PreInstance()
    {
        if (_preLoadInstance)
        {
            SimpleSingleton<CusSceneManager>.Instance.isLoading = false;
            return;
        }
        _preLoadInstance = true;
        StartCoroutine("DelayPreInstance");
    }

    /// <summary>
    /// Plays each pooled particle effect for one frame, then parks it and returns it to the pool,
    /// so later uses do not stall on first creation. The loading flag is cleared after a further
    /// second, or immediately if effects are off.
    /// </summary>
    IEnumerator DelayPreInstance()
    {
        if (SimpleSingleton<GlobalManager>.Instance.useEffect)
        {
            string[] list = new[] {LongEffPath, PopEffPath, StarEffectPath1, StarEffectPath2};
            foreach (var n in list)
            {
                ParticleSystem ps = GameObjPool2.Instance.New<ParticleSystem>(n);
                MyTools.BindChild(noteParent, ps.gameObject);
                ps.Play();
                yield return null;
                ps.Stop();
                MoveToOtherPlace(ps.transform);
                GameObjPool2.Instance.Store(n, ps.gameObject);
            }

            yield return new WaitForSeconds(1f);
        }

        SimpleSingleton<CusSceneManager>.Instance.isLoading = false;
    }

    #endregion

    #region 画布世界转换

    /// <summary>
    /// Hides an item by moving it one display width to the right and making it fully transparent.
    /// </summary>
    public void MoveToOtherPlace(Transform _t, CanvasGroup _cg)
    {
        _t.localPosition = Vector3.right * displayFrame.width;
        _cg.alpha = 0;
    }

    public void MoveToOtherPlace(Transform _t)
    {
        // Parks an item three display widths to the right, beyond the one-width spot used for
        // hidden items.
        _t.localPosition = Vector3.right * displayFrame.width * 3;
    }

    #endregion

    #region 世界坐标转换

    /// <summary>
    /// Scales screen coordinates by the display frame's two factors, x and y separately, to give
    /// canvas coordinates.
    /// </summary>
    public Vector2 ScreenToCanvas(Vector2 _pos)
    {
        return new Vector2(_pos.x * displayFrame.RectToScreenScaleFactor[0],
            _pos.y * displayFrame.RectToScreenScaleFactor[1]);
    }

    #endregion

    #region 引导模拟数据


    /// <summary>
    /// Queues the three guide songs at 60 bpm. Their musicformat of 1 means they never use MP3
    /// mode. The isInGuide guard stops a second call from adding them again while the guide is
    /// running.
    /// </summary>
    public void InitGuide()
    {
        if (isInGuide)
        {
            return;
        }

        isInGuide = true;

        SongConfig sc = new SongConfig();
        sc.name = "Short";
        sc.bpm = 60;
        sc.id = 10000;
        sc.musicformat = 1;
        Guides.Add(sc);

        sc = new SongConfig();
        sc.name = "Long";
        sc.bpm = 60;
        sc.id = 10001;
        sc.musicformat = 1;
        Guides.Add(sc);
        
        sc = new SongConfig();
        sc.name = "Double";
        sc.bpm = 60;
        sc.id = 10002;
        sc.musicformat = 1;
        Guides.Add(sc);
    }

    #endregion

    #endregion
}
