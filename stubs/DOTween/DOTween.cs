// Small working replacement of the DOTween tween library (DG.Tweening): tweens that really interpolate,
// driven each frame by a hidden, kept component of their own.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void DOSetter<T>(T pNewValue);

    public enum Ease { Unset, Linear, OutQuad, OutCubic, InExpo, OutBack }
    public enum LoopType { Restart, Yoyo }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }

    public class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool speedBased, started, complete, killed;
        internal TweenCallback onComplete;

        internal virtual void Begin() { }
        internal virtual void Apply(float k) { }
        internal virtual float Length => delay + duration * Math.Max(loops, 1);

        // Moves the tween to p seconds after it was made (its delay included).
        internal virtual void Goto(float p)
        {
            if (complete || killed || p < delay) return;
            if (!started)
            {
                started = true;
                Begin();
            }
            float local = p - delay;
            if (loops != -1 && local >= duration * loops)
            {
                Apply(Eval(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0 : 1));
                Complete();
                return;
            }
            int cycle = duration > 0 ? (int)(local / duration) : 0;
            float frac = duration > 0 ? local / duration - cycle : 1;
            Apply(Eval(loopType == LoopType.Yoyo && cycle % 2 == 1 ? 1 - frac : frac));
        }

        internal void Complete()
        {
            complete = true;
            onComplete?.Invoke();
        }

        float Eval(float k)
        {
            switch (ease)
            {
                case Ease.Linear: return k;
                case Ease.OutCubic: return 1 - (1 - k) * (1 - k) * (1 - k);
                case Ease.InExpo: return k <= 0 ? 0 : (float)Math.Pow(2, 10 * (k - 1));
                case Ease.OutBack: return 1 + 2.70158f * (k - 1) * (k - 1) * (k - 1) + 1.70158f * (k - 1) * (k - 1);
                default: return 1 - (1 - k) * (1 - k);
            }
        }
    }

    public class Tweener : Tween
    {
        internal Action begin;
        internal Action<float> apply;
        internal Func<float> distance;

        internal override void Begin()
        {
            begin?.Invoke();
            // Only DOLocalPath supplies a distance, so for any other tween a speed-based setting
            // keeps the speed value as its duration in seconds. DOTween instead divides each
            // tween's travel by the speed.
            if (speedBased && distance != null) duration = duration > 0 ? distance() / duration : 0;
        }

        internal override void Apply(float k) => apply(k);
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween, TweenCallback callback)> items = new List<(float, Tween, TweenCallback)>();
        float end, lastStart;

        public Sequence() { ease = Ease.Linear; }

        public Sequence Append(Tween t)
        {
            DOTween.Nest(t);
            lastStart = end;
            items.Add((end, t, null));
            end += t.Length;
            return this;
        }

        public Sequence Join(Tween t)
        {
            DOTween.Nest(t);
            items.Add((lastStart, t, null));
            end = Math.Max(end, lastStart + t.Length);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            end += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add((end, null, callback));
            return this;
        }

        /// <summary>
        /// Loops and ease set on a Sequence itself are not applied when it runs here, whereas
        /// DOTween repeats and eases a whole sequence.
        /// </summary>
        internal override void Goto(float p)
        {
            if (complete || killed || p < delay) return;
            float local = p - delay;
            for (int i = 0; i < items.Count; i++)
            {
                var (at, tween, callback) = items[i];
                if (local < at) continue;
                if (tween != null) tween.Goto(local - at);
                else if (callback != null)
                {
                    items[i] = (at, null, null);
                    callback();
                }
            }
            if (local >= end && items.All(x => x.tween == null || x.tween.complete || x.tween.killed)) Complete();
        }
    }

    public class TweenParams
    {
        internal bool speedBased;
        internal Ease ease = Ease.Unset;
        internal float delay;
        internal TweenCallback onComplete;

        public TweenParams SetSpeedBased(bool isSpeedBased = true) { speedBased = isSpeedBased; return this; }
        public TweenParams SetEase(Ease _ease) { ease = _ease; return this; }
        public TweenParams SetDelay(float _delay) { delay = _delay; return this; }
        public TweenParams OnComplete(TweenCallback action) { onComplete = action; return this; }
    }

    // Runs the tweens each frame.
    class DOTweenComponent : MonoBehaviour
    {
        internal List<Tween> tweens = new List<Tween>();

        void Update()
        {
            foreach (var t in tweens.ToList())
            {
                if (t.target is UnityEngine.Object o && o == null) t.killed = true;
                if (!t.killed)
                {
                    t.elapsed += Time.deltaTime;
                    t.Goto(t.elapsed);
                }
                if (t.killed || t.complete) tweens.Remove(t);
            }
        }
    }

    public static class DOTween
    {
        static DOTweenComponent runner;

        static List<Tween> Tweens
        {
            get
            {
                if (runner == null)
                {
                    var go = new GameObject("[DOTween]");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    runner = go.AddComponent<DOTweenComponent>();
                }
                return runner.tweens;
            }
        }

        internal static T Add<T>(T t) where T : Tween
        {
            Tweens.Add(t);
            return t;
        }

        internal static void Nest(Tween t) => Tweens.Remove(t);

        internal static Tweener To(object target, float duration, Action begin, Action<float> apply, Func<float> distance = null) =>
            Add(new Tweener { target = target, duration = duration, begin = begin, apply = apply, distance = distance });

        public static Sequence Sequence() => Add(new Sequence());

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration) =>
            To(null, duration, null, k => setter(startValue + (endValue - startValue) * k));

        internal static int Kill(object target, bool complete)
        {
            var list = Tweens.Where(t => t.target == target && !t.killed).ToList();
            foreach (var t in list)
            {
                if (complete) t.Goto(float.MaxValue);
                t.killed = true;
            }
            return list.Count;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }
        public static T SetAs<T>(this T t, TweenParams p) where T : Tween
        {
            t.speedBased = p.speedBased;
            if (p.ease != Ease.Unset) t.ease = p.ease;
            t.delay = p.delay;
            t.onComplete = p.onComplete;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener Vector(object target, float duration, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> end)
        {
            Vector3 from = default, to = default;
            return DOTween.To(target, duration, () => { from = get(); to = end(from); }, k => set(Vector3.LerpUnclamped(from, to, k)));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Vector(target, duration, () => target.localScale, v => target.localScale = v, _ => endValue);
        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(Vector3.one * endValue, duration);
        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            Vector(target, duration, () => target.localScale, v => target.localScale = v, f => new Vector3(f.x, endValue, f.z));
        /// <summary>
        /// snapping is ignored here and in the local-move and anchor shortcuts below, so values
        /// stay fractional, whereas in DOTween true rounds the tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Vector(target, duration, () => target.position, v => target.position = v, _ => endValue);
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Vector(target, duration, () => target.localPosition, v => target.localPosition = v, _ => endValue);
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Vector(target, duration, () => target.localPosition, v => target.localPosition = v, f => new Vector3(f.x, endValue, f.z));
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            Vector(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = v, f => new Vector3(f.x, endValue, 0));

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float from = 0;
            return DOTween.To(target, duration, () => from = target.alpha, k => target.alpha = from + (endValue - from) * k);
        }

        // From the current local position, bending through the waypoints (CatmullRom).
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // pathType, pathMode and gizmoColor are ignored, and the path always curves. DOTween
            // draws straight segments between waypoints for PathType.Linear, the default.
            var points = new List<Vector3>();
            Func<float, Vector3> at = k =>
            {
                int segs = points.Count - 1;
                int i = Math.Min((int)(k * segs), segs - 1);
                float u = k * segs - i;
                Vector3 p0 = points[Math.Max(i - 1, 0)], p1 = points[i], p2 = points[i + 1], p3 = points[Math.Min(i + 2, segs)];
                return 0.5f * (2 * p1 + (p2 - p0) * u + (2 * p0 - 5 * p1 + 4 * p2 - p3) * u * u + (3 * p1 - p0 - 3 * p2 + p3) * u * u * u);
            };
            return DOTween.To(target, duration, () =>
                {
                    points.Clear();
                    points.Add(target.localPosition);
                    points.AddRange(path);
                },
                k => target.localPosition = at(k),
                () =>
                {
                    float len = 0;
                    int steps = resolution * (points.Count - 1);
                    for (int s = 1; s <= steps; s++) len += Vector3.Distance(at((s - 1f) / steps), at((float)s / steps));
                    return len;
                });
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
