/*
 * Trigger volume that sets BrakePower on an AICar's CarAI while its Rigidbody moves faster than
 * BrakeIfOverVelocity. It resets BrakePower to zero once the car slows or leaves, and draws its
 * bounds as an orange cube.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BrakeZone : MonoBehaviour
{
	[Range (0f, 1f)] [SerializeField] private float BrakePower = 0.5f;
	[Range (0f, (15f))] [SerializeField] private float BrakeIfOverVelocity = 7.5f;
	private Collider _Trigger;

	private void OnEnable()
	{
		_Trigger = GetComponent<Collider>();
	}

	private void Awake()
	{
	}

	private void Start()
	{

	}

	private void Update()
	{
		
	}

	private void OnTriggerEnter(Collider col)
	{
		if(col.CompareTag("AICar"))
		{
			// The tagged collider is a child, so the Rigidbody and CarAI must sit on its direct
			// parent.
			if(col.transform.parent.GetComponent<Rigidbody>().velocity.magnitude > BrakeIfOverVelocity)
				col.transform.parent.GetComponent<CarAI>().BrakePower = BrakePower;
		}
	}

	private void OnTriggerStay(Collider col)
	{
		if(col.CompareTag("AICar"))
		{
			if(col.transform.parent.GetComponent<Rigidbody>().velocity.magnitude > BrakeIfOverVelocity)
				col.transform.parent.GetComponent<CarAI>().BrakePower = BrakePower;
			else
				col.transform.parent.GetComponent<CarAI>().BrakePower = 0;
		}
	}
	
	private void OnTriggerExit(Collider col)
	{
		if(col.CompareTag("AICar"))
			col.transform.parent.GetComponent<CarAI>().BrakePower = 0f;
	}


	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(0.8f, 0.5f, 0f, 0.3f);
		// _Trigger comes from OnEnable, which also runs in the editor because of
		// ExecuteInEditMode.
		Gizmos.DrawCube(transform.position, _Trigger.bounds.size);
	}

	
}
