/*
 * Drives the Fight scene of a falling-tile song game through the test host. Fight boots, can mark
 * guide 1 done, picks a song and sets auto play, then loads the scene and returns
 * SongManager.instance. Tests press NotePlay tiles, ordered by idx_in_notes and measured by
 * anchored y, and poll in 0.05 s steps. Index 0 is the start tile, and tapping it moves the phase
 * from STARTING to PLAYING. Sounds are checked by counting "play name" lines in the captured
 * console output, and Die forces the endings that results, revive, guide and next-song checks
 * need.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SongTests
{
    // Enters Fight on song `id` (the list's first when 0), with guide 1 done unless asked.
    static SongManager Fight(bool guided = true, int id = 0, bool auto = false)
    {
        // The singletons are written after Boot and before the scene load, so SongManager sees
        // them on start. An id missing from SongCsvDic throws.
        Play.Boot();
        if (guided) SimpleSingleton<DataManager>.Instance.SyncGuide(1, 1);
        if (id > 0) SimpleSingleton<GlobalManager>.Instance.sc_temp = SimpleSingleton<CsvConfigTables>.Instance.SongCsvDic[id];
        SimpleSingleton<GlobalManager>.Instance.isAutoPlay = auto;
        Play.Run("scene Fight", "wait 0.2");
        return SongManager.instance;
    }

    /// <summary>
    /// Notes()[0] is the lowest index on screen. Note throws if that index is not on screen.
    /// </summary>
    static NotePlay[] Notes() => UnityEngine.Object.FindObjectsOfType<NotePlay>().OrderBy(n => n.idx_in_notes).ToArray();
    static NotePlay Note(int idx) => Notes().First(n => n.idx_in_notes == idx);
    static float Y(NotePlay n) => n.rtran.anchoredPosition.y;
    /// <summary>
    /// Counts literal matches of the text in all output printed since Boot.
    /// </summary>
    static int Count(string text) => Regex.Matches(Play.Out.ToString(), Regex.Escape(text)).Count;

    static void Tap(NotePlay n)
    {
        Pointer.Down(n.touch.gameObject);
        Pointer.Up(n.touch.gameObject);
    }

    static void Until(Func<bool> done, float seconds = 30)
    {
        // Polls up to seconds × 20 times; the default 30 s gives 600 steps of 0.05 s. It stops
        // early once done holds and fails if done never does.
        for (int i = 0; i < seconds * 20 && !done(); i++) Play.Run("wait 0.05");
        Assert.True(done());
    }

    // Starts play and taps the background: a wrong tap.
    static void Die(SongManager sm)
    {
        // Taps the start tile only while STARTING, so the press on BackImage lands during play.
        if (sm.SPE == SongPhase.STARTING) Tap(Notes()[0]);
        Pointer.Down(Play.Find("BackImage"));
    }

    [Fact]
    public void ChartIsReadAndAMissingChartIsRefused()
    {
        var sm = Fight();
        // The first song's chart has 14 notes. A song with no chart is refused with false.
        Assert.Equal(14, sm.sm.noteCnt);
        Assert.Equal("g1", sm.sm.chapters[0].periods[0].NoteModelList[2].VerseNameStr);
        Assert.False(sm.StartSongAction(new SongConfig { id = 9, name = "NoSuchSong", bpm = 60, musicformat = 1 }));
    }

    [Fact]
    public void TilesStackFallAndScoreTaps()
    {
        var sm = Fight();
        Assert.Equal(5, Engine.Objects.Count(g => g.name == "LineImage(Clone)" && g.activeInHierarchy));
        var notes = Notes();
        Assert.Equal(4, notes.Length);
        // Four tiles stand one row (320 units) apart, the first at y 240, and they do not move
        // before the start tap.
        Assert.Equal(240, Y(notes[0]));
        for (int i = 1; i < 4; i++) Assert.Equal(Y(notes[i - 1]) + 320, Y(notes[i]));
        Play.Run("wait 0.5");
        Assert.Equal(240, Y(notes[0]));

        Tap(notes[0]);
        Assert.Equal(SongPhase.PLAYING, sm.SPE);
        Assert.False(sm.sbv.gameObject.activeSelf);
        float y = Y(notes[1]);
        Play.Run("wait 0.5");
        // Expected fall: 90 × 2 × 320 / 60 = 960 units per second, so 480 in 0.5 s, compared to
        // one decimal place.
        Assert.Equal(90 * 2 * 320 / 60f * 0.5f, y - Y(notes[1]), 1);
        Tap(notes[1]);
        Assert.Equal("2", sm.coreText.text);
        // Two taps score 2, and one "play c1" line has been printed so far.
        Assert.Equal(1, Count("play c1"));
        Play.Run("wait 0.3");
        for (int i = 2; i <= 5; i++) Tap(Note(i));
        // Tapping tiles 2 to 5 earns the first star while play goes on.
        Assert.Equal(1, sm.starcnt);
        Assert.Equal(SongPhase.PLAYING, sm.SPE);
    }

    [Fact]
    public void ChartEndShowsEndlessHintAndLoopsWithThreeStarsFaster()
    {
        var sm = Fight(auto: true);
        Tap(Notes()[0]);
        Until(() => Notes().Any(n => n.idx_in_notes == 7));
        // Tile 7 is a long tile two rows tall (640 units).
        Assert.Equal("NoteLongImage", Note(7).name);
        Assert.Equal(640, Note(7).sizeDelta.y);
        Until(() => Notes().Any(n => n.idx_in_notes == 13));
        // Tiles 12 and 13 share a row: the same y, different x, and side indices 1 and 2.
        Assert.Equal(1, Note(12).idx_sidebyside);
        Assert.Equal(2, Note(13).idx_sidebyside);
        Assert.Equal(Y(Note(12)), Y(Note(13)));
        Assert.NotEqual(Note(12).rtran.anchoredPosition.x, Note(13).rtran.anchoredPosition.x);

        Until(() => Play.Find("EndlessHintDlg(Clone)") != null);
        // After the endless hint, the wait is for three stars and tile 2 on screen again, which
        // shows the chart has restarted.
        Until(() => sm.starcnt == 3 && Notes().Any(n => n.idx_in_notes == 2));
        float speed = sm.Speed;
        Play.Run("wait 2");
        Assert.True(sm.Speed > speed);
        Assert.Equal(SongPhase.PLAYING, sm.SPE);

        Die(sm);
        Play.Run("wait 3");
        Assert.Equal(1, Play.Get<UI_Settlement>().starCtl.stars[2].color.a);
        // Three stars pay 10 + 3 × 15 = 55 gold.
        Assert.Equal(10 + 3 * 15, SimpleSingleton<DataManager>.Instance.GoldCnt);
    }

    [Fact]
    public void WrongTapEndsTheGameOnceAndShowsResults()
    {
        var sm = Fight();
        Die(sm);
        // A second wrong press after the end must not end the game again, so the error sound is
        // counted once.
        Pointer.Down(Play.Find("BackImage"));
        Assert.Equal(SongOverType.Red, sm.soType);
        Assert.NotNull(Play.Find("RedTile"));
        Assert.Equal(1, Count("play error_piano"));
        Play.Run("wait 1");
        Assert.NotNull(Play.Find("UI_Settlement(Clone)"));
        // After 1 s, the settlement view replaces the song view.
        Assert.Null(Play.Find("SongManagerView(Clone)"));
    }

    [Fact]
    public void UntappedTileEndsTheGameAndTheBoardMovesBack()
    {
        var sm = Fight();
        Tap(Notes()[0]);
        var missed = Note(1);
        // Without auto play, tile 1 falls untapped and the game ends as OverStep within 2 s.
        Until(() => sm.SPE == SongPhase.OVER, 2);
        Assert.Equal(SongOverType.OverStep, sm.soType);
        Play.Run("wait 0.4");
        // After 0.4 s, the missed tile is back at y 320.
        Assert.Equal(320, Y(missed), 1);
        Assert.NotNull(Play.Find("UI_Settlement(Clone)"));
    }

    // Each tile stands on the one before it.
    static void AssertRowsStack()
    {
        // Skips the start tile and needs at least three others. For example, a 640-unit long tile
        // at y 240 puts the next one at 880.
        var notes = Notes().Where(n => n.idx_in_notes > 0).ToArray();
        Assert.True(notes.Length > 2);
        for (int i = 1; i < notes.Length; i++) Assert.Equal(Y(notes[i - 1]) + notes[i - 1].sizeDelta.y, Y(notes[i]), 1);
    }

    [Fact]
    public void AfterAMissedTileAndAReviveTheTilesAreStillOneRowApart()
    {
        var sm = Fight();
        MonoSingleton<AdsManager>.Instance.videoLoaded = true;
        Tap(Notes()[0]);
        // Ends by a missed tile, then checks spacing both before ContinueBtn and after play
        // resumes.
        Until(() => sm.SPE == SongPhase.OVER, 2);
        Play.Run("wait 1");
        AssertRowsStack();
        Play.Run("click ContinueBtn");
        Tap(Note(1));
        Play.Run("wait 0.2");
        Assert.Equal(SongPhase.PLAYING, sm.SPE);
        AssertRowsStack();
    }

    [Fact]
    public void TheLastTileTappedBeforeItIsMarkedFinalStillEndsTheChart()
    {
        var sm = Fight();
        Until(() =>
        {
            // Each poll taps every tile below y 900, so tiles are hit before they reach the
            // bottom.
            foreach (var n in Notes().Where(n => Y(n) < 900)) Tap(n);
            return Play.Find("EndlessHintDlg(Clone)") != null;
        });
        Assert.Equal(SongPhase.PLAYING, sm.SPE);
    }

    [Fact]
    public void FirstDeathBeforeTheGuidePlaysGuideSongsThenTheSongAgain()
    {
        var sm = Fight(guided: false, auto: true);
        Die(sm);
        var seen = new System.Collections.Generic.List<string>();
        Until(() =>
        {
            // Records each change of song name. The guide run has to finish within 60 s.
            if (seen.LastOrDefault() != sm.sc.name) seen.Add(sm.sc.name);
            return seen.Count == 5;
        }, 60);
        // Dying before the guide is done plays the three guide songs between two runs of
        // LittleStar, and saves guide 1 as done.
        Assert.Equal(new[] { "LittleStar", "Short", "Long", "Double", "LittleStar" }, seen);
        Assert.True(SimpleSingleton<GlobalManager>.Instance.isGuided(1));
        Assert.False(sm.isInGuide);
        Assert.Equal(SongPhase.PLAYING, sm.SPE);
    }

    [Fact]
    public void VideoRevivesTheSongAndRefusingShowsResults()
    {
        var sm = Fight();
        // With a video loaded, ContinueBtn clears the relive view and the red tile, and tapping
        // tile 1 resumes play.
        MonoSingleton<AdsManager>.Instance.videoLoaded = true;
        Die(sm);
        Play.Run("wait 1");
        Play.Run("click ContinueBtn");
        Assert.Null(Play.Find("ReliveView"));
        Assert.Null(Play.Find("RedTile"));
        Tap(Note(1));
        Assert.Equal(SongPhase.PLAYING, sm.SPE);

        Die(sm);
        // On the second death, CloseReliveBtn skips the revive and shows the results.
        Play.Run("wait 1", "click CloseReliveBtn");
        Assert.NotNull(Play.Find("UI_Settlement(Clone)"));
    }

    [Fact]
    public void ResultsCountScoreKeepBestPayGoldAndNextLeavesOnce()
    {
        var sm = Fight();
        Tap(Notes()[0]);
        Tap(Note(1));
        Tap(Note(2));
        Die(sm);
        Play.Run("wait 4");
        var us = Play.Get<UI_Settlement>();
        // The start tile plus two tiles make a score of 3, which is also stored as the best score
        // for song 1, and 10 gold is paid.
        Assert.Equal("3", us.Coretex.text);
        Assert.Equal("3", us.Besttex.text);
        Assert.Equal("+10", us.Rewardtex.text);
        Assert.Equal(3, SimpleSingleton<DataManager>.Instance.FindSingleSongData(1).maxCore);
        Assert.Equal(10, SimpleSingleton<DataManager>.Instance.GoldCnt);
        Assert.Equal("Canon", Play.Get<SongItem>().nameText.text);

        Play.Run("click NextBtn", "click BackBtn", "wait 0.3");
        // NextBtn then BackBtn stays in Fight with the next song, SpringRain, and no settlement
        // left open.
        Assert.Equal("Fight", SceneManager.GetActiveScene().name);
        Assert.Equal("SpringRain", SongManager.instance.sc.name);
        Assert.Null(Play.Find("UI_Settlement(Clone)"));
    }

    [Fact]
    public void AgainReplaysTheSongAndTheBackKeyGoesToMainCity()
    {
        var sm = Fight();
        Die(sm);
        Play.Run("wait 2", "click AgainBtn", "wait 0.3");
        Assert.Equal("LittleStar", sm.sc.name);
        // AgainBtn restarts the same song in STARTING with its score reset.
        Assert.Equal(SongPhase.STARTING, sm.SPE);
        Assert.Equal("0", sm.coreText.text);

        Die(sm);
        // After the second death, the Escape key goes back to MainCity.
        Play.Run("wait 4", "key Escape", "wait 0.3");
        Assert.Equal("MainCity", SceneManager.GetActiveScene().name);
        Assert.Null(Play.Find("UI_Settlement(Clone)"));
    }

    [Fact]
    public void NextAfterTheLastPlayableSongWrapsToTheFirst()
    {
        var sm = Fight(id: 3);
        Die(sm);
        Play.Run("wait 3", "click NextBtn", "wait 0.3");
        // Song 3 is the last playable one, so Next wraps around to LittleStar.
        Assert.Equal("LittleStar", SimpleSingleton<GlobalManager>.Instance.sc_temp.name);
    }

    [Fact]
    public void Mp3SongStartsMusicAtTheLinePopsPerfectAndRaisesPitchOnLoops()
    {
        var sm = Fight(id: 2, auto: true);
        var first = Notes()[0];
        Assert.True(sm.MusicLine.gameObject.activeSelf);
        // For song 2, the music line sits 160 units above the first tile.
        Assert.Equal(Y(first) + 160, sm.MusicLine.anchoredPosition.y);
        Tap(first);
        Assert.Equal(1, Play.Find("PopTextSpecialImMp3").GetComponent<CanvasGroup>().alpha);
        int played = Count("play SpringRain");
        Play.Run("wait 0.5");
        Assert.Equal(played, Count("play SpringRain"));
        Play.Run("wait 1");
        // The music line is not printed again within 0.5 s of the first tap, but is printed once
        // more in the following second.
        Assert.Equal(played + 1, Count("play SpringRain"));
        Until(() => MonoSingleton<AudioManager>.Instance.pitch > 1);
        // The first pitch rise on a loop is to 1.1, compared to three decimal places.
        Assert.Equal(1.1f, MonoSingleton<AudioManager>.Instance.pitch, 3);
    }
}
