// Stand-in for the Unity engine's runtime services: Time, Screen, Input, Application, Debug,
// PlayerPrefs (a JSON file in the data folder), JsonUtility, Resources and SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Fixed at 1/60 s unless the host assigns it, where Unity's is read-only and measured for
        /// each frame.
        /// </summary>
        public static float deltaTime = 1f / 60f;
        public static float time;
        public static int frameCount;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 720 by 1280 screen, where Unity reports the real window size.
        /// </summary>
        public static int width = 720;
        public static int height = 1280;
    }

    public enum KeyCode { None, A, B, C, Escape, Space, Return }

    public static class Input
    {
        static HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static bool multiTouchEnabled = true;
        internal static bool pressed;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>
        /// The button number is ignored, so every mouse button reads the same flag, where Unity
        /// tracks each button apart.
        /// </summary>
        public static bool GetMouseButton(int button) => pressed;
        // The key reads as down until the end of the next frame.
        public static void PressKey(KeyCode key) => down.Add(key);
        internal static void EndOfFrame() => down.Clear();
    }

    public static class Application
    {
        public static string dataPath = Path.GetFullPath("data");
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static Dictionary<string, string> Values
        {
            get
            {
                var file = Path.Combine(Application.dataPath, "PlayerPrefs.json");
                if (loadedFrom != file)
                {
                    loadedFrom = file;
                    values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Application.dataPath);
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(values));
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? int.Parse(v) : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value.ToString());
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) => Set(key, value);
        public static bool HasKey(string key) => Values.ContainsKey(key);
    }

    public static class JsonUtility
    {
        // Public fields, as Unity reads them; objects are made without running a constructor.
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers =
                {
                    ti =>
                    {
                        if (ti.Kind == JsonTypeInfoKind.Object && !ti.Type.IsValueType && ti.Type.GetConstructor(Type.EmptyTypes) == null)
                            ti.CreateObject = () => RuntimeHelpers.GetUninitializedObject(ti.Type);
                    }
                }
            }
        };
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        static Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
        static Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        // The host registers the prefabs that the game loads by path; each is built once, as a template.
        public static void Register(string path, Func<GameObject> build) => prefabs[path] = build;

        internal static void Clear() => loaded.Clear();

        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out var o)) return o;
            if (prefabs.TryGetValue(path, out var build))
            {
                o = Engine.BuildAsset(build);
                o.name = Path.GetFileName(path);
                return loaded[path] = o;
            }
            var file = new[] { ".json", ".txt", ".csv", ".bytes", ".png", ".wav" }.Select(e => Path.Combine(Root, path + e)).FirstOrDefault(File.Exists);
            if (file == null) return null;
            var data = File.ReadAllBytes(file);
            switch (Path.GetExtension(file))
            {
                case ".png": o = Texture2D.FromPng(data); break;
                case ".wav": o = AudioClip.FromWav(data); break;
                default: o = new TextAsset { text = System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF') }; break;
            }
            o.name = Path.GetFileName(path);
            return loaded[path] = o;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            var o = Load(path);
            return systemTypeInstance.IsInstanceOfType(o) ? o : null;
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        /// <summary>
        /// Nothing is freed and the operation is done at once, where Unity unloads unused assets
        /// over time.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool allowSceneActivation = true;
        public bool isDone;
        internal string scene;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string active;
        static List<AsyncOperation> loads = new List<AsyncOperation>();

        // The host registers how each scene is built.
        public static void Register(string name, Action build) => scenes[name] = build;

        public static Scene GetActiveScene() => new Scene { name = active };

        public static void LoadScene(string sceneName)
        {
            var op = new AsyncOperation { scene = sceneName };
            if (Engine.inFrame) loads.Add(op);
            else Load(op);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation { scene = sceneName };
            loads.Add(op);
            return op;
        }

        internal static void Clear()
        {
            loads.Clear();
            active = null;
        }

        internal static void EndOfFrame()
        {
            var op = loads.FirstOrDefault(o => o.allowSceneActivation);
            if (op != null) Load(op);
        }

        // Destroys what is not kept, then builds the scene.
        static void Load(AsyncOperation op)
        {
            loads.Clear();
            foreach (var g in Engine.all.Where(g => g.transform.parent == null && !g.kept).ToList()) Object.Destroy(g);
            active = op.scene;
            // A scene name that was never registered throws KeyNotFoundException here, where Unity
            // logs an error and loads nothing.
            Engine.Build(scenes[op.scene]);
            op.isDone = true;
        }
    }
}
