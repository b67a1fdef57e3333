/*
 * Places and spins a visual wheel each frame to match a WheelCollider. A downward raycast seats
 * the wheel on the ground, or it drops to full suspension extension when the ray hits nothing. A
 * slip prefab is spawned at the contact point whenever sideways slip is large.
 */
using UnityEngine;

public class AIWheelAlign : MonoBehaviour
{
	[SerializeField] private WheelCollider correspondingCollider;
	[SerializeField] private GameObject SlipPrefab;

	public float rotationValue = 0f;
	
	private void Start()
	{

	}

	private void Update()
	{
		/// positions and rotations
		RaycastHit hit;
		Vector3 wheelPosition = correspondingCollider.transform.TransformPoint (correspondingCollider.center);
		if( Physics.Raycast(wheelPosition, -correspondingCollider.transform.up, out hit, correspondingCollider.suspensionDistance + correspondingCollider.radius) )
		{
			transform.position = hit.point + (correspondingCollider.transform.up * correspondingCollider.radius);
		}
		else
		{
			transform.position = wheelPosition - (correspondingCollider.transform.up * correspondingCollider.suspensionDistance);
		}
		transform.rotation = correspondingCollider.transform.rotation * Quaternion.Euler(rotationValue, correspondingCollider.steerAngle, 0f);
		// Converts rpm to degrees per second (times 360/60). For example, 60 rpm over a 0.02 s
		// frame adds 7.2 degrees.
		rotationValue += correspondingCollider.rpm * (360f/60f) * Time.deltaTime;
		
		/// slip particles
		WheelHit wheelSlipHit;
		correspondingCollider.GetGroundHit(out wheelSlipHit);
		// One prefab is instantiated every frame that slip stays above 1.5.
		if(Mathf.Abs(wheelSlipHit.sidewaysSlip) > 1.5f)
			if(SlipPrefab)
				Instantiate(SlipPrefab, wheelSlipHit.point, Quaternion.identity);
	}
}
