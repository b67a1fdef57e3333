// Stand-in for the EasyTouch input library (HedgehogTeam.EasyTouch): an EasyTouch component reads the
// engine's Input each frame and raises On_TouchStart when a touch (or the left mouse button) goes down,
// then On_Drag while it is held and moves.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public Vector2 startPosition;   // where the touch went down
        public Vector2 position;        // where it is now
        public Vector2 deltaPosition;   // movement since the last frame
    }

    public class EasyTouch : MonoBehaviour
    {
        public enum SwipeDirection { Left, Right }

        public delegate void TouchStartHandler(Gesture gesture);
        public delegate void DragHandler(Gesture gesture);

        public static event TouchStartHandler On_TouchStart;
        public static event DragHandler On_Drag;

        private bool down;
        private Vector2 startPosition;
        private Vector2 lastPosition;

        void Update()
        {
            bool held;
            Vector2 position;
            if (Input.touchCount > 0)
            {
                held = true;
                position = Input.GetTouch(0).position;
            }
            else
            {
                held = Input.GetMouseButton(0);
                Vector3 mouse = Input.mousePosition;
                position = new Vector2(mouse.x, mouse.y);
            }

            if (!held)
            {
                down = false;
                return;
            }

            if (!down)
            {
                down = true;
                startPosition = position;
                lastPosition = position;
                if (On_TouchStart != null)
                    On_TouchStart(new Gesture { startPosition = position, position = position, deltaPosition = Vector2.zero });
                return;
            }

            Vector2 delta = position - lastPosition;
            if (delta.x != 0 || delta.y != 0)
            {
                lastPosition = position;
                if (On_Drag != null)
                    On_Drag(new Gesture { startPosition = startPosition, position = position, deltaPosition = delta });
            }
        }

        internal static void Reset()
        {
            On_TouchStart = null;
            On_Drag = null;
        }
    }
}
