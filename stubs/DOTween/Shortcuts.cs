// Stand-in for DOTween's shortcut extensions (DG.Tweening): DOMove, DOJump, DOScale, DORotate,
// DOAnchorPos, DOFade, DOColor, DOText and DOKill on the engine stand-in's components, as the
// scripts call them. Each tween reads its start value when it starts.
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // ---- Transform ----
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return V3(target, () => target.position, v => target.position = v, endValue, duration, AxisConstraint.None, snapping);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return V3(target, () => target.position, v => target.position = v, new Vector3(endValue, 0, 0), duration, AxisConstraint.X, snapping);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return V3(target, () => target.position, v => target.position = v, new Vector3(0, endValue, 0), duration, AxisConstraint.Y, snapping);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return V3(target, () => target.localScale, v => target.localScale = v, endValue, duration, AxisConstraint.None, false);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return V3(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, 0, 0), duration, AxisConstraint.X, false);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return V3(target, () => target.localScale, v => target.localScale = v, new Vector3(0, endValue, 0), duration, AxisConstraint.Y, false);
        }

        // Rotations take the short way round (DOTween's RotateMode.Fast).
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return Rotate(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return Rotate(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration);
        }

        // A jump is a Sequence (as in DOTween), eased OutQuad unless the caller sets another ease.
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return Jump(target, () => target.position, v => target.position = v, endValue, jumpPower, numJumps, duration, snapping);
        }

        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return Jump(target, () => target.localPosition, v => target.localPosition = v, endValue, jumpPower, numJumps, duration, snapping);
        }

        // Kills the tweens whose target or id is this component.
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        // ---- RectTransform ----
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return V3(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, AxisConstraint.None, snapping);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return V3(target, () => target.anchoredPosition, v => target.anchoredPosition = v, new Vector3(endValue, 0, 0), duration, AxisConstraint.X, snapping);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return V3(target, () => target.anchoredPosition, v => target.anchoredPosition = v, new Vector3(0, endValue, 0), duration, AxisConstraint.Y, snapping);
        }

        // ---- Renderers and UI ----
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return To(target, () => target.color, c => target.color = c, duration, (s, p) =>
                new Color(L(s.r, endValue.r, p), L(s.g, endValue.g, p), L(s.b, endValue.b, p), L(s.a, endValue.a, p)));
        }

        // Types endValue out over the duration, replacing the text that was there.
        public static Tweener DOText(this Text target, string endValue, float duration)
        {
            string end = endValue ?? "";
            return To(target, () => target.text ?? "", v => target.text = v, duration, (s, p) =>
            {
                // Counts every character of endValue, rich text tags included, so a tag can show
                // half typed while the text runs; DOTween's DOText has rich text on by default and
                // skips over tags as it reveals the text.
                int n = Math.Max(0, Math.Min(end.Length, (int)Math.Round(end.Length * p)));
                if (n >= end.Length || n >= s.Length) return end.Substring(0, n);
                int keep = s.Length > end.Length ? s.Length - (int)(s.Length * ((float)n / end.Length)) : s.Length - n;
                return end.Substring(0, n) + s.Substring(n, Math.Min(keep, s.Length - n));
            });
        }

        // ---- helpers ----
        static Tweener To<T>(object target, DOGetter<T> getter, DOSetter<T> setter, float duration, Func<T, float, T> valueAt)
        {
            T start = default(T);
            return new Tweener(target, duration, () => start = getter(), p => setter(valueAt(start, p)));
        }

        static Tweener V3(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, AxisConstraint axis, bool snapping)
        {
            VectorOptions o = new VectorOptions { axisConstraint = axis, snapping = snapping };
            return To(target, getter, setter, duration, (s, p) => Constrain(getter(), s + (endValue - s) * p, o));
        }

        static Vector3 Constrain(Vector3 current, Vector3 v, VectorOptions o)
        {
            if (o.snapping) v = new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
            switch (o.axisConstraint)
            {
                case AxisConstraint.X: current.x = v.x; return current;
                case AxisConstraint.Y: current.y = v.y; return current;
                default: return v;
            }
        }

        static Tweener Rotate(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            DOGetter<Vector3> start = () =>
            {
                Vector3 e = getter();
                return new Vector3(Wrap(e.x), Wrap(e.y), Wrap(e.z));
            };
            return To(target, start, setter, duration, (s, p) =>
                s + new Vector3(Turn(endValue.x, s.x), Turn(endValue.y, s.y), Turn(endValue.z, s.z)) * p);
        }

        static float Wrap(float angle)
        {
            angle %= 360;
            return angle < 0 ? angle + 360 : angle;
        }

        // The change from 'from' to 'to' that never turns more than 180 degrees.
        static float Turn(float to, float from)
        {
            float d = (to > 360 ? to % 360 : to) - from;
            float abs = Math.Abs(d);
            return abs <= 180 ? d : d > 0 ? -(360 - abs) : 360 - abs;
        }

        // x and z move linearly, y follows numJumps hops of jumpPower plus an OutQuad rise to the end.
        static Sequence Jump(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue,
            float jumpPower, int numJumps, float duration, bool snapping)
        {
            int n = Math.Max(1, numJumps);
            VectorOptions o = new VectorOptions { snapping = snapping };
            Tweener t = To(target, getter, setter, duration, (s, p) => Constrain(s, new Vector3(L(s.x, endValue.x, p),
                s.y + jumpPower * Hop(p, n) + (endValue.y - s.y) * Tween.Evaluate(Ease.OutQuad, p), L(s.z, endValue.z, p)), o));
            t.ease = Ease.Linear;
            Sequence seq = DOTween.Sequence().Append(t);
            seq.target = target;
            seq.ease = Ease.OutQuad;
            return seq;
        }

        // Height of the hops at fraction p: up eased OutQuad, down as its mirror.
        static float Hop(float p, int n)
        {
            float x = p * 2 * n;
            int k = (int)x;
            if (k >= 2 * n) return 0;
            float u = x - k;
            return Tween.Evaluate(Ease.OutQuad, k % 2 == 0 ? u : 1 - u);
        }

        static Tweener Fade(object target, DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return To(target, getter, setter, duration, (s, p) =>
            {
                Color c = getter();
                c.a = L(s.a, endValue, p);
                return c;
            });
        }

        static float L(float a, float b, float p)
        {
            return a + (b - a) * p;
        }
    }
}
