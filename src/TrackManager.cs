/*
 * Hides track objects at start according to game mode. Arena deactivates both sets, skipping null
 * arrays and entries. Other modes deactivate only set B, leaving set A active.
 */
using UnityEngine;

public class TrackManager : MonoBehaviour
{
	public GameObject[] trackObjectsA;
	public GameObject[] trackObjectsB;

	private void Start()
	{
		if(Singleton<GameplayManager>.Instance.CurrentGameMode == GameplayManager.EGameMode.Arena)
		{
			int arrayLength = 0;
			
			if(trackObjectsA != null)
			{
				arrayLength = trackObjectsA.Length;

				for(int i = 0; i < arrayLength; i++)
				{
					if(trackObjectsA[i] != null)
						trackObjectsA[i].SetActive(false);
				}
			}

			if(trackObjectsB != null)
			{
				arrayLength = trackObjectsB.Length;

				for(int i = 0; i < arrayLength; i++)
				{
					if(trackObjectsB[i] != null)
						trackObjectsB[i].SetActive(false);
				}
			}
		}
		else if(trackObjectsB != null)
		{
			int arrayLength = trackObjectsB.Length;
			for(int i = 0; i < arrayLength; i++)
			{
				trackObjectsB[i].SetActive(false);
			}		
		}
	}
}
