// Stand-in for the EasyTouch input plug-in's Gesture (not the real package): what one touch event carries.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public GameObject pickedObject;
        public EasyTouch.SwipeDirection swipe;
        public Vector2 position;
        // The object under the finger now; pickedObject is the one it landed on.
        internal GameObject currentPickedObject;

        public GameObject GetCurrentPickedObject()
        {
            return currentPickedObject;
        }

        public Vector2 NormalizedPosition()
        {
            return new Vector2(position.x / Screen.width, position.y / Screen.height);
        }
    }
}
