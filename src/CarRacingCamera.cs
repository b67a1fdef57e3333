using UnityEngine;

public class CarRacingCamera : MonoBehaviour
{
    public Transform target;                    // A target that the camera will rotate around
    private Vector3 newPosition;                // The camera's desired position. This is used cause we currently want to be able to go below player.

    [Header("Distance Values")]
    public float wantedDistance = 5.0f;         // The target distance away from the target
    public float wantedHeight = 1.0f;           // The target height off the ground

    [Header("Dampening Values")]
    public float dampening = 2.0f;              // How fast the camera will move towards the waypoint

    /// <summary>
    /// LateUpdate reads the target after it has moved this frame. The goal point is wantedHeight
    /// above the target and wantedDistance behind it along its forward.
    /// </summary>
    void LateUpdate()
    {
        newPosition.Set(target.position.x, target.position.y + wantedHeight, target.position.z);
        newPosition += -target.forward * wantedDistance;
        // Each frame closes dampening * deltaTime of the gap. At 2.0 and 60 fps that is about
        // 3.3%. A product of 1 or more snaps the camera to the goal.
        transform.position = Vector3.Lerp(transform.position, newPosition, dampening * Time.deltaTime);
        transform.LookAt(target);
    }
}
