/*
 * Drives an AI car by writing steer, throttle, brake and handbrake inputs into a VehicleController
 * each physics step. In race modes it loops through the children of a waypoint container,
 * following NavMesh paths toward a randomly jittered point near each waypoint. In Arena mode it
 * chases a randomly picked vehicle and picks a new one every eight seconds. The NavMeshAgent is
 * enabled only around each CalculatePath call and disabled again. BrakeZone sets BrakePower from
 * outside, and SetResetTimer holds the car still.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarAI : MonoBehaviour
{
	[SerializeField] private GUIText mphDisplay;
	[SerializeField] private float vehicleCenterOfMass;
	
	private int CurrentGear;
	private float EngineRPM;
	private float[] GearRatio = new float[1];
	[SerializeField] private float EngineTorque = 600.0f;
	[SerializeField] private float MaxEngineRPM = 3000f;
	[SerializeField] private float MinEngineRPM = 1000f;
	
	[SerializeField] private GameObject waypointContainer;
	public List<Transform> waypoints;

	public int currentWaypoint = 0;
	
	private float inputSteer;
	private float inputTorque;
	private float inputBrake;
	
	
	[SerializeField] private float steeringSharpness = 45f;
	[SerializeField] private float DistanceToCheckpoint = 2.5f;
	
	private Rigidbody _rigidbody;
	[SerializeField] private AudioSource audioSource;
	public BRIDAVEX.VehicleController target;

	/// <summary>
	/// Written by BrakeZone and passed straight to brakeInput; any positive value cuts throttle to
	/// zero.
	/// </summary>
	public float BrakePower = 0f;

	public Vector3 nextPosition;
	private Vector3 nextWaypointPosition;
	/// <summary>
	/// Velocity saved when a player reset begins and restored when it ends. Vector3.zero means
	/// nothing is saved.
	/// </summary>
	private Vector3 playerResetVelocity = Vector3.zero;

	private NavMeshAgent navMeshAgent;
	private NavMeshPath navMeshPath;
	private Waypoint nextWaypoint;
	/// <summary>
	/// Index of the next corner in navMeshPath.corners. A value equal to corners.Length means the
	/// path is used up.
	/// </summary>
	private int currentNavMeshCorner = 0;


	/// Demolition Mode
	private int demolitionTargetNumber;
	private CarStatsManager carStatsManager;
	private float demolitionTimer = 0f;
	private Transform demolitionTarget;

	/// <summary>
	/// Seconds the car is held in place: Update zeroes horizontal velocity and FixedUpdate zeroes
	/// motor and steer.
	/// </summary>
	private float resetTimer = 0f;
	private float demolitionRaycastTimer = 0f;

	private void Start()
	{
		navMeshAgent = GetComponent<NavMeshAgent>();
		_rigidbody = GetComponent<Rigidbody>();
		waypoints = new List<Transform>();
		carStatsManager = GetComponent<CarStatsManager>();
		
		if(target == null)
			target = GetComponent<BRIDAVEX.VehicleController> ();

		if(Singleton<GameplayManager>.Instance.CurrentGameMode == GameplayManager.EGameMode.Arena)
		{
			GetNewDemolitionTarget();
		}
		else
		{
			GetWaypoints();
			currentNavMeshCorner = 0;
			// Jitters the first target by up to 0.5 in x and z, and keeps the car's own height.
			nextWaypointPosition = new Vector3(waypoints[currentWaypoint].position.x + Random.Range(-0.5f, 0.5f), transform.position.y, waypoints[currentWaypoint].position.z + Random.Range(-0.5f, 0.5f));
			nextPosition = nextWaypointPosition;
			navMeshPath = new NavMeshPath();
			
			if(navMeshAgent.isOnNavMesh)
			{
				navMeshAgent.CalculatePath(nextWaypointPosition, navMeshPath);
				currentNavMeshCorner = 0;
				if(navMeshPath.corners.Length > 0)
					nextPosition = navMeshPath.corners[currentNavMeshCorner];
			}
			else
			{
				// When the agent is off the NavMesh, the car heads straight for the first
				// waypoint.
				nextPosition = waypoints[0].position;
			}
			navMeshAgent.enabled = false;
		}
	}

	private void GetNewDemolitionTarget()
	{
		// The integer Random.Range excludes the max, so this picks 0 to AmountOfPlayers-1. A hit
		// on its own aiNum steps up by one, and a result past AmountOfAIs wraps to 0. For example,
		// with aiNum 3 and AmountOfAIs 3, a pick of 3 becomes 4 and then 0.
		demolitionTargetNumber = Random.Range(0, Singleton<GameplayManager>.Instance.AmountOfPlayers);
		if(demolitionTargetNumber == carStatsManager.aiNum) /// so we don't get the ourselves as a target
			demolitionTargetNumber++;
		if(demolitionTargetNumber > Singleton<GameplayManager>.Instance.AmountOfAIs) /// In case we get an index out of range of the array
			demolitionTargetNumber = 0;

		demolitionTarget = Singleton<GameplayManager>.Instance.vehicleTransforms[demolitionTargetNumber];

		// Sets how long this target is chased before FixedUpdate picks another, and narrows the
		// arrival radius to 1.
		demolitionTimer = 8f;
		DistanceToCheckpoint = 1f;
		
		navMeshAgent.enabled = true;
		
		if (navMeshPath == null)
			navMeshPath = new NavMeshPath ();
		
		if(navMeshAgent.isOnNavMesh)
			navMeshAgent.CalculatePath(demolitionTarget.position, navMeshPath);
		
		navMeshAgent.enabled = false;

		currentNavMeshCorner = 0;
		// With no corners (no path, or agent off the mesh), the car aims directly at the target.
		if(navMeshPath.corners.Length > 0)
			nextPosition = navMeshPath.corners[currentNavMeshCorner];
		else
			nextPosition = demolitionTarget.position;

		// Staggers the first obstacle check by up to 0.3 s.
		demolitionRaycastTimer = Random.Range(0f, 0.3f);
	}

	private void Update()
	{
		// Counts down and clamps at zero. Only horizontal velocity is cleared, so the car can
		// still fall.
		if(resetTimer > 0f)
		{
			resetTimer -= Time.deltaTime;

			if(resetTimer < 0f)
				resetTimer = 0;

			_rigidbody.velocity = new Vector3(0, _rigidbody.velocity.y, 0);			
		}

		/// AI vehicle typically stuck so we recalculate if this is the case
		if(Singleton<GameplayManager>.Instance.CurrentGameMode == GameplayManager.EGameMode.Arena)
		{
			// Runs only once the path corners are used up. The sphere cast (radius 0.2, from one
			// unit ahead toward the target, up to 3 units, layer 11 only) calls RecalculatePath on
			// a hit and rechecks after 0 to 0.1 s.
			if(currentNavMeshCorner >= navMeshPath.corners.Length)
			{
				if(demolitionRaycastTimer <= 0)
				{
					Vector3 vehiclePosition = transform.position + transform.forward;
					Vector3 targetDirection = demolitionTarget.position - transform.position;
					
					RaycastHit hit;
					if(Physics.SphereCast(vehiclePosition, 0.2f, targetDirection, out hit, 3f, 1 << 11))
						RecalculatePath();
					
					demolitionRaycastTimer = Random.Range(0f, 0.1f);
				}
				else
				{
					demolitionRaycastTimer -= Time.deltaTime;
				}
			}
		}
	}
	
	
	/// for physics / movement
	private void FixedUpdate()
	{
		// The first frame of a player reset stores the current velocity. Each frame of the reset
		// then zeroes velocity, and the first frame after restores it.
		if(Singleton<GameplayManager>.Instance.PlayerIsResetting)
		{
			if(playerResetVelocity == Vector3.zero)
				playerResetVelocity = _rigidbody.velocity;

			/// to get rid of some of the jumps
			_rigidbody.velocity = Vector3.zero;
			
			return;
		}
		else
		{
			if(playerResetVelocity != Vector3.zero)
			{
				_rigidbody.velocity = playerResetVelocity;
				playerResetVelocity = Vector3.zero;
			}
		}

		if(Singleton<GameplayManager>.Instance.MatchStarted == false)
		{
			// Before the match starts, the handbrake is held fully and no other input is sent.
			target.handbrakeInput = 1f;
			return;
		}
		
		if(Singleton<GameplayManager>.Instance.CurrentGameMode == GameplayManager.EGameMode.Arena)
		{
			demolitionTimer -= Time.deltaTime;
			if(demolitionTimer < 0f)
			{
				GetNewDemolitionTarget();
			}
			else
			{
				NavigateDemolitionMode();
			}			
		}
		else
		{
			NavigateTowardsWaypoint();
		}
		
		
		// inputForward is fixed at 1 and inputReverse at 0, so motor is 1 except when rolling
		// backward. For example, speed 5 gives 1, speed 0 gives 1, and speed -2 gives 0.5.
		float steer = inputSteer;
		
		/// - - - Movement
		var inputReverse = 0f;
		var inputForward = 1f;
		
		var motor = 0f;
		
		const float throttleDeadZone = 0.1f;
		
		if (target.speed > throttleDeadZone)
		{
			motor = inputForward;
		}
		else if (inputReverse > throttleDeadZone)
		{
			motor = -inputReverse;
		}
		else if (inputForward > throttleDeadZone) /// Always forward
		{
			if (target.speed < -throttleDeadZone)
			{
				motor = 0.5f;
			}
			else
			{
				motor = inputForward;
			}
		}
		
		if(resetTimer > 0f)
		{
			motor = 0f;
			steer = 0f;
		}

		target.steerInput = steer;
		
		// With BrakePower 0.5, throttle becomes 0 and brakeInput becomes 0.5.
		if(inputBrake + BrakePower > 0f)
			target.throttleInput = 0f;
		else
			target.throttleInput = motor;
		
		target.brakeInput = BrakePower;
		target.handbrakeInput = inputBrake;
		
		// Stuck check for race modes: below 0.5 m/s with a grounded wheel, the path is recomputed
		// every physics step while this holds.
		if(_rigidbody.velocity.magnitude < 0.5f && Singleton<GameplayManager>.Instance.MatchStarted == true && Singleton<GameplayManager>.Instance.CurrentGameMode != GameplayManager.EGameMode.Arena && target._groundedWheels > 0 /*so it won't recalculate when falling*/)
		{
			RecalculatePath();
		}
	}
	
	
	private void OnDrawGizmos()
	{
		Gizmos.DrawSphere(nextPosition, 0.1f);
	}


	private void GetWaypoints()
	{
		if(waypointContainer == null)
		{
			waypointContainer = GameObject.Find("Waypoints A");
		}

		// Iterates direct children in hierarchy order, which sets the route order.
		foreach(Transform waypoint in waypointContainer.transform)
		{
			waypoints.Add(waypoint);
		}
	}


	private void NavigateTowardsWaypoint()
	{
		// Flattening y keeps the arrival distance horizontal.
		nextPosition.y = transform.position.y;	/// so our vehicle doesn't lose the ability to find the next waypoint by
													/// having it higher up

		Vector3 relativeVector = transform.InverseTransformPoint (nextPosition);
		// x divided by the vector's length is the sine of the bearing. For example, a point at
		// local (1,0,1) gives 0.707, and values under 0.05 become zero.
		inputSteer = relativeVector.x /relativeVector.magnitude;
		if(Mathf.Abs(inputSteer) < 0.05f)
			inputSteer = 0f;
		// On arrival, the car takes the next corner. When corners run out, it advances
		// currentWaypoint (wrapping to 0) and builds a new path.
		if (relativeVector.magnitude < DistanceToCheckpoint)
		{
			if(currentNavMeshCorner <= navMeshPath.corners.Length - 1)
			{
				nextPosition = navMeshPath.corners[currentNavMeshCorner];
				currentNavMeshCorner++;
			}
			else
			{
				currentWaypoint++;

				if (currentWaypoint >= waypoints.Count)
					currentWaypoint = 0;

				CalculateNextPosition(waypoints[currentWaypoint]);
			}
		}
	}

	/// <summary>
	/// Looks up the given transform's index, falling back to 0 if it is absent. With no Waypoint
	/// component it returns early, leaving the current path and nextPosition unchanged.
	/// </summary>
	public void CalculateNextPosition(Transform nextWaypoint)
	{
		currentWaypoint = waypoints.FindIndex(o => o == nextWaypoint);
		if(currentWaypoint == -1)
			currentWaypoint = 0;

		Waypoint tempWaypoint = waypoints[currentWaypoint].GetComponent<Waypoint>();
		if(tempWaypoint == null)
		{
			return;
		}
		float nextWaypointDeviation = tempWaypoint.GetDeviation();

		// Offsets the target by up to the waypoint's Deviation in x and z.
		nextWaypointPosition = new Vector3(waypoints[currentWaypoint].position.x + Random.Range(-nextWaypointDeviation, nextWaypointDeviation), transform.position.y, waypoints[currentWaypoint].position.z + Random.Range(-nextWaypointDeviation, nextWaypointDeviation));
		navMeshAgent.enabled = true;
		navMeshAgent.CalculatePath(nextWaypointPosition, navMeshPath);
		navMeshAgent.enabled = false;
		currentNavMeshCorner = 0;
		
		if(navMeshPath.corners.Length != 0)
			nextPosition = navMeshPath.corners[currentNavMeshCorner];
		else
			nextPosition = nextWaypointPosition;
	}

	private void NavigateDemolitionMode()
	{
		// Steers toward the target vehicle itself rather than nextPosition. inputTorque is the
		// cosine minus the absolute sine of the bearing, so a target dead ahead gives 1, and it is
		// 0 when the sine is at least 0.5.
		Vector3 relativeVector = transform.InverseTransformPoint (demolitionTarget.position);
		inputSteer = relativeVector.x /relativeVector.magnitude;
		
		if(Mathf.Abs(inputSteer) < 0.5f)
			inputTorque = (relativeVector.z /relativeVector.magnitude) - Mathf.Abs(inputSteer);
		else
			inputTorque = 0f;
		
		if(Mathf.Abs(inputSteer) < 0.05f)
			inputSteer = 0f;
		
		// While corners remain, the arrival radius becomes 3. When they run out it is set to 0,
		// which no distance can be below, so arrival handling stops until GetNewDemolitionTarget
		// resets it to 1.
		if(relativeVector.magnitude < DistanceToCheckpoint)
		{
			if(currentNavMeshCorner <= navMeshPath.corners.Length - 1)
			{
				nextPosition = navMeshPath.corners[currentNavMeshCorner];
				DistanceToCheckpoint = 3f;
				currentNavMeshCorner++;
			}
			else
			{
				DistanceToCheckpoint = 0f;
				navMeshAgent.enabled = true;
				
				if(navMeshAgent.isOnNavMesh)
					navMeshAgent.CalculatePath(demolitionTarget.position, navMeshPath);
				
				navMeshAgent.enabled = false;
				currentNavMeshCorner = 0;
				
				if(navMeshPath.corners.Length != 0)
					nextPosition = navMeshPath.corners[currentNavMeshCorner];
				else
					nextPosition = demolitionTarget.position;
			}
		}
	}
	
	/// <summary>
	/// Re-queries a path toward the stored nextWaypointPosition. It is called by the stuck check,
	/// the Arena sphere cast and outside callers.
	/// </summary>
	public void RecalculatePath()
	{
		navMeshAgent.enabled = true;
		if (navMeshPath == null)
			navMeshPath = new NavMeshPath ();
		if(navMeshAgent.isOnNavMesh)
			navMeshAgent.CalculatePath(nextWaypointPosition, navMeshPath);

		currentNavMeshCorner = 0;
		
		if(navMeshPath.corners.Length > 0)
			nextPosition = navMeshPath.corners[currentNavMeshCorner];
		else
			nextPosition = nextWaypointPosition;
		
		navMeshAgent.enabled = false;

	}

	/// <summary>
	/// Stops both linear and angular motion, then holds the car for the given seconds via
	/// resetTimer.
	/// </summary>
	public void SetResetTimer(float time)
	{
		resetTimer = time;
		_rigidbody.velocity = Vector3.zero;
		_rigidbody.angularVelocity = Vector3.zero;
	}
		
}
