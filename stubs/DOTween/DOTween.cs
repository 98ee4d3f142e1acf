// Stand-in for the DOTween plug-in: tweens of floats, vectors and colours that advance every frame
// (on scaled time, or unscaled with SetUpdate(true)), end on their end value and then call
// OnComplete. A plain replacement written for this project from the way the game calls it.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Linear, OutQuad, InOutQuad, InBack, OutBack }

    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
    public delegate void TweenCallback();

    public class Tweener
    {
        internal UnityEngine.Object target;
        internal Action<float> apply;
        internal float duration;

        float elapsed;
        Ease ease = Ease.OutQuad;
        bool unscaled;
        bool playing = true;
        TweenCallback onComplete;

        public Tweener SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public Tweener SetUpdate(bool isIndependentUpdate)
        {
            unscaled = isIndependentUpdate;
            return this;
        }

        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        public bool IsPlaying() => playing;

        /// <summary>
        /// With complete, the tween jumps to its end value and calls OnComplete first.
        /// </summary>
        public void Kill(bool complete = false)
        {
            if (!playing)
                return;
            playing = false;
            if (complete)
                Finish();
        }

        internal void Update()
        {
            elapsed += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            if (elapsed < duration)
            {
                apply(Eased(elapsed / duration));
                return;
            }
            playing = false;
            Finish();
        }

        void Finish()
        {
            apply(1);
            onComplete?.Invoke();
        }

        float Eased(float t)
        {
            const float c1 = 1.70158f, c3 = c1 + 1;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack: return 1 + c3 * (t - 1) * (t - 1) * (t - 1) + c1 * (t - 1) * (t - 1);
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public static class DOTween
    {
        internal static List<Tweener> tweens = new List<Tweener>();

        internal static Tweener Play(UnityEngine.Object target, float duration, Action<float> apply)
        {
            var tweener = new Tweener { target = target, duration = duration, apply = apply };
            tweens.Add(tweener);
            return tweener;
        }

        /// <summary>
        /// A tween whose target was destroyed is dropped without completing.
        /// </summary>
        internal static void Update()
        {
            foreach (var tweener in tweens.ToArray())
            {
                if (tweener.IsPlaying() && !(tweener.target is object && !tweener.target))
                    Host.Safely(tweener.Update);
                if (!tweener.IsPlaying() || (tweener.target is object && !tweener.target))
                    tweens.Remove(tweener);
            }
        }

        /// <summary>
        /// The tween belongs to the object that made the setter, when it is one.
        /// </summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float start = getter();
            return Play(setter.Target as UnityEngine.Object, duration, t => setter(start + (endValue - start) * t));
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            Vector3 start = getter();
            return Play(setter.Target as UnityEngine.Object, duration, t => setter(Vector3.Lerp(start, endValue, t)));
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.localScale;
            return DOTween.Play(target, duration, t => target.localScale = Vector3.Lerp(start, endValue, t));
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.position;
            return DOTween.Play(target, duration, t => target.position = Vector3.Lerp(start, endValue, t));
        }

        /// <summary>
        /// Shakes the scale by the punch, fading out, and ends on the starting scale.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            Vector3 start = target.localScale;
            return DOTween.Play(target, duration, t => target.localScale = start + punch * (Mathf.Sin(t * vibrato * Mathf.PI) * (1 - t)))
                .SetEase(Ease.Linear);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            Color start = target.color;
            return DOTween.Play(target, duration, t => target.color = Color.Lerp(start, endValue, t));
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            Color start = target.color;
            return DOTween.Play(target, duration, t => target.color = Color.Lerp(start, endValue, t));
        }

        /// <summary>
        /// Kills the target's tweens, completing them first when asked; counts them.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            int killed = 0;
            foreach (var tweener in DOTween.tweens.ToArray())
                if (ReferenceEquals(tweener.target, target) && tweener.IsPlaying())
                {
                    tweener.Kill(complete);
                    killed++;
                }
            return killed;
        }
    }
}
