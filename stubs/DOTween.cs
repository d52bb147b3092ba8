// Stand-in of DOTween (DG.Tweening): a plain replacement, not its code. A tween starts playing when it
// is made, runs over the frames for its duration, ends exactly on its target and then calls OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class Tween
    {
        internal static readonly List<Tween> running = new List<Tween>();
        private readonly Func<Action<float>> begin;
        private Action<float> apply;
        private Action onComplete;
        internal float duration, elapsed;

        // begin reads the start value when the tween starts and gives the setter for progress 0 to 1.
        internal Tween(float duration, Func<Action<float>> begin)
        {
            this.duration = duration;
            this.begin = begin;
            running.Add(this);
        }

        internal bool Done => elapsed >= duration;

        public Tween OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        public Tween Play()
        {
            return this;
        }

        // Advances by time and gives back what is left of it once the tween has ended.
        internal virtual float Step(float time)
        {
            apply ??= begin();
            float used = Math.Min(time, duration - elapsed);
            elapsed += used;
            // Progress is applied linearly in this stub. DOTween's default ease is OutQuad, so
            // there a tween moves fast at first and slows toward its target.
            apply(Done ? 1 : elapsed / duration);
            if (Done)
            {
                onComplete?.Invoke();
            }
            return time - used;
        }

        internal void Complete()
        {
            onComplete?.Invoke();
        }

        internal static void StepAll(float time)
        {
            foreach (Tween tween in running.ToArray())
            {
                tween.Step(time);
                if (tween.Done)
                {
                    running.Remove(tween);
                }
            }
        }
    }

    public class Sequence : Tween
    {
        private readonly List<Tween> items = new List<Tween>();

        internal Sequence() : base(0, null)
        {
        }

        public Sequence Append(Tween tween)
        {
            running.Remove(tween);
            items.Add(tween);
            duration += tween.duration;
            return this;
        }

        internal override float Step(float time)
        {
            foreach (Tween item in items)
            {
                if (!item.Done)
                {
                    time = item.Step(time);
                }
                if (!item.Done)
                {
                    return 0;
                }
            }
            elapsed = duration;
            Complete();
            return time;
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();
    }

    public static class ShortcutExtensions
    {
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tween(duration, () =>
            {
                Vector3 from = target.position;
                return p => target.position = p < 1 ? Vector3.Lerp(from, endValue, p) : endValue;
            });
        }

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tween(duration, () =>
            {
                Vector3 from = target.localScale;
                return p => target.localScale = p < 1 ? Vector3.Lerp(from, endValue, p) : endValue;
            });
        }

        public static Tween DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return new Tween(duration, () =>
            {
                Quaternion from = target.rotation;
                float sign = from.x * endValue.x + from.y * endValue.y + from.z * endValue.z + from.w * endValue.w < 0 ? -1 : 1;
                return p =>
                {
                    Quaternion q = new Quaternion(from.x + (sign * endValue.x - from.x) * p, from.y + (sign * endValue.y - from.y) * p, from.z + (sign * endValue.z - from.z) * p, from.w + (sign * endValue.w - from.w) * p);
                    float length = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
                    target.rotation = p < 1 ? new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length) : endValue;
                };
            });
        }
    }
}
