// Stand-in for DOTween's value tweens (DG.Tweening.Core, DG.Tweening.Plugins.Options): a tweener
// reads its start value through its getter when it starts and writes each step through its setter.
using System;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener
    {
        readonly DOGetter<T1> getter;
        readonly DOSetter<T1> setter;
        readonly Func<T1, T1, float, T1> lerp;
        /// <summary>Start and end from the value read at the start (relative and rotation tweens).</summary>
        internal Func<T1, (T1, T1)> range;
        T1 start, end;
        bool captured;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T1 endValue, float duration, Func<T1, T1, float, T1> lerp)
        {
            this.getter = getter; this.setter = setter; this.lerp = lerp;
            end = endValue;
            this.duration = duration;
        }

        internal override void Capture()
        {
            if (captured) return;
            captured = true;
            start = getter();
            if (range != null) (start, end) = range(start);
        }

        internal override void Set(float k) => setter(lerp(start, end, k));

        /// <summary>From: the given value becomes the start, at once; the current value the end.</summary>
        internal override void MakeFrom()
        {
            captured = true;
            start = end;
            end = getter();
            setter(start);
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
}
