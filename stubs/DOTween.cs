// Stand-in for DOTween (DG.Tweening), which no registry serves: the tweens src/ starts, run by the engine
// stand-in's frame loop. The start value is read when the delay ends; the end value is set exactly at the end.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using V4 = System.Numerics.Vector4;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Linear, OutQuad, OutBack }
    public enum LoopType { Restart, Yoyo }
    public enum PathType { Linear }
    public enum PathMode { Full3D }

    public class Tween
    {
        internal readonly object target;
        internal Func<Tween, Action<float>> begin;
        internal float length;
        internal bool relative, killed;
        Action<float> apply;
        float duration, delay, elapsed;
        bool started, speedBased;
        int loops = 1;
        LoopType loopType;
        Ease ease = Ease.OutQuad;
        TweenCallback onStart, onUpdate, onComplete;

        internal Tween(object target, float duration) { this.target = target; this.duration = duration; }

        public Tween SetEase(Ease value) { ease = value; return this; }
        public Tween SetDelay(float value) { delay = value; return this; }
        public Tween SetLoops(int count, LoopType type = LoopType.Restart) { loops = count; loopType = type; return this; }
        public Tween SetRelative() { relative = true; return this; }
        public Tween SetSpeedBased() { speedBased = true; return this; }
        public Tween OnStart(TweenCallback action) { onStart = action; return this; }
        public Tween OnUpdate(TweenCallback action) { onUpdate = action; return this; }
        public Tween OnComplete(TweenCallback action) { onComplete = action; return this; }

        float Evaluate(float p)
        {
            switch (ease)
            {
                case Ease.Linear: return p;
                case Ease.OutBack: const float s = 1.70158f; p -= 1; return p * p * ((s + 1) * p + s) + 1;
                default: return p * (2 - p);
            }
        }

        /// <summary>Advances the tween; false once it is over.</summary>
        internal bool Step(float dt)
        {
            if (killed || target is UnityEngine.Object o && !o) return false;
            elapsed += dt;
            if (elapsed < delay) return true;
            if (!started)
            {
                started = true;
                apply = begin(this);
                if (speedBased) duration = duration > 0 ? length / duration : 0;
                onStart?.Invoke();
            }
            float t = duration > 0 ? (elapsed - delay) / duration : float.MaxValue;
            if (loops >= 0 && t >= loops)
            {
                apply(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0 : 1);
                onUpdate?.Invoke();
                onComplete?.Invoke();
                return false;
            }
            int loop = (int)t;
            float p = t - loop;
            apply(Evaluate(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - p : p));
            onUpdate?.Invoke();
            return !killed;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        /// <summary>Stops the target's tweens without completing them.</summary>
        public static int Kill(object target)
        {
            var found = tweens.Where(t => Equals(t.target, target) && !t.killed).ToList();
            found.ForEach(t => t.killed = true);
            return found.Count;
        }

        internal static void Update(float dt)
        {
            foreach (var tween in tweens.ToList())
            {
                bool running = false;
                Engine.Guard(() => running = tween.Step(dt));
                if (!running) tweens.Remove(tween);
            }
        }

        internal static Tween To(object target, Func<V4> get, Action<V4> set, V4 end, float duration)
        {
            var tween = new Tween(target, duration);
            tween.begin = t =>
            {
                V4 a = get(), b = t.relative ? a + end : end;
                t.length = V4.Distance(a, b);
                return p => set(p == 1 ? b : a + (b - a) * p);
            };
            tweens.Add(tween);
            return tween;
        }

        internal static V4 V(Vector3 v) => new V4(v.x, v.y, v.z, 0);
        internal static Vector3 V3(V4 v) => new Vector3(v.X, v.Y, v.Z);
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// snapping is ignored, unlike DOTween, which rounds the values to whole numbers when it is
        /// true.
        /// </summary>
        public static Tween DOMove(this Transform t, Vector3 end, float duration, bool snapping = false) =>
            DOTween.To(t, () => DOTween.V(t.position), v => t.position = DOTween.V3(v), DOTween.V(end), duration);

        public static Tween DOMoveY(this Transform t, float end, float duration, bool snapping = false) =>
            DOTween.To(t, () => new V4(t.position.y, 0, 0, 0), v => t.position = new Vector3(t.position.x, v.X, t.position.z), new V4(end, 0, 0, 0), duration);

        public static Tween DOScale(this Transform t, Vector3 end, float duration) =>
            DOTween.To(t, () => DOTween.V(t.localScale), v => t.localScale = DOTween.V3(v), DOTween.V(end), duration);

        public static Tween DOScaleX(this Transform t, float end, float duration) =>
            DOTween.To(t, () => new V4(t.localScale.x, 0, 0, 0), v => t.localScale = new Vector3(v.X, t.localScale.y, t.localScale.z), new V4(end, 0, 0, 0), duration);

        /// <summary>
        /// The Euler angles are blended axis by axis, so 350 to 10 turns the long way, unlike
        /// DOTween's default RotateMode.Fast, which takes the shortest way.
        /// </summary>
        public static Tween DORotate(this Transform t, Vector3 end, float duration) =>
            DOTween.To(t, () => DOTween.V(t.eulerAngles), v => t.eulerAngles = DOTween.V3(v), DOTween.V(end), duration);

        /// <summary>
        /// snapping is ignored here too, unlike DOTween, where true rounds to whole numbers.
        /// </summary>
        public static Tween DOAnchorPosX(this RectTransform t, float end, float duration, bool snapping = false) =>
            DOTween.To(t, () => new V4(t.anchoredPosition.x, 0, 0, 0), v => t.anchoredPosition = new Vector2(v.X, t.anchoredPosition.y), new V4(end, 0, 0, 0), duration);

        public static Tween DOOrthoSize(this Camera c, float end, float duration) =>
            DOTween.To(c, () => new V4(c.orthographicSize, 0, 0, 0), v => c.orthographicSize = v.X, new V4(end, 0, 0, 0), duration);

        public static Tween DOFade(this SpriteRenderer r, float end, float duration) =>
            DOTween.To(r, () => new V4(r.color.a, 0, 0, 0), v => r.color = new Color(r.color.r, r.color.g, r.color.b, v.X), new V4(end, 0, 0, 0), duration);

        public static Tween DOFade(this Graphic g, float end, float duration) =>
            DOTween.To(g, () => new V4(g.color.a, 0, 0, 0), v => g.color = new Color(g.color.r, g.color.g, g.color.b, v.X), new V4(end, 0, 0, 0), duration);

        public static Tween DOColor(this SpriteRenderer r, Color end, float duration) =>
            DOTween.To(r, () => new V4(r.color.r, r.color.g, r.color.b, r.color.a), v => r.color = new Color(v.X, v.Y, v.Z, v.W), new V4(end.r, end.g, end.b, end.a), duration);

        /// <summary>Moves along the polyline from the current position through the points.</summary>
        public static Tween DOPath(this Transform t, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            var tween = new Tween(t, duration);
            tween.begin = tw =>
            {
                var points = new[] { t.position }.Concat(path).ToArray();
                var lengths = points.Skip(1).Select((p, i) => Vector3.Distance(points[i], p)).ToArray();
                tw.length = lengths.Sum();
                return p =>
                {
                    float left = p * tw.length;
                    for (int i = 0; i < lengths.Length; i++, left -= lengths[i - 1])
                        if (left <= lengths[i] && lengths[i] > 0 && p < 1)
                        {
                            t.position = points[i] + (points[i + 1] - points[i]) * (left / lengths[i]);
                            return;
                        }
                    t.position = points[points.Length - 1];
                };
            };
            DOTween.tweens.Add(tween);
            return tween;
        }

        /// <summary>
        /// complete is ignored, so tweens always stop where they are, unlike DOTween, where true
        /// first jumps them to their end values.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target);
    }
}
