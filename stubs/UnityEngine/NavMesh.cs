// Stand-in for the Unity engine (5.4, namespace UnityEngine): NavMeshAgent and NavMeshPath. The nav mesh is taken
// as an open, obstacle-free floor: the agent is on it when a solid collider lies below it, and a path is the
// straight line from the agent to the target (two corners).
namespace UnityEngine
{
    public class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];

        public Vector3[] corners { get { return m_Corners; } }
    }

    public class NavMeshAgent : Behaviour
    {
        // Enabled, and a solid collider (not one of the agent's own body) lies straight below it.
        public bool isOnNavMesh
        {
            get
            {
                if (!isActiveAndEnabled) return false;
                Rigidbody body = GetComponent<Rigidbody>();
                RaycastHit hit;
                return Physics.Cast(transform.position + Vector3.up * 0.5f, Vector3.down, 0f, float.PositiveInfinity, ~0,
                    c => c.isTrigger || c.gameObject == gameObject || (body != null && c.attachedRigidbody == body), out hit);
            }
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            if (!isOnNavMesh) return false;
            path.m_Corners = new Vector3[] { transform.position, targetPosition };
            return true;
        }
    }
}
