using System.Collections.Generic;
using BRIDAVEX;
using Parse;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Tracks one car's pickups, boost, checkpoint progress and lap times; works for both the human
/// player and AI cars, with arena mode skipping all checkpoint state.
/// </summary>
public class CarStatsManager : MonoBehaviour 
{
	[Header("Checkpoints")]
	[HideInInspector]
	public Vector3 checkpointPosition;
	[HideInInspector]
	public Quaternion checkpointRotation;
	public GameObject StartLine;
	public GameObject currentCheckpoint;

	public int currentCheckpointNumber;
	/// <summary>
	/// Starts at -1 so it never matches a real checkpoint number, which begins at 1.
	/// </summary>
	private int previousCheckpointNumber = -1;
	public Transform nextWaypoint;

	public int lapNumber;
	private float distanceToCheckpoint;
	private float lapStartTime;
	public List<float> lapTimes = new List<float> ();

	public float totalTime;

	public GameplayManager.EPlayerType playerType;
	/// <summary>
	/// Index of this car in the GameplayManager distance and lap tables; the human player always
	/// uses slot 0 instead.
	/// </summary>
	public int aiNum = -1;

	private bool AICheckpointOtherSideOfCourse = false;

	[HideInInspector]
	public Vector3 trackDirection;

	private int _coinAmount = 0;

	[Header("Boosting modifiers")]
	public float _SpinSpeed = 0.5f;
	public float TurnTimer = 1.0f;

	public float rampBoost = 1.5f;

	// how fast the battery recharges
	[Range(0, 100.0f)]
	[SerializeField]
	public float _BoostRechargeRate = 10.0f;

	// how powerful the car gets when activating the boost
	[SerializeField]
	public float _BoostIncrease = 1.9f;

	public float _MaxSpeedForwardIncrease = 1.5f;

	// indicator for batterey amount
	public float boostAmount = 10.0f;

	// how long the car will boost
	public float _BoostLength = 1.0f;

	private bool _activatedBoosting = false;

	private bool _addedBoost = false;

	[SerializeField]
	public float _CoinSpeedIncrease = 1.0f;

	[SerializeField]
	public float _MaxSpeedIncrease = 10.0f;

	private float _speedIncrease = 0.0f;

	private VehicleController _vehicleController;

	private ParticleSystem[] boostParticles;
	private Vector3 vectorDown = new Vector3(0, -1, 0);

	private CarDemolitionManager demolitionManager;

	private Rigidbody rb;

	[SerializeField]
	private Transform shadowTransform;
	private Ray shadowRaycast;
	private RaycastHit shadowHit;

	public bool fallingBehind;
	public bool gettingAhead;

	// Use this for initialization
	void Start () 
	{
		rb = GetComponent<Rigidbody> ();

		// In arena mode there are no checkpoints, so lap and checkpoint fields stay unset and only
		// the demolition manager is looked up.
		if (GameplayManager.Instance.CurrentGameMode == GameplayManager.EGameMode.Arena) 
		{
			demolitionManager = GameObject.Find ("DemolitionManager").GetComponent<CarDemolitionManager> ();
		} else 
		{
			totalTime = 0f;

			lapNumber = 1;
			currentCheckpointNumber = 1;
			// Checkpoint numbers are 1-based while the checkpoints list is 0-based, so number 1
			// maps to index 0.
			currentCheckpoint = GameplayManager.Instance.checkpoints [0];
			currentCheckpoint.GetComponent<Checkpoint> ().EnableCheckpoints (true);
		}

		_vehicleController = GetComponent<VehicleController> ();
		boostParticles = GetComponentsInChildren<ParticleSystem> ();

		lapStartTime = Time.time;

		if(GameplayManager.Instance.CurrentGameMode != GameplayManager.EGameMode.Arena)
			nextWaypoint = GameplayManager.Instance.checkpoints [0].transform;
	}

	public int GetCoinAmount() 
	{
		return _coinAmount;
	}

	public void DecreaseCoinAmount( float multiplicationValue ) 
	{
		if ( CompareTag("Player") ) 
		{
			// The player's demolition coins are scaled too; a value of 0.5 turns 7 coins into 4,
			// since RoundToInt rounds 3.5 to the even 4.
			GameplayManager.Instance.DemolitionCoins = Mathf.RoundToInt (GameplayManager.Instance.DemolitionCoins * multiplicationValue);
		}

		_coinAmount = Mathf.RoundToInt( _coinAmount * multiplicationValue );
		GameGUIManager.instance.UpdateDemolitionCoins();
	}

	public float GetCoinSpeed() 
	{
		return _speedIncrease;
	}

	void Update () 
	{
		// The lap clock starts at GO.
		if (!GameplayManager.Instance.MatchStarted)
			lapStartTime = Time.time;

		#region BoostModifiers

		if (_activatedBoosting) 
		{
			//reducing the boost amount based on time
			boostAmount -= Time.deltaTime * 100.0f / _BoostLength;

			// if car is done boosting reset values
			if (boostAmount <= 0) 
			{
				boostAmount = 0;
				_activatedBoosting = false;
				// Undoes exactly what was added at boost start; the _addedBoost flag makes sure
				// the increase is added once and removed once.
				_vehicleController.maxSpeedForward -= _MaxSpeedForwardIncrease;
				_vehicleController.maxDriveForce -= _BoostIncrease;
				_addedBoost = false;

				//Stopping all the boost particles in the car
				for (int i = 0; i < boostParticles.Length; i++) 
				{
					boostParticles [i].Stop ();
				}
			
			// if car has started boosting, increase top speed/power
			} else if(!_addedBoost) 
			{
				_vehicleController.maxSpeedForward += _MaxSpeedForwardIncrease;
				_vehicleController.maxDriveForce += _BoostIncrease;
				_addedBoost = true;
			}
		}
		#endregion

		if (GameplayManager.Instance.CurrentGameMode != GameplayManager.EGameMode.Arena) 
		{
			// calculate distance to checkpoint
			CheckDistanceToCheckpoint ();
		}

		// apply extra vertical force while airborne
		if (GameplayManager.Instance.MatchStarted && _vehicleController._groundedWheels <= 0) 
		{
			// Vertical velocity change scaled by deltaTime, so about 150 units per second of
			// downward speed is added while no wheel touches the ground, bringing the car back down.
			rb.AddForce (0f, -150f * Time.deltaTime, 0f, ForceMode.VelocityChange);
		}

		ShadowPlacer ();
	}

	//Checks if the car is boosting
	public bool GetIsBoostActivated() 
	{
		return _activatedBoosting;
	}

	private void CheckDistanceToCheckpoint() 
	{
		float distanceToCheckpoint = Vector3.Distance (currentCheckpoint.transform.position, transform.position);

		if (gameObject.CompareTag ("Player"))
			GameplayManager.Instance.SetDistanceToCheckpoint (0, distanceToCheckpoint);
		else
			GameplayManager.Instance.SetDistanceToCheckpoint (aiNum, distanceToCheckpoint);
			
	}

	private void OnTriggerStay( Collider col ) 
	{
		//Checking if we overlap with a ramp
		if ( col.CompareTag("Ramp") ) 
		{
			// Runs every physics step while overlapping, so the push is an acceleration of
			// rampBoost times the current velocity per second spent in the ramp trigger.
			rb.AddForce (rb.velocity * rampBoost, ForceMode.Acceleration);
		}
	}

	void OnTriggerEnter( Collider col ) 
	{
		//if we hit a coin
		if (col.CompareTag ("Coin")) 
		{
			ItemPickup coin = col.gameObject.GetComponent<ItemPickup> ();
			EffectPooler.instance.PlaceCoinEffect (col.transform.position, transform.forward);

			if (coin.IsAlive) 
			{
				// only non-ai cars gets counted
				if (!GetComponent<CarAI> ()) 
				{
					_coinAmount += 1;
				}

				// the player gets extra demolition coins as well
				if (CompareTag ("Player")) 
				{
					GameplayManager.Instance.DemolitionCoins += 1;
					GameGUIManager.instance.UpdateDemolitionCoins ();
					GameGUIManager.instance.UpdateCoinsPickedUp (_coinAmount);
				}
				coin.SetInactivePickup ();
			}
		}
		//If we hit a battery
		else if (col.CompareTag ("Boost")) 
		{
			EffectPooler.instance.PlaceBatteryEffect (col.transform.position, transform.forward);
			ItemPickup battery = col.gameObject.GetComponent<ItemPickup> ();
			if (battery.IsAlive) 
			{
				// A battery always refills to 100, which is the threshold StartBoost needs.
				boostAmount = 100.0f;
				battery.SetInactivePickup ();
			}
		}
		//If we went through a checkpoint
		else if ( col.CompareTag ("Checkpoint") && (col.gameObject == currentCheckpoint)) 
		{
			if (playerType == GameplayManager.EPlayerType.Player) 
			{
				EffectPooler.instance.PlaceCheckpointEffect (col.transform);
				currentCheckpoint.GetComponent<Checkpoint> ().EnableCheckpoints (false);
			} else
			{
				CarAI carAI = GetComponent<CarAI> ();
				nextWaypoint = carAI.waypoints [carAI.currentWaypoint];
			}

			// we have full lap, restart
			if (currentCheckpointNumber == GameplayManager.Instance.checkpoints.Count) 
			{
				// update times
				float time = Time.time - lapStartTime;
				lapTimes.Add (time);

				// Laps past AmountOfLaps are still kept in lapTimes but not written to the
				// fixed-size table.
				if (lapNumber <= GameplayManager.Instance.AmountOfLaps) 
				{
					GameplayManager.Instance.lapTimes [playerType == GameplayManager.EPlayerType.Player ? 0 : aiNum, lapNumber - 1] = time;
				}

				lapStartTime = Time.time;

				currentCheckpointNumber = 1;
				lapNumber++;
				// After the increment the finished lap sits at index lapNumber - 2, for example
				// lap 1 at index 0 once lapNumber is 2.
				totalTime += lapTimes [lapNumber - 2];


				// Only the human finishing the last lap ends the game; lapNumber then equals
				// AmountOfLaps + 1.
				if (lapNumber == GameplayManager.Instance.AmountOfLaps + 1 && playerType == GameplayManager.EPlayerType.Player) 
				{
					GameplayManager.Instance.EndGame ();
				}
			} else 
			{
				currentCheckpointNumber++;
			}

			trackDirection = col.transform.forward;
			checkpointPosition = col.transform.position;
			checkpointRotation = col.transform.rotation;

			// Advances the target to the checkpoint just set; after a full lap this is checkpoint
			// 1 again.
			currentCheckpoint = GameplayManager.Instance.checkpoints[currentCheckpointNumber-1];

			if (playerType == GameplayManager.EPlayerType.Player) 
			{
				currentCheckpoint.GetComponent<Checkpoint> ().EnableCheckpoints (true);
				GameplayManager.Instance.SetLapNumber (0, lapNumber, currentCheckpointNumber-1);

				// AI slots run from 1 to the AI count, because slot 0 is the player; destroyed AI
				// entries are skipped.
				for (int i = 1; i <= GameplayManager.Instance.GetAmountOfAIs(); ++i) 
				{
					if (GameplayManager.Instance.vehicleTransforms [i]) 
					{
						GameplayManager.Instance.vehicleTransforms [i].GetComponent<CarStatsManager> ().CheckToStayAroundPlayer ();
					}
				}
			} else 
			{
				GameplayManager.Instance.SetLapNumber (aiNum, lapNumber, currentCheckpointNumber-1);
			}
		}
	}

	/// <summary>
	/// Each call either sets one pacing flag or clears one; with a gap of more than one checkpoint
	/// either way, the matching flag is raised.
	/// </summary>
	public void CheckToStayAroundPlayer() 
	{
		int checkpointDistance = GameplayManager.Instance.CalculateDeltaCheckpointWithPlayer (aiNum);

		// more than 1 checkpoint ahead of the player, fall behind.
		if(checkpointDistance > 1 && !fallingBehind) 
		{
			fallingBehind = true;
		} else if (checkpointDistance < -1 && !gettingAhead) 
		{
			gettingAhead = true;
		} else if (fallingBehind) 
		{
			fallingBehind = false;
		} else if (gettingAhead) 
		{
			gettingAhead = false;
		}
	}

	public void RestartLevel() 
	{
		SceneManager.LoadScene( SceneManager.GetActiveScene().buildIndex);
	}

	public void StartBoost() 
	{
		// Boost only starts from a full battery; anything above 100 is clamped back down.
		if(boostAmount >= 100) 
		{
			_activatedBoosting = true;

			//Activates all the boost particles
			for (int i = 0; i < boostParticles.Length; i++) 
			{
				boostParticles [i].Play ();
			}

			if (boostAmount > 100) 
			{
				boostAmount = 100;
			}
		}
	}

	public void DemolitionRespawn( VehicleCameraController controller = null )
	{
		demolitionManager.DestroyCar (gameObject, transform.position, controller);
	}

	// sets a placeholding shadow under the car as it is a bit hard to see without.
	private void ShadowPlacer() 
	{
		shadowRaycast = new Ray(transform.position + new Vector3( 0, 0.2f, 0 ), vectorDown);

		// Checks only layers 8 and 11, within 10 units below a point lifted 0.2 so the ray starts
		// above the ground.
		if (Physics.Raycast(shadowRaycast, out shadowHit, 10.0f, 1 << 11 | 1 << 8))
		{
			// Lifted slightly off the surface so the shadow doesn't z-fight with the ground.
			shadowTransform.position = shadowHit.point + new Vector3 (0, 0.01f, 0);
			shadowTransform.up = shadowHit.normal;
			shadowTransform.forward = transform.forward;
		}
	}
}
