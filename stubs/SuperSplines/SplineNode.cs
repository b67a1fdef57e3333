// Stand-in for the SuperSplines toolkit: one control point of a Spline (a child of the spline's
// GameObject); its position and up vector come from its transform.
using UnityEngine;

public class SplineNode : MonoBehaviour
{
    public float customValue;
}
