// Stand-in for the SuperSplines toolkit's branching splines: a network of Splines joined where a node
// of one lies on a node of another (a junction). A BranchingSplineParameter moves along the network by
// distance; at a junction with more than one way on, the BranchingController picks the path.
using System.Collections.Generic;
using UnityEngine;

public class BranchingSplinePath
{
    public Spline spline;
    public bool forwards = true;     // travel direction on the spline for a positive distance
}

public class BranchingSplineParameter : BranchingSplinePath
{
    public float parameter;          // 0..1 on spline
    internal int decidedTravel;      // the way on from the node it stands on was chosen for this travel direction
}

public class BranchingSpline : MonoBehaviour
{
    public delegate BranchingSplinePath BranchingController(BranchingSplineParameter currentParameter, List<BranchingSplinePath> possiblePaths);

    public List<Spline> splines = new List<Spline>();

    private const float junctionDistance = 0.01f;

    public Vector3 GetPosition(BranchingSplineParameter bParam)
    {
        Begin(bParam);
        return bParam.spline == null ? transform.position : bParam.spline.GetPositionOnSpline(bParam.parameter);
    }

    // Moves bParam by distanceOffset (negative: backwards along its path). Returns false when it
    // stops at a dead end (an open spline's end with no junction).
    public bool Advance(BranchingSplineParameter bParam, float distanceOffset, BranchingController bController)
    {
        Begin(bParam);
        if (bParam.spline == null)
            return false;

        int sign = distanceOffset < 0 ? -1 : 1;
        int travel = (bParam.forwards ? 1 : -1) * sign;
        float remaining = Mathf.Abs(distanceOffset);
        while (remaining > 0)
        {
            Spline spline = bParam.spline;
            int segments = spline.SegmentCount;
            if (segments == 0)
                return false;

            // Position in node units; whether it is on a node.
            float x = bParam.parameter * segments;
            int k = Mathf.RoundToInt(x);
            bool atNode = Mathf.Abs(x - k) < 1e-4f;
            if (atNode && spline.autoClose && travel < 0 && k == 0) k = segments;
            if (atNode && spline.autoClose && travel > 0 && k == segments) k = 0;
            if (atNode) x = k;

            // On a node: collect the ways on and choose one.
            if (atNode && bParam.decidedTravel != travel)
            {
                List<BranchingSplinePath> paths = new List<BranchingSplinePath>();
                List<float> starts = new List<float>();
                Vector3[] points = spline.NodePositions();
                int node = k % points.Length;
                if (spline.autoClose || (travel > 0 ? node < points.Length - 1 : node > 0))
                    AddPath(paths, starts, spline, travel * sign > 0, bParam.parameter);
                foreach (Spline other in splines)
                {
                    Vector3[] otherPoints = other == null || other == spline ? new Vector3[0] : other.NodePositions();
                    if (otherPoints.Length < 2)
                        continue;
                    for (int j = 0; j < otherPoints.Length; j++)
                    {
                        if ((otherPoints[j] - points[node]).magnitude > junctionDistance)
                            continue;
                        float start = (float)j / other.SegmentCount;
                        if (other.autoClose || j < otherPoints.Length - 1)
                            AddPath(paths, starts, other, sign > 0, start);
                        if (other.autoClose || j > 0)
                            AddPath(paths, starts, other, sign < 0, start);
                    }
                }
                if (paths.Count == 0)
                    return false;

                int chosen = paths.Count > 1 ? paths.IndexOf(bController(bParam, paths)) : 0;
                if (chosen < 0)
                    chosen = 0;
                bParam.spline = paths[chosen].spline;
                bParam.forwards = paths[chosen].forwards;
                bParam.parameter = starts[chosen];
                travel = (bParam.forwards ? 1 : -1) * sign;
                bParam.decidedTravel = travel;
                continue;
            }

            // Move towards the next node in the travel direction.
            int next = atNode ? k + travel : (travel > 0 ? Mathf.FloorToInt(x) + 1 : Mathf.CeilToInt(x) - 1);
            if (next < 0 || next > segments)
                return false;
            float segmentLength = spline.SegmentLength(travel > 0 ? next - 1 : next);
            float toNext = Mathf.Abs(next - x) * segmentLength;
            // A stop closer to the node than the on-node tolerance counts as reaching it.
            if (remaining < toNext - 1e-4f * segmentLength)
            {
                bParam.parameter = (x + travel * remaining / segmentLength) / segments;
                return true;
            }
            remaining -= toNext;
            bParam.parameter = (float)next / segments;
            bParam.decidedTravel = 0;
        }
        return true;
    }

    private static void AddPath(List<BranchingSplinePath> paths, List<float> starts, Spline spline, bool forwards, float start)
    {
        paths.Add(new BranchingSplinePath { spline = spline, forwards = forwards });
        starts.Add(start);
    }

    // A parameter that is on no spline yet starts at the beginning of the first one.
    private void Begin(BranchingSplineParameter bParam)
    {
        if (bParam.spline == null && splines.Count > 0)
        {
            bParam.spline = splines[0];
            bParam.parameter = 0;
            bParam.forwards = true;
        }
    }
}
