// The path puzzle's main screen (MainCity) and its prefabs, built as the scene and prefab assets hold them.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using UnityEngine.UI;

// The board's EventTrigger: PointerDown and PointerUp entries wired in the scene to MapControl.PointDown/PointUp.
public class BoardTrigger : EventTrigger
{
    /// <summary>
    /// The overrides drop the event data, so MapControl's PointDown and PointUp are called with no
    /// arguments.
    /// </summary>
    public UnityEvent pointerDown = new UnityEvent();
    public UnityEvent pointerUp = new UnityEvent();
    public override void OnPointerDown(PointerEventData eventData) => pointerDown.Invoke();
    public override void OnPointerUp(PointerEventData eventData) => pointerUp.Invoke();
}

public static partial class Host
{
    /// <summary>
    /// One scene and three prefab builders for the path puzzle, called from Boot through the
    /// partial declaration.
    /// </summary>
    static partial void RegisterPath()
    {
        SceneManager.Register("MainCity", BuildMainCity);
        Resources.Register("Prefabs/UnitMap", BuildUnitMap);
        Resources.Register("Prefabs/LevelItem", () => BuildLevelItem("LevelItem", null));
        Resources.Register("Prefabs/SingleLevelItem", BuildSingleLevelItem);
    }

    static void BuildMainCity()
    {
        var canvas = Canvas("Canvas").transform;
        var mc = Go("MapControl", canvas, typeof(MapControl)).GetComponent<MapControl>();
        // The tile prefab comes from the path registered in RegisterPath.
        mc.prefab = Resources.Load<GameObject>("Prefabs/UnitMap");
        var board = UI("Board", canvas, 0, 0, 720, 720);
        // The Board takes presses, and BoardTrigger passes them to MapControl by method name.
        board.AddComponent<Empty4Raycast>();
        var trigger = board.AddComponent<BoardTrigger>();
        trigger.pointerDown.AddPersistentListener(mc, "PointDown");
        trigger.pointerUp.AddPersistentListener(mc, "PointUp");
        mc.cg = Group(board);
        // The four layers are created in this order: Lines, Tiles, Highs, Specials. Each uses the
        // default 100x100 at the board's origin.
        mc.lineParent = UI("Lines", board.transform).transform;
        mc.parent = UI("Tiles", board.transform).transform;
        mc.highParent = UI("Highs", board.transform).transform;
        mc.specialParent = UI("Specials", board.transform).transform;
        mc.levelName = Text("LevelName", canvas, "", 0, 520);
        mc.levelText = Text("LevelText", canvas, "", 0, 450);
        // Its holder sits high, so the button is off screen at -1800 and slid in at -1400.
        var nextRoot = UI("NextRoot", canvas, 0, 960, 720, 10);
        // At build time the button sits at 960 - 1800 = -840 from the canvas centre.
        mc.NextBtn = Button("NextBtn", nextRoot.transform, mc, "GoToNext", 0, -1800).transform;
        // The end particle system starts inactive. EndEff and particleSystem refer to the same
        // object.
        mc.particleSystem = Go("EndParticle", canvas, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        mc.particleSystem.gameObject.SetActive(false);
        mc.EndEff = mc.particleSystem.gameObject;
        Button("SoloBtn", canvas, mc, "DisplaySolo", 250, -560);

        var ui = Go("UIControl", canvas, typeof(RectTransform), typeof(UIControl)).GetComponent<UIControl>();
        ui.CoinTran = UI("CoinIcon", canvas, 180, 600, 60, 60).transform;
        ui.coinText = Text("CoinText", canvas, "0", 270, 600);

        // RewardControl's Coin is an inactive 60x60 image that serves as a template.
        var reward = Go("RewardControl", canvas, typeof(RectTransform), typeof(RewardControl)).GetComponent<RewardControl>();
        reward.Coin = UI("Coin", reward.transform, 0, 0, 60, 60).transform;
        reward.Coin.gameObject.AddComponent<Image>();
        reward.Coin.gameObject.SetActive(false);

        // LevelUI starts at alpha 0. ChapterBtn sits on the canvas, outside LevelUI, and calls
        // DisplayTotalLevel on it.
        var levelUI = UI("LevelUI", canvas, 0, 0, 720, 1280).AddComponent<LevelUIControl>();
        levelUI.cg = Group(levelUI.gameObject, 0);
        Button("ChapterBtn", canvas, levelUI, "DisplayTotalLevel", -250, -560);
        // There are two pages: TotalLevel and SecondLevel. Each has a back button at (-280, 580),
        // and SecondLevel starts inactive.
        levelUI.totalLevelTran = UI("TotalLevel", levelUI.transform, 0, 0, 720, 1280).transform;
        levelUI.totalLevelGrid = UI("TotalGrid", levelUI.totalLevelTran, 0, 0, 700, 1100).transform;
        Button("BackFirstBtn", levelUI.totalLevelTran, levelUI, "BackFirst", -280, 580);
        levelUI.secondLevelTran = UI("SecondLevel", levelUI.transform, 0, 0, 720, 1280).transform;
        // The page's header item is built directly from BuildLevelItem rather than loaded, and has
        // vaild set to false.
        levelUI.displayLevelItem = BuildLevelItem("DisplayLevelItem", levelUI.secondLevelTran).GetComponent<LevelItem>();
        levelUI.displayLevelItem.vaild = false;
        levelUI.secondLevelGrid = UI("SecondGrid", levelUI.secondLevelTran, 0, -100, 700, 1000).transform;
        Button("BackSecondBtn", levelUI.secondLevelTran, levelUI, "BackSecond", -280, 580);
        levelUI.secondLevelTran.gameObject.SetActive(false);
        levelUI.levelPrefab = Resources.Load<GameObject>("Prefabs/LevelItem");
        levelUI.secondLevelPrefab = Resources.Load<GameObject>("Prefabs/SingleLevelItem");
        // Both atlases are named objects with no sprites.
        levelUI.atlas = new SpriteAtlas { name = "levels" };
        levelUI.atlas7 = new SpriteAtlas { name = "levels7" };

        // The results root starts at alpha 0. Inside it, Normal is at alpha 1 and AllCleared is at
        // alpha 0, each 600x800.
        var settle = UI("FillSettlement", canvas, 0, 0, 720, 1280).AddComponent<UI_FillSettlement>();
        Group(settle.gameObject, 0);
        settle.normalCG = Group(UI("Normal", settle.transform, 0, 0, 600, 800), 1);
        settle.throuthCG = Group(UI("AllCleared", settle.transform, 0, 0, 600, 800), 0);
        Text("AllClearedText", settle.throuthCG.transform, "全部通关!", 0, 200);
        settle.adsBtn = Button("SettleAdsBtn", settle.normalCG.transform, settle, "GetRewardWithAds", -150, -100);
        settle.defaultBtn = Button("SettleDefaultBtn", settle.normalCG.transform, settle, "GetDefaultReward", 150, -100);
        // UI_FillSettlement gets the CanvasGroups of the Again and Next buttons, not the Buttons
        // themselves.
        settle.AgainBtn = Group(Button("SettleAgainBtn", settle.normalCG.transform, settle, "OnAgainFromStartAction", -150, -250).gameObject);
        settle.NextBtn = Group(Button("SettleNextBtn", settle.normalCG.transform, settle, "GoToNext", 150, -250).gameObject);
        // The Main and Close buttons sit on the results root, outside normalCG, so that group's
        // alpha does not touch them.
        Button("SettleMainBtn", settle.transform, settle, "GoToMain", 0, -400);
        Button("SettleCloseBtn", settle.transform, settle, "Close", 250, 350);

        var pop = UI("LookAdsPop", canvas, 0, 0, 600, 600).AddComponent<LookAdsPop>();
        pop.adsBtn = Button("AdsBtn", pop.transform, pop, "AdsForContinue", 0, -150);
        Group(pop.adsBtn.gameObject);
        // new object[] { null } passes one null argument to Hide. Passing a bare null for params
        // would make the whole argument array null instead.
        Button("AdsCloseBtn", pop.transform, pop, "Hide", 250, 250, new object[] { null });
        pop.gameObject.SetActive(false);
        // FreeCoinBtn sits on the canvas, outside the inactive pop, and calls the pop's Show.
        Button("FreeCoinBtn", canvas, pop, "Show", 330, 600);

        var hint = Go("HintControl", canvas, typeof(RectTransform), typeof(HintControl)).GetComponent<HintControl>();
        hint.hintObj = UI("Hint", hint.transform, 0, 0, 600, 200);
        hint.hintText = Text("HintText", hint.hintObj.transform);
        hint.hintObj.SetActive(false);

        var box = UI("CommonHint", canvas, 0, 200, 400, 120).AddComponent<CommonHintDlg>();
        box.cg = Group(box.gameObject, 0);
        // CommonHint starts at alpha 0 and does not block presses.
        box.cg.blocksRaycasts = false;
        box.hintText = Text("CommonHintText", box.transform);

        // StartPanel is built last and covers the whole canvas at alpha 1. StartBtn calls
        // PressAndStart.
        var start = UI("StartPanel", canvas, 0, 0, 720, 1280).AddComponent<UI_Start>();
        Group(start.gameObject);
        Button("StartBtn", start.transform, start, "PressAndStart", 0, -300);
    }

    // A tile: its image, the connectors it draws to the tile before it, and the start marker.
    static GameObject BuildUnitMap()
    {
        // A 220x220 tile. High (60 high) and Line (20 high) start with zero width, so neither
        // shows at build time.
        var go = UI("Unit", null, 0, 0, 220, 220);
        var um = go.AddComponent<UnitMap>();
        um.tran = (RectTransform)go.transform;
        um.img = go.AddComponent<Image>();
        um.hRTran = (RectTransform)UI("High", go.transform, 0, 0, 0, 60).transform;
        um.hRTran.gameObject.AddComponent<Image>();
        um.lRtran = (RectTransform)UI("Line", go.transform, 0, 0, 0, 20).transform;
        um.lRtran.gameObject.AddComponent<Image>();
        um.special = UI("StartMark", go.transform, 0, 0, 80, 80);
        um.special.AddComponent<Image>();
        return go;
    }

    /// <summary>
    /// The same builder serves the LevelItem prefab, which has a null parent, and the display item
    /// under SecondLevel. Each is 640x100, with the name at x -150 and the progress at 200.
    /// </summary>
    static GameObject BuildLevelItem(string name, Transform parent)
    {
        var go = UI(name, parent, 0, 0, 640, 100);
        var item = go.AddComponent<LevelItem>();
        item.cg = Group(go);
        item.nameText = Text("NameText", go.transform, "", -150, 0);
        item.progressText = Text("ProgressText", go.transform, "", 200, 0);
        go.AddComponent<Image>();
        go.AddComponent<Button>().onClick.AddPersistentListener(item, "ClickAction");
        return go;
    }

    /// <summary>
    /// A 120x120 page button. Its Button calls SingleLevelItem.ClickAction.
    /// </summary>
    static GameObject BuildSingleLevelItem()
    {
        var go = UI("SingleLevelItem", null, 0, 0, 120, 120);
        var item = go.AddComponent<SingleLevelItem>();
        item.img = go.AddComponent<Image>();
        item.pageText = Text("PageText", go.transform);
        go.AddComponent<Button>().onClick.AddPersistentListener(item, "ClickAction");
        return go;
    }
}
