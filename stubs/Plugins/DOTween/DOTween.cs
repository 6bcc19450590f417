// Stand-in for DOTween (DG.Tweening): the tweens the game starts. Each tween moves its value from where it starts to
// its end over its duration as frames pass (linear), then calls its OnComplete callback.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal TweenCallback onComplete;
        internal bool isComplete;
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
            apply(t);
            if (t < 1f)
            {
                return false;
            }
            isComplete = true;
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
