/*
 * Logs a fixed debug message each time Click is called; Start and Update are empty.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
	public void Click()
	{
		Debug.Log("Ciao");
	}
	
	private void Start()
	{
		
	}

	private void Update()
	{
		
	}
}
