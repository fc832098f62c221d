/*
 * Drives the MainCity puzzle scene through the test host. Each test boots a fresh data folder,
 * seeds saved progress in PlayerPrefs, loads the scene and takes the MapControl singleton. It then
 * presses and drags over tiles, which it picks by their state number. The traced path is read back
 * from MapControl.units as a sequence of tile states, so a solved nine-tile page reads 1 to 9. The
 * asserts check what ending a page leaves behind: the saved page index, gold, the settlement
 * layout and the next page's tiles.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PathTests
{
    /// <summary>
    /// Boots before writing PlayerPrefs so the values land in the new data folder. It sets "level"
    /// and "idxinLevel" before the scene loads, so MapControl starts on that page; the defaults
    /// open "1 - 1".
    /// </summary>
    static MapControl Open(int level = 1, int page = 1)
    {
        Play.Boot();
        PlayerPrefs.SetInt("level", level);
        PlayerPrefs.SetInt("idxinLevel", page);
        Play.Run("scene MainCity", "wait 1");
        return MonoSingleton<MapControl>.Instance;
    }

    /// <summary>
    /// Returns the first active UnitMap whose state matches, so tiles deactivated from an earlier
    /// page are skipped. First throws when no tile matches.
    /// </summary>
    static UnitMap Tile(int state) => Engine.Objects.Select(g => g.GetComponent<UnitMap>())
        .First(u => u != null && u.gameObject.activeInHierarchy && u.unitJson.state == state);

    // Presses the board, moves over the tiles of these states in turn, releases.
    static void Trace(params int[] states)
    {
        // Press and release land on the board rather than on a tile, so whether a path starts
        // depends only on the drags in between.
        var board = Play.Find("Board");
        Pointer.Down(board);
        foreach (int s in states) Pointer.Drag(Tile(s).gameObject, Vector2.zero);
        Pointer.Up(board);
    }

    /// <summary>
    /// For example, a stroke over tiles 1, 2 and 3 yields {1, 2, 3}; All(9) is {1, ..., 9}.
    /// </summary>
    static int[] PathOf(MapControl mc) => mc.units.Select(u => u.unitJson.state).ToArray();
    static int[] All(int n) => Enumerable.Range(1, n).ToArray();

    [Fact]
    public void OpensOnTheSavedPageWithTheStartPanelAndTracingAfterADelay()
    {
        // Boots without Open, so no page is seeded and the scene opens on 1 - 1 with tracing still
        // off while the start panel shows.
        Play.Boot();
        Play.Run("scene MainCity", "wait 0.5");
        var mc = MonoSingleton<MapControl>.Instance;
        Assert.False(mc.mapping);
        Assert.Equal(1, Play.Get<UI_Start>().GetComponent<CanvasGroup>().alpha);
        Assert.Equal("初出茅庐", mc.levelName.text);
        Assert.Equal("1 - 1", mc.levelText.text);
        // On page 1 - 1, tiles are 220 units square and tile 1 sits at (-220, 220) relative to its
        // parent.
        Assert.Equal(new Vector2(220, 220), Tile(1).tran.sizeDelta);
        Assert.Equal(new Vector3(-220, 220, 0), Tile(1).tran.localPosition);
        // The extra 0.4 s passes the delay in the test's name before StartBtn is clicked.
        Play.Run("wait 0.4", "click StartBtn");
        Assert.True(mc.mapping);
        Assert.Equal(0, Play.Get<UI_Start>().GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void TracingEveryTileEndsThePageSavesPaysAndNextOpensThePageAfter()
    {
        var mc = Open();
        Trace(All(9));
        // The 4 s wait lets the end-of-page sequence finish before its results are read.
        Play.Run("wait 4");
        Assert.Contains("play success", Play.Out.ToString());
        Assert.True(mc.particleSystem.isPlaying);
        Assert.Equal(2, PlayerPrefs.GetInt("idxinLevel"));
        // Positions are compared to one decimal place.
        Assert.Equal(400, mc.parent.parent.localPosition.y, 1);
        Assert.Equal(-1400, mc.NextBtn.localPosition.y, 1);
        // One pass pays 10 gold, and the coin label shows the same amount.
        Assert.Equal(10, DataManager.Instance.GoldCnt);
        Assert.Equal("10", Play.Get<UIControl>().coinText.text);
        Play.Run("click NextBtn", "wait 1");
        Assert.Equal("1 - 2", mc.levelText.text);
        // Page 1 - 2 has eleven active tiles, drawn at 200 units instead of 220.
        Assert.Equal(11, Engine.Objects.Count(g => g.activeInHierarchy && g.GetComponent<UnitMap>() != null));
        Assert.Equal(new Vector2(200, 200), Tile(1).tran.sizeDelta);
    }

    [Fact]
    public void AStrokeBegunOnTheStartTileEndsThePage()
    {
        var mc = Open();
        // Here the stroke begins on tile 1 itself instead of the board, and ends on tile 9.
        Pointer.Down(Tile(1).gameObject);
        for (int s = 2; s <= 9; s++) Pointer.Drag(Tile(s).gameObject, Vector2.zero);
        Pointer.Up(Tile(9).gameObject);
        Play.Run("wait 4");
        Assert.True(mc.GameEnd);
        Assert.Equal(2, PlayerPrefs.GetInt("idxinLevel"));
        Assert.Equal(10, DataManager.Instance.GoldCnt);
    }

    // Solo, then Next, from 1_1 through 7_30: every page of every chapter loads and is solved.
    [Fact]
    public void EveryPageOfEveryChapterLoadsAndItsSolutionEndsIt()
    {
        var mc = Open();
        for (int level = 1; level <= mc.MaxLevel; level++)
            for (int page = 1; page <= 30; page++)
            {
                // The label must read "level - page" before each solve. After GameEnd, the 2.3 s
                // wait, NextBtn and 0.9 s load the next page, for MaxLevel chapters of 30 pages
                // each.
                Assert.Equal(level + " - " + page, mc.levelText.text);
                Assert.True(mc.DisplaySolo());
                while (!mc.GameEnd) Engine.Frame();
                Play.Run("wait 2.3", "click NextBtn", "wait 0.9");
            }
        // Passing the final page stores "complete" as 1.
        Assert.Equal(1, PlayerPrefs.GetInt("complete"));
    }

    [Fact]
    public void DisplaySoloTracesTheSolutionAndEndsThePage()
    {
        var mc = Open(1, 3);
        Play.Run("click SoloBtn", "wait 3");
        // Page 1 - 3 has eighteen tiles, so the solo path reads 1 to 18. Ending it raises the
        // saved index from 3 to 4.
        Assert.Equal(All(18), PathOf(mc));
        Play.Run("wait 2.5");
        Assert.True(mc.GameEnd);
        Assert.Equal(4, PlayerPrefs.GetInt("idxinLevel"));
    }

    [Fact]
    public void ChapterSelectLocksLaterChaptersAndPlaysAChosenPage()
    {
        var mc = Open();
        SimpleSingleton<GlobalManager>.Instance.level = 2;
        SimpleSingleton<GlobalManager>.Instance.idxinLevel = 5;
        var ui = Play.Get<LevelUIControl>();
        Play.Run("click ChapterBtn");
        // With level 2 and idxinLevel 5, chapter one shows 30 / 30 and chapter two shows 4 / 30,
        // and the third item is half transparent.
        var items = Enumerable.Range(0, 20).Select(i => ui.totalLevelGrid.GetChild(i).GetComponent<LevelItem>()).ToArray();
        Assert.All(items, i => Assert.True(i.gameObject.activeSelf));
        Assert.Equal("30 / 30", items[0].progressText.text);
        Assert.Equal("4 / 30", items[1].progressText.text);
        Assert.Equal(0.5f, items[2].cg.alpha);
        var box = Play.Get<CommonHintDlg>();
        // Index 2 (the third chapter) and index 7 give two different hint texts, and neither opens
        // the page list.
        Pointer.Click(items[2].gameObject);
        Assert.Equal("等级不足!", box.hintText.text);
        Pointer.Click(items[7].gameObject);
        Assert.Equal("暂未开放!", box.hintText.text);
        Pointer.Click(items[0].gameObject);
        Assert.True(ui.secondLevelTran.gameObject.activeSelf);
        var page3 = ui.secondLevelGrid.GetChild(2).GetComponent<SingleLevelItem>();
        // Page thumbnails are named "chapter_page"; the third page of chapter one is "1_3".
        Assert.Equal("1_3", page3.img.sprite.name);
        Play.Run("click BackSecondBtn");
        Assert.True(ui.totalLevelTran.gameObject.activeSelf);
        Pointer.Click(items[0].gameObject);
        Pointer.Click(page3.gameObject);
        Play.Run("wait 1");
        // Choosing a page loads it, hides the chapter UI and turns tracing on without StartBtn.
        Assert.Equal("1 - 3", mc.levelText.text);
        Assert.Equal(0, ui.cg.alpha);
        Assert.True(mc.mapping);
    }

    [Fact]
    public void SettlementPaysOrBlocksNextAndShowsTheAllClearedPanel()
    {
        Open(7, 30);
        var st = Play.Get<UI_FillSettlement>();
        // On page 7 - 30, Refresh(true) leaves 20 gold and shows throuthCG, while Refresh(false)
        // stops NextBtn from taking clicks.
        st.Refresh(true);
        Assert.Equal(20, DataManager.Instance.GoldCnt);
        Assert.Equal(1, st.throuthCG.alpha);
        st.Refresh(false);
        Assert.False(st.NextBtn.blocksRaycasts);
        // With the index at 29, NextBtn is shown and clickable again.
        SimpleSingleton<GlobalManager>.Instance.idxinLevel = 29;
        st.Refresh(true);
        Assert.Equal(1, st.NextBtn.alpha);
        Assert.True(st.NextBtn.blocksRaycasts && st.normalCG.blocksRaycasts);
        SimpleSingleton<GlobalManager>.Instance.idxinLevel = 30;
        Play.Run("click SettleCloseBtn");
        Assert.Equal(0, st.GetComponent<CanvasGroup>().alpha);
        st.GoToNext();
        Assert.Equal(1, PlayerPrefs.GetInt("complete"));
        // GoToMain reloads MainCity, which brings a new settlement instance.
        st.GoToMain();
        Play.Run("wait 1");
        Assert.Equal("MainCity", SceneManager.GetActiveScene().name);
        Assert.NotSame(st, Play.Get<UI_FillSettlement>());
    }

    [Fact]
    public void LookAdsPopPaysOnlyForAWatchedVideo()
    {
        Open();
        Play.Run("click FreeCoinBtn");
        var pop = Play.Get<LookAdsPop>();
        var cg = pop.adsBtn.GetComponent<CanvasGroup>();
        // Before a video has loaded, the ad button is at half alpha and not interactable. It is
        // only checked again after the pop is reopened.
        Assert.Equal(0.5f, cg.alpha);
        Assert.False(cg.interactable);
        MonoSingleton<AdsManager>.Instance.videoLoaded = true;
        Play.Run("click FreeCoinBtn");
        Assert.True(cg.interactable);
        Play.Run("click AdsBtn", "wait 2");
        Assert.False(pop.gameObject.activeSelf);
        // Watching the video pays 100 gold and closes the pop.
        Assert.Equal(100, DataManager.Instance.GoldCnt);
    }

    [Fact]
    public void ScreenshotKeyWritesAPng()
    {
        Open();
        Play.Run("key A", "wait 0.1");
        // Key A saves the screen as 1.png under Application.dataPath.
        Assert.True(File.Exists(Path.Combine(Application.dataPath, "1.png")));
    }

    [Fact]
    public void PathStartsOnlyOnStateOneAndGrowsOnlyToNeighbours()
    {
        var mc = Open();
        // The drag over 2 comes before any path exists, so it is ignored. The path starts at 1,
        // and then 3 and 5 are refused, leaving {1}.
        Trace(2, 1, 3, 5);
        Assert.Equal(new[] { 1 }, PathOf(mc));
        // The path survives the release, so a new stroke over 2 then 3 extends it to {1, 2, 3}.
        Trace(2, 3);
        Assert.Equal(new[] { 1, 2, 3 }, PathOf(mc));
    }

    [Fact]
    public void TouchingAPathTileCutsBackAndAPartialReleaseKeepsThePage()
    {
        var mc = Open();
        // Dragging back onto tile 2 cuts the path from 1 to 5 down to {1, 2} and hides tile 3's
        // highlight.
        Trace(1, 2, 3, 4, 5, 2);
        Assert.Equal(new[] { 1, 2 }, PathOf(mc));
        Assert.False(Tile(3).hRTran.gameObject.activeSelf);
        // After releasing a partial path, the page does not end and the saved index stays 1.
        Play.Run("wait 3");
        Assert.False(mc.GameEnd);
        Assert.Equal(1, PlayerPrefs.GetInt("idxinLevel"));
    }

    [Fact]
    public void ReplayingAnEarlierPageDoesNotMoveProgressBack()
    {
        var mc = Open(1, 3);
        // Loads page 1 - 1 while the saved index is 3; finishing it leaves the index at 3.
        mc.GenerateMap(1, 1);
        Play.Run("wait 1");
        Trace(All(9));
        Play.Run("wait 3");
        Assert.True(mc.GameEnd);
        Assert.Equal(3, PlayerPrefs.GetInt("idxinLevel"));
    }

    [Fact]
    public void PassingTheLastPageSavesCompleteAndShowsTheHint()
    {
        var mc = Open(7, 30);
        mc.DisplaySolo();
        Play.Run("wait 7");
        Assert.Equal(1, PlayerPrefs.GetInt("complete"));
        // Passing page 7 - 30 shows the hint. NextBtn then leaves the label on 7 - 30.
        Assert.True(Play.Get<HintControl>().hintObj.activeSelf);
        Play.Run("click NextBtn", "wait 1");
        Assert.Equal("7 - 30", mc.levelText.text);
    }
}
