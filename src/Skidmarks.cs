/*
 * Trail renderer that follows a visual wheel only while steering input is above 0.5 in magnitude
 * and more than two wheels are grounded. Otherwise it is unparented, so the trail stays in the
 * world.
 */
using UnityEngine;

public class Skidmarks : MonoBehaviour
{
	[SerializeField] private Transform visualWheel;
	private TrailRenderer tr;
	private BRIDAVEX.VehicleController vc;
	public Vector3 offset;
	
	private void Start()
	{
		vc = transform.parent.GetComponent<BRIDAVEX.VehicleController>();
		tr = GetComponent<TrailRenderer>();
		transform.parent = visualWheel;
		// Captures the local offset from visualWheel by parenting temporarily. The offset is
		// reapplied each time the trail reattaches.
		offset = transform.localPosition + new Vector3(0, 0, 0);
		transform.parent = null;
	}
	
	private void Update()
	{
		if(vc.resetTime > 0f)
		{
			// During a vehicle reset the trail is disabled and is only turned back on in the
			// hard-steering branch.
			tr.enabled = false;
			transform.parent = null;
			return;
		}
		
		if (vc.steerInput > 0.5f || vc.steerInput < -0.5f)
		{
			if (vc._groundedWheels <= 2)
			{
				transform.parent = null;
				return;
			}
			
			if (tr.enabled == false)
				tr.enabled = true;
			
			transform.parent = visualWheel;
			transform.localPosition = offset;
			tr.sortingLayerName = "Background";
			tr.sortingOrder = 2;
		}
		else
		{
			transform.parent = null;
		}
	}
}
