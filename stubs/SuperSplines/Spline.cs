// Stand-in for the SuperSplines toolkit: a spline runs through the SplineNode children of its
// GameObject, in child order (Hermite / Catmull-Rom). A parameter 0..1 covers the whole spline, each
// segment between two nodes taking an equal share; with autoClose the last node joins the first.
using System.Collections.Generic;
using UnityEngine;

public class Spline : MonoBehaviour
{
    public bool autoClose;

    private static readonly SplineInterpolator interpolator = new HermiteInterpolator();

    public SplineNode[] SplineNodes
    {
        get
        {
            List<SplineNode> nodes = new List<SplineNode>();
            for (int i = 0; i < transform.childCount; i++)
            {
                SplineNode node = transform.GetChild(i).GetComponent<SplineNode>();
                if (node != null)
                    nodes.Add(node);
            }
            return nodes.ToArray();
        }
    }

    // A new node at the end of the spline, placed on the last node (or the spline) until moved.
    public GameObject AddSplineNode()
    {
        SplineNode[] nodes = SplineNodes;
        GameObject node = new GameObject("Node " + nodes.Length);
        node.transform.parent = transform;
        node.transform.position = nodes.Length > 0 ? nodes[nodes.Length - 1].transform.position : transform.position;
        node.AddComponent<SplineNode>();
        return node;
    }

    // Takes the node out of the spline at once and destroys its GameObject.
    public void RemoveSplineNode(SplineNode splineNode)
    {
        splineNode.transform.parent = null;
        Destroy(splineNode.gameObject);
    }

    public Vector3 GetPositionOnSpline(float param)
    {
        Vector3[] points = NodePositions();
        if (points.Length == 0)
            return transform.position;
        return PositionAt(points, param);
    }

    // Looks along the tangent, with the up vector blended from the two nodes' up vectors.
    public Quaternion GetOrientationOnSpline(float param)
    {
        SplineNode[] nodes = SplineNodes;
        if (nodes.Length == 0)
            return transform.rotation;
        if (nodes.Length == 1)
            return nodes[0].transform.rotation;
        float t;
        int segment = Locate(param, nodes.Length, out t);
        Vector3 tangent = interpolator.InterpolateVector(t, segment, autoClose, NodePositions(), 1);
        Vector3 up = Vector3.Lerp(nodes[segment].transform.up, nodes[(segment + 1) % nodes.Length].transform.up, t);
        if (tangent.sqrMagnitude == 0)
            return nodes[segment].transform.rotation;
        return Quaternion.LookRotation(tangent, up);
    }

    // The nodes' customValue, interpolated like the positions.
    public float GetCustomValueOnSpline(float param)
    {
        SplineNode[] nodes = SplineNodes;
        if (nodes.Length == 0)
            return 0;
        Vector3[] values = new Vector3[nodes.Length];
        for (int i = 0; i < nodes.Length; i++)
            values[i] = new Vector3(nodes[i].customValue, 0, 0);
        float t;
        int segment = Locate(param, nodes.Length, out t);
        return interpolator.InterpolateVector(t, segment, autoClose, values, 0).x;
    }

    // Samples start..end every step, then refines around the best sample, halving the step
    // `iterations` times.
    public float GetClosestPointParam(Vector3 point, int iterations, float start = 0, float end = 1, float step = 0.01f)
    {
        Vector3[] points = NodePositions();
        if (points.Length < 2)
            return start;

        float best = start;
        float bestDistance = (PositionAt(points, start) - point).sqrMagnitude;
        for (float p = start + step; p < end + step; p += step)
            Closer(points, point, Mathf.Min(p, end), ref best, ref bestDistance);

        for (int i = 0; i < iterations; i++)
        {
            step *= 0.5f;
            float around = best;
            Closer(points, point, Mathf.Max(start, around - step), ref best, ref bestDistance);
            Closer(points, point, Mathf.Min(end, around + step), ref best, ref bestDistance);
        }
        return best;
    }

    internal int SegmentCount
    {
        get
        {
            int n = SplineNodes.Length;
            return n < 2 ? 0 : (autoClose ? n : n - 1);
        }
    }

    // Length of one segment, measured along 16 straight pieces.
    internal float SegmentLength(int segment)
    {
        Vector3[] points = NodePositions();
        float length = 0;
        Vector3 previous = points[segment % points.Length];
        for (int i = 1; i <= 16; i++)
        {
            Vector3 next = interpolator.InterpolateVector(i / 16f, segment, autoClose, points, 0);
            length += (next - previous).magnitude;
            previous = next;
        }
        return length;
    }

    internal Vector3[] NodePositions()
    {
        SplineNode[] nodes = SplineNodes;
        Vector3[] points = new Vector3[nodes.Length];
        for (int i = 0; i < nodes.Length; i++)
            points[i] = nodes[i].transform.position;
        return points;
    }

    private void Closer(Vector3[] points, Vector3 point, float p, ref float best, ref float bestDistance)
    {
        float distance = (PositionAt(points, p) - point).sqrMagnitude;
        if (distance < bestDistance)
        {
            best = p;
            bestDistance = distance;
        }
    }

    private Vector3 PositionAt(Vector3[] points, float param)
    {
        float t;
        int segment = Locate(param, points.Length, out t);
        return interpolator.InterpolateVector(t, segment, autoClose, points, 0);
    }

    // Segment index and local parameter for a spline parameter (wrapped when closed, else clamped).
    private int Locate(float param, int nodeCount, out float t)
    {
        int segments = nodeCount < 2 ? 1 : (autoClose ? nodeCount : nodeCount - 1);
        param = autoClose ? Mathf.Repeat(param, 1) : Mathf.Clamp01(param);
        float x = param * segments;
        int segment = Mathf.FloorToInt(x);
        if (segment > segments - 1)
            segment = segments - 1;
        t = x - segment;
        return segment;
    }
}
