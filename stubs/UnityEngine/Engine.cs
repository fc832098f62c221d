// Stand-in for the Unity engine's player loop: keeps the scene's objects, calls the messages Unity
// calls by name (Awake, Start, Update, OnDestroy), runs coroutines and Invoke, and copies objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string name;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, endOfFrame;
        internal int resumeFrame;
        internal float resumeTime;
        internal Coroutine waitFor;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public static partial class Engine
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal static bool assetMode, inFrame, inEndOfFrame;
        static int deferAwake;
        static List<Component> pendingAwake = new List<Component>();
        static List<Coroutine> routines = new List<Coroutine>();
        internal static List<Pending> invokes = new List<Pending>();
        static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal class Pending
        {
            public MonoBehaviour owner; public string method; public float time;
            public Pending(MonoBehaviour owner, string method, float time) { this.owner = owner; this.method = method; this.time = time; }
        }

        public static IReadOnlyList<GameObject> Objects => all.Where(g => !g.destroyed).ToList();

        /// <summary>
        /// Only whole names match here, whereas Unity's GameObject.Find also treats a name
        /// containing '/' as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => all.LastOrDefault(g => !g.destroyed && g.activeInHierarchy && g.name == name);

        static partial void StepPhysics(float dt);

        public static void Frame(float dt = 1f / 60f)
        {
            inFrame = true;
            Time.deltaTime = dt;
            Time.time += dt;
            Time.frameCount++;
            StepPhysics(dt);
            var behaviours = Live().ToList();
            foreach (var b in behaviours.Where(b => !b.started))
            {
                if (b.destroyed || !b.isActiveAndEnabled) continue;
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in behaviours.Where(b => b.started))
                if (!b.destroyed && b.isActiveAndEnabled) Call(b, "Update");
            foreach (var r in routines.ToList())
            {
                if (r.done || r.endOfFrame || r.resumeFrame > Time.frameCount || Time.time < r.resumeTime - 1e-4f) continue;
                if (r.waitFor != null && !r.waitFor.done) continue;
                Step(r);
            }
            foreach (var p in invokes.Where(p => p.time <= Time.time + 1e-4f).ToList())
            {
                invokes.Remove(p);
                if (p.owner != null) Call(p.owner, p.method);
            }
            inEndOfFrame = true;
            foreach (var r in routines.Where(r => r.endOfFrame && r.resumeFrame <= Time.frameCount).ToList())
                if (!r.done) { r.endOfFrame = false; Step(r); }
            inEndOfFrame = false;
            routines.RemoveAll(r => r.done);
            inFrame = false;
            SceneManager.EndOfFrame();
            Input.EndOfFrame();
        }

        public static void Wait(float seconds)
        {
            for (int i = Mathf.RoundToInt(seconds * 60); i > 0; i--) Frame();
        }

        public static void Reset()
        {
            foreach (var g in all.ToList()) Destroy(g);
            all.Clear();
            routines.Clear();
            invokes.Clear();
            Resources.Clear();
            SceneManager.Clear();
            Input.EndOfFrame();
        }

        static IEnumerable<Behaviour> Live() =>
            all.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components).OfType<Behaviour>();

        static MethodInfo Method(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc);
            return methods[(type, name, argc)] = m;
        }

        // Calls a message by name, public or private, when the component has it.
        public static object Call(Component c, string name, params object[] args)
        {
            var m = Method(c.GetType(), name, args.Length);
            if (m == null) return null;
            try { return m.Invoke(c, args); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        // Sends a message to every enabled behaviour on the object.
        public static void Send(GameObject go, string name, params object[] args)
        {
            foreach (var b in go.components.OfType<Behaviour>().ToList())
                if (!b.destroyed && b.enabled) Call(b, name, args);
        }

        internal static void Added(Component c)
        {
            if (c.gameObject.asset) return;
            if (deferAwake > 0) pendingAwake.Add(c);
            else if (c.gameObject.activeInHierarchy) Awake(c);
        }

        static void Awake(Component c)
        {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            Call(c, "Awake");
        }

        internal static void AwakeTree(GameObject go)
        {
            if (go.asset || deferAwake > 0) return;
            foreach (var t in go.transform.Tree().ToList())
                if (t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject.components.ToList()) Awake(c);
        }

        // Builds objects with Awake held back until all of them have their values, as a scene load does.
        public static void Build(Action build)
        {
            deferAwake++;
            try { build(); }
            finally { deferAwake--; }
            if (deferAwake > 0) return;
            var list = pendingAwake.ToList();
            pendingAwake.Clear();
            foreach (var c in list)
                if (c.gameObject.activeInHierarchy) Awake(c);
        }

        public static GameObject BuildAsset(Func<GameObject> build)
        {
            bool old = assetMode;
            assetMode = true;
            try { return build(); }
            finally { assetMode = old; }
        }

        /// <summary>
        /// Destruction here takes effect within the call: OnDestroy runs and the object leaves the
        /// scene at once. Unity's Object.Destroy defers this until the end of the current frame.
        /// </summary>
        internal static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is Component c)
            {
                if (c is Transform) { Destroy(c.gameObject); return; }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                if (c.awoken) Call(c, "OnDestroy");
                return;
            }
            if (!(obj is GameObject go)) { obj.destroyed = true; return; }
            foreach (var t in go.transform.Tree().Reverse().ToList())
            {
                var g = t.gameObject;
                g.destroyed = true;
                foreach (var comp in g.components.ToList())
                {
                    comp.destroyed = true;
                    if (comp.awoken) Call(comp, "OnDestroy");
                }
                all.Remove(g);
            }
            go.transform.parent?.children.Remove(go.transform);
            StopRoutines(r => r.owner == null);
            invokes.RemoveAll(p => p.owner == null);
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator e, string name)
        {
            var r = new Coroutine { owner = owner, name = name };
            r.stack.Push(e);
            routines.Add(r);
            Step(r);
            return r;
        }

        internal static void StopRoutines(Predicate<Coroutine> match)
        {
            foreach (var r in routines.Where(r => match(r))) r.done = true;
        }

        static void Step(Coroutine r)
        {
            if (r.owner == null || !r.owner.gameObject.activeInHierarchy) { r.done = true; return; }
            r.waitFor = null;
            while (r.stack.Count > 0)
            {
                var top = r.stack.Peek();
                if (!top.MoveNext()) { r.stack.Pop(); continue; }
                switch (top.Current)
                {
                    case WaitForSeconds w: r.resumeTime = Time.time + w.seconds; r.resumeFrame = Time.frameCount + 1; return;
                    case WaitForEndOfFrame _: r.endOfFrame = true; r.resumeFrame = Time.frameCount + (inEndOfFrame ? 1 : 0); return;
                    case IEnumerator nested: r.stack.Push(nested); continue;
                    case Coroutine other: r.waitFor = other; r.resumeFrame = Time.frameCount; return;
                    default: r.resumeTime = 0; r.resumeFrame = Time.frameCount + 1; return;
                }
            }
            r.done = true;
        }

        // A copy of an object and its children; references inside the copy point into the copy.
        internal static Object Instantiate(Object original, Transform parent, bool worldSpace)
        {
            var src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = null;
            Build(() =>
            {
                bool old = assetMode;
                assetMode = false;
                copy = Clone(src, map);
                copy.name = src.name + "(Clone)";
                foreach (var pair in map.ToList()) CopyFields(pair.Key, pair.Value, map);
                assetMode = old;
                if (parent != null) copy.transform.SetParent(parent, worldSpace);
            });
            return original is GameObject ? copy : map[original];
        }

        static GameObject Clone(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform.GetType() == typeof(RectTransform) ? new[] { typeof(RectTransform) } : new Type[0]);
            go.SetActiveSilently(src.activeSelf);
            go.tag = src.tag;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(n);
                pendingAwake.Add(n);
                map[c] = n;
            }
            foreach (var child in src.transform.children)
                Clone(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            if (!(from is Component)) return;
            bool stub = from.GetType().Namespace?.StartsWith("UnityEngine") == true;
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.GetCustomAttribute<NonSerializedAttribute>() != null || typeof(Delegate).IsAssignableFrom(f.FieldType) || typeof(IDictionary).IsAssignableFrom(f.FieldType)) continue;
                    if (!stub && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
            if (v is Events.UnityEvent e)
            {
                var ne = (Events.UnityEvent)Activator.CreateInstance(v.GetType());
                foreach (var p in e.persistent) ne.persistent.Add(((Component)Remap(p.target, map), p.method, p.args));
                return ne;
            }
            if (v is Array a)
            {
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in l) nl.Add(Remap(x, map));
                return nl;
            }
            // Any other reference, such as an instance of a plain serializable class, is shared
            // between the original and the copy. Unity's Instantiate instead gives the copy its
            // own copy of such serialized data.
            return v;
        }
    }
}
