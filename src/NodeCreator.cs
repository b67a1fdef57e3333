/*
 * Builds a spline interactively. WASD moves this object at 4 units per second. Space adds a node
 * at its position and X removes the first node, with the mesh's segment count raised or lowered by
 * 3 to match.
 */
using UnityEngine;

[AddComponentMenu("")]
public class NodeCreator : MonoBehaviour {

    public Spline           spline;
    public SplineMesh       splineMesh;

    void Update() {
         // Move runs before the X check, so the early return there skips only node removal.
         Move();

        if (Input.GetKeyDown(KeyCode.Space)) {
            GameObject newNode              = spline.AddSplineNode();
            newNode.transform.position      = transform.position;
            splineMesh.segmentCount        += 3;
        }

        if (Input.GetKeyDown(KeyCode.X)) {
            SplineNode[] nodes = spline.SplineNodes;
            // With no nodes left, X does nothing and the segment count is left alone.
            if (nodes.Length < 1)
                return;
            spline.RemoveSplineNode(nodes[0]);
            splineMesh.segmentCount        -= 3;
        }
    }

    void Move() {
        if (Input.GetKey(KeyCode.W))
            transform.position              = transform.position + Vector3.forward * Time.deltaTime * 4;
        if (Input.GetKey(KeyCode.S))
            transform.position              = transform.position + Vector3.back * Time.deltaTime * 4;
        if (Input.GetKey(KeyCode.A))
            transform.position              = transform.position + Vector3.left * Time.deltaTime * 4;
        if (Input.GetKey(KeyCode.D))
            transform.position              = transform.position + Vector3.right * Time.deltaTime * 4;
    }
}
