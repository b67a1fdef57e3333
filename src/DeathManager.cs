/*
 * Trigger volume that respawns cars tagged Player or AICar at their last checkpoint. It claims the
 * first free slot in CheckpointManager's respawnPositionAvailable and adds that slot's
 * respawnPosition offset to the car's saved checkpoint position. It then freezes the rigidbody for
 * 0.1 seconds and frees the slot again two seconds later.
 */
using UnityEngine;
using System.Collections;

public class DeathManager : MonoBehaviour {

	Rigidbody rb;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter(Collider col){
		// The collider's parent is treated as the car root, which must carry the Rigidbody and
		// CarStatsManager.
		if(col.transform.parent.gameObject.CompareTag("AICar") || col.transform.parent.gameObject.CompareTag("Player")){
			int i = 0;
			for (i = 0; i < CheckpointManager.instance.respawnPositionAvailable.Length; i++) {
				if(CheckpointManager.instance.respawnPositionAvailable[i]){
					CheckpointManager.instance.respawnPositionAvailable[i] = false;
					break;
				}
			}

			// When every slot is taken the loop ends at Length, so the last slot is reused and two
			// cars can share its offset.
			if(i >= CheckpointManager.instance.respawnPositionAvailable.Length){
				i = CheckpointManager.instance.respawnPositionAvailable.Length - 1;

			}

			rb = col.transform.parent.gameObject.GetComponent<Rigidbody>();
			// FreezeAll holds the car still while it is moved; UnfreezeRigidBody lifts it 0.1
			// seconds later.
			rb.constraints = RigidbodyConstraints.FreezeAll;
			col.transform.parent.position = col.transform.parent.gameObject.GetComponent<CarStatsManager>().checkpointPosition + CheckpointManager.instance.respawnPosition[i];
			col.transform.parent.rotation = col.transform.parent.gameObject.GetComponent<CarStatsManager>().checkpointRotation;
			// Only the yaw of the checkpoint rotation is applied to carBody, so its pitch and roll
			// are levelled to zero.
			col.transform.parent.FindChild("carBody").eulerAngles = new Vector3(0,col.transform.parent.gameObject.GetComponent<CarStatsManager>().checkpointRotation.eulerAngles.y,
				0);

			StartCoroutine(UnfreezeRigidBody(i, rb));
			StartCoroutine(freeUpRespawnPosition(i));



		}

	
	}


	IEnumerator UnfreezeRigidBody(int i, Rigidbody rigidbody){
		yield return new WaitForSeconds(0.1f);
		rigidbody.constraints = RigidbodyConstraints.None;
	}


	IEnumerator freeUpRespawnPosition(int i){
		yield return new WaitForSeconds(2.00f);
		CheckpointManager.instance.respawnPositionAvailable[i] = true;
	}

 }
