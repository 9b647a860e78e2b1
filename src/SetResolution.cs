/*
 * On Android, when the screen is taller than 1024 pixels, sets a full-screen resolution scaled to
 * 1024 high with the same aspect ratio and stores the scale in Static.screenRate; on every
 * platform the screen is kept awake.
 */
using UnityEngine;

public class SetResolution : MonoBehaviour
{
    
    // Use this for initialization
    void Start()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            Resolution r = Screen.currentResolution;
            if (r.height > 1024)
            {
                // 1024
                float modifiedHeight = 1024f;
                // E.g. 1440x2560 gives a rate of 0.4 and 576x1024.
                float rate = modifiedHeight / Screen.currentResolution.height;
                Static.screenRate = rate;
                float modifiedWidth = Screen.currentResolution.width * rate;
                float modifiedOldHeight = Screen.currentResolution.height * rate;
                Screen.SetResolution((int)modifiedWidth, (int)modifiedOldHeight, true);
            }
        }

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

}
