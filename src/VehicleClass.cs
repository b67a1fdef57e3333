/*
 * Tracks one car's race progress through an ordered list of checkpoint objects, along with its
 * boost meter, coin pickups and ramp physics. Start gathers the checkpoints from a container
 * picked by the current track name. Each Update then shows a wrong-way warning for the car named
 * PlayerCar, drains or refills boost, and reports the distance to the current target to
 * GameplayManager. OnTriggerEnter moves progress forward. The Player-tagged car must hit exactly
 * the active checkpoint, while other cars accept any checkpoint and count a lap on returning to
 * the first one after passing the far half. Lap times go both into the local list and into
 * GameplayManager's per-car table.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;

public class VehicleClass : MonoBehaviour {
	public Sprite carImage;
    /// <summary>
    /// Pose of the last checkpoint crossed; Start seeds it with the car's spawn pose.
    /// </summary>
    [HideInInspector]
    [Header("Checkpoints")]
    public Vector3 checkpointPosition;
    [HideInInspector]
    public Quaternion checkpointRotation;
    public GameObject StartLine;
    /// <summary>
    /// Start appends the container's children in hierarchy order, and that order is the race order;
    /// entries set in the inspector stay ahead of them.
    /// </summary>
    public List<GameObject> checkpoints;

    [SerializeField]
    public float _CoinSpeedIncrease = 1;
    [SerializeField]
    public float _MaxSpeedIncrease = 10;
    [SerializeField]
    public int _CarWeight = 1000;
    [SerializeField]
    public float _CarAcceleration = 10f;
    [SerializeField]
    public float _CarMaxVelocity = 10f;
    [HideInInspector]
    public Vector3 trackDirection = new Vector3();
    [Range(20f, 50f)]
    [SerializeField]
    public float _TurnRadius = 35f;
    public float _SpinSpeed = 0.5f;
    [Range(0f, 100f)]
    [SerializeField]
    public float _BoostRechargeRate = 10;
    [SerializeField]
    public float _BoostIncrease = 1.5f;
    /// <summary>
    /// Meter on a 0 to 100 scale that drains at 100 / _BoostLength per second, so a full meter
    /// lasts _BoostLength seconds; the starting 10 lasts 0.1 s at the default length.
    /// </summary>
    public float _BoostAmount = 10f;
    public float _BoostLength = 1f;
    public GameObject currentCheckpoint;
    /// <summary>
    /// For the Player car this is 1-based (target is checkpoints[n-1]); for other cars it is the
    /// 0-based index of the next target.
    /// </summary>
    public int currentCheckpointNumber;
    /// <summary>
    /// Used only by non-Player cars; stays -1 until they cross their first checkpoint.
    /// </summary>
    int previousCheckpointNumber = -1;

    public List<float> lapTimes = new List<float>();
    public int lapNumber;
    float distanceToCheckpoint;
    float lapStartTime;
    public float totalTime;

    public GameplayManager.EPlayerType playerType;

    private Rigidbody _rigidbody;
    private BRIDAVEX.VehicleController _vehicleController;
    private float _speedIncrease = 0;
    private Text _coinAmountText;
    private int _coinAmount = 0;
    private bool _enableBoosting;

    /// <summary>
    /// Row for this car in GameplayManager's per-car tables when it is not tagged Player; the
    /// Player always uses row 0.
    /// </summary>
    public int aiNum = -1;
    private Transform cPointsParent;
    /// <summary>
    /// Must be set by passing a checkpoint beyond the halfway point before crossing checkpoints[0]
    /// can count as a lap for a non-Player car.
    /// </summary>
    private bool AICheckpointOtherSideOfCourse;

    void Start ()
	{
        _rigidbody = GetComponent<Rigidbody>();
        _vehicleController = GetComponent<BRIDAVEX.VehicleController>();
        var coinText = GameObject.Find("CoinText");
        if (coinText != null)
        {
            _coinAmountText = coinText.GetComponent<Text>();
        }
        InitializeAttributes();

        checkpointPosition = transform.position;
        checkpointRotation = transform.rotation;
        trackDirection = transform.forward;
        // Must run before the loop below, which reads cPointsParent.
        GetCheckpoints();
        for (int i = 0; i < cPointsParent.childCount; i++)
        {
            checkpoints.Add(cPointsParent.GetChild(i).gameObject);
        }
        totalTime = 0;
        lapNumber = 1;
        currentCheckpointNumber = 1;
        // The container needs at least one child, or indexing throws here.
        currentCheckpoint = checkpoints[0];
        currentCheckpoint.GetComponent<Checkpoint>().EnableCheckpoints(true);

        // Lap timing starts when this component starts, not at any race-start signal.
        lapStartTime = Time.time;
    }
    void GetCheckpoints()
    {
        Debug.Log(Singleton<GameplayManager>.Instance.CurrentTrack);
        string trackName = Singleton<GameplayManager>.Instance.CurrentTrack.ToString();
        // Any name ending in "a" or "A" (e.g. "TrackA") uses container A; every other name uses B.
        // The chosen container must exist and be active, since Find returning null makes
        // .transform throw.
        if(trackName.ToLower().EndsWith("a"))
        {
            cPointsParent = GameObject.Find("Checkpoint Container A").transform;
        }
        else
        {
            cPointsParent = GameObject.Find("Checkpoint Container B").transform;
        }
    }
	void InitializeAttributes()
	{
    }

    void Update()
    {
        // Selected by object name here, whereas checkpoint logic selects by the Player tag.
        if(gameObject.name == "PlayerCar" && GUIManager.instance != null)
        {
            var isForward = Vector3.Dot(transform.forward, _rigidbody.velocity) > 0;
            // Warns only when velocity runs against the last checkpoint's forward, the car moves
            // nose-first, and its speed exceeds a quarter of max velocity (2.5 with the default
            // 10).
            if (Vector3.Dot(trackDirection, _rigidbody.velocity) < -0.8f && isForward && _rigidbody.velocity.magnitude > _CarMaxVelocity / 4)
            {
                // The activeInHierarchy checks skip redundant SetActive calls on frames where the
                // state is unchanged.
                if (!GUIManager.instance.wrongDirectionText.activeInHierarchy)
                {
                    GUIManager.instance.wrongDirectionText.SetActive(true);
                }
            }
            else
            {
                if (GUIManager.instance.wrongDirectionText.activeInHierarchy)
                {
                    GUIManager.instance.wrongDirectionText.SetActive(false);
                }
            }
        }

        // While boosting, the controller caps stay raised each frame and drop back once the meter
        // empties. With max velocity 10, acceleration 10 and increase 1.5, that means 15 and 15000
        // while boosting, then 10 and 10000 again.
        if (_enableBoosting)
        {
            _BoostAmount -= Time.deltaTime * 100 / (_BoostLength);
            if (_BoostAmount <= 0)
            {
                _BoostAmount = 0;
                _enableBoosting = false;
                _vehicleController.maxSpeedForward = _CarMaxVelocity;
                _vehicleController.maxDriveForce = _CarAcceleration * 1000;
            }
            else
            {
                _vehicleController.maxSpeedForward = _CarMaxVelocity * _BoostIncrease;
                _vehicleController.maxDriveForce = _CarAcceleration * 1000 * _BoostIncrease;
            }
        }
        else if (_BoostAmount < 100f)
        {
            _BoostAmount += Time.deltaTime * _BoostRechargeRate;
        }

        CheckDistanceToCheckpoint();
    }

    void CheckDistanceToCheckpoint()
    {
        float distance = Vector3.Distance(currentCheckpoint.transform.position, transform.position);
        // Slot 0 belongs to the Player; every other car reports under aiNum.
        if (gameObject.CompareTag("Player"))
        {
            Singleton<GameplayManager>.Instance.SetDistanceToCheckpoint(0, distance);
        }
        else
        {
           Singleton<GameplayManager>.Instance.SetDistanceToCheckpoint(aiNum, distance);
        }
    }

    //This is used when a car enters a coin or a checkpoint
    void OnTriggerEnter(Collider col)
	{
		if (col.CompareTag ("Coin")) 
		{
			// The coin is hidden and its collider disabled so it cannot trigger twice.
			col.GetComponent<Renderer> ().enabled = false;
			col.GetComponent<Collider> ().enabled = false;
            _speedIncrease += _CoinSpeedIncrease;
            // Example: +1 per coin with a cap of 10, so after ten coins the bonus stays at 10.
            if (_speedIncrease > _MaxSpeedIncrease)
            {
                _speedIncrease = _MaxSpeedIncrease;
            }
			_coinAmount += 15;
		}
		else if (col.CompareTag ("Checkpoint")) 
		{
			//Checks to see if the car hit the correct checkpoint
			if (gameObject.CompareTag ("Player")) 
			{
				// Any other checkpoint is ignored, so a skipped checkpoint stalls progress until
				// the car goes back for it.
				if (col.gameObject == currentCheckpoint) 
				{
                    currentCheckpoint.GetComponent<Checkpoint>().EnableCheckpoints(false);
                    // Hitting the last checkpoint completes a lap; with 8 checkpoints that is
                    // checkpoints[7] while the number is 8, and the next target becomes
                    // checkpoints[0].
                    if (currentCheckpointNumber == checkpoints.Count)
                    {
                        float lapTime = Time.time - lapStartTime;
                        lapTimes.Add(lapTime);
                        // Only laps up to AmountOfLaps are stored, in column lapNumber-1.
                        if(lapNumber <= Singleton<GameplayManager>.Instance.AmountOfLaps)
                        {
                            Singleton<GameplayManager>.Instance.lapTimes[0,lapNumber - 1] = lapTime;
                        }
                        lapStartTime = Time.time;
                        currentCheckpointNumber = 1;
                        lapNumber++;
                        // After the increment, lapNumber-2 indexes the lap just added; finishing
                        // lap 1 makes lapNumber 2 and reads lapTimes[0].
                        totalTime += lapTimes[lapNumber-2];
                        // With 3 laps, the race ends when the third lap completes and lapNumber
                        // becomes 4.
                        if (lapNumber == Singleton<GameplayManager>.Instance.AmountOfLaps+1) 
						{
                            Singleton<GameplayManager>.Instance.EndGame();
                        }
					} 
					else 
					{
						currentCheckpointNumber++;
					}

					trackDirection = col.transform.forward;
                    checkpointPosition = col.transform.position;
                    checkpointRotation = col.transform.rotation;
                    currentCheckpoint = checkpoints [currentCheckpointNumber - 1];
                    currentCheckpoint.GetComponent<Checkpoint>().EnableCheckpoints(true);
                    // Reports the 0-based index of the next target.
                    Singleton<GameplayManager>.Instance.SetLapNumber(0, lapNumber, currentCheckpointNumber-1);
                }
            }
            else
            {
                // Lap completion needs three things: the last checkpoint was passed (so previous
                // is 0), this is checkpoints[0], and the far half of the course was reached.
                if (previousCheckpointNumber == 0 && col.gameObject == checkpoints[0] && AICheckpointOtherSideOfCourse)
                {
                    // After a lap this branch leaves the number at 1, so a repeat hit cannot count
                    // the same lap twice.
                    if (currentCheckpointNumber != 1)
                    {
                        float lapTime = Time.time - lapStartTime;
                        lapTimes.Add(lapTime);
                        if (lapNumber <= Singleton<GameplayManager>.Instance.AmountOfLaps)
                        {
                            Singleton<GameplayManager>.Instance.lapTimes[aiNum, lapNumber-1] = lapTime;
                        }
                        lapStartTime = Time.time;
                        currentCheckpointNumber = 1;
                        lapNumber++;
                        totalTime += lapTimes[lapNumber - 2];
                        AICheckpointOtherSideOfCourse = false;
                    }
                    currentCheckpointNumber = 1;
                    Singleton<GameplayManager>.Instance.SetLapNumber(aiNum, lapNumber, currentCheckpointNumber);
                    // Next target is checkpoints[1], so at least two checkpoints are needed.
                    currentCheckpoint = checkpoints[currentCheckpointNumber];
                    trackDirection = col.transform.forward;
                    checkpointPosition = col.transform.position;
                    checkpointRotation = col.transform.rotation;
                    CheckDistanceToCheckpoint();
                }
                else
                {
                    // The target becomes the checkpoint after the one hit, wrapping around. With 8
                    // checkpoints, hitting [3] targets [4], and hitting [7] gives 8, which wraps
                    // to 0.
                    for (int i = 0; i < checkpoints.Count; i++)
                    {
                        if (col.gameObject == checkpoints[i])
                        {
                            currentCheckpointNumber = i + 1;
                            if (currentCheckpointNumber == checkpoints.Count)
                            {
                                currentCheckpointNumber = 0;
                            }
                            currentCheckpoint = checkpoints[currentCheckpointNumber];

                            // With 8 checkpoints, RoundToInt(4) = 4, so only targets 5 and 6 set
                            // the flag. RoundToInt rounds .5 to the even value, so 5 checkpoints
                            // give 2.
                            if (currentCheckpointNumber > Mathf.RoundToInt(checkpoints.Count * 0.5f) && currentCheckpointNumber < checkpoints.Count - 1)
                            {
                                AICheckpointOtherSideOfCourse = true;
                            }
                            break;
                        }
                    }
                    // If the collider is not in the list, the previous target is kept.
                    currentCheckpoint = checkpoints[currentCheckpointNumber];
                    // Kept for the next checkpoint: 0 once the last one is passed, so checkpoint 0
                    // then ends the lap.
                    previousCheckpointNumber = currentCheckpointNumber;
                    Singleton<GameplayManager>.Instance.SetLapNumber(aiNum, lapNumber, currentCheckpointNumber);
                    trackDirection = col.transform.forward;
                    checkpointPosition = col.transform.position;
                    checkpointRotation = col.transform.rotation;
                    CheckDistanceToCheckpoint();
                }
			}
		}
	}

	//Restarts The level
	public void RestartLevel()
	{
        // Reloading the scene rebuilds every object, so all progress above resets.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
	}
	
	public void OnCollisionEnter (Collision col)
	{
		// Every collision plays the sound, whatever was hit.
		SoundManager.instance.PlayHitSound ();
	}

    public void OnCollisionStay(Collision col)
    {
        if (col.gameObject.layer == LayerMask.NameToLayer("Ramp"))
        {
            // Rotation stays frozen for as long as the car touches a Ramp-layer collider.
            _rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
        }
    }

    public void OnCollisionExit(Collision col)
    {
        if (col.gameObject.layer == LayerMask.NameToLayer("Ramp"))
        {
            // Clears all constraints, including any set in the inspector.
            _rigidbody.constraints = RigidbodyConstraints.None;
        }
    }

    /// <summary>
    /// Draining begins on the next Update; if the meter is at 0, the boost ends on that same frame.
    /// </summary>
    public void StartBoost()
    {
        _enableBoosting = true;
        if (_BoostAmount > 100f)
        {
            _BoostAmount = 100;
        }
    }
}
