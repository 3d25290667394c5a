// Stand-in for DOTween (DG.Tweening): a small tween engine ticked once a frame by the host's
// PlayerLoop.Tick with Time.deltaTime. A tween waits its delay, then moves its value over its
// duration with its ease and loops; it completes on the first tick where the time since it was
// made reaches delay + duration. Callbacks run on ticks (or in Kill with complete); what they throw
// is logged and the engine goes on. A tween whose target object is destroyed stops quietly.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad, InCubic, OutCubic, InQuart, OutQuart, InQuint, OutQuint, OutSine, InBack, OutBack, OutElastic, OutBounce }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, LocalAxisAdd }
    public enum LogBehaviour { ErrorsOnly }

    public class Tween
    {
        const double Eps = 1e-6;
        internal object id;
        internal float delay, duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal float overshoot = 1.70158f, amplitude = 1, period = 0.3f;
        internal Func<float, float> curve;
        internal TweenCallback onStart, onUpdate, onComplete;
        internal UnityEngine.Object target;
        internal bool started, paused, killed;
        internal double elapsed;
        internal readonly int frame = Time.frameCount;

        internal Tween() { }

        internal virtual void Capture() { }
        internal virtual void Set(float k) { }

        public float ElapsedPercentage()
        {
            double a = Math.Max(0, elapsed - delay), whole = duration * (loops < 0 ? 1 : loops);
            if (whole <= 0) return started ? 1 : 0;
            return (float)Math.Min(1, loops < 0 ? a % whole / whole : a / whole);
        }

        /// <summary>One tick: past the delay, starts, moves, and completes once the time is up.</summary>
        internal void Step()
        {
            double a = elapsed - delay;
            if (a < -Eps) return;
            if (!started) { started = true; Capture(); DOTween.Call(onStart); }
            if (killed) return;
            bool done = loops >= 0 && a >= duration * loops - Eps;
            Apply(a, done);
            DOTween.Call(onUpdate);
            if (done && !killed) { DOTween.Remove(this); DOTween.Call(onComplete); }
        }

        /// <summary>Sets the value for a time a past the delay (the very end when done).</summary>
        internal void Apply(double a, bool done)
        {
            int n = done ? Math.Max(loops, 1) - 1 : duration > 0 ? (int)(a / duration) : 0;
            float r = done || duration <= 0 ? 1 : (float)((a - n * duration) / duration);
            float e = Evaluate(loopType == LoopType.Yoyo && n % 2 == 1 ? 1 - r : r);
            Set(loopType == LoopType.Incremental ? n + e : e);
        }

        internal float Evaluate(float r)
        {
            if (curve != null) return curve(r);
            if (r <= 0 || r >= 1) return r <= 0 ? 0 : 1;
            double t = r, u = 1 - t, s = overshoot;
            return (float)(ease switch
            {
                Ease.Linear => t,
                Ease.OutQuad => 1 - u * u,
                Ease.InCubic => t * t * t,
                Ease.OutCubic => 1 - u * u * u,
                Ease.InQuart => Math.Pow(t, 4),
                Ease.OutQuart => 1 - Math.Pow(u, 4),
                Ease.InQuint => Math.Pow(t, 5),
                Ease.OutQuint => 1 - Math.Pow(u, 5),
                Ease.OutSine => Math.Sin(t * Math.PI / 2),
                Ease.InBack => t * t * ((s + 1) * t - s),
                Ease.OutBack => 1 - u * u * ((s + 1) * u - s),
                Ease.OutElastic => Elastic(t),
                _ => Bounce(t),
            });
        }

        double Elastic(double t)
        {
            double a = Math.Max(1, amplitude), p = period, s = p / (2 * Math.PI) * Math.Asin(1 / a);
            return a * Math.Pow(2, -10 * t) * Math.Sin((t - s) * 2 * Math.PI / p) + 1;
        }

        static double Bounce(double t)
        {
            const double k = 7.5625, d = 2.75;
            if (t < 1 / d) return k * t * t;
            if (t < 2 / d) { t -= 1.5 / d; return k * t * t + 0.75; }
            if (t < 2.5 / d) { t -= 2.25 / d; return k * t * t + 0.9375; }
            t -= 2.625 / d; return k * t * t + 0.984375;
        }
    }

    public class Tweener : Tween
    {
        internal Tweener() { }
        internal virtual void MakeFrom() { }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween() => PlayerLoop.Tick += Update;

        public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour) { }
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity) => tweens.Capacity = Math.Max(tweens.Capacity, tweenersCapacity);

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Add(new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, Lerp), null);

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Add(new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, Lerp), null);

        internal static float Lerp(float a, float b, float k) => a + (b - a) * k;
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float k) => a + (b - a) * k;

        /// <summary>Stops the tweens with this id or target; with complete, each jumps to its end and
        /// its OnComplete runs.</summary>
        public static int Kill(object id, bool complete = false) => Each(id, t =>
        {
            if (t.killed) return;
            Remove(t);
            if (complete && Guarded(() => { t.Capture(); t.Apply(0, true); })) Call(t.onComplete);
        });

        public static int Pause(object id) => Each(id, t => t.paused = true);
        public static int Play(object id) => Each(id, t => t.paused = false);

        static int Each(object id, Action<Tween> action)
        {
            var hit = tweens.FindAll(t => id != null && (id.Equals(t.id) || ReferenceEquals(id, t.target)));
            hit.ForEach(action);
            return hit.Count;
        }

        /// <summary>Registers a tween; one of zero duration takes its end value at once, in the call
        /// (its callbacks still wait for the next tick).</summary>
        internal static T Add<T>(T t, UnityEngine.Object target) where T : Tween
        {
            t.target = target;
            tweens.Add(t);
            bool gone = !(target is null) && target == null;
            if (t.duration <= 0 && (gone || !Guarded(() => { t.Capture(); t.Apply(0, true); }))) Remove(t);
            return t;
        }

        internal static void Remove(Tween t) { t.killed = true; tweens.Remove(t); }

        /// <summary>Drops every tween, for a fresh world within one process (PlayerLoop.Reset).</summary>
        internal static void Clear() { tweens.ForEach(t => t.killed = true); tweens.Clear(); }

        /// <summary>The frame's tick: tweens made during this frame wait for the next one.</summary>
        static void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.killed) continue;
                if (!(t.target is null) && t.target == null) { Remove(t); continue; }
                if (t.paused || t.frame == Time.frameCount) continue;
                t.elapsed += Time.deltaTime;
                if (!Guarded(t.Step)) Remove(t);
            }
        }

        internal static void Call(TweenCallback c) { if (c != null) Guarded(() => c()); }

        static bool Guarded(Action a)
        {
            try { a(); return true; }
            catch (Exception e) { PlayerLoop.Errors.Add(e.ToString()); Console.Error.WriteLine("Exception: " + e); return false; }
        }
    }

    public static class DOVirtual
    {
        /// <summary>Calls back once the delay has passed (the scripts never change the time scale).</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) =>
            DOTween.Add(new Tween { delay = delay, onComplete = callback }, null);
    }
}
