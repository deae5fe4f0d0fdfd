// Stand-in for DOTween (DG.Tweening), which no registry here serves: a small tween engine of its own,
// written from the calls of TweenManager, Basics and Sequences. Tweens play by themselves in the
// player's frames (game time): each reads its start value when it starts, moves by its ease to the
// end, and on its last frame sets the end value and then calls OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Only three eases exist here, and any other value is evaluated as linear; DOTween's Ease
    /// offers many more curves.
    /// </summary>
    public enum Ease { Linear, OutQuad, OutCirc }

    public enum LoopType { Restart, Yoyo }

    public enum LogBehaviour { ErrorsOnly }

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T value);

    public static class DOTween
    {
        static readonly List<Tween> playing = new List<Tween>();

        static DOTween()
        {
            Player.frame += Update;
            Player.unloading += playing.Clear;
        }

        /// <summary>
        /// This stub ignores all three arguments and sets nothing up, whereas DOTween's Init
        /// applies them as its global recycling, safe-mode and logging settings.
        /// </summary>
        public static void Init(bool recycleAllByDefault = false, bool useSafeMode = true, LogBehaviour logBehaviour = LogBehaviour.ErrorsOnly)
        {
        }

        /// <summary>
        /// Only Vector3 values are offered here, built with a plain linear lerp and a component
        /// sum; DOTween's To has overloads for many value types.
        /// </summary>
        public static Tweener<Vector3> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return new Tweener<Vector3>(getter, setter, endValue, duration, (a, b, p) => a + (b - a) * p, (a, b) => a + b);
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        internal static void Add(Tween t)
        {
            playing.Add(t);
        }

        internal static void Remove(Tween t)
        {
            playing.Remove(t);
        }

        static void Update()
        {
            foreach (Tween t in playing.ToArray())
            {
                if (t.Advance(Time.deltaTime))
                {
                    playing.Remove(t);
                }
            }
        }
    }

    public abstract class Tween
    {
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool relative;
        internal Ease ease = Ease.OutQuad;
        internal Action onComplete;
        internal bool started;
        bool completed;
        float elapsed;

        protected Tween()
        {
            DOTween.Add(this);
        }

        // The length with all loops (infinite loops: without end).
        public float Duration()
        {
            return loops < 0 ? float.PositiveInfinity : duration * loops;
        }

        // Plays on by one frame; true once the tween is over.
        internal bool Advance(float deltaTime)
        {
            elapsed += deltaTime;
            if (elapsed >= delay)
            {
                Goto(elapsed - delay);
            }
            return completed;
        }

        // Sets the tween to a time after its delay; Yoyo loops play backwards every second time.
        internal void Goto(float time)
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            bool over = time >= Duration();
            int loop = duration > 0 ? (int)(time / duration) : 0;
            float local = time - loop * duration;
            if (over)
            {
                loop = loops - 1;
                local = duration;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                local = duration - local;
            }
            Apply(duration > 0 ? local / duration : 1);
            if (over && !completed)
            {
                completed = true;
                onComplete?.Invoke();
            }
        }

        internal static float Evaluate(Ease ease, float p)
        {
            switch (ease)
            {
                case Ease.OutQuad:
                    return -p * (p - 2);
                case Ease.OutCirc:
                    return (float)Math.Sqrt(1 - (p - 1) * (p - 1));
                default:
                    return p;
            }
        }

        internal abstract void Startup();

        internal abstract void Apply(float progress);
    }

    public class Tweener<T> : Tween
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        T start;
        T end;

        internal Tweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            this.getter = getter;
            this.setter = setter;
            this.lerp = lerp;
            this.add = add;
            end = endValue;
            this.duration = duration;
        }

        internal override void Startup()
        {
            start = getter();
            if (relative)
            {
                end = add(start, end);
            }
        }

        // The target jumps to the end value now and tweens back to the value it had.
        internal void From()
        {
            started = true;
            start = end;
            end = getter();
            setter(start);
        }

        internal override void Apply(float progress)
        {
            setter(lerp(start, end, Evaluate(ease, progress)));
        }
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> tweens = new List<(float, Tween)>();
        readonly List<(float at, Action callback)> callbacks = new List<(float, Action)>();
        float lastPlaced;
        float reached = -1;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        // A nested tween leaves the playing list; its delay moves where it is placed.
        internal Sequence Place(float at, Tween t)
        {
            DOTween.Remove(t);
            at += t.delay;
            t.delay = 0;
            tweens.Add((at, t));
            lastPlaced = at;
            duration = Math.Max(duration, at + t.Duration());
            return this;
        }

        internal Sequence Interval(float interval)
        {
            lastPlaced = duration;
            duration += interval;
            return this;
        }

        internal Sequence Callback(Action callback)
        {
            callbacks.Add((duration, callback));
            lastPlaced = duration;
            return this;
        }

        internal float LastPlaced
        {
            get { return lastPlaced; }
        }

        internal override void Startup()
        {
        }

        // Nested tweens play only once the sequence has reached them; callbacks fire as it passes them.
        internal override void Apply(float progress)
        {
            float now = progress * duration;
            foreach ((float at, Tween tween) in tweens)
            {
                if (now >= at || tween.started)
                {
                    tween.Goto(Math.Max(0, now - at));
                }
            }
            foreach ((float at, Action callback) in callbacks.ToArray())
            {
                if (reached < at && at <= now)
                {
                    callback();
                }
            }
            reached = Math.Max(reached, now);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetRelative<T>(this T t) where T : Tween
        {
            t.relative = true;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, Action action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static Tweener<V> From<V>(this Tweener<V> t)
        {
            t.From();
            return t;
        }

        // Tweens play by themselves.
        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            return s.Place(s.duration, t);
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            return s.Place(s.LastPlaced, t);
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            return s.Place(atPosition, t);
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            return s.Interval(interval);
        }

        public static Sequence AppendCallback(this Sequence s, Action callback)
        {
            return s.Callback(callback);
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener<float> Float(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new Tweener<float>(getter, setter, endValue, duration, (a, b, p) => a + (b - a) * p, (a, b) => a + b);
        }

        static Tweener<Color> Colour(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return new Tweener<Color>(getter, setter, endValue, duration,
                (a, b, p) => new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p),
                (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a));
        }

        public static Tweener<Vector3> DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.position, v => target.position = v, endValue, duration);
        }

        public static Tweener<float> DOMoveX(this Transform target, float endValue, float duration)
        {
            return Float(() => target.position.x, x => target.position.x = x, endValue, duration);
        }

        public static Tweener<float> DOMoveY(this Transform target, float endValue, float duration)
        {
            return Float(() => target.position.y, y => target.position.y = y, endValue, duration);
        }

        public static Tweener<Vector3> DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.eulerAngles, v => target.eulerAngles = v, endValue, duration);
        }

        public static Tweener<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener<float> DOScaleY(this Transform target, float endValue, float duration)
        {
            return Float(() => target.localScale.y, y => target.localScale.y = y, endValue, duration);
        }

        public static Tweener<float> DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return Float(() => target.anchoredPosition.y, y => target.anchoredPosition.y = y, endValue, duration);
        }

        public static Tweener<float> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Float(() => target.alpha, a => target.alpha = a, endValue, duration);
        }

        public static Tweener<Color> DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return Colour(() => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener<Color> DOColor(this Graphic target, Color endValue, float duration)
        {
            return Colour(() => target.color, c => target.color = c, endValue, duration);
        }
    }
}
