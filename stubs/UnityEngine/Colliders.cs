// Stand-in for the Unity engine: Collider and its Box/Sphere/Mesh kinds, PhysicMaterial, and the Collision and
// ContactPoint data the host passes with OnCollision* messages. A collider is only its world axis-aligned box.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }

        // The Rigidbody on this object or the nearest parent that has one.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        // World axis-aligned box of the collider's shape under its transform.
        public Bounds bounds { get { return ShapeBounds(); } }

        // A plain Collider or MeshCollider is a unit cube around the pivot, scaled by lossyScale.
        internal virtual Bounds ShapeBounds() { return BoxBounds(Vector3.zero, Vector3.one); }

        internal Bounds BoxBounds(Vector3 localCenter, Vector3 localSize)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            Vector3 half = Vector3.Scale(localSize * 0.5f, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            Quaternion r = t.rotation;
            Vector3 ext = Abs(r * Vector3.right) * half.x + Abs(r * Vector3.up) * half.y + Abs(r * Vector3.forward) * half.z;
            return new Bounds(t.TransformPoint(localCenter), ext * 2f);
        }

        internal Bounds SphereBounds(Vector3 localCenter, float radius)
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            return new Bounds(transform.TransformPoint(localCenter), Vector3.one * (2f * r));
        }

        static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds ShapeBounds() { return BoxBounds(center, size); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        internal override Bounds ShapeBounds() { return SphereBounds(center, radius); }
    }

    public class MeshCollider : Collider
    {
    }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { }
    }

    // One contact of a collision, as the host reports it.
    public struct ContactPoint
    {
        Vector3 m_Point;
        Vector3 m_Normal;
        Collider m_OtherCollider;

        public ContactPoint(Vector3 point, Vector3 normal, Collider otherCollider)
        {
            m_Point = point;
            m_Normal = normal;
            m_OtherCollider = otherCollider;
        }

        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
        public Collider otherCollider { get { return m_OtherCollider; } }
    }

    // What OnCollisionEnter/Stay/Exit receive: the other object, relative velocity, impulse and contacts.
    public class Collision
    {
        GameObject m_GameObject;
        Vector3 m_RelativeVelocity;
        Vector3 m_Impulse;
        ContactPoint[] m_Contacts;

        public Collision(GameObject other, Vector3 relativeVelocity, Vector3 impulse, params ContactPoint[] contacts)
        {
            m_GameObject = other;
            m_RelativeVelocity = relativeVelocity;
            m_Impulse = impulse;
            m_Contacts = contacts;
        }

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject != null ? m_GameObject.transform : null; } }
        public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
        public Vector3 impulse { get { return m_Impulse; } }
        public ContactPoint[] contacts { get { return m_Contacts; } }
    }
}
