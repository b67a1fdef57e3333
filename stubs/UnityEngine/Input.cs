// Stand-in for the Unity engine: Input, a device stand-in whose axes, keys, mouse, touches and
// accelerometer are set by the host (EngineHost.Set*). "Down" means pressed since the last frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysBefore = new HashSet<KeyCode>();
        internal static bool[] mouse = new bool[3];
        static bool[] mouseBefore = new bool[3];
        internal static Vector3 mousePos;
        internal static Touch[] touchList = new Touch[0];
        internal static Vector3 accel;

        public static Vector3 acceleration { get { return accel; } }
        public static Vector3 mousePosition { get { return mousePos; } }

        /// <summary>
        /// An axis the host never set gives 0 in this stub, unlike Unity, which throws an
        /// ArgumentException for an axis name that is not set up in its input settings.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !keysBefore.Contains(key); }
        public static bool GetMouseButton(int button) { return mouse[button]; }
        public static bool GetMouseButtonDown(int button) { return mouse[button] && !mouseBefore[button]; }
        public static bool GetMouseButtonUp(int button) { return !mouse[button] && mouseBefore[button]; }

        public static int touchCount { get { return touchList.Length; } }
        public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
        public static Touch GetTouch(int index) { return touchList[index]; }

        internal static void EndFrame()
        {
            keysBefore.Clear();
            keysBefore.UnionWith(keys);
            mouseBefore = (bool[])mouse.Clone();
        }

        internal static void Reset()
        {
            axes.Clear();
            keys.Clear();
            keysBefore.Clear();
            mouse = new bool[3];
            mouseBefore = new bool[3];
            mousePos = Vector3.zero;
            touchList = new Touch[0];
            accel = Vector3.zero;
        }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    // Keys with Unity's values: letters, space and arrows.
    public enum KeyCode
    {
        None = 0,
        Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
    }
}
