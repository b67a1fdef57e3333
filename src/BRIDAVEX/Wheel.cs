using UnityEngine;

namespace BRIDAVEX
{
    /// <summary>
    /// Inspector data for one wheel of a VehicleController: its WheelCollider, the visual wheel,
    /// and which jobs it does. VehicleDrifting reads wheels 0..3 as FL, FR, BL, BR.
    /// </summary>
    [System.Serializable]
    public class Wheel
    {
        public WheelCollider wheelCollider;
        public Transform wheelTransform;
        public bool steer;
        public bool drive;
        public bool brake;
        public bool handbrake;
    }
}
