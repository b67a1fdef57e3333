/*
 * Logs, on each EasyTouch drag, the offset of the touch from its start; the handlers are attached
 * while enabled and detached on disable and destroy.
 */
using HedgehogTeam.EasyTouch;
using UnityEngine;

public class MyFirstTouch : MonoBehaviour {
    void OnEnable()
    {
        EasyTouch.On_Drag += On_Swipe;
        EasyTouch.On_TouchStart += On_TouchStart;
    }


    void OnDisable()
    {
        EasyTouch.On_Drag -= On_Swipe;
        EasyTouch.On_TouchStart -= On_TouchStart;
    }

    // At the drop of the script.
    void OnDestroy()
    {
        // Removing a handler that is not attached does nothing, so repeating this after OnDisable
        // is harmless.
        EasyTouch.On_Drag -= On_Swipe;
        EasyTouch.On_TouchStart -= On_TouchStart;
    }


    public void On_TouchStart(Gesture gesture)
    {
        
    }

    public void On_Swipe(Gesture gesture)
    {
        print("delta position : " + (gesture.position - gesture.startPosition));
    }
}
