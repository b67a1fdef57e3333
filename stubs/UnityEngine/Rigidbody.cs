// Stand-in for the Unity engine: Rigidbody with plain integration. Forces and torques gather until the next fixed
// step (Physics.Step), which turns them into velocity changes and then moves the body by velocity and angular
// velocity. Inertia is taken as mass x 1 m^2 about every axis. No gravity; kinematic bodies do not move.
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public enum RigidbodyInterpolation
    {
        None = 0,
        Interpolate = 1,
        Extrapolate = 2
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }     // radians per second, world axes
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public Vector3 centerOfMass { get; set; }         // local, relative to the transform's origin
        public float maxAngularVelocity { get; set; } = 7f;
        public float maxDepenetrationVelocity { get; set; } = 1e10f;

        // Gathered until the next step: per mode, what is divided by mass and what is multiplied by dt.
        Vector3 m_Force, m_Acceleration, m_Impulse, m_VelocityChange, m_Torque;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public Vector3 worldCenterOfMass { get { return transform.position + transform.rotation * centerOfMass; } }

        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: m_Force += force; break;
                case ForceMode.Acceleration: m_Acceleration += force; break;
                case ForceMode.Impulse: m_Impulse += force; break;
                case ForceMode.VelocityChange: m_VelocityChange += force; break;
            }
        }

        public void AddRelativeForce(Vector3 force) { AddForce(transform.rotation * force, ForceMode.Force); }
        public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.rotation * force, mode); }

        // A force at a world point also turns the body about its center of mass.
        public void AddForceAtPosition(Vector3 force, Vector3 position)
        {
            m_Force += force;
            m_Torque += Vector3.Cross(position - worldCenterOfMass, force);
        }

        // Velocity of a world point of the body: linear velocity plus the turn about the center of mass.
        public Vector3 GetPointVelocity(Vector3 worldPoint)
        {
            return velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass);
        }

        internal void Integrate(float dt)
        {
            Vector3 force = m_Force, acceleration = m_Acceleration, impulse = m_Impulse, change = m_VelocityChange, torque = m_Torque;
            m_Force = m_Acceleration = m_Impulse = m_VelocityChange = m_Torque = Vector3.zero;
            if (isKinematic) return;

            velocity += (force / mass + acceleration) * dt + impulse / mass + change;
            Vector3 w = angularVelocity + torque / mass * dt;
            if (w.magnitude > maxAngularVelocity) w = w.normalized * maxAngularVelocity;

            RigidbodyConstraints c = constraints;
            Vector3 v = velocity;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
            velocity = v;
            angularVelocity = w;

            transform.position += v * dt;
            float angle = w.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 0f) transform.rotation = Quaternion.AngleAxis(angle, w) * transform.rotation;
        }
    }
}
