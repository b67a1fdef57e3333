/*
 * Moves this object along a spline over time, like a timed animator. It also tints its material by
 * the spline's custom value: red at 0, blue at 1, with a linear blend in between.
 */
using UnityEngine;

[AddComponentMenu("")]
[RequireComponent(typeof(MeshRenderer))]
public class SplineAnimatorCustomValue : MonoBehaviour {

    public Spline           spline;
    public float            offSet;
    public float            passedTime;
    public WrapMode         wrapMode = WrapMode.Clamp;
    public float            speed = 1;

    void Update() {
        passedTime += Time.deltaTime * speed;
        // offSet shifts the sampling point, so several objects on one spline can run at fixed
        // distances apart.
        float param                 = WrapValue(passedTime + offSet, 0, 1, wrapMode);
        float customSplineValue     = spline.GetCustomValueOnSpline(param);
        transform.position          = spline.GetPositionOnSpline(param);
        transform.rotation          = spline.GetOrientationOnSpline(param);

        // A custom value of 0.25 gives 0.75 red + 0.25 blue. MeshRenderer is required so this
        // lookup finds a renderer.
        GetComponent<Renderer>().material.color = Color.red * (1 - customSplineValue) + Color.blue * customSplineValue;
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
