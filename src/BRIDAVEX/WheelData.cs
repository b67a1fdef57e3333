using UnityEngine;

namespace BRIDAVEX
{
    /// <summary>
    /// Per-wheel state that VehicleController creates in OnEnable and fills every step. All
    /// members are fields because the controller passes several of them by out/ref and assigns
    /// members of the struct ones.
    /// </summary>
    public class WheelData
    {
        public Wheel wheel;
        public WheelCollider collider;
        public Transform transform;

        public float forceDistance;
        public float steerAngle;

        public bool grounded;
        public WheelHit hit;
        public RaycastHit rayHit;
        public Vector3 origin;
        public float suspensionCompression;
        public float downforce;

        public Vector3 velocity;
        public Vector2 localVelocity;
        public Vector2 localRigForce;

        public PhysicMaterial lastPhysicMaterial;
        public GroundMaterial groundMaterial;

        public float finalInput;
        public bool isBraking;
        public bool isDrifting;

        public Vector2 tireSlip;
        public Vector2 tireForce;
        public Vector2 dragForce;

        public float angularVelocity;
        public float angularPosition;

        public float combinedTireSlip;
        public float downforceRatio;
    }
}
