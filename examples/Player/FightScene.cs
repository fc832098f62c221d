// The song game: the Fight scene and the prefabs that SongManager, its pool and UI_Settlement load.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Localization;
using UnityEngine.SceneManagement;

public static partial class Host
{
    /// <summary>
    /// Each entry maps a scene name or prefab path to the builder that makes it. The two note
    /// prefabs share BuildNote through lambdas and differ only in the object's name, and
    /// AttachNoteTex and LineImage are bare images with no script.
    /// </summary>
    static partial void RegisterSong()
    {
        SceneManager.Register("Fight", BuildFight);
        Resources.Register("Prefabs/UI/SongManagerView", BuildSongView);
        Resources.Register("Prefabs/NoteImage", () => BuildNote("NoteImage"));
        Resources.Register("Prefabs/NoteLongImage", () => BuildNote("NoteLongImage"));
        Resources.Register("Prefabs/BackImage", BuildBack);
        Resources.Register("Prefabs/AttachNoteTex", () => Img("AttachNoteTex", null, 0, 0, 120, 120));
        Resources.Register("Prefabs/PopTextSpecialImMp3", BuildPopSpecial);
        // LineImage is 13 units wide and 1280 high, the full height of the 720x1280 layout the
        // song view uses.
        Resources.Register("Prefabs/LineImage", () => Img("LineImage", null, 0, 0, 13, 1280));
        Resources.Register("Prefabs/UI/EndlessHintDlg", BuildEndless);
        // BuildSettlement itself loads Prefabs/UI/SongItem. That path is registered in this same
        // method, so it is in place whenever Fight's prefabs are.
        Resources.Register("Prefabs/UI/UI_Settlement", BuildSettlement);
        Resources.Register("Prefabs/UI/SongItem", BuildSongItem);
    }

    // The song UI root is kept across scenes: the song view and the results outlive a reload of
    // Fight, and the results close only once the next scene is built.
    static void BuildFight()
    {
        // The root is built only on the first load of Fight. On a later load the existing
        // SongDisplayParentRoot is found, and only a new FightStarter is made.
        if (ParentRoot.FindParent(ParentRoot.RootType.SongDisplayParentRoot) == null)
        {
            var root = Canvas("SongRoot");
            // Without DontDestroyOnLoad, the next LoadScene would drop the roots, and the check
            // above would build a second set.
            Object.DontDestroyOnLoad(root);
            Root("SongDisplayParentRoot", root.transform, ParentRoot.RootType.SongDisplayParentRoot);
            // ParentRoot3D hangs under a plain Root3D object that has no RectTransform, which
            // itself sits under the kept canvas root.
            Root("ParentRoot3D", Go("Root3D", root.transform).transform, ParentRoot.RootType.ParentRoot3D);
        }
        // FightStarter has no parent, so it belongs to the scene and is made again on each load of
        // Fight.
        Go("FightStarter", null, typeof(FightStarter));
    }

    /// <summary>
    /// A zero-size UI object at its parent's origin, tagged with a ParentRoot type so that scripts
    /// can look it up by that type rather than by name.
    /// </summary>
    static GameObject Root(string name, Transform parent, ParentRoot.RootType type)
    {
        var go = UI(name, parent, 0, 0, 0, 0);
        go.AddComponent<ParentRoot>().type = type;
        return go;
    }

    /// <summary>
    /// The Image has no sprite set. Callers that need a colour or a sprite set it on the returned
    /// object's Image.
    /// </summary>
    static GameObject Img(string name, Transform parent, float x, float y, float w, float h)
    {
        var go = UI(name, parent, x, y, w, h);
        go.AddComponent<Image>();
        return go;
    }

    /// <summary>
    /// These sprites carry names only, no texture. For example, Sprites("bg") gives bg0, bg1, bg2
    /// and bg3.
    /// </summary>
    static List<Sprite> Sprites(string name)
    {
        var list = new List<Sprite>();
        for (int i = 0; i < 4; i++) list.Add(new Sprite { name = name + i });
        return list;
    }

    /// <summary>
    /// The x positions come from (i - 1) * 90, which gives -90, 0 and 90. That makes three 80x80
    /// stars centred on the parent with 10 units between them.
    /// </summary>
    static List<Image> Stars(Transform parent)
    {
        var list = new List<Image>();
        for (int i = 0; i < 3; i++) list.Add(Img("Star" + i, parent, (i - 1) * 90, 0, 80, 80).GetComponent<Image>());
        return list;
    }

    /// <summary>
    /// Everything is sized in the 720x1280 layout. Bg is visible at alpha 1, and TempBg starts at
    /// alpha 0. Each has a 200-high bottom strip at y -540, and SongManager gets the Image and
    /// CanvasGroup of both layers.
    /// </summary>
    static GameObject BuildSongView()
    {
        var v = UI("SongManagerView", null, 0, 0, 720, 1280);
        Group(v);
        var sm = v.AddComponent<SongManager>();
        var bg = Img("Bg", v.transform, 0, 0, 720, 1280);
        sm.normalBgCg = Group(bg);
        sm.bgImage = bg.GetComponent<Image>();
        sm.botImage = Img("Bot", bg.transform, 0, -540, 720, 200).GetComponent<Image>();
        var tempBg = Img("TempBg", v.transform, 0, 0, 720, 1280);
        // With alpha 0, Group also turns blocksRaycasts off, so the hidden TempBg layer does not
        // catch presses meant for the board.
        sm.tempNormalBgCg = Group(tempBg, 0);
        sm.tempBgImage = tempBg.GetComponent<Image>();
        sm.tempbotImage = Img("TempBot", tempBg.transform, 0, -540, 720, 200).GetComponent<Image>();
        sm.bgSprites = Sprites("bg");
        sm.botSprites = Sprites("bot");
        Root("ExteralStaticParentRoot", v.transform, ParentRoot.RootType.ExteralStaticParentRoot);
        var flash = UI("HitFlash", v.transform, 0, 0, 720, 1280);
        sm.effectDisplayer = flash.AddComponent<MusicEffectDisplayer>();
        // The hit flash covers the whole view but starts at alpha 0 and does not block presses.
        sm.effectDisplayer.cg = Group(flash, 0);

        // The board: positions under it are frame units from the screen's lower-left corner.
        var notes = UI("NoteParent", v.transform, -360, -640, 0, 0);
        // The offset (-360, -640) is half of 720x1280. It puts NoteParent's origin on the view's
        // lower-left corner.
        sm.noteParent = notes.transform;
        // Under NoteParent, x 360 is the horizontal centre. For example, the 720x240 bottom view
        // sits at (360, 0), centred on the board's lower edge.
        var bottom = UI("SongBottomView", notes.transform, 360, 0, 720, 240);
        sm.sbv = bottom.AddComponent<SongBottomView>();
        sm.sbv.nameText = Text("SongName", bottom.transform, "", 0, 120);
        sm.sbv.guideHint = Text("GuideHint", bottom.transform, "Tap the black tiles", 0, 60).gameObject;
        // MusicLine is a 720x6 strip under a zero-size holder at (360, 0). SongManager keeps its
        // RectTransform.
        var line = Img("MusicLine", UI("MusicLineParent", notes.transform, 360, 0, 0, 0).transform, 0, 0, 720, 6);
        Group(line);
        sm.MusicLine = (RectTransform)line.transform;

        sm.centerParent = UI("CenterParent", v.transform, 0, 0, 0, 0).transform;
        sm.OverCanvas = UI("OverCanvas", v.transform, 0, 0, 720, 1280).transform;
        // These roots are created after the board, so they come later among the view's children
        // than the notes and the hit flash.
        Root("ExteralParentRoot", v.transform, ParentRoot.RootType.ExteralParentRoot);
        Root("PopParentRoot", v.transform, ParentRoot.RootType.PopParentRoot);
        sm.coreText = Text("Score", v.transform, "0", 0, 520);
        // PopNumber sits on the score's own object and is handed that same Text.
        sm.pnr = sm.coreText.gameObject.AddComponent<PopNumber>();
        sm.pnr.text = sm.coreText;
        var stars = UI("PlayStars", v.transform, 0, 600, 300, 80);
        sm.starCtl = stars.AddComponent<StarControl>();
        sm.starCtl.stars = Stars(stars.transform);

        // The relive panel is built and then made inactive. Its two buttons reach the ReLiveVew
        // component by method name through persistent listeners.
        var relive = UI("ReliveView", v.transform, 0, 0, 600, 500);
        sm.rlv = relive.AddComponent<ReLiveVew>();
        Text("ReliveText", relive.transform, "Watch a video to go on?", 0, 100);
        Button("ContinueBtn", relive.transform, sm.rlv, "OnContinueAction", 0, -50);
        Button("CloseReliveBtn", relive.transform, sm.rlv, "OnCloseAction", 0, -180);
        relive.SetActive(false);
        return v;
    }

    /// <summary>
    /// A tile is 180x320, a quarter of 720 by a quarter of 1280. Its Touch child is 270x640, 1.5
    /// times as wide and twice as high as the tile, and carries the TouchControl that NotePlay
    /// gets.
    /// </summary>
    static GameObject BuildNote(string name)
    {
        var go = Img(name, null, 0, 0, 180, 320);
        var np = go.AddComponent<NotePlay>();
        np.image = go.GetComponent<Image>();
        var touch = UI("Touch", go.transform, 0, 0, 270, 640);
        touch.AddComponent<Empty4Raycast>();
        np.touch = touch.AddComponent<TouchControl>();
        return go;
    }

    /// <summary>
    /// BackImage fills the whole 720x1280 view, so it gets the presses that no tile takes. RedTile
    /// has a tile's default size and is coloured red once here.
    /// </summary>
    static GameObject BuildBack()
    {
        var go = UI("BackImage", null, 0, 0, 720, 1280);
        go.AddComponent<Empty4Raycast>();
        var back = go.AddComponent<BackNote>();
        back.redTile = Img("RedTile", go.transform, 0, 0, 180, 320).GetComponent<Image>();
        back.redTile.color = Color.red;
        return go;
    }

    /// <summary>
    /// The "Perfect" pop starts at alpha 0 and does not block presses.
    /// </summary>
    static GameObject BuildPopSpecial()
    {
        var go = UI("PopTextSpecialImMp3", null, 0, 0, 300, 80);
        go.AddComponent<Text>().text = "Perfect";
        go.AddComponent<PopTextSpecial>().cg = Group(go, 0);
        return go;
    }

    /// <summary>
    /// A text with a hidden group and no script of its own.
    /// </summary>
    static GameObject BuildEndless()
    {
        var go = UI("EndlessHintDlg", null, 0, 0, 500, 120);
        go.AddComponent<Text>().text = "Endless mode";
        Group(go, 0);
        return go;
    }

    /// <summary>
    /// A 600x120 row with its name text centred, and a 60x30 NeiTui image at (250, 40) near its
    /// upper-right side.
    /// </summary>
    static GameObject BuildSongItem()
    {
        var go = Img("SongItem", null, 0, 0, 600, 120);
        var item = go.AddComponent<SongItem>();
        item.nameText = Text("SongItemName", go.transform, "", 0, 0);
        item.neiTui = Img("NeiTui", go.transform, 250, 40, 60, 30);
        return go;
    }

    /// <summary>
    /// The results screen starts at alpha 0 with blocksRaycasts off, so while hidden it does not
    /// cover the song view.
    /// </summary>
    static GameObject BuildSettlement()
    {
        var go = UI("UI_Settlement", null, 0, 0, 720, 1280);
        Group(go, 0);
        var us = go.AddComponent<UI_Settlement>();
        var stars = UI("ResultStars", go.transform, 0, 450, 300, 80);
        us.starCtl = stars.AddComponent<StarControl>();
        us.starCtl.stars = Stars(stars.transform);
        var panel = UI("Panel", go.transform, 0, 100, 600, 500);
        us.prefabParent = panel.transform;
        us.prefab = Resources.Load<GameObject>("Prefabs/UI/SongItem");
        us.Nametex = Text("SongTitle", panel.transform, "", 0, 200).gameObject.AddComponent<LocalizationText>();
        // The three boxes stack at y 100, 0 and -100 inside the panel. Box returns each box's
        // hidden CanvasGroup and passes its Text out into the UI_Settlement field.
        us.CoreCanvasG = Box("ScoreBox", panel.transform, 100, out us.Coretex);
        us.BestCanvasG = Box("BestBox", panel.transform, 0, out us.Besttex);
        us.RewardCanvasG = Box("RewardBox", panel.transform, -100, out us.Rewardtex);
        us.AdsBgL = (RectTransform)UI("AdsBg", go.transform, 0, -300, 600, 100).transform;
        // TouchSingleControl sits on the 600x100 AdsBg strip at y -300.
        us.adsTouch = us.AdsBgL.gameObject.AddComponent<TouchSingleControl>();
        var btns = UI("Buttons", go.transform, 0, -500, 720, 120);
        us.BtnBg = (RectTransform)btns.transform;
        // The three buttons are plain 160x80 Images at x -240, 0 and 240, with no Button
        // component. UI_Settlement only receives their objects.
        us.BackObj = Img("BackBtn", btns.transform, -240, 0, 160, 80);
        us.AgainFromStartObj = Img("AgainBtn", btns.transform, 0, 0, 160, 80);
        us.NextBtn = Img("NextBtn", btns.transform, 240, 0, 160, 80);
        return go;
    }

    /// <summary>
    /// The box is 400x80 at (0, y), with a text child named name + "Text", and its group starts at
    /// alpha 0.
    /// </summary>
    static CanvasGroup Box(string name, Transform parent, float y, out Text text)
    {
        var go = UI(name, parent, 0, y, 400, 80);
        text = Text(name + "Text", go.transform, "", 0, 0);
        return Group(go, 0);
    }
}
