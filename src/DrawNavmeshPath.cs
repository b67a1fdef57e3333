using UnityEngine;

/// <summary>
/// Draws a NavMeshPath as a line through its corners.
/// </summary>
public class DrawNavmeshPath : MonoBehaviour
{
	LineRenderer line;
	Transform target;
	NavMeshAgent agent;
	NavMeshPath path;

	void Start()
	{
		line = GetComponent<LineRenderer>();
		agent = GetComponent<NavMeshAgent>();
	}

	void DrawPath()
	{
		// A line needs at least two points.
		if (path.corners.Length < 2) //if the path has 1 or no corners, there is no need
			return;

		//set the array of positions to the amount of corners
		line.SetVertexCount(path.corners.Length);
				
		//go through each corner and set that to the line renderer's position
		for (int i = 0; i < path.corners.Length; i++)
		{
			line.SetPosition(i, path.corners[i]);
		}
	}
}
