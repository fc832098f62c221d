// The host does the engine's part: it builds, in code, the objects that each scene and prefab holds
// (only what the scripts use), registers them with the stand-in engine, runs frames and takes commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Pointer = UnityEngine.EventSystems.Pointer;

public static partial class Host
{
    /// <summary>
    /// Each of these is implemented in another part of Host. A partial void with no implementation
    /// would leave its call in Boot doing nothing.
    /// </summary>
    static partial void RegisterMerge();
    static partial void RegisterPath();
    static partial void RegisterSong();

    // A fresh start: empty engine, the data folder for saves, every plain singleton new, then Preload.
    public static void Boot(string dataDir)
    {
        // The order matters: the engine is cleared, saves get a folder, singletons are cleared,
        // builders are registered, and only then is Preload loaded.
        Engine.Reset();
        // A relative folder is resolved against the working directory. CreateDirectory does
        // nothing if the folder already exists.
        Application.dataPath = Path.GetFullPath(dataDir);
        Directory.CreateDirectory(Application.dataPath);
        // For every type whose direct base is a SimpleSingleton<T>, this clears that closed base's
        // private static _instance. That way no object from an earlier Boot is seen. Types
        // deriving further down are not matched.
        foreach (var t in typeof(SimpleSingleton<>).Assembly.GetTypes())
            if (t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(SimpleSingleton<>))
                t.BaseType.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        SceneManager.Register("Preload", () => Go("Preload", null, typeof(PreloadControl)));
        SceneManager.Register("HexCity", BuildHexCity);
        Resources.Register("Screens/Rescue", () => Canvas("Rescue"));
        Resources.Register("Screens/GameOver", BuildGameOver);
        RegisterMerge();
        RegisterPath();
        RegisterSong();
        // Preload loads last, after every builder it might ask for has been registered.
        SceneManager.LoadScene("Preload");
    }

    // Runs one command; false on quit.
    public static bool Run(string line)
    {
        // Empty parts are dropped, so extra spaces are harmless and a blank line does nothing and
        // keeps the loop going.
        var p = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (p.Length == 0) return true;
        // The parse uses the invariant culture, so "0.5" reads the same under any locale. An index
        // past the given arguments throws.
        float F(int i) => float.Parse(p[i], CultureInfo.InvariantCulture);
        switch (p[0])
        {
            case "quit": return false;
            // Each command that changes state is followed by one Engine.Frame, so its effects are
            // in place before the next line is read.
            case "scene": SceneManager.LoadScene(p[1]); Engine.Frame(); break;
            case "wait": Engine.Wait(F(1)); break;
            // The key is given by its KeyCode name. For example, "key Space".
            case "key": Input.PressKey(Enum.Parse<KeyCode>(p[1])); Engine.Frame(); break;
            case "show": Show(); break;
            // The target is an object name or "#" plus an instance id. Drag also takes x and y, as
            // in "drag #42 0 -200".
            case "down": case "up": case "drag": case "click":
                var go = Target(p[1]);
                if (go == null) { Console.WriteLine("no active object " + p[1]); break; }
                if (p[0] == "down") Pointer.Down(go);
                else if (p[0] == "up") Pointer.Up(go);
                else if (p[0] == "click") Pointer.Click(go);
                else Pointer.Drag(go, new Vector2(F(2), F(3)));
                Engine.Frame();
                break;
            default: Console.WriteLine("unknown command " + p[0]); break;
        }
        return true;
    }

    /// <summary>
    /// Ids are matched against active objects only. A name goes to Engine.Find.
    /// </summary>
    static GameObject Target(string key) => key.StartsWith("#")
        ? Engine.Objects.FirstOrDefault(g => g.activeInHierarchy && "#" + g.GetInstanceID() == key)
        : Engine.Find(key);

    /// <summary>
    /// Each line reads "#id name", then the text in quotes if there is a Text, then "a=" and the
    /// alpha to two decimals if there is a CanvasGroup. It ends with the world position to one
    /// decimal.
    /// </summary>
    static void Show()
    {
        foreach (var g in Engine.Objects.Where(g => g.activeInHierarchy))
        {
            var text = g.GetComponent<Text>();
            var cg = g.GetComponent<CanvasGroup>();
            var pos = g.transform.position;
            Console.WriteLine($"#{g.GetInstanceID()} {g.name}" + (text != null ? $" \"{text.text}\"" : "") +
                (cg != null ? $" a={cg.alpha:0.##}" : "") + $" ({pos.x:0.#}, {pos.y:0.#}, {pos.z:0.#})");
        }
    }

    public static GameObject Go(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        // Passing false to SetParent keeps the local values the builders set afterwards. A null
        // parent leaves the object at the top level.
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// With the defaults, a UI object is 100x100 at its parent's origin.
    /// </summary>
    public static GameObject UI(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 100)
    {
        var go = Go(name, parent, typeof(RectTransform));
        var rt = (RectTransform)go.transform;
        rt.anchoredPosition = new Vector2(x, y);
        rt.sizeDelta = new Vector2(w, h);
        return go;
    }

    // A UI root at the screen's centre, so UI positions in the world are screen pixels.
    public static GameObject Canvas(string name)
    {
        // For example, a 720x1280 screen puts the root at (360, 640), sized 720x1280.
        var go = UI(name, null, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height);
        go.AddComponent<Canvas>();
        return go;
    }

    public static Text Text(string name, Transform parent, string text = "", float x = 0, float y = 0)
    {
        // Every text is 200x60, whatever it holds.
        var t = UI(name, parent, x, y, 200, 60).AddComponent<Text>();
        t.text = text;
        return t;
    }

    // A button wired to target's method, as a scene wires it.
    public static Button Button(string name, Transform parent, Component target, string method, float x = 0, float y = 0, params object[] args)
    {
        var go = UI(name, parent, x, y, 160, 80);
        go.AddComponent<Image>();
        var b = go.AddComponent<Button>();
        b.onClick.AddPersistentListener(target, method, args);
        return b;
    }

    public static CanvasGroup Group(GameObject go, float alpha = 1)
    {
        var cg = go.AddComponent<CanvasGroup>();
        cg.alpha = alpha;
        // blocksRaycasts follows alpha only here, when the group is built. Later changes to alpha
        // do not update it.
        cg.blocksRaycasts = alpha > 0;
        return cg;
    }

    /// <summary>
    /// The controllers are top-level objects. The UI lives under its own Canvas, and StackManager
    /// puts its screens under that canvas.
    /// </summary>
    static void BuildHexCity()
    {
        var canvas = Canvas("Canvas").transform;
        Go("GameController", null, typeof(GameController));
        Go("ScoreManager", null, typeof(ScoreManager));
        var gamePlay = Go("GamePlay", null, typeof(GamePlay), typeof(TimeSlider));
        // GamePlay's timeSlider is the TimeSlider on the same object.
        gamePlay.GetComponent<GamePlay>().timeSlider = gamePlay.GetComponent<TimeSlider>();
        Go("StackManager", null, typeof(StackManager)).GetComponent<StackManager>().screenParent = canvas;

        var ui = Go("GamePlayUI", canvas, typeof(RectTransform), typeof(GamePlayUI)).GetComponent<GamePlayUI>();
        var alert = UI("Alert", canvas, 0, 0, 600, 200);
        Text("AlertText", alert.transform, "没有可以放置的位置了!");
        alert.SetActive(false);
        // alertWindow is a private instance field, so it is set through reflection.
        typeof(GamePlayUI).GetField("alertWindow", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ui, alert);
        ui.boardTran = (RectTransform)UI("Board", canvas, 0, 0, 700, 700).transform;
        var menu = UI("Menu", canvas, 0, 0, 600, 800);
        ui.menuTran = (RectTransform)menu.transform;
        ui.menucg = Group(menu, 0);
        // The menu starts both inactive and at alpha 0. Its close button has its own alpha 0
        // group, which GamePlayUI keeps as closecg.
        menu.SetActive(false);
        Button("ResetBtn", menu.transform, ui, "OnResetButtonPressed", 0, 100);
        var close = Button("CloseBtn", menu.transform, ui, "OnCloseButtonPressed", 250, 350);
        ui.closecg = Group(close.gameObject, 0);
        ui.btnTran = UI("Buttons", canvas, 0, 560, 720, 120).transform;
        Button("PauseBtn", ui.btnTran, ui, "OnPauseButtonPressed", -280, 0);
        Button("ResetGameBtn", ui.btnTran, ui, "OnResetGame", 0, 0);
        Button("MenuBtn", ui.btnTran, ui, "DisplayBoard", 280, 0, false);
        ui.leftTouch = UI("LeftTouch", canvas, -300, 0, 120, 400);
        ui.coin = UI("Coin", canvas, 200, 560, 60, 60).transform;
        ui.coin.gameObject.AddComponent<Image>();
        ui.coinText = Text("CoinText", canvas, "0", 290, 560);
        ui.debugText = Text("DebugText", canvas, "", 0, -600);
        // coinPrefab is an inactive 60x60 template under the canvas.
        ui.coinPrefab = UI("CoinFly", canvas, 0, 0, 60, 60);
        ui.coinPrefab.AddComponent<Image>();
        ui.coinPrefab.SetActive(false);
    }

    /// <summary>
    /// GameOver gets its own Canvas root, with its score and reward texts at y 100 and 0.
    /// </summary>
    static GameObject BuildGameOver()
    {
        var go = Canvas("GameOver");
        var over = go.AddComponent<GameOver>();
        over.scoreText = Text("ScoreText", go.transform, "", 0, 100);
        over.rewardText = Text("RewardText", go.transform, "", 0, 0);
        return go;
    }
}
