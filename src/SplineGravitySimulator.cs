/*
 * Replaces Unity gravity with an inverse-square pull toward the nearest point on the spline,
 * applied every physics step.
 */
using UnityEngine;

[AddComponentMenu("SuperSplines/Animation/Gravity Animator")]
public class SplineGravitySimulator : MonoBehaviour {

    public Spline           spline;
    public float            gravityConstant = 9.81f;
    public int              iterations      = 5;

    void Start() {
        // Built-in gravity is turned off so only the spline pull acts.
        GetComponent<Rigidbody>().useGravity = false;
    }

    void FixedUpdate() {
        if (GetComponent<Rigidbody>() == null || spline == null)
            return;

        Vector3 closestPoint = spline.GetPositionOnSpline(spline.GetClosestPointParam(GetComponent<Rigidbody>().position, iterations, 0, 1, 0.01f));
        Vector3 dir         = closestPoint - GetComponent<Rigidbody>().position;
        // dir·|dir|⁻³ is a unit vector divided by d², giving magnitude G·m/d². For example, d = 2,
        // G = 9.81 and m = 1 give about 2.45.
        Vector3 force       = dir * Mathf.Pow(dir.magnitude, -3) * gravityConstant * GetComponent<Rigidbody>().mass;
        GetComponent<Rigidbody>().AddForce(force);
    }

}
