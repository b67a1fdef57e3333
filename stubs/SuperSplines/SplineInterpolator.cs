// Stand-in for the SuperSplines toolkit: interpolation of a curve through an array of points.
// HermiteInterpolator gives a cubic Hermite (Catmull-Rom) curve that passes through every point.
using System.Collections.Generic;
using UnityEngine;

public abstract class SplineInterpolator
{
    // Point (derivationOrder 0) or first derivative (1) at t in 0..1 on the segment from nodes[index]
    // to nodes[index + 1]; with autoClose the indices wrap, otherwise they stop at the ends.
    public abstract Vector3 InterpolateVector(double t, int index, bool autoClose, IList<Vector3> nodes, int derivationOrder);
}

public class HermiteInterpolator : SplineInterpolator
{
    public override Vector3 InterpolateVector(double t, int index, bool autoClose, IList<Vector3> nodes, int derivationOrder)
    {
        int n = nodes.Count;
        if (n == 0)
            return Vector3.zero;
        // Past the last node of an open curve there is no segment: it stays on the last node.
        if (!autoClose && index >= n - 1)
            return derivationOrder == 0 ? nodes[n - 1] : Vector3.zero;

        Vector3 p0 = nodes[Wrap(index, n, autoClose)];
        Vector3 p1 = nodes[Wrap(index + 1, n, autoClose)];
        // Catmull-Rom tangents: half the difference of the neighbours.
        Vector3 m0 = (p1 - nodes[Wrap(index - 1, n, autoClose)]) * 0.5f;
        Vector3 m1 = (nodes[Wrap(index + 2, n, autoClose)] - p0) * 0.5f;

        float s = (float)t, s2 = s * s, s3 = s2 * s;
        float h00, h10, h01, h11;
        if (derivationOrder == 1)
        {
            h00 = 6 * s2 - 6 * s; h10 = 3 * s2 - 4 * s + 1; h01 = -6 * s2 + 6 * s; h11 = 3 * s2 - 2 * s;
        }
        else
        {
            h00 = 2 * s3 - 3 * s2 + 1; h10 = s3 - 2 * s2 + s; h01 = -2 * s3 + 3 * s2; h11 = s3 - s2;
        }
        return p0 * h00 + m0 * h10 + p1 * h01 + m1 * h11;
    }

    private static int Wrap(int i, int n, bool autoClose)
    {
        if (autoClose)
            return ((i % n) + n) % n;
        return i < 0 ? 0 : (i >= n ? n - 1 : i);
    }
}
