// Stand-in for DOTween's settings and shortcut extensions (DG.Tweening): chained settings on a
// tween, and tweens of a transform's position, scale and rotation and of a renderer's colour, and
// their kill.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        /// <summary>
        /// Unlike DOTween, which ignores a delay set after the tween has started, this stub takes
        /// it at any time, so a later call shifts the rest of the tween.
        /// </summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        /// <summary>The amplitude is the overshoot of the Back eases; both shape the Elastic ones.</summary>
        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            t.ease = ease;
            t.overshoot = t.amplitude = amplitude;
            if (period > 0) t.period = period;
            return t;
        }

        /// <summary>loops: -1 repeats for ever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops < 0 ? -1 : Math.Max(loops, 1);
            t.loopType = loopType;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T From<T>(this T t) where T : Tweener { t.MakeFrom(); return t; }
    }

    public static class ShortcutExtensions
    {
        static TweenerCore<Vector3, Vector3, VectorOptions> V(UnityEngine.Object target, DOGetter<Vector3> get, DOSetter<Vector3> set,
            Vector3 end, float duration, Func<Vector3, (Vector3, Vector3)> range = null) =>
            DOTween.Add(new TweenerCore<Vector3, Vector3, VectorOptions>(get, set, end, duration, DOTween.Lerp) { range = range }, target);

        static TweenerCore<float, float, FloatOptions> F(UnityEngine.Object target, DOGetter<float> get, DOSetter<float> set, float end, float duration) =>
            DOTween.Add(new TweenerCore<float, float, FloatOptions>(get, set, end, duration, DOTween.Lerp), target);

        /// <summary>Stops the tweens of this transform or renderer.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            V(t, () => t.position, v => t.position = Snap(v, snapping), endValue, duration);

        public static TweenerCore<float, float, FloatOptions> DOMoveX(this Transform t, float endValue, float duration) =>
            F(t, () => t.position.x, x => { var p = t.position; p.x = x; t.position = p; }, endValue, duration);

        public static TweenerCore<float, float, FloatOptions> DOMoveY(this Transform t, float endValue, float duration) =>
            F(t, () => t.position.y, y => { var p = t.position; p.y = y; t.position = p; }, endValue, duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            V(t, () => t.localPosition, v => t.localPosition = Snap(v, snapping), endValue, duration);

        public static TweenerCore<float, float, FloatOptions> DOLocalMoveY(this Transform t, float endValue, float duration) =>
            F(t, () => t.localPosition.y, y => { var p = t.localPosition; p.y = y; t.localPosition = p; }, endValue, duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform t, Vector3 endValue, float duration) =>
            V(t, () => t.localScale, v => t.localScale = v, endValue, duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform t, float endValue, float duration) =>
            t.DOScale(Vector3.one * endValue, duration);

        /// <summary>
        /// RotateMode.LocalAxisAdd here adds the given angles to the Euler angles read when the
        /// tween starts and moves them in a straight line, while DOTween turns the object about its
        /// own local axes, as Transform.Rotate does with Space.Self.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            V(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration, Turn(endValue, mode));

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            V(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration, Turn(endValue, mode));

        /// <summary>Fast: to the given angles the short way round (the start is taken as its
        /// equivalent angle nearest to the end); LocalAxisAdd: by the given angles.</summary>
        static Func<Vector3, (Vector3, Vector3)> Turn(Vector3 e, RotateMode mode) => mode == RotateMode.LocalAxisAdd
            ? s => (s, s + e)
            : s => (new Vector3(e.x - Delta(s.x, e.x), e.y - Delta(s.y, e.y), e.z - Delta(s.z, e.z)), e);

        static float Delta(float from, float to) => ((to - from) % 360 + 540) % 360 - 180;

        /// <summary>Springs the scale by punch and back to where it was: vibrato half-swings that
        /// die away, those past the start scaled by elasticity (0..1).</summary>
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            var tw = new TweenerCore<Vector3, Vector3, VectorOptions>(() => t.localScale, v => t.localScale = v, punch, duration, DOTween.Lerp)
            {
                range = s => (s, s + punch),
                curve = r => { float f = MathF.Sin(r * MathF.PI * vibrato) * (1 - r); return f < 0 ? f * elasticity : f; },
            };
            return DOTween.Add(tw, t);
        }

        public static TweenerCore<float, float, FloatOptions> DOFade(this SpriteRenderer r, float endValue, float duration) =>
            F(r, () => r.color.a, a => { var c = r.color; c.a = a; r.color = c; }, endValue, duration);

        /// <summary>Images and texts (TextMeshProUGUI) alike.</summary>
        public static TweenerCore<float, float, FloatOptions> DOFade(this Graphic g, float endValue, float duration) =>
            F(g, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, endValue, duration);

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic g, Color endValue, float duration) =>
            DOTween.Add(new TweenerCore<Color, Color, ColorOptions>(() => g.color, c => g.color = c, endValue, duration, Color.Lerp), g);
    }
}
