// Stand-in for the Unity engine: Physics queries and stepping. Raycast and SphereCast test a ray against the world
// axis-aligned boxes of enabled colliders on active objects (layer masks respected, nearest hit reported);
// Step lets grounded wheels hold their bodies up, then moves rigidbodies. No gravity is applied and there is no
// collision response.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        Vector3 m_Point;
        Vector3 m_Normal;
        float m_Distance;
        Collider m_Collider;

        internal RaycastHit(Vector3 point, Vector3 normal, float distance, Collider collider)
        {
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
            m_Collider = collider;
        }

        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }

        // As in Unity: the transform of the hit Rigidbody if there is one, else of the collider.
        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                if (body != null) return body.transform;
                return m_Collider != null ? m_Collider.transform : null;
            }
        }
    }

    public class Physics
    {
        // Every layer but 2 ("Ignore Raycast").
        public const int DefaultRaycastLayers = ~(1 << 2);

        static readonly HashSet<KeyValuePair<Collider, Collider>> s_Ignored = new HashSet<KeyValuePair<Collider, Collider>>();

        public static Vector3 gravity { get { return new Vector3(0f, -9.81f, 0f); } }

        // Recorded only: there is no collision response to switch off.
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
        {
            if (ignore)
            {
                s_Ignored.Add(new KeyValuePair<Collider, Collider>(collider1, collider2));
                s_Ignored.Add(new KeyValuePair<Collider, Collider>(collider2, collider1));
            }
            else
            {
                s_Ignored.Remove(new KeyValuePair<Collider, Collider>(collider1, collider2));
                s_Ignored.Remove(new KeyValuePair<Collider, Collider>(collider2, collider1));
            }
        }

        public static bool GetIgnoreCollision(Collider collider1, Collider collider2)
        {
            return s_Ignored.Contains(new KeyValuePair<Collider, Collider>(collider1, collider2));
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(origin, direction, 0f, maxDistance, DefaultRaycastLayers, null, out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(ray.origin, ray.direction, 0f, maxDistance, DefaultRaycastLayers, null, out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, null, out hitInfo);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, null, out hitInfo);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, radius, maxDistance, layerMask, null, out hitInfo);
        }

        // Nearest hit of a ray (radius 0) or a sphere (each box grown by radius) within maxDistance. Wheel colliders
        // are never hit, and, as in Unity, a collider the cast starts inside (or on) is not reported. skip may reject more.
        internal static bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask,
            System.Predicate<Collider> skip, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            Ray ray = new Ray(origin, direction);
            if (ray.direction == Vector3.zero) return false;
            bool found = false;
            float best = maxDistance;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || c is WheelCollider || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (skip != null && skip(c)) continue;
                Bounds b = c.bounds;
                b.extents += Vector3.one * radius;
                float d;
                if (!b.IntersectRay(ray, out d) || d <= 0f || d > best) continue;
                Vector3 p = ray.GetPoint(d);
                Vector3 n = FaceNormal(b, p);
                hitInfo = new RaycastHit(p - n * radius, n, d, c);
                best = d;
                found = true;
            }
            return found;
        }

        // Outward normal of the box face nearest to p (a point on the box surface).
        static Vector3 FaceNormal(Bounds b, Vector3 p)
        {
            Vector3 lo = b.min, hi = b.max, n = Vector3.up;
            float best = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float dLo = System.Math.Abs(p[i] - lo[i]), dHi = System.Math.Abs(hi[i] - p[i]);
                if (dLo < best) { best = dLo; n = Vector3.zero; n[i] = -1f; }
                if (dHi < best) { best = dHi; n = Vector3.zero; n[i] = 1f; }
            }
            return n;
        }

        // Called by EngineHost after each FixedUpdate pass: grounded wheels push their bodies, then every rigidbody on an
        // active object moves.
        internal static void Step(float dt)
        {
            foreach (WheelCollider wheel in Object.FindObjectsOfType<WheelCollider>())
            {
                wheel.Suspend();
            }
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                body.Integrate(dt);
            }
        }
    }
}
