/*
 * Anti-roll bar for one axle. Each physics step it compares the suspension travel of the left and
 * right wheels and pushes the two sides in opposite directions by their difference times AntiRoll.
 */
using UnityEngine;

public class CarAntiroll : MonoBehaviour
{
	[SerializeField] private WheelCollider WheelL;
	[SerializeField] private WheelCollider WheelR;
	[SerializeField] private float AntiRoll = 1000f;
	private Rigidbody _rigidbody;

	private void Awake()
	{
		_rigidbody = GetComponent<Rigidbody>();
	}

	private void Start()
	{
		
	}

	
	private void FixedUpdate()
	{
		WheelHit hit;
		// A travel of 1 means fully extended and 0 fully compressed. Airborne wheels keep 1.
		float travelL = 1.0f;
		float travelR = 1.0f;
		
		bool groundedL = WheelL.GetGroundHit(out hit);
		if (groundedL)
			travelL = (-WheelL.transform.InverseTransformPoint(hit.point).y - WheelL.radius) / WheelL.suspensionDistance;
		
		
		bool groundedR = WheelR.GetGroundHit(out hit);
		if (groundedR)
			travelR = (-WheelR.transform.InverseTransformPoint(hit.point).y - WheelR.radius) / WheelR.suspensionDistance;
		
		// When the left wheel is more extended than the right, the force is positive: the left
		// side is pushed down and the right side up.
		float antiRollForce = (travelL - travelR) * AntiRoll;
		
		if (groundedL)
			_rigidbody.AddForceAtPosition(WheelL.transform.up * -antiRollForce, WheelL.transform.position);
		
		if (groundedR)
			_rigidbody.AddForceAtPosition(WheelR.transform.up * antiRollForce, WheelR.transform.position);
	}
}
