// Stand-in for the Unity engine: WheelCollider and its data (WheelHit, WheelFrictionCurve, JointSpring). Settings and
// torques are stored; GetGroundHit casts straight down the wheel's suspension and reports the ground it finds
// within suspensionDistance + radius. A grounded wheel holds its body up with its suspension spring and damper
// (Suspend, each fixed step); it applies no tire forces of its own.
namespace UnityEngine
{
    public struct JointSpring
    {
        public float spring;
        public float damper;
        public float targetPosition;
    }

    public struct WheelFrictionCurve
    {
        public float stiffness { get; set; }
    }

    public struct WheelHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Vector3 forwardDir { get; set; }
        public Vector3 sidewaysDir { get; set; }
        public float force { get; set; }
        public float sidewaysSlip { get; set; }
    }

    public class WheelCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float suspensionDistance { get; set; } = 0.3f;
        public JointSpring suspensionSpring { get; set; } = new JointSpring { spring = 35000f, damper = 4500f, targetPosition = 0.5f };
        public WheelFrictionCurve forwardFriction { get; set; } = new WheelFrictionCurve { stiffness = 1f };
        public WheelFrictionCurve sidewaysFriction { get; set; } = new WheelFrictionCurve { stiffness = 1f };
        public float motorTorque { get; set; }
        public float steerAngle { get; set; }

        // This stand-in steps wheels once per fixed step, so substep settings change nothing.
        public void ConfigureVehicleSubsteps(float speedThreshold, int stepsBelowThreshold, int stepsAboveThreshold) { }

        internal override Bounds ShapeBounds() { return SphereBounds(center, radius); }

        // The attached body's mass shared evenly among its enabled wheels.
        public float sprungMass
        {
            get
            {
                Rigidbody body = attachedRigidbody;
                if (body == null) return 0f;
                int wheels = 0;
                foreach (WheelCollider w in body.GetComponentsInChildren<WheelCollider>())
                {
                    if (w.enabled) wheels++;
                }
                return wheels > 0 ? body.mass / wheels : 0f;
            }
        }

        // Turns per minute of a wheel rolling at the body's speed along the wheel's heading.
        public float rpm
        {
            get
            {
                Rigidbody body = attachedRigidbody;
                if (body == null || radius <= 0f) return 0f;
                Vector3 origin = transform.TransformPoint(center);
                float speed = Vector3.Dot(body.GetPointVelocity(origin), SteeredForward());
                return speed / (2f * Mathf.PI * radius) * 60f;
            }
        }

        // Called by Physics.Step before the bodies move. A grounded wheel pushes its body along the suspension toward
        // the spring's rest compression (targetPosition x suspensionDistance, 1 being fully compressed), damped by the
        // body's speed along it. The stand-in has no gravity, so above the rest point the spring pulls the body down
        // as the weight it carries would. At full compression the suspension's hard stop takes away the speed toward
        // the ground.
        internal void Suspend()
        {
            Rigidbody body = attachedRigidbody;
            RaycastHit groundHit;
            float compression;
            if (body == null || body.isKinematic || !CastToGround(out groundHit, out compression)) return;
            Vector3 up = transform.up, origin = transform.TransformPoint(center);
            JointSpring s = suspensionSpring;
            float push = s.spring * (compression - s.targetPosition * suspensionDistance) - s.damper * Vector3.Dot(body.GetPointVelocity(origin), up);
            body.AddForceAtPosition(up * push, origin);
            float towardGround = Vector3.Dot(body.velocity, up);
            if (compression >= suspensionDistance && towardGround < 0f) body.velocity -= up * towardGround;
        }

        // The cast down the suspension, and how far the suspension is compressed at the ground it finds.
        bool CastToGround(out RaycastHit groundHit, out float compression)
        {
            groundHit = new RaycastHit();
            compression = 0f;
            if (!enabled || !gameObject.activeInHierarchy) return false;
            Rigidbody body = attachedRigidbody;
            if (!Physics.Cast(transform.TransformPoint(center), -transform.up, 0f, suspensionDistance + radius, ~0,
                c => c.isTrigger || (body != null && c.attachedRigidbody == body), out groundHit))
            {
                return false;
            }
            compression = Mathf.Clamp(suspensionDistance + radius - groundHit.distance, 0f, suspensionDistance);
            return true;
        }

        Vector3 SteeredForward() { return transform.rotation * (Quaternion.AngleAxis(steerAngle, Vector3.up) * Vector3.forward); }

        // Casts from the wheel center down its suspension (transform's -up) over suspensionDistance + radius,
        // against solid colliders that are not part of the wheel's own body. The force is the spring's push at that
        // compression (spring x compressed travel); forwardDir/sidewaysDir are the steered heading on the ground
        // plane; sidewaysSlip is the contact's sideways speed over the ground (m/s).
        public bool GetGroundHit(out WheelHit hit)
        {
            hit = new WheelHit();
            RaycastHit groundHit;
            float compression;
            if (!CastToGround(out groundHit, out compression)) return false;

            Rigidbody body = attachedRigidbody;
            Vector3 normal = groundHit.normal;
            Vector3 forward = Vector3.ProjectOnPlane(SteeredForward(), normal).normalized;
            Vector3 sideways = Vector3.Cross(normal, forward);
            Vector3 slip = Vector3.zero;   // contact velocity relative to what it stands on
            if (body != null)
            {
                slip = body.GetPointVelocity(groundHit.point);
                Rigidbody other = groundHit.collider.attachedRigidbody;
                if (other != null) slip -= other.GetPointVelocity(groundHit.point);
            }

            hit.collider = groundHit.collider;
            hit.point = groundHit.point;
            hit.normal = normal;
            hit.forwardDir = forward;
            hit.sidewaysDir = sideways;
            hit.force = suspensionSpring.spring * compression;
            hit.sidewaysSlip = Vector3.Dot(slip, sideways);
            return true;
        }
    }
}
