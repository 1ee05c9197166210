// Stand-in for the DOTween tween library (DG.Tweening): tweens, sequences, eases, delays, loops,
// ids and kills, run for real on the engine stand-in's frame clock (TweenRunner.Tick each frame).
// Written from the game's calls; only the members the scripts use.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
    // Options of vector tweens: which axis moves (the others keep their current values) and
    // whether values snap to whole numbers.
    public struct VectorOptions
    {
        public AxisConstraint axisConstraint;
        public bool snapping;
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// DOTween's Ease has many more members, such as the Sine, Cubic, Elastic and Bounce families.
    /// This stub has only these eight, and their numeric values differ from DOTween's.
    /// </summary>
    public enum Ease { Unset, Linear, OutQuad, InBack, OutBack, InOutBack, InExpo, OutExpo }

    /// <summary>
    /// DOTween's AxisConstraint also has Z = 8 and W = 16; this stub has no Z or W.
    /// </summary>
    public enum AxisConstraint { None = 0, X = 2, Y = 4 }

    public abstract class Tween
    {
        internal object id;
        internal object target;
        internal Ease ease;
        internal float duration;        // one loop
        internal float delay;           // left to wait before the first start
        internal int loops = 1;         // -1: forever
        internal TweenCallback onComplete;
        internal Sequence parent;
        internal bool playing = true, killed, started, completed;
        internal float pos;             // elapsed time, delay excluded
        internal readonly int bornFrame;

        internal Tween()
        {
            bornFrame = UnityEngine.Time.frameCount;
            TweenRunner.active.Add(this);
        }

        internal float Full { get { return duration <= 0 ? 0 : loops < 0 ? float.PositiveInfinity : duration * loops; } }

        internal bool Dead
        {
            get
            {
                Tween t = this;
                while (t.parent != null) t = t.parent;
                return t.killed;
            }
        }

        internal abstract void Startup();

        // Plays one loop cycle from 'from' to 'to' (positions inside one loop).
        internal abstract void Cycle(float from, float to, bool backward);

        internal virtual bool TargetGone()
        {
            return target is UnityEngine.Object o && o == null;
        }

        int LoopOf(float x)
        {
            if (duration <= 0) return 0;
            int l = (int)(x / duration);
            return loops < 0 ? l : Math.Min(l, loops - 1);
        }

        // Moves the tween to 'to' (delay excluded), playing every cycle passed on the way.
        internal void Goto(float to, bool backward)
        {
            float full = Full;
            to = Math.Max(0, Math.Min(to, full));
            if (!started)
            {
                started = true;
                Startup();
            }
            float from = pos;
            pos = to;
            int l0 = LoopOf(from), l1 = LoopOf(to);
            if (!backward && to >= from)
            {
                float f = from - l0 * duration;
                for (int l = l0; l < l1; l++)
                {
                    Cycle(f, duration, false);
                    if (Dead) return;
                    Cycle(duration, 0, true);   // restart: everything back to its start
                    f = 0;
                }
                Cycle(f, to - l1 * duration, false);
                if (loops < 0) pos = to - l1 * duration;
            }
            else
            {
                Cycle(from - l0 * duration, to - l1 * duration, true);
            }
            if (Dead) return;
            if (backward)
            {
                completed = false;
            }
            else if (to >= full && !completed)
            {
                completed = true;
                if (onComplete != null) onComplete();
            }
        }

        // One frame of a tween playing on its own.
        internal void Update(float dt)
        {
            if (delay > 0)
            {
                delay -= dt;
                if (delay > 0) return;
                dt = -delay;
                delay = 0;
            }
            Goto(pos + dt, false);
        }

        internal void DoKill(bool complete)
        {
            if (killed || parent != null) return;
            if (complete && loops >= 0 && !completed)
            {
                delay = 0;
                Goto(Full, false);
            }
            killed = true;
            TweenRunner.active.Remove(this);
        }

        internal bool Matches(object targetOrId)
        {
            return targetOrId != null && (Same(id, targetOrId) || Same(target, targetOrId));
        }

        static bool Same(object a, object b)
        {
            return ReferenceEquals(a, b) || (a != null && !(a is UnityEngine.Object) && a.Equals(b));
        }

        internal static float Evaluate(Ease e, float t)
        {
            const float s = 1.70158f, s2 = s * 1.525f;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                case Ease.InOutBack:
                    t *= 2;
                    if (t < 1) return 0.5f * (t * t * ((s2 + 1) * t - s2));
                    t -= 2;
                    return 0.5f * (t * t * ((s2 + 1) * t + s2) + 2);
                case Ease.InExpo: return t <= 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
                default: return -t * (t - 2);   // OutQuad, also when unset
            }
        }
    }

    public class Tweener : Tween
    {
        internal Action startup;        // reads the start value
        internal Action<float> apply;   // sets the value for an eased fraction

        internal Tweener(object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
            ease = Ease.OutQuad;
        }

        internal override void Startup()
        {
            startup();
        }

        internal override void Cycle(float from, float to, bool backward)
        {
            float p = duration > 0 ? to / duration : (backward ? 0 : 1);
            apply(Evaluate(ease, p));
        }
    }

    /// <summary>
    /// Unlike DOTween's Sequence, this one has no Join, Insert, Prepend or PrependInterval, so it
    /// can only be built by appending.
    /// </summary>
    public sealed class Sequence : Tween
    {
        struct Part
        {
            public float at, end;
            public Tween tween;
            public TweenCallback callback;
        }

        readonly List<Part> parts = new List<Part>();
        bool zeroDone;    // callbacks at position 0 have run in this cycle

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        public Sequence Append(Tween t)
        {
            if (t == null || t.parent != null || t.killed) return this;
            TweenRunner.active.Remove(t);
            t.parent = this;
            if (t.loops < 0) t.loops = 1;
            float at = duration + t.delay;
            t.delay = 0;
            duration = at + t.Full;
            parts.Add(new Part { at = at, end = duration, tween = t });
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            parts.Add(new Part { at = duration, end = duration, callback = callback });
            return this;
        }

        internal override void Startup()
        {
        }

        internal override bool TargetGone()
        {
            if (base.TargetGone()) return true;
            foreach (Part p in parts)
            {
                if (p.tween != null && p.tween.TargetGone()) return true;
            }
            return false;
        }

        internal override void Cycle(float from, float to, bool backward)
        {
            if (ease != Ease.Linear && duration > 0)
            {
                from = duration * Evaluate(ease, from / duration);
                to = duration * Evaluate(ease, to / duration);
            }
            Part[] list = parts.ToArray();
            if (!backward)
            {
                bool zero = !zeroDone;
                zeroDone = true;
                foreach (Part p in list)
                {
                    if (p.at > to) break;
                    if (p.callback != null)
                    {
                        if (p.at > from || (zero && p.at <= 0)) p.callback();
                    }
                    else if (p.end >= from)
                    {
                        p.tween.Goto(to - p.at, false);
                    }
                    if (Dead) return;
                }
            }
            else
            {
                for (int i = list.Length - 1; i >= 0; i--)
                {
                    Part p = list[i];
                    if (p.tween != null && p.tween.started && to < p.end) p.tween.Goto(to - p.at, true);
                }
                if (to <= 0) zeroDone = false;
            }
        }
    }

    /// <summary>
    /// DOTween's static class also has members such as Init, To and Complete, which are absent
    /// here.
    /// </summary>
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in TweenRunner.active.ToArray())
            {
                if (!t.killed && t.Matches(targetOrId))
                {
                    t.DoKill(complete);
                    n++;
                }
            }
            return n;
        }

        public static int KillAll(bool complete = false)
        {
            int n = 0;
            foreach (Tween t in TweenRunner.active.ToArray())
            {
                if (!t.killed)
                {
                    t.DoKill(complete);
                    n++;
                }
            }
            return n;
        }

        public static int Pause(object targetOrId)
        {
            return SetPlaying(targetOrId, false);
        }

        public static int Play(object targetOrId)
        {
            return SetPlaying(targetOrId, true);
        }

        static int SetPlaying(object targetOrId, bool playing)
        {
            int n = 0;
            foreach (Tween t in TweenRunner.active)
            {
                if (!t.killed && t.Matches(targetOrId) && t.playing != playing)
                {
                    t.playing = playing;
                    n++;
                }
            }
            return n;
        }
    }

    // Fluent settings; each returns the tween it was called on, as its own type.
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease == Ease.Unset ? Ease.OutQuad : ease;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.started) t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (!t.started) t.loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    /// <summary>
    /// DOTween's TweenExtensions also has Complete, Pause, Restart, Rewind and others; this stub
    /// has only Play and Kill.
    /// </summary>
    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            t.playing = true;
            return t;
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            t.DoKill(complete);
        }
    }

    // Driven by the engine stand-in: Tick once per frame after coroutines, Reset on host reset.
    internal static class TweenRunner
    {
        internal static readonly List<Tween> active = new List<Tween>();

        internal static void Tick(float dt)
        {
            int frame = UnityEngine.Time.frameCount;
            foreach (Tween t in active.ToArray())
            {
                if (t.killed || t.parent != null) continue;
                if (t.TargetGone())
                {
                    t.killed = true;    // dropped quietly, no callbacks
                    active.Remove(t);
                    continue;
                }
                if (!t.playing || t.bornFrame >= frame) continue;
                t.Update(dt);
                if (!t.killed && t.completed)
                {
                    t.killed = true;
                    active.Remove(t);
                }
            }
        }

        internal static void Reset()
        {
            foreach (Tween t in active) t.killed = true;
            active.Clear();
        }
    }
}
