/*
 * Moves a car along a spline over time. Its rotation is sampled rotationOffset further along the
 * spline, and its position is shifted sideways by the spline's custom value.
 */
using UnityEngine;

[AddComponentMenu("")]
public class CarAnimator : MonoBehaviour {
   
    public Spline           spline;
    public float            passedTime;
    public float            rotationOffset;
    public WrapMode         wrapMode = WrapMode.Clamp;
    public float            speed = 1;

    void Update() {
        passedTime += Time.deltaTime * speed;
        float param                     = WrapValue(passedTime, 0, 1, wrapMode);
        // Rotation is set before position, so transform.right on the next line already uses the
        // new heading.
        transform.rotation              = spline.GetOrientationOnSpline(WrapValue(passedTime + rotationOffset, 0, 1, wrapMode));
        // Shifts the car left, against its right axis, by half the custom value. A value of 2
        // moves it 1 unit off the curve.
        transform.position              = spline.GetPositionOnSpline(param) - transform.right * spline.GetCustomValueOnSpline(param) * 0.5f;
    }

    /// <summary>
    /// Clamp and ClampForever clamp the value. Default and Loop wrap it (1.3 gives 0.3). PingPong
    /// reflects it (1.3 gives 0.7). Any other mode returns the value unchanged.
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
