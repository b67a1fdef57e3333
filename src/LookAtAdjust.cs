/*
 * Turns this object every frame, in edit mode too, to face lookAtTarget.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LookAtAdjust : MonoBehaviour {

    public GameObject lookAtTarget;

    void Start () {


    }
	
	void Update () {

        transform.LookAt(lookAtTarget.transform);
	}
}
