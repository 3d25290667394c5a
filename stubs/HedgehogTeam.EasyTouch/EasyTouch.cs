// Stand-in for EasyTouch (HedgehogTeam.EasyTouch, touch gestures): the static gesture events, raised
// by the host for a picked object as a real touch would raise them. Screen and world points are one.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public delegate void GestureHandler(Gesture gesture);

    public class Gesture
    {
        public GameObject pickedObject;
        public Vector2 position;
        internal Vector3 world;
        /// <summary>The world point under the touch.</summary>
        public Vector3 GetTouchToWorldPoint(Vector2 screenPosition) => world;
    }

    public static class EasyTouch
    {
        public static event GestureHandler On_TouchStart, On_TouchUp, On_SimpleTap, On_DragStart, On_Drag, On_DragEnd;

        static Gesture At(GameObject picked, Vector3 world) => new Gesture { pickedObject = picked, position = world, world = world };

        /// <summary>A tap on the object: TouchStart, TouchUp, SimpleTap.</summary>
        public static void RaiseTap(GameObject picked)
        {
            var g = At(picked, picked != null ? picked.transform.position : Vector3.zero);
            On_TouchStart?.Invoke(g);
            On_TouchUp?.Invoke(g);
            On_SimpleTap?.Invoke(g);
        }

        /// <summary>A drag of the object from one world point to another: TouchStart, DragStart,
        /// Drag, DragEnd, TouchUp.</summary>
        public static void RaiseDrag(GameObject picked, Vector3 worldFrom, Vector3 worldTo)
        {
            var from = At(picked, worldFrom);
            var to = At(picked, worldTo);
            On_TouchStart?.Invoke(from);
            On_DragStart?.Invoke(from);
            On_Drag?.Invoke(to);
            On_DragEnd?.Invoke(to);
            On_TouchUp?.Invoke(to);
        }
    }
}
