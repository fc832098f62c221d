/*
 * Integration tests for the merge game scene, where a spawned block is dragged sideways, flicked
 * forward, and merged with a touching block of equal value into one of double value. Blocks come
 * from the Unit pool of GameObjPool2. Their value is read back through the name of their main
 * texture, and the helpers place extra blocks directly to shape a round. Further tests cover lane
 * limits on dragging, game over with and without a revive video, restart and home buttons, and
 * screenshot keys that write a PNG.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MergeTests
{
    static GameControl StartMerge(int best = 0)
    {
        Play.Boot();
        // The best score is saved before the scene loads, and the 0.5 s wait lets the first block
        // spawn.
        PlayerPrefs.SetInt("bestScore", best);
        Play.Run("scene MergeScene", "wait 0.5");
        return Play.Get<GameControl>();
    }

    static List<GameObject> Units => SimpleSingleton<GameObjPool2>.Instance.GetUsingListByName("Unit");

    /// <summary>
    /// The texture's name is the text that these tests compare with the block's value, such as "2"
    /// or "4".
    /// </summary>
    static string Skin(GameObject unit) => unit.GetComponent<MeshRenderer>().materials[0].GetTexture("_MainTex").name;

    /// <summary>
    /// A press and release with no drag in between flicks the block straight ahead.
    /// </summary>
    static void Flick(float wait) => Play.Run("down TouchPanel", "up TouchPanel", "wait " + wait);

    // A block of another value placed in the lane, so a flicked block stops nearer than 3.6. Values up to 4
    // keep every spawn at 2.
    static GameObject Block(float x, float z, int value)
    {
        var go = SimpleSingleton<GameObjPool2>.Instance.New("Unit", Play.Find("Units").transform);
        go.transform.position = new Vector3(x, 0.5f, z);
        go.GetComponent<Unit>().SetData(value);
        return go;
    }

    static void EndRound()
    {
        // A 4 at z 4 stands in front of the spawn point at z 1.5; with a different value it cannot
        // merge, so the flicked 2 stops short and the game ends, as the game-over tests check.
        Block(0, 4f, 4);
        Flick(1.2f);
    }

    [Fact]
    public void ARoundSpawnsDragsFlicksAndSpawnsAgain()
    {
        StartMerge();
        var unit = Units.Single();
        Assert.Equal(new Vector3(0, 0.5f, 1.5f), unit.transform.position);
        Assert.Equal(Vector3.one, unit.transform.localScale);
        // The aiming line is stretched to 9 along y.
        Assert.Equal(9f, Play.Find("VirtualLine").transform.localScale.y, 3);
        Assert.Equal("2", Skin(unit));

        Play.Run("down TouchPanel", "drag TouchPanel 50 0");
        // 50 pixels of drag move the block 0.6, that is 0.012 units per pixel.
        Assert.Equal(0.6f, unit.transform.position.x, 3);
        Play.Run("up TouchPanel");
        Assert.Contains("play BoxShot2", Play.Out.ToString());
        Assert.Null(Play.Find("Guide"));
        Assert.True(unit.GetComponent<Rigidbody>().velocity.z > 0);
        Play.Run("wait 0.1");
        // The next block spawns between 0.1 s and 0.3 s after the flick; the first one comes to
        // rest at z 9.5.
        Assert.Single(Units);
        Play.Run("wait 0.2");
        Assert.Equal(2, Units.Count);
        Assert.Equal("2", Skin(Units[1]));
        Play.Run("wait 1");
        Assert.Equal(9.5f, unit.transform.position.z, 2);
        Assert.False(Play.Get<GameControl>().isGameOver);
    }

    [Fact]
    public void EqualBlocksThatTouchMergeIntoOneOfDoubleValue()
    {
        StartMerge();
        Flick(1.2f);
        // The first flick sends a 2 to the far end, and the second 2 is pressed and released
        // toward it. The 120 frames, 2 s at the fixed 1/60 s step, cover the hit and the landing.
        Play.Run("down TouchPanel", "up TouchPanel");
        float top = 0;
        for (int i = 0; i < 120; i++)
        {
            Engine.Frame();
            top = Mathf.Max(top, Units.Max(u => u.transform.position.y));
        }
        Assert.Equal(2, Units.Count);
        var merged = Units.First(u => u.transform.position.z > 5);
        Assert.Equal("4", Skin(merged));
        Assert.Equal(4, Play.Get<UIControl2>().score);
        Assert.Equal("4", Play.Find("Score").GetComponent<Text>().text);
        Assert.Matches("play Rising Combo Hit 0[1-5]", Play.Out.ToString());
        // The merged-away block goes back to the pool, so one object waits there.
        Assert.Single(SimpleSingleton<GameObjPool2>.Instance.poolDic["Unit"]);
        Assert.True(top > 0.8f);
        // The merged block jumps above 0.8 and comes back down to rest at 0.5.
        Assert.Equal(0.5f, merged.transform.position.y, 3);
    }
    [Fact]
    public void AMergedBlockLandingOnAnEqualNeighbourMergesAgain()
    {
        StartMerge();
        Block(0, 9.5f, 4);
        Flick(1.2f);
        Flick(2f);
        // Two 2s merge into a 4 (score 4), which lands against the placed 4 and merges into an 8
        // (score 4 + 8 = 12).
        Assert.Equal(4 + 8, Play.Get<UIControl2>().score);
        Assert.Contains(Units, u => Skin(u) == "8");
    }

    [Fact]
    public void BlocksThatPartBeforeTheMergeDoNotMerge()
    {
        StartMerge();
        var a = Block(-1, 8f, 2);
        var b = Block(0, 8f, 2);
        // Blocks a and b start 1 apart, touching. a is invalid for the first frame, b is moved to
        // x 1.5 by the second, and only then is a valid again, so the pair never merges and the
        // score stays 0.
        a.GetComponent<Unit>().isVaild = false;
        Engine.Frame();
        b.transform.position = new Vector3(1.5f, 0.5f, 8f);
        Engine.Frame();
        a.GetComponent<Unit>().isVaild = true;
        Play.Run("wait 0.2");
        Assert.True(a.activeSelf && b.activeSelf);
        Assert.Equal(0, Play.Get<UIControl2>().score);
    }

    [Fact]
    public void ADragStepThatWouldLeaveTheLaneIsDroppedWhole()
    {
        StartMerge();
        var unit = Units.Single();
        // 150 pixels move the block to 1.8 (150 · 0.012); the next 50 would reach 2.4, so that
        // step is dropped whole.
        Play.Run("down TouchPanel", "drag TouchPanel 150 0", "drag TouchPanel 50 0");
        Assert.Equal(1.8f, unit.transform.position.x, 3);
        // -320 pixels would reach 1.8 - 3.84 = -2.04 and are dropped, while -300 reach exactly
        // -1.8 and are taken.
        Play.Run("drag TouchPanel -320 0");
        Assert.Equal(1.8f, unit.transform.position.x, 3);
        Play.Run("drag TouchPanel -300 0");
        Assert.Equal(-1.8f, unit.transform.position.x, 3);
    }

    [Fact]
    public void GameOverWithoutVideoShowsTheResultsAndKeepsTheBest()
    {
        var control = StartMerge(best: 100);
        EndRound();
        Assert.True(control.isRealGameOver);
        // "game is over" is printed once however the end is reached, and the screenshot texture is
        // 512 wide.
        Assert.Equal(1, Regex.Matches(Play.Out.ToString(), "game is over").Count);
        Assert.Equal(512, control.shortcutTexture.width);
        Assert.True(control.GetComponent<Animation>().isPlaying);
        Assert.Null(Play.Get<SettlementView2>());
        Play.Run("wait 0.6");

        var view = Play.Get<SettlementView2>();
        Assert.Equal("0", view.scoreText.text);
        Assert.Equal("100", view.bestText.text);
        // A score of 0 leaves the saved best of 100 untouched, and the results show both.
        Assert.Equal(100, PlayerPrefs.GetInt("bestScore"));
        Assert.Same(control.shortcutTexture, view.shortcutIcon.texture);
        Assert.Null(Play.Get<ReliveView>());

        // Again restarts in the same scene with one fresh block; a second game over followed by
        // Home leads to MainCity.
        Play.Run("click Again", "wait 0.5");
        Assert.Null(Play.Get<SettlementView2>());
        Assert.False(Play.Get<GameControl>().isGameOver);
        Assert.Single(Units);

        EndRound();
        Play.Run("wait 0.6");
        Play.Run("click Home", "wait 0.1");
        Assert.Equal("MainCity", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void GameOverWithVideoOffersARevive()
    {
        var control = StartMerge();
        // With a video loaded, the end of a round offers the revive view instead of the real game
        // over.
        MonoSingleton<AdsManager>.Instance.videoLoaded = true;
        var far = Block(1, 8f, 4);
        EndRound();
        Assert.NotNull(Play.Get<ReliveView>());
        Assert.False(control.isRealGameOver);

        Play.Run("click Watch", "wait 1");
        Assert.Null(Play.Get<ReliveView>());
        Assert.Null(Play.Get<SettlementView2>());
        Assert.False(control.isGameOver);
        // After the revive two blocks remain, one of them the block placed at x 1.
        Assert.Equal(2, Units.Count);
        Assert.Contains(far, Units);

        EndRound();
        // Refusing the revive leads to the real game over and the results view within 0.8 s.
        Play.Run("click Refuse", "wait 0.8");
        Assert.Null(Play.Get<ReliveView>());
        Assert.True(control.isRealGameOver);
        Assert.NotNull(Play.Get<SettlementView2>());
    }

    [Fact]
    public void ScreenshotKeysWriteAPngOfTheirRectangle()
    {
        StartMerge();
        var file = Path.Combine(Application.dataPath, "1.png");
        // Key A writes 512 by 512 and key C 1920 by 1080 to data/1.png, each overwriting the last.
        foreach (var (key, w, h) in new[] { ("A", 512, 512), ("C", 1920, 1080) })
        {
            Play.Run("key " + key);
            var png = File.ReadAllBytes(file);
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
            // In a PNG, width and height are big-endian at bytes 16 to 23, after the 8-byte
            // signature and the IHDR chunk's length and type.
            Assert.Equal(w, png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19]);
            Assert.Equal(h, png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23]);
        }
    }
}
