/*
 * Waypoint whose Deviation (0 to 3) bounds CarAI's random x and z offset of its target. It is
 * drawn as a green sphere of that radius.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour
{
	[SerializeField] [Range(0f, 3f)] private float Deviation = 0.5f;

	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(0, 1, 0, 0.3f);
		Gizmos.DrawSphere(transform.position, Deviation);
	}

	public float GetDeviation()
	{
		return Deviation;
	}
}
