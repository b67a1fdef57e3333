using HedgehogTeam.EasyTouch;
using UnityEngine;

public class MoveCamera : MonoBehaviour
{

    /// <summary>
    /// Moves opposite to the swipe delta, which is converted as if it were a viewport coordinate.
    /// </summary>
    public void OnSwipe(Gesture gesture)
    {
        this.transform.position += Camera.main.ViewportToWorldPoint(new Vector3(-gesture.deltaPosition.x, -gesture.deltaPosition.y, 0));
    }
}
