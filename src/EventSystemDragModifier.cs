/*
 * Sets the sibling EventSystem's drag threshold once, on Awake, from a distance in centimeters.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventSystemDragModifier : MonoBehaviour {


    // 1 inch = 2.54 cm
    const float inchToCm = 2.54f;

    EventSystem eventSystem;


    [SerializeField]
    float dragThresholdCM = 0.5f;

    void SetDragThreshold()
    {
        if (eventSystem != null)
        {
            // Centimeters to pixels: 0.5 cm at 326 dpi gives 64.17, truncated to 64.
            eventSystem.pixelDragThreshold = (int)(dragThresholdCM * Screen.dpi / inchToCm);
        }
    }

    void Awake()
    {
        eventSystem = GetComponent<EventSystem>();
        SetDragThreshold();

    }
}
