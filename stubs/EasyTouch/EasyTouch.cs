// Stand-in for the EasyTouch input plug-in (not the real package): the touch and drag events the game
// subscribes to, raised by the host's Tap and Swipe instead of a finger on a screen.
using UnityEngine;
using UnityStandIn;

namespace HedgehogTeam.EasyTouch
{
    public class EasyTouch
    {
        public enum SwipeDirection
        {
            None,
            Left,
            Right,
            Up,
            Down,
            UpLeft,
            UpRight,
            DownLeft,
            DownRight
        }

        public delegate void TouchStartHandler(Gesture gesture);
        public delegate void TouchUpHandler(Gesture gesture);
        public delegate void DragStartHandler(Gesture gesture);
        public delegate void DragHandler(Gesture gesture);
        public delegate void DragEndHandler(Gesture gesture);

        public static event TouchStartHandler On_TouchStart;
        public static event TouchUpHandler On_TouchUp;
        public static event DragStartHandler On_DragStart;
        public static event DragHandler On_Drag;
        public static event DragEndHandler On_DragEnd;

        const float SwipeLength = 200f;

        static EasyTouch()
        {
            Player.Resetting += ResetState;
        }

        internal static void ResetState()
        {
            On_TouchStart = null;
            On_TouchUp = null;
            On_DragStart = null;
            On_Drag = null;
            On_DragEnd = null;
        }

        // Host side: a finger touches the screen centre over `picked` and lifts again.
        public static void Tap(GameObject picked)
        {
            Vector2 centre = ScreenCentre();
            On_TouchStart?.Invoke(Make(picked, picked, SwipeDirection.None, centre));
            On_TouchUp?.Invoke(Make(picked, picked, SwipeDirection.None, centre));
        }

        // Host side: a finger lands on the screen centre over `picked` (may be null) and moves 200 px in `direction`,
        // ending over `over` (the object under the finger at the end; `picked` when not given).
        public static void Swipe(SwipeDirection direction, GameObject picked, GameObject over = null)
        {
            Vector2 start = ScreenCentre();
            Vector2 end = start + Step(direction) * SwipeLength;
            over = over ?? picked;
            On_TouchStart?.Invoke(Make(picked, picked, SwipeDirection.None, start));
            On_DragStart?.Invoke(Make(picked, picked, SwipeDirection.None, start));
            On_Drag?.Invoke(Make(picked, over, direction, end));
            On_DragEnd?.Invoke(Make(picked, over, direction, end));
            On_TouchUp?.Invoke(Make(picked, over, direction, end));
        }

        static Gesture Make(GameObject picked, GameObject current, SwipeDirection swipe, Vector2 position)
        {
            return new Gesture { pickedObject = picked, currentPickedObject = current, swipe = swipe, position = position };
        }

        static Vector2 ScreenCentre()
        {
            return new Vector2(Screen.width / 2f, Screen.height / 2f);
        }

        // Screen y grows upwards, as in Unity.
        static Vector2 Step(SwipeDirection direction)
        {
            const float d = 0.70710678f;
            switch (direction)
            {
                case SwipeDirection.Left:
                    return new Vector2(-1f, 0f);
                case SwipeDirection.Right:
                    return new Vector2(1f, 0f);
                case SwipeDirection.Up:
                    return new Vector2(0f, 1f);
                case SwipeDirection.Down:
                    return new Vector2(0f, -1f);
                case SwipeDirection.UpLeft:
                    return new Vector2(-d, d);
                case SwipeDirection.UpRight:
                    return new Vector2(d, d);
                case SwipeDirection.DownLeft:
                    return new Vector2(-d, -d);
                case SwipeDirection.DownRight:
                    return new Vector2(d, -d);
                default:
                    return Vector2.zero;
            }
        }
    }
}
