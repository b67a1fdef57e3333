/*
 * Pins this object to the point on the spline closest to the target, shifted along the spline by
 * offset and wrapped by the chosen mode. It takes both the position and the orientation of that
 * spline point.
 */
using UnityEngine;

[AddComponentMenu("SuperSplines/Animation/Closest Point Animator")]
public class SplineAnimatorClosestPoint : MonoBehaviour {

    public Spline               spline;
    public Transform            target;

    public float                offset;
    public WrapMode             wMode = WrapMode.Clamp;
    public int                  iterations = 5;
    public float                diff = 0.5f;

    void Update() {
        // Does nothing until both references are assigned.
        if (target == null || spline == null)
            return;

        // Searches the parameter range 0 to 1 with the given iteration count, then adds offset.
        // For example, in Loop mode a closest parameter of 0.9 plus an offset of 0.2 gives 0.1.
        float param = WrapValue(spline.GetClosestPointParam(target.position, iterations, 0, 1, 0.01f) + offset, 0, 1, wMode);
        transform.position  = spline.GetPositionOnSpline(param);
        transform.rotation  = spline.GetOrientationOnSpline(param);
    }

    /// <summary>
    /// Clamp and ClampForever clamp the value. Default and Loop wrap it. PingPong reflects it. Any
    /// other mode returns the value unchanged.
    /// </summary>
    private float WrapValue(float v, float start, float end, WrapMode wMode) {
        switch (wMode) {
            case WrapMode.Clamp:
            case WrapMode.ClampForever:
                return Mathf.Clamp(v, start, end);
            case WrapMode.Default:
            case WrapMode.Loop:
                return Mathf.Repeat(v, (end - start)) + start;
            case WrapMode.PingPong:
                return Mathf.PingPong(v, (end - start)) + start;
            default:
                return v;
        }
    }
}
