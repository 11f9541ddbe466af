// Replacement for DOTween (DG.Tweening): tweens and sequences, advanced every frame by the engine's scaled Time.deltaTime.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum Ease { Linear, InSine, InQuad, OutQuad, OutBack, OutBounce }
    public enum PathType { Linear }
    public enum PathMode { Full3D }

    /// <summary>
    /// A tween runs after its delay for its duration; start values are read when it first runs.
    /// A killed or completed tween calls nothing more.
    /// </summary>
    public abstract class Tween
    {
        internal float Delay;
        internal float Duration;
        internal Ease EaseType;
        internal TweenCallback CompleteCallback;
        internal TweenCallback<int> WaypointCallback;
        internal bool IsKilled;
        internal bool IsComplete;
        internal bool IsNested;
        internal float Elapsed;
        internal UnityEngine.Object Target;
        private bool _started;

        protected Tween(float duration, Ease ease)
        {
            Duration = duration;
            EaseType = ease;
        }

        internal float FullDuration { get { return Delay + Duration; } }

        /// <summary>
        /// Moves the tween to the given time since its start (delay included).
        /// </summary>
        internal void GoTo(float time)
        {
            if (IsKilled || IsComplete || time < Delay)
            {
                return;
            }
            // Like DOTween's safe mode: a tween whose target was destroyed dies silently.
            if (Target is not null && Target == null)
            {
                KillTween();
                return;
            }
            if (!_started)
            {
                _started = true;
                Startup();
            }

            bool atEnd = time - Delay >= Duration;
            float position = atEnd ? 1f : (time - Delay) / Duration;
            Apply(DOTween.Evaluate(EaseType, position), atEnd);

            if (atEnd && !IsKilled)
            {
                IsComplete = true;
                CompleteCallback?.Invoke();
            }
        }

        internal virtual void KillTween()
        {
            IsKilled = true;
        }

        protected virtual void Startup()
        {
        }

        protected abstract void Apply(float easedPosition, bool atEnd);
    }

    public class Tweener : Tween
    {
        private readonly Action _startup;
        private readonly Action<float> _apply;

        internal Tweener(float duration, Action startup, Action<float> apply)
            : base(duration, Ease.OutQuad)
        {
            _startup = startup;
            _apply = apply;
        }

        protected override void Startup()
        {
            _startup?.Invoke();
        }

        protected override void Apply(float easedPosition, bool atEnd)
        {
            _apply?.Invoke(easedPosition);
        }
    }

    /// <summary>
    /// Children play on the sequence's timeline; killing the sequence kills them.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private readonly List<Tween> _children = new List<Tween>();
        private readonly List<float> _starts = new List<float>();

        internal Sequence()
            : base(0f, Ease.Linear)
        {
        }

        internal void Add(float start, Tween tween)
        {
            tween.IsNested = true;
            _children.Add(tween);
            _starts.Add(start);
            Duration = Mathf.Max(Duration, start + tween.FullDuration);
        }

        internal float LastStart { get { return _starts.LastOrDefault(); } }

        protected override void Apply(float easedPosition, bool atEnd)
        {
            float time = atEnd ? float.MaxValue : easedPosition * Duration;
            for (int i = 0; i < _children.Count && !IsKilled; i++)
            {
                if (time >= _starts[i])
                {
                    _children[i].GoTo(time - _starts[i]);
                }
            }
        }

        internal override void KillTween()
        {
            base.KillTween();
            foreach (Tween child in _children)
            {
                child.KillTween();
            }
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> ActiveTweens = new List<Tween>();
        private static DOTweenComponent _component;

        public static Sequence Sequence()
        {
            return Register(new Sequence(), null);
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return FloatTween(() => getter(), v => setter(v), endValue, duration, null);
        }

        internal static Tweener FloatTween(Func<float> getter, Action<float> setter, float endValue, float duration, UnityEngine.Object target)
        {
            return Create(getter, setter, endValue, duration, (a, b, e) => a + (b - a) * e, target);
        }

        internal static Tweener Create<T>(Func<T> getter, Action<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, UnityEngine.Object target)
        {
            T startValue = default(T);
            var tweener = new Tweener(duration, () => startValue = getter(), e => setter(lerp(startValue, endValue, e)));
            return Register(tweener, target);
        }

        internal static T Register<T>(T tween, UnityEngine.Object target) where T : Tween
        {
            if (target != null)
            {
                tween.Target = target;
            }
            // The runner is made on first use and made again if it was destroyed (the engine was
            // reset); the tweens it ran are dropped with it.
            if (_component == null)
            {
                ActiveTweens.Clear();
                var runner = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(runner);
                _component = runner.AddComponent<DOTweenComponent>();
            }
            ActiveTweens.Add(tween);
            return tween;
        }

        internal static void Update(float deltaTime)
        {
            // Tweens made during this update start on the next one.
            foreach (Tween tween in ActiveTweens.ToArray())
            {
                if (tween.IsNested || tween.IsKilled || tween.IsComplete)
                {
                    continue;
                }
                tween.Elapsed += deltaTime;
                try
                {
                    tween.GoTo(tween.Elapsed);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    tween.KillTween();
                }
            }
            ActiveTweens.RemoveAll(t => t.IsNested || t.IsKilled || t.IsComplete);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InSine:
                    return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.InQuad:
                    return t * t;
                case Ease.OutBack:
                    const float s = 1.70158f;
                    float u = t - 1f;
                    return 1f + (s + 1f) * u * u * u + s * u * u;
                case Ease.OutBounce:
                    if (t < 1f / 2.75f) return 7.5625f * t * t;
                    if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f;
                    return 7.5625f * t * t + 0.984375f;
                default:
                    return t * (2f - t);
            }
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback)
        {
            // Runs on the scaled Time.deltaTime like every tween here, so it stalls while
            // Time.timeScale is 0. DOTween's DelayedCall ignores the time scale by default.
            var tween = new Tweener(delay, null, null);
            tween.CompleteCallback = callback;
            return DOTween.Register(tween, null);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.EaseType = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.Delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.CompleteCallback = action;
            return t;
        }

        public static T OnWaypointChange<T>(this T t, TweenCallback<int> action) where T : Tween
        {
            t.WaypointCallback = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(s.Duration, t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Add(s.LastStart, t);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            return s.Append(DOVirtual.DelayedCall(0f, callback));
        }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// Safe on a null tween, like DOTween. With complete, the tween first jumps to its end.
        /// </summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null)
            {
                return;
            }
            if (complete)
            {
                t.GoTo(float.MaxValue);
            }
            // A tween nested in a Sequence is killed here as well. DOTween refuses to control a
            // nested tween, logs a warning and leaves it running.
            t.KillTween();
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Hidden runner kept across scenes that advances all live tweens each frame.
    /// </summary>
    public class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }
}
