// Replaces DOTween (DG.Tweening): the tweens the game's scripts start, played on the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Only two of DOTween's eases exist here; OutQuad, the default of each tween, is also
    /// DOTween's default ease.
    /// </summary>
    public enum Ease { OutQuad, InCubic }

    public class Tween
    {
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal UnityEngine.Object target;
        private Action begin;
        private Action<float> apply;
        private bool begun;

        internal Tween() { }

        internal Tween(UnityEngine.Object target, float duration, Action begin, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            this.apply = apply;
            DOTween.Add(this);
        }

        internal static float Eval(Ease ease, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return ease == Ease.InCubic ? t * t * t : t * (2 - t);
        }

        /// <summary>Puts the tween at the given time of its own timeline.</summary>
        internal virtual void Seek(float time)
        {
            if (!begun)
            {
                begun = true;
                begin();
            }
            apply(Eval(ease, duration <= 0 ? 1 : time / duration));
        }

        internal virtual bool Alive { get { return target != null; } }

        /// <summary>Moves the tween on by a frame; true when it has ended or its target is gone.</summary>
        internal bool Update(float deltaTime)
        {
            if (!Alive)
                return true;
            elapsed += deltaTime;
            Seek(Math.Min(elapsed, duration));
            return elapsed >= duration;
        }
    }

    public class Sequence : Tween
    {
        private readonly List<Tween> tweens = new List<Tween>();

        public Sequence Append(Tween tween)
        {
            DOTween.Remove(tween);
            tweens.Add(tween);
            duration += tween.duration;
            return this;
        }

        public Sequence Play() { return this; }

        internal override bool Alive { get { return tweens.TrueForAll(t => t.Alive); } }

        internal override void Seek(float time)
        {
            float position = Eval(ease, duration <= 0 ? 1 : time / duration) * duration;
            float start = 0;
            foreach (Tween tween in tweens)
            {
                if (position >= start)
                    tween.Seek(Math.Min(position - start, tween.duration));
                start += tween.duration;
            }
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> playing = new List<Tween>();
        private static Runner runner;

        /// <summary>Plays the tweens on every frame, from an object kept across scenes.</summary>
        private class Runner : MonoBehaviour
        {
            private void Update()
            {
                foreach (Tween tween in playing.ToArray())
                    if (tween.Update(Time.deltaTime))
                        playing.Remove(tween);
            }
        }

        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            Add(sequence);
            return sequence;
        }

        internal static void Add(Tween tween)
        {
            if (runner == null)
            {
                playing.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            playing.Add(tween);
        }

        internal static void Remove(Tween tween) { playing.Remove(tween); }
    }

    public static class ShortcutExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        public static Tween DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return new Tween(target, duration, () => from = target.localScale,
                t => target.localScale = Vector3.Lerp(from, Vector3.one * endValue, t));
        }

        public static Tween DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float from = 0;
            return new Tween(target, duration, () => from = target.localPosition.y,
                t => target.localPosition = new Vector3(target.localPosition.x, from + (endValue - from) * t, target.localPosition.z));
        }

        public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return new Tween(target, duration, () => from = target.position,
                t => target.position = Vector3.Lerp(from, endValue, t));
        }

        public static Tween DOFade(this Image target, float endValue, float duration)
        {
            float from = 0;
            return new Tween(target, duration, () => from = target.color.a,
                t => target.color = new Color(target.color.r, target.color.g, target.color.b, from + (endValue - from) * t));
        }

        public static Tween DOPivotY(this RectTransform target, float endValue, float duration)
        {
            float from = 0;
            return new Tween(target, duration, () => from = target.pivot.y,
                t => target.pivot = new Vector2(target.pivot.x, from + (endValue - from) * t));
        }
    }
}
