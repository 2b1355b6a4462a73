// Stand-in for HOTween (Holoville.HOTween), the tween engine the game animates with: a small real
// tween engine driven by the stand-in engine's frames. Tweeners move float, Vector3 and Color
// fields or properties by name, or a position along a path; sequences place tweens and callbacks
// on a timeline; Complete jumps to the end and runs the completion, Kill stops, both by id.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using UnityEngine;

namespace Holoville.HOTween.Core
{
    public static class TweenDelegate
    {
        public delegate void TweenCallback();
        public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
    }

    public abstract class ABSTweenComponent
    {
        internal string id;
        internal int loops = 1;
        internal TweenDelegate.TweenCallback onStart, onComplete;
        internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
        internal object[] onCompleteParms;
        internal float elapsed;
        internal bool started, finished, paused;
        int loopIndex;

        internal abstract float Duration { get; }
        internal virtual bool TargetGone { get { return false; } }

        /// <summary>Sets the state at local time t, from 0 to Duration.</summary>
        internal abstract void Goto(float t);
        /// <summary>Starts the tween once, telling its OnStart.</summary>
        internal void Begin()
        {
            if (started) return;
            started = true;
            onStart?.Invoke();
        }

        internal abstract void Rewind();

        /// <summary>Moves on by dt; returns true once finished.</summary>
        internal bool Advance(float dt)
        {
            if (finished) return true;
            if (TargetGone) { finished = true; return true; }
            elapsed += dt;
            Begin();
            float d = Duration;
            if (loops != 1 && d > 0)
            {
                int loop = (int)(elapsed / d);
                if (loops < 0 || loop < loops)
                {
                    for (; loopIndex < loop; loopIndex++)
                    {
                        Goto(d);
                        Rewind();
                    }
                    Goto(elapsed - loop * d);
                    return false;
                }
            }
            else if (elapsed < d)
            {
                Goto(elapsed);
                return false;
            }
            End();
            return true;
        }

        void End()
        {
            Goto(Duration);
            finished = true;
            onComplete?.Invoke();
            onCompleteWParms?.Invoke(new TweenEvent { parms = onCompleteParms });
        }

        /// <summary>Jumps to the end and runs the completion; a tween that loops forever cannot be
        /// completed.</summary>
        public void Complete()
        {
            if (finished || loops < 0) return;
            Begin();
            End();
            HOTween.running.Remove(this);
        }

        public void Kill()
        {
            finished = true;
            HOTween.running.Remove(this);
        }

        public void Play()
        {
            paused = false;
            if (!finished && !HOTween.running.Contains(this)) HOTween.running.Add(this);
        }
    }
}

namespace Holoville.HOTween
{
    public class TweenEvent
    {
        public object[] parms;
    }

    /// <summary>
    /// Only five of HOTween's ease types are declared here, and not in HOTween's order (HOTween's
    /// list begins with Linear), so the same integer cast to EaseType names a different ease here
    /// than in HOTween.
    /// </summary>
    public enum EaseType { EaseOutQuad, EaseInBack, EaseOutBack, EaseOutCubic, EaseOutQuint }

    public enum PathType { Linear, Curved }

    public class TweenParms
    {
        internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
        internal EaseType ease = EaseType.EaseOutQuad;
        internal float overshoot = 1.70158f, delay;
        internal string id;
        internal TweenDelegate.TweenCallback onComplete;

        public TweenParms Prop(string name, object endValue) { props.Add(new KeyValuePair<string, object>(name, endValue)); return this; }
        public TweenParms Ease(EaseType ease) { this.ease = ease; return this; }
        public TweenParms Ease(EaseType ease, float overshoot) { this.ease = ease; this.overshoot = overshoot; return this; }
        public TweenParms Delay(float delay) { this.delay = delay; return this; }
        public TweenParms Id(string id) { this.id = id; return this; }
        public TweenParms OnComplete(TweenDelegate.TweenCallback callback) { onComplete = callback; return this; }
    }

    public class SequenceParms
    {
        internal string id;
        internal int loops = 1;
        internal TweenDelegate.TweenCallback onStart, onComplete;
        internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
        internal object[] onCompleteParms;

        public SequenceParms Id(string id) { this.id = id; return this; }
        public SequenceParms Loops(int loops) { this.loops = loops; return this; }
        public SequenceParms OnStart(TweenDelegate.TweenCallback callback) { onStart = callback; return this; }
        public SequenceParms OnComplete(TweenDelegate.TweenCallback callback) { onComplete = callback; return this; }

        public SequenceParms OnComplete(TweenDelegate.TweenCallbackWParms callback, params object[] parms)
        {
            onCompleteWParms = callback;
            onCompleteParms = parms;
            return this;
        }
    }

    public class Tweener : ABSTweenComponent
    {
        class Prop
        {
            public Func<object> get;
            public Action<object> set;
            public object from, to;
        }

        readonly object target;
        readonly float duration, delay;
        readonly EaseType ease;
        readonly float overshoot;
        readonly List<Prop> props = new List<Prop>();

        internal Tweener(object target, float duration, TweenParms p)
        {
            this.target = target;
            this.duration = duration;
            delay = p.delay;
            ease = p.ease;
            overshoot = p.overshoot;
            id = p.id;
            onComplete = p.onComplete;
            foreach (KeyValuePair<string, object> kv in p.props) props.Add(Bind(target, kv.Key, kv.Value));
        }

        static Prop Bind(object target, string name, object to)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            PropertyInfo pi = target.GetType().GetProperty(name, flags);
            if (pi != null) return new Prop { get = () => pi.GetValue(target), set = v => pi.SetValue(target, v), to = to };
            FieldInfo fi = target.GetType().GetField(name, flags);
            if (fi != null) return new Prop { get = () => fi.GetValue(target), set = v => fi.SetValue(target, v), to = to };
            throw new ArgumentException(string.Format("HOTween: {0} has no property {1}", target.GetType().Name, name));
        }

        internal override float Duration { get { return delay + duration; } }
        internal override bool TargetGone { get { return target is UnityEngine.Object o && o == null; } }

        internal override void Rewind()
        {
            foreach (Prop p in props) if (p.from != null) p.set(p.from);
        }

        internal override void Goto(float t)
        {
            if (t < delay) return;
            foreach (Prop p in props)
            {
                if (p.from == null) p.from = p.get();
            }
            if (TargetGone) return;
            float x = duration <= 0 ? 1f : Math.Min(1f, (t - delay) / duration);
            float e = Ease(x);
            foreach (Prop p in props) p.set(Lerp(p.from, p.to, e, x));
        }

        object Lerp(object from, object to, float e, float x)
        {
            if (to is PlugVector3Path path) return path.At(e);
            if (to is float f) return (float)from + (f - (float)from) * e;
            if (to is int i) return (int)Math.Round((int)from + (i - (int)from) * e);
            if (to is Vector3 v) return Vector3.Lerp((Vector3)from, v, e);
            if (to is Color c) return LerpColor((Color)from, c, e);
            if (to is Color32 c32) return (Color32)LerpColor((Color)(Color32)from, c32, e);
            return x >= 1f ? to : from;
        }

        static Color LerpColor(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        float Ease(float x)
        {
            float s = overshoot;
            switch (ease)
            {
                case EaseType.EaseInBack: return x * x * ((s + 1) * x - s);
                case EaseType.EaseOutBack: x -= 1; return x * x * ((s + 1) * x + s) + 1;
                case EaseType.EaseOutCubic: x -= 1; return x * x * x + 1;
                case EaseType.EaseOutQuint: x -= 1; return x * x * x * x * x + 1;
                default: return -x * (x - 2);
            }
        }
    }

    public class Sequence : ABSTweenComponent
    {
        class Item
        {
            public float time;
            public ABSTweenComponent tween;
            public TweenDelegate.TweenCallback callback;
            public bool done;
        }

        readonly List<Item> items = new List<Item>();
        float length;

        public Sequence(SequenceParms p)
        {
            id = p.id;
            loops = p.loops;
            onStart = p.onStart;
            onComplete = p.onComplete;
            onCompleteWParms = p.onCompleteWParms;
            onCompleteParms = p.onCompleteParms;
            paused = true;
            HOTween.running.Add(this);
        }

        internal override float Duration { get { return length; } }

        public void Insert(float time, ABSTweenComponent tween)
        {
            HOTween.running.Remove(tween);
            Add(new Item { time = time, tween = tween }, time + tween.Duration);
        }

        public void InsertCallback(float time, TweenDelegate.TweenCallback callback)
        {
            Add(new Item { time = time, callback = callback }, time);
        }

        public void Append(ABSTweenComponent tween) { Insert(length, tween); }
        public void AppendInterval(float interval) { length += interval; }

        void Add(Item item, float end)
        {
            int at = items.FindLastIndex(i => i.time <= item.time) + 1;
            items.Insert(at, item);
            length = Math.Max(length, end);
        }

        internal override void Rewind()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                items[i].done = false;
                if (items[i].tween == null || !items[i].tween.started) continue;
                items[i].tween.finished = false;
                items[i].tween.Rewind();
            }
        }

        /// <summary>Brings every tween and callback whose time has come up to t, in time order.</summary>
        internal override void Goto(float t)
        {
            foreach (Item item in items.ToArray())
            {
                if (item.time > t || item.done) continue;
                if (item.callback != null)
                {
                    item.done = true;
                    item.callback();
                    continue;
                }
                ABSTweenComponent tw = item.tween;
                tw.Begin();
                float local = Math.Min(t - item.time, tw.Duration);
                tw.Goto(local);
                if (local >= tw.Duration)
                {
                    item.done = true;
                    tw.finished = true;
                    tw.onComplete?.Invoke();
                }
            }
        }
    }

    public static class HOTween
    {
        internal static readonly List<ABSTweenComponent> running = new List<ABSTweenComponent>();

        static HOTween()
        {
            Engine.LateTick += Update;
        }

        static void Update(float dt)
        {
            foreach (ABSTweenComponent tw in running.ToArray())
            {
                if (tw.paused || !running.Contains(tw)) continue;
                if (tw.Advance(dt)) running.Remove(tw);
            }
        }

        public static Tweener To(object target, float duration, TweenParms parms)
        {
            Tweener tw = new Tweener(target, duration, parms);
            running.Add(tw);
            return tw;
        }

        public static int Complete(string id)
        {
            ABSTweenComponent[] found = running.Where(t => t.id == id).ToArray();
            foreach (ABSTweenComponent tw in found) tw.Complete();
            return found.Length;
        }

        public static int Kill(string id)
        {
            ABSTweenComponent[] found = running.Where(t => t.id == id).ToArray();
            foreach (ABSTweenComponent tw in found) tw.Kill();
            return found.Length;
        }
    }
}

namespace Holoville.HOTween.Plugins
{
    /// <summary>A path through the given points, straight or curved (Catmull-Rom).</summary>
    public class PlugVector3Path
    {
        readonly Vector3[] points;
        readonly PathType type;

        public PlugVector3Path(Vector3[] path, PathType pathType) { points = path; type = pathType; }
        /// <summary>
        /// The easeType argument is ignored here, so a point moving along the path follows the ease
        /// of the tween that carries it, whereas HOTween gives a plugin's own ease type precedence
        /// over the tween's.
        /// </summary>
        public PlugVector3Path(Vector3[] path, EaseType easeType, PathType pathType) : this(path, pathType) { }

        internal Vector3 At(float t)
        {
            if (points.Length == 1 || t <= 0) return points[0];
            if (t >= 1) return points[points.Length - 1];
            int segments = points.Length - 1;
            float f = t * segments;
            int i = Math.Min((int)f, segments - 1);
            float u = f - i;
            Vector3 p1 = points[i], p2 = points[i + 1];
            if (type == PathType.Linear) return Vector3.Lerp(p1, p2, u);
            Vector3 p0 = i > 0 ? points[i - 1] : p1, p3 = i + 2 < points.Length ? points[i + 2] : p2;
            return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
        }
    }
}
