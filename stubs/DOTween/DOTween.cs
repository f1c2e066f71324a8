// Stand-in for DOTween (DG.Tweening), an outside tween library that can't be had here: the DOTween entry points and the Transform shortcuts.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float fStart = 0f;
            return new Tweener(duration,
                () => fStart = getter(),
                e => setter(fStart + (endValue - fStart) * e));
        }

        /// <summary>Kills every tween and sequence at once, with no callbacks.</summary>
        public static void Clear(bool destroy = false)
        {
            TweenManager.KillAll();
        }

        /// <summary>Kills the tweens and sequences given this target, with no callbacks.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            return TweenManager.Kill(targetOrId);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 vStart = Vector3.zero;
            Vector3 vEnd = new Vector3(endValue, endValue, endValue);
            return new Tweener(duration,
                () => vStart = target.localScale,
                e => target.localScale = vStart + (vEnd - vStart) * e);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            float fStart = 0f;
            return new Tweener(duration,
                () => fStart = target.localScale.y,
                e =>
                {
                    Vector3 v = target.localScale;
                    target.localScale = new Vector3(v.x, fStart + (endValue - fStart) * e, v.z);
                });
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            float fStart = 0f;
            return new Tweener(duration,
                () => fStart = target.localPosition.x,
                e =>
                {
                    Vector3 v = target.localPosition;
                    float x = fStart + (endValue - fStart) * e;
                    target.localPosition = new Vector3(x, v.y, v.z);
                });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float fStart = 0f;
            return new Tweener(duration,
                () => fStart = target.localPosition.y,
                e =>
                {
                    Vector3 v = target.localPosition;
                    float y = fStart + (endValue - fStart) * e;
                    target.localPosition = new Vector3(v.x, y, v.z);
                });
        }

        /// <summary>
        /// Shakes the scale around its start by up to punch, in vibrato half-swings that die away
        /// linearly. Ends at the start scale.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10)
        {
            Vector3 vStart = Vector3.zero;
            return new Tweener(duration,
                () => vStart = target.localScale,
                t =>
                {
                    target.localScale = vStart + punch * (MathF.Sin(t * MathF.PI * Mathf.Max(1, vibrato)) * (1f - t));
                },
                false);
        }
    }
}
