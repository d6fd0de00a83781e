// Stand-in for DOTween (DG.Tweening): the tweens the launcher calls, each moving its value to the
// end over its duration on the engine stand-in's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public class Tween
    {
        private static readonly List<Tween> Running = new List<Tween>();
        private readonly object _target;
        private readonly float _duration;
        private readonly Action<float> _apply;
        private int _loops = 1;
        private LoopType _loopType;
        private Action _onStepComplete;

        /// <summary>
        /// apply takes the share of the way from the start value to the end, 0 to 1.
        /// </summary>
        internal Tween(object target, float duration, Action<float> apply)
        {
            _target = target;
            _duration = duration;
            _apply = apply;
            Running.Add(this);
            PlayerLoop.StartCoroutine(Play());
        }

        /// <summary>
        /// -1 loops forever; Yoyo goes back on every second loop.
        /// </summary>
        public Tween SetLoops(int loops, LoopType loopType)
        {
            _loops = loops;
            _loopType = loopType;
            return this;
        }

        /// <summary>
        /// Called at the end of each loop.
        /// </summary>
        public Tween OnStepComplete(Action action)
        {
            _onStepComplete = action;
            return this;
        }

        internal static void Kill(object target) => Running.RemoveAll(tween => tween._target == target);

        private IEnumerator Play()
        {
            for (var loop = 0; loop != _loops; loop++)
            {
                var time = 0f;
                do
                {
                    yield return null;
                    if (!Running.Contains(this)) yield break;
                    time = Math.Min(time + PlayerLoop.DeltaTime, _duration);
                    var share = _duration > 0 ? time / _duration : 1;
                    _apply(_loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - share : share);
                } while (time < _duration);

                _onStepComplete?.Invoke();
            }

            Running.Remove(this);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOScale(this Transform target, float endValue, float duration)
        {
            var from = target.localScale;
            return new Tween(target, duration, share => target.localScale = new Vector3(
                Lerp(from.x, endValue, share), Lerp(from.y, endValue, share), Lerp(from.z, endValue, share)));
        }

        public static Tween DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            var from = target.sizeDelta;
            return new Tween(target, duration, share => target.sizeDelta = new Vector2(
                Lerp(from.x, endValue.x, share), Lerp(from.y, endValue.y, share)));
        }

        public static Tween DOFillAmount(this Image target, float endValue, float duration)
        {
            var from = target.fillAmount;
            return new Tween(target, duration, share => target.fillAmount = Lerp(from, endValue, share));
        }

        public static void DOKill(this Component target) => Tween.Kill(target);

        private static float Lerp(float from, float to, float share) => from + (to - from) * share;
    }
}
