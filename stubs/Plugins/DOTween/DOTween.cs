// Stand-in for the DOTween plug-in (DG.Tweening): the transform tweens the game calls, run by a hidden runner.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal UnityEngine.Object target;
        internal float duration;
        internal float elapsed;
        internal Action<float> apply;
        internal TweenCallback onComplete;
    }

    public class Tweener : Tween
    {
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
            Vector3 from = target.localScale;
            return TweenRunner.Add(target, duration, t => target.localScale = Vector3.Lerp(from, endValue, t));
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            float from = target.localScale.x;
            return TweenRunner.Add(target, duration, t => { Vector3 s = target.localScale; s.x = Mathf.Lerp(from, endValue, t); target.localScale = s; });
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            float from = target.localScale.y;
            return TweenRunner.Add(target, duration, t => { Vector3 s = target.localScale; s.y = Mathf.Lerp(from, endValue, t); target.localScale = s; });
        }

        /// <summary>
        /// The snapping argument is ignored here, while DOTween rounds the moved value to whole
        /// numbers when it is true.
        /// </summary>
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = target.localPosition.y;
            return TweenRunner.Add(target, duration, t => { Vector3 p = target.localPosition; p.y = Mathf.Lerp(from, endValue, t); target.localPosition = p; });
        }

        // Shakes the scale around its start by punch, fading out, and ends on the start scale.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 from = target.localScale;
            // The elasticity argument is ignored here, while DOTween uses it, from 0 to 1, to set
            // how far the scale swings back past its start.
            return TweenRunner.Add(target, duration, t => target.localScale = from + punch * (Mathf.Sin(t * Mathf.PI * vibrato) * (1 - t)));
        }
    }

    // Hidden object that steps every running tween each frame.
    internal class TweenRunner : MonoBehaviour
    {
        static TweenRunner instance;
        static readonly List<Tween> tweens = new List<Tween>();

        internal static Tweener Add(UnityEngine.Object target, float duration, Action<float> apply)
        {
            if (instance == null)
            {
                GameObject go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<TweenRunner>();
                tweens.Clear();
            }
            Tweener tw = new Tweener { target = target, duration = duration, apply = apply };
            tweens.Add(tw);
            return tw;
        }

        void Update()
        {
            foreach (Tween tw in tweens.ToArray())
            {
                if (tw.target == null)
                {
                    tweens.Remove(tw);
                    continue;
                }
                tw.elapsed += Time.deltaTime;
                // Progress here is linear, while DOTween eases each tween with its default ease,
                // OutQuad, unless another ease is set.
                float t = tw.duration <= 0 ? 1 : Mathf.Clamp01(tw.elapsed / tw.duration);
                tw.apply(t);
                if (t >= 1)
                {
                    tweens.Remove(tw);
                    if (tw.onComplete != null)
                    {
                        tw.onComplete();
                    }
                }
            }
        }
    }
}
