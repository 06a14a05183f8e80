// Small working replacement of DOTween (DG.Tweening): the shortcuts, options and callback that the
// scripts in src/ call. Tweens run on the engine's frames from a "[DOTween]" object, as DOTween's own do.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only these four eases exist here, while DOTween has many more. A tween without SetEase uses
    /// OutQuad, which is also DOTween's default.
    /// </summary>
    public enum Ease { OutQuad, Linear, InQuint, OutQuint }

    /// <summary>
    /// After its delay it takes its start value and moves along its ease, ending exactly on the end
    /// value, then calls OnComplete. A tween whose target is destroyed is killed without OnComplete.
    /// </summary>
    public sealed class Tweener
    {
        private readonly UnityEngine.Object target;
        private readonly Func<Action<float>> begin;
        private readonly float duration;
        private Action<float> apply;
        private float elapsed;
        private float delay;
        private Ease ease;
        private Action onComplete;

        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            TweenRunner.Add(this);
        }

        public Tweener SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public Tweener SetDelay(float delay)
        {
            this.delay = delay;
            return this;
        }

        public Tweener OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        /// <summary>True once the tween is done or killed.</summary>
        internal bool Step(float deltaTime)
        {
            if (!target) return true;
            elapsed += deltaTime;
            if (elapsed < delay) return false;
            apply ??= begin();
            float t = Math.Min(1, (elapsed - delay) / duration);
            apply(Evaluate(t));
            if (t < 1) return false;
            onComplete?.Invoke();
            return true;
        }

        float Evaluate(float t) => ease switch
        {
            Ease.Linear => t,
            Ease.InQuint => t * t * t * t * t,
            Ease.OutQuint => 1 - MathF.Pow(1 - t, 5),
            _ => 1 - (1 - t) * (1 - t),
        };

        /// <summary>Exact at both ends.</summary>
        internal static float Lerp(float from, float to, float e) => from * (1 - e) + to * e;
    }

    internal sealed class TweenRunner : MonoBehaviour
    {
        private static TweenRunner runner;
        private readonly List<Tweener> tweens = new List<Tweener>();

        internal static void Add(Tweener tween)
        {
            if (!runner) runner = new GameObject("[DOTween]").AddComponent<TweenRunner>();
            runner.tweens.Add(tween);
        }

        void Update()
        {
            foreach (Tweener tween in tweens.ToArray())
                if (tween.Step(Time.deltaTime)) tweens.Remove(tween);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            LocalMove(target, endValue, duration, snapping, false);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            LocalMove(target, endValue, duration, snapping, true);

        static Tweener LocalMove(Transform target, float endValue, float duration, bool snapping, bool y) =>
            new Tweener(target, duration, () =>
            {
                float from = y ? target.localPosition.y : target.localPosition.x;
                return e =>
                {
                    float v = Tweener.Lerp(from, endValue, e);
                    if (snapping) v = MathF.Round(v);
                    Vector3 p = target.localPosition;
                    if (y) p.y = v;
                    else p.x = v;
                    target.localPosition = p;
                };
            });

        public static Tweener DOOffset(this Material target, Vector2 endValue, string property, float duration) =>
            new Tweener(target, duration, () =>
            {
                Vector2 from = target.GetTextureOffset(property);
                return e => target.SetTextureOffset(property, new Vector2(Tweener.Lerp(from.x, endValue.x, e), Tweener.Lerp(from.y, endValue.y, e)));
            });
    }
}
