using HedgehogTeam.EasyTouch;
using UnityEngine;

public class MoveCamera : MonoBehaviour
{

    /// <summary>
    /// Moves opposite to the swipe delta, which is converted as if it were a viewport coordinate,
    /// on the main camera's near plane.
    /// </summary>
    public void OnSwipe(Gesture gesture)
    {
        Camera main = Camera.main;
        this.transform.position += main.ViewportToWorldPoint(new Vector3(-gesture.deltaPosition.x, -gesture.deltaPosition.y, main.nearClipPlane))
            - main.ViewportToWorldPoint(new Vector3(0, 0, main.nearClipPlane));
    }
}
