// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        internal bool destroyed;
        string _name;
        public virtual string name { get => _name; set => _name = value; }
        public int GetInstanceID() => id;

        // Unity's null: a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override int GetHashCode() => id;
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Instantiate(original, null, true);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Instantiate(original, parent, false);
        public static void Destroy(Object obj) => Engine.Destroy(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // The root of the object's hierarchy is kept even when a child is given, whereas Unity
            // applies DontDestroyOnLoad only to root objects and only logs a warning for a child.
            go.transform.root.gameObject.kept = true;
        }
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.all.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public sealed partial class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool asset, kept;
        bool _activeSelf = true;
        /// <summary>
        /// Any string can be stored here, whereas Unity throws when tag is set to a tag the project
        /// does not define.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            asset = Engine.assetMode;
            if (!asset) Engine.all.Add(this);
            Attach(Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
            foreach (var t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool active { get => activeInHierarchy; set => SetActive(value); }
        public bool CompareTag(string _tag) => tag == _tag;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            if (value) Engine.AwakeTree(this);
            else Engine.StopRoutines(r => r.owner != null && !r.owner.gameObject.activeInHierarchy);
        }

        internal void SetActiveSilently(bool value) { _activeSelf = value; }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Engine.Added(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
    }

    public partial class Component : Object
    {
        [NonSerialized] internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field, so turning it on or off calls nothing, whereas setting enabled in Unity
        /// calls OnEnable or OnDisable.
        /// </summary>
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) =>
            Engine.StartRoutine(this, (IEnumerator)Engine.Call(this, methodName), methodName);
        public void StopCoroutine(string methodName) => Engine.StopRoutines(r => r.owner == this && r.name == methodName);
        public void StopAllCoroutines() => Engine.StopRoutines(r => r.owner == this);
        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Pending(this, methodName, Time.time + time));
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(p => p.owner == this && p.method == methodName);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
}
