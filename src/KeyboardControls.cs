using BRIDAVEX;
using UnityEngine;

/// <summary>
/// Copies Unity's Horizontal and Vertical axes (-1 to 1) into the VehicleController on this
/// GameObject. Without that component, Update throws every frame.
/// </summary>
public class KeyboardControls : MonoBehaviour
{
    VehicleController vehicleController;

    void Start()
    {
        vehicleController = GetComponent<VehicleController>();
    }

    void Update()
    {
        float horizontalInput = Input.GetAxis("Horizontal"); // Get horizontal input.
        float verticalInput = Input.GetAxis("Vertical"); // Get vertical input.

        # region Getting Cars Input
        vehicleController.steerInput = horizontalInput;
        vehicleController.throttleInput = verticalInput; // Apply throttle. Negative values are used for reverse.
        #endregion
    }
}
