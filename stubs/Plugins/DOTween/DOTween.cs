// Stand-in for DOTween (DG.Tweening): the tweens the game starts. Each tween moves its value from where it starts to
// its end over its duration as frames pass (linear, or along the ease set on it), then calls its OnComplete callback.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        InOutSine,
        OutExpo,
    }

    public abstract class Tween
    {
        internal TweenCallback onComplete;
        internal Ease? ease;

        // Where the value stands at time t (0..1) along the ease.
        internal float Evaluate(float t)
        {
            switch (ease)
            {
                case Ease.InOutSine:
                    return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
                case Ease.OutExpo:
                    return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                default:
                    return t;
            }
        }
    }

    public sealed class Tweener : Tween
    {
        readonly Action<float> apply;
        readonly float duration;
        float elapsed;

        internal Tweener(Action<float> apply, float duration)
        {
            this.apply = apply;
            this.duration = duration;
            TweenRunner.Add(this);
        }

        // Moves the tween on by deltaTime; true once it has reached its end.
        internal bool Advance(float deltaTime)
        {
            elapsed += deltaTime;
            var t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
            apply(Evaluate(t));
            if (t < 1f)
            {
                return false;
            }
            if (onComplete != null)
            {
                onComplete();
            }
            return true;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3? start = null;
            return new Tweener(t =>
            {
                if (target == null) return;
                if (start == null) start = target.localScale;
                target.localScale = Vector3.Lerp(start.Value, endValue, t);
            }, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float? start = null;
            return new Tweener(t =>
            {
                if (target == null) return;
                if (start == null) start = target.alpha;
                target.alpha = Mathf.Lerp(start.Value, endValue, t);
            }, duration);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            float? start = null;
            return new Tweener(t =>
            {
                if (target == null) return;
                if (start == null) start = target.anchoredPosition.x;
                target.anchoredPosition = new Vector2(Mathf.Lerp(start.Value, endValue, t), target.anchoredPosition.y);
            }, duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            float? start = null;
            return new Tweener(t =>
            {
                if (target == null) return;
                if (start == null) start = target.anchoredPosition.y;
                target.anchoredPosition = new Vector2(target.anchoredPosition.x, Mathf.Lerp(start.Value, endValue, t));
            }, duration);
        }
    }

    // Advances the running tweens once per frame.
    sealed class TweenRunner : MonoBehaviour
    {
        static TweenRunner instance;
        readonly List<Tweener> tweens = new List<Tweener>();

        internal static void Add(Tweener tween)
        {
            if (instance == null)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<TweenRunner>();
            }
            instance.tweens.Add(tween);
        }

        void Update()
        {
            foreach (var tween in tweens.ToArray())
            {
                if (tween.Advance(Time.deltaTime))
                {
                    tweens.Remove(tween);
                }
            }
        }
    }
}
