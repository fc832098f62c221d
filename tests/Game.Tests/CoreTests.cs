/*
 * Integration tests that boot the game host and drive it through scripted commands. Each test
 * drives the host with Play.Run commands such as wait, click, down, drag and up, then checks scene
 * objects, singletons, saved prefs or the printed output in Play.Out. The HexCity tests start
 * through StartHex. The rest boot on their own and build single objects with Host to test the
 * spectrum, Bezier movement, touch controls, the song relay, song parsing and host commands.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class CoreTests
{
    static GamePlayUI StartHex(int gold = 0)
    {
        Play.Boot(false);
        PlayerPrefs.SetInt("gold", gold);
        // The gold is saved before this first wait, so the start-up that runs during it, which
        // ends in HexCity, reads the value.
        Play.Run("wait 0.1");
        return Play.Get<GamePlayUI>();
    }

    [Fact]
    public void StartMovesFromPreloadToHexCityWithSavedGold()
    {
        var ui = StartHex(120);
        Assert.Equal("HexCity", SceneManager.GetActiveScene().name);
        // The counter shows the saved gold as text, here 120, and the left touch area starts
        // hidden.
        Assert.Equal("120", ui.coinText.text);
        Assert.False(ui.leftTouch.activeSelf);
    }

    [Fact]
    public void ResetButtonsRestartPlayAndShowADueInterstitial()
    {
        var ui = StartHex(500);
        // Two coins from the origin; the 0.5 s wait lets both land, so 502 is held when the game
        // over saves.
        ui.AddCoin(1, Vector3.zero);
        ui.AddCoin(1, Vector3.zero);
        Play.Run("wait 0.5");
        ui.ShowGameOver(0);
        Play.Run("wait 0.1");
        Assert.NotNull(Play.Find("GameOver(Clone)"));
        Play.Get<ScoreManager>().score = 40;
        // ResetGameBtn clears the score of 40 and removes the game-over panel within 0.1 s.
        Play.Run("click ResetGameBtn", "wait 0.1");
        Assert.Null(Play.Find("GameOver(Clone)"));
        Assert.Equal(0, Play.Get<ScoreManager>().score);

        // With an ad due, the menu's reset path prints the interstitial line to the captured
        // output.
        MonoSingleton<AdsManager>.Instance.adDue = true;
        Play.Run("click MenuBtn", "click ResetBtn", "wait 0.1");
        Assert.Contains("ad: interstitial shown", Play.Out.ToString());

        // The restart counts none of the coins that the game over saved.
        Play.Get<GamePlayUI>().AddCoin(1, Vector3.zero);
        Play.Run("wait 0.5", "click PauseBtn", "wait 0.1");
        // Worked out: 500 at start, plus 2 saved at the game over, plus 1 after the restart, gives
        // 503; the restart's own count starting from 502 again would give 505.
        Assert.Equal(503, SimpleSingleton<DataManager>.Instance.GoldCnt);
    }

    [Fact]
    public void PressesAreIgnoredWhileInputIsBlocked()
    {
        var ui = StartHex();
        Play.Get<ScoreManager>().score = 40;
        SimpleSingleton<CusSceneManager>.Instance.isLoading = true;
        // With isLoading set, neither button acts: the score stays 40, and the scene stays HexCity
        // where PauseBtn would otherwise lead to MainCity.
        Play.Run("click ResetGameBtn", "click PauseBtn", "wait 0.1");
        Assert.Equal(40, Play.Get<ScoreManager>().score);
        Assert.Equal("HexCity", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void CloseButtonShowsTheBoardAgain()
    {
        var ui = StartHex();
        // 0.4 s lets the menu finish appearing: the board is hidden and the menu group is fully
        // opaque.
        Play.Run("click MenuBtn", "wait 0.4");
        Assert.False(ui.boardTran.gameObject.activeSelf);
        Assert.Equal(1, ui.menucg.alpha);
        Play.Run("click CloseBtn", "wait 0.4");
        Assert.True(ui.boardTran.gameObject.activeSelf);
        Assert.False(ui.menuTran.gameObject.activeSelf);
        // After closing, the close group is transparent and blocksRaycasts is off, so it no longer
        // catches presses over the board.
        Assert.Equal(0, ui.closecg.alpha);
        Assert.False(ui.closecg.blocksRaycasts);
    }

    [Fact]
    public void CoinsFlyToTheCounterAndPauseSavesThemAndLeaves()
    {
        var ui = StartHex(100);
        ui.AddCoin(1, new Vector3(360, 640, 0));
        ui.AddCoin(1, new Vector3(100, 640, 0));
        // At 0.2 s the coins are still flying and the counter still reads 100; by 0.5 s both have
        // landed, giving 102, and no CoinFly clone is left.
        Play.Run("wait 0.2");
        Assert.Equal("100", ui.coinText.text);
        Play.Run("wait 0.3");
        Assert.Equal("102", ui.coinText.text);
        Assert.Null(Play.Find("CoinFly(Clone)"));

        // Pause saves the counted 102 gold and moves to MainCity.
        Play.Run("click PauseBtn", "wait 0.1");
        Assert.Equal(102, SimpleSingleton<DataManager>.Instance.GoldCnt);
        Assert.Equal("MainCity", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void RescueShowsTheAlertThenTheScreenAndPausesTheTimer()
    {
        var ui = StartHex();
        // gameMode is a static field shared by every test, so TIMED is set only for this call and
        // CLASSIC is restored before any assert can fail.
        GameController.gameMode = GameMode.TIMED;
        ui.ShowRescue(GameOverReason.TIME_OVER);
        GameController.gameMode = GameMode.CLASSIC;
        Assert.True(Play.Get<TimeSlider>().isPaused);
        // Timeline: no alert at 0.45 s, the alert by 0.55 s, still no Rescue panel at 1.65 s, then
        // by 1.75 s the alert is gone and the Rescue panel is shown.
        Play.Run("wait 0.45");
        Assert.Null(Play.Find("Alert"));
        Play.Run("wait 0.1");
        Assert.NotNull(Play.Find("Alert"));
        Play.Run("wait 1.1");
        Assert.Null(Play.Find("Rescue(Clone)"));
        Play.Run("wait 0.1");
        Assert.Null(Play.Find("Alert"));
        Assert.NotNull(Play.Find("Rescue(Clone)"));
    }

    [Fact]
    public void GameOverSavesCoinsThenShowsTheScore()
    {
        var ui = StartHex(5);
        ui.AddCoin(1, Vector3.zero);
        Play.Run("wait 0.5");
        Play.Get<ScoreManager>().score = 77;
        ui.ShowGameOver(1f);
        // The coins are saved at once, 5 plus the landed 1 gives 6, before the panel appears.
        Assert.Equal(6, SimpleSingleton<DataManager>.Instance.GoldCnt);
        // With argument 1 the panel is still absent at 0.9 s and present by 1.1 s, showing the
        // score 77.
        Play.Run("wait 0.9");
        Assert.Null(Play.Find("GameOver(Clone)"));
        Play.Run("wait 0.2");
        Assert.Equal("77", Play.Find("ScoreText").GetComponent<Text>().text);
    }

    [Fact]
    public void SpectrumMarksBeatOnsetsOfAPlayingClip()
    {
        Play.Boot();
        // A 3 s mono clip at 44100 Hz that is silent except for a burst of 800 samples (about 18
        // ms) at 0.9 amplitude every 22050 samples, that is twice a second.
        var clip = AudioClip.Create("beats", 44100 * 3, 1, 44100, false);
        var data = new float[44100 * 3];
        for (int i = 0; i < data.Length; i++)
            if (i % 22050 < 800) data[i] = (float)System.Math.Sin(i * 0.3) * 0.9f;
        clip.SetData(data, 0);
        var go = Host.Go("Spectrum", null, typeof(AudioSource), typeof(SpectrumManager));
        var source = go.GetComponent<AudioSource>();
        source.clip = clip;
        source.Play();
        go.GetComponent<SpectrumManager>().audioS = source;
        Play.Run("wait 2.5");
        // The spectrum prints while the clip plays; the run must contain six 1 characters in a
        // row.
        Assert.Contains("111111", Play.Out.ToString());
    }

    [Fact]
    public void BezierMovesAlongTwoThreeOrFourPointsAfterTheDelayAndCallsBackOnce()
    {
        Play.Boot();
        var go = Host.Go("Mover", null, typeof(BezierDisplayer));
        int calls = 0;
        // Three points, 0.5 and 0.2, and a callback that counts its calls. At 0.15 s the mover has
        // not left its start, at 0.45 s it has climbed above 20, and at 0.95 s it sits on the last
        // point with one call made.
        go.GetComponent<BezierDisplayer>().SetPath(new[] { Vector3.zero, new Vector3(0, 100, 0), new Vector3(100, 0, 0) }, 0.5f, 0.2f, () => calls++);
        Play.Run("wait 0.15");
        Assert.Equal(Vector3.zero, go.transform.localPosition);
        Play.Run("wait 0.3");
        Assert.True(go.transform.localPosition.y > 20);
        Play.Run("wait 0.5");
        Assert.Equal(new Vector3(100, 0, 0), go.transform.localPosition);
        Assert.Equal(1, calls);
        var bezier = go.GetComponent<BezierDisplayer>();
        bezier.SetPath(new[] { new Vector3(100, 0, 0), Vector3.zero }, 0.5f, 0, null);
        Play.Run("wait 0.25");
        // Two points with no delay: halfway through 0.5 s the mover is at the midpoint of 100 to
        // 0, so x is 50.
        Assert.Equal(50, go.transform.localPosition.x, 0);
        bezier.SetPath(new[] { Vector3.zero, new Vector3(0, 100, 0), new Vector3(100, 100, 0), new Vector3(100, 0, 0) }, 0.5f, 0, null);
        Play.Run("wait 0.25");
        // Four points at the halfway mark give the cubic midpoint: x = (0 + 3·0 + 3·100 + 100) / 8
        // = 50 and y = (0 + 3·100 + 3·100 + 0) / 8 = 75.
        Assert.Equal(50, go.transform.localPosition.x, 0);
        Assert.Equal(75, go.transform.localPosition.y, 0);
    }

    [Fact]
    public void TouchControlsForwardPointerEvents()
    {
        Play.Boot();
        var canvas = Host.Canvas("Touch").transform;
        string log = "";
        var t2 = Host.UI("T2", canvas, 0, 0).AddComponent<TouchControl2>();
        // The two Register calls add click, begin, drag and end handlers, then down and up
        // handlers. The log shows down before begin and end before up, and a click gives down, up,
        // then click.
        t2.Register(e => log += "click,", e => log += "begin,", e => log += "drag" + e.delta.x + ",", e => log += "end,");
        t2.Register(e => log += "down,", e => log += "up,");
        Play.Run("down T2", "drag T2 5 0", "up T2");
        Assert.Equal("down,begin,drag5,end,up,", log);
        log = "";
        Play.Run("click T2");
        Assert.Equal("down,up,click,", log);

        log = "";
        var t4 = Host.UI("T4", canvas, 0, 0).AddComponent<TouchControl4>();
        // TouchControl4 gets a child with Empty4Raycast; its drag handler logs the y delta, so
        // dragging by 0 7 logs drag7.
        Host.Go("Raycast", t4.transform, typeof(Empty4Raycast));
        t4.RegisterCB(e => log += "down,", e => log += "up,", e => log += "drag" + e.delta.y + ",");
        Play.Run("down T4", "drag T4 0 7", "up T4");
        Assert.Equal("down,drag7,up,", log);

        log = "";
        var single = Host.UI("Single", canvas, 0, 0).AddComponent<TouchSingleControl>();
        single.Register(e => log += "click" + e.position.x);
        Play.Run("click Single");
        // 360 is half of the stub screen's 720-pixel width.
        Assert.Equal("click360", log);
    }

    [Fact]
    public void SongRuntimeRelaysToWhatIsRegistered()
    {
        Play.Boot();
        string log = "";
        System.Action over = () => log += "over,", confirm = () => log += "confirm,", cont = () => log += "continue,";
        var relay = SimpleSingleton<SongRuntimeManager>.Instance;
        relay.RegisterGameOverCB(over, confirm, cont);
        relay.BroadCastGameOver();
        relay.BroadCastConfirmGameOver();
        relay.BroadCastContinueGame();
        // Once unregistered, the second BroadCastGameOver adds nothing, so each callback runs
        // exactly once.
        relay.UnRegisterGameOverCB(over, confirm, cont);
        relay.BroadCastGameOver();
        Assert.Equal("over,confirm,continue,", log);
    }

    [Fact]
    public void SongModelCarriesHarmonyOverflowAndTimesEachNoteByItsChapter()
    {
        var sm = JsonUtility.FromJson<SongModel>(
            "{\"chapters\":[{\"baseBeats\":8,\"periods\":[{\"main\":\"a[MM], (b&c)[M], d[MM]\",\"second\":\"e[MMN],(f&g)[LN]\"}]}]}");
        var notes = sm.chapters[0].periods[0].NoteModelList;
        Assert.Equal(3, sm.noteCnt);
        Assert.Equal(new[] { "b", "c" }, notes[1].VerseNames);
        Assert.Equal(new[] { "e" }, notes[0].ChorusNames);
        Assert.Equal(new[] { 8 }, notes[0].ChorusLens);
        Assert.Equal(new[] { "empty", "f&g" }, notes[1].ChorusNames);
        Assert.Equal(new[] { 0, 2 }, notes[1].ChorusPoss);
        Assert.Equal(new[] { 2, 2 }, notes[1].ChorusLens);
        Assert.Equal(new[] { "empty" }, notes[2].ChorusNames);
        Assert.Equal("GJLM", SongModel.GetDurationStr(300));
        sm = JsonUtility.FromJson<SongModel>("{\"chapters\":[{\"baseBeats\":8,\"periods\":[{\"main\":\"a[L]\",\"second\":\"\"}]}," +
            "{\"baseBeats\":4,\"periods\":[{\"main\":\"b[L],c[L]\",\"second\":\"\"}]}]}");
        sm.RefreshNoteTime(1, 1);
        // All three notes are written [L], yet c starts 4 after b while b starts 2 after a. The
        // two chapters differ only in baseBeats, 8 then 4, and RefreshNoteTime(1, 1) gives times
        // 0, 2 and 6 across both chapters.
        Assert.Equal(new[] { 0f, 2f, 6f }, sm.chapters.SelectMany(c => c.periods[0].NoteModelList).Select(n => n.time));
    }

    [Fact]
    public void HostCommandsShowAndQuit()
    {
        Play.Boot();
        Play.Run("wait 0.1", "show");
        // "show" prints named objects with their text, such as the coin counter's "0".
        Assert.Contains("CoinText \"0\"", Play.Out.ToString());
        Assert.False(Host.Run("quit"));
        // Host.Run returns false for quit; loading Preload again leads back to HexCity within 0.1
        // s.
        Play.Run("scene Preload", "wait 0.1");
        Assert.Equal("HexCity", SceneManager.GetActiveScene().name);
    }
}
