/*
 * Drives a Rigidbody car with its own tire model: the WheelColliders have their built-in friction
 * switched off, and the grip, drive, brake and drag forces are computed here from each wheel's
 * suspension contact. OnEnable builds one WheelData per wheel, and every later step reads and
 * writes those WheelData. Each FixedUpdate runs every wheel through the same fixed order:
 * suspension, local frame, ground material, tire forces, apply, sleep. The same step respawns the
 * car at the checkpoint two behind the current one when it is stuck, off the track or the player
 * presses the reset key. Update rebuilds the top speed from CarStatsManager, positions the visual
 * wheels and handles the airborne case.
 */
using UnityEngine;
using System.Collections;

namespace BRIDAVEX
{
    /// <summary>
    /// Unity adds a Rigidbody if none is present, so the GetComponent&lt;Rigidbody&gt;() call in
    /// OnEnable always finds one.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class VehicleController : MonoBehaviour
    {
        /// <summary>
        /// Chooses where the visual wheels are steered and moved. OnFixedUpdate only takes effect
        /// together with PositionMode.Fast; in every other combination Update does the work.
        /// </summary>
        public enum UpdateRate
        {
            OnUpdate,
            OnFixedUpdate,
            Disabled
        }

        /// <summary>
        /// Accurate places each visual wheel with its own raycast below the collider. Fast derives
        /// the wheel's position from the suspension compression found by the physics step.
        /// </summary>
        public enum PositionMode
        {
            Accurate,
            Fast
        }

        /// <summary>
        /// Slip caps braking slip at a fixed speed in m/s with a ratio of 1. Ratio lets slip reach
        /// maxRatio times the wheel's forward speed, with the cap set to that speed.
        /// </summary>
        public enum BrakeMode
        {
            Slip,
            Ratio
        }

        /// <summary>
        /// Handlers take no arguments. They read VehicleController.current, which is set only
        /// during the call, and the local impact properties.
        /// </summary>
        public delegate void OnImpact();

        [Header("Handling & behavior")]
        public Transform centerOfMass;
        /// <summary>
        /// Multiplied by speed squared and applied against the velocity at the aero point. For
        /// example, 0.5 at 20 m/s gives a 200 N drag force.
        /// </summary>
        public float aeroDrag = 0;
        /// <summary>
        /// Top speed taken in Start. Update rebuilds maxSpeedForward from it every frame, so edits
        /// made directly to maxSpeedForward at runtime are overwritten.
        /// </summary>
        private float baseMaxSpeed;
        private float maxSpeedBackUp;
        public BrakeMode brakeMode = BrakeMode.Slip;
        public BrakeMode handbrakeMode= BrakeMode.Slip;

        [Header("Driving aids")]
        public bool tcEnabled   = true;
        public bool absEnabled  = true;
        public bool espEnabled  = true;

        [Header("Vehicle controls")]
        [Range(-1, 1)]
        public float steerInput    = 0;
        [Range(-1, 1)]
        public float throttleInput = 0;
        [Range(0, 1)]
        public float brakeInput    = 0;
        [Range(0, 1)]
        public float handbrakeInput= 0;

        [Header("Visual wheels")]
        public UpdateRate spinUpdateRate = UpdateRate.OnUpdate;
        public PositionMode wheelPositionMode = PositionMode.Accurate;

        [Header("Optimization & Debug")]
        public bool disallowRuntimeChanges = false;
        /// <summary>
        /// When false, a grounded wheel's hit point and normal are replaced with those of a
        /// separate raycast along the wheel's down axis.
        /// </summary>
        public bool disableWheelHitCorrection = false;
        public bool disableSteerAngleCorrection = false;
        public bool showContactGizmos = false;
        [Range(0, 1)]
        public float steeringOverdrive  = 0;
        /// <summary>
        /// Used in place of the ground material's drag when the contact has no GroundMaterial or no
        /// GroundMaterialManager exists.
        /// </summary>
        public float defaultGroundDrag  = 0.25f;
        [System.NonSerialized]
        public bool processContacts     = false;
        [System.NonSerialized]
        public bool computeExtendedTireData = false;
        [System.NonSerialized]
        public float impactThreeshold = 0.6f;
        [System.NonSerialized]
        public float impactInterval   = 0.2f;
        [System.NonSerialized]
        public float impactIntervalRandom = 0.4f;
        [System.NonSerialized]
        public float impactMinSpeed   = 2f;
        [System.NonSerialized]
        public string debugText = string.Empty;
        public OnImpact onImpact;
        public static VehicleController current;

        /// <summary>
        /// Set in each grounded FixedUpdate when any wheel's driveshaft slip fell below -1 m/s.
        /// </summary>
        public bool vehicleDrifting;

        public Wheel[] wheels = new Wheel[0];
        /// <summary>
        /// Parallel to wheels, index for index. It is built in OnEnable and holds every wheel's
        /// state from one physics step to the next.
        /// </summary>
        private WheelData[] m_wheelData = new WheelData[0];
        private Transform m_transform;
        private Rigidbody m_rigidbody;
        private GroundMaterialManager m_groundMaterialManager;
        /// <summary>
        /// Signed speed along the car's forward axis; it is negative when reversing. m_velocity is
        /// the unsigned speed magnitude.
        /// </summary>
        private float m_speed = 0;
        private float m_velocity = 0;
        /// <summary>
        /// Angle between the velocity and the forward axis, 0–180 degrees, with the sign of
        /// m_speed. Reversing straight back gives -180.
        /// </summary>
        private float m_speedAngle = 0;
        /// <summary>
        /// True when any wheel has handbrake set. UpdateWheelSleep then lets a handbraked car's
        /// wheels rest.
        /// </summary>
        private bool m_usesHandbrake = false;
        private AudioSource audio;
        private CarStatsManager carStats;

        [Range(0, 2)]
        public float tireFriction = 1;
        [Range(0, 1)]
        public float antiRoll     = 0.2f;
        [Range(0, 89)]
        public float maxSteerAngle = 35;
        /// <summary>
        /// Multiplied by speed squared and pushed along the car's down axis, but only while at
        /// least one wheel is grounded. For example, 1 at 20 m/s gives 400 N.
        /// </summary>
        public float aeroDownforce = 1;
        /// <summary>
        /// Offset in metres along the forward axis from the transform position where the drag and
        /// downforce act; negative is behind the pivot.
        /// </summary>
        public float aeroAppPointOffset = -0.5f;

        [Header("Motor")]
        [UnityEngine.Serialization.FormerlySerializedAs("maxSpeed")]
        public float maxSpeedForward = 27.78f; // 27.78 m/s. Approximately 100 km/h
        private float maxSpeedRamp = 100;
        public float maxSpeedReverse = 12f; // 12 m/s. Approximately 43 km/h
        public float maxDriveForce = 2000;
        [Range(0.0001f, 0.9999f)]
        public float forceCurveShape = 0.5f;
        private CommonTools.BiasLerpContext m_forceBiasCtx = new CommonTools.BiasLerpContext();
        public float maxDriveSlip =  4;
        /// <summary>
        /// In ComputeTireForces, the requested force that the tire could not transmit, divided by
        /// this value, gives how far toward maxDriveSlip the wheel spins.
        /// </summary>
        public float driveForceToMaxSlip = 1000; // Drive force that needs to be applied so driven wheels are at max slip

        [Header("Audio Values")]
        public float AudioMultiplicationPitch = 1.5f;
        [Tooltip("The base pitch the audio should be, when it's at the lowest")]
        public float AudioBasePitch = 0.75f;

        [Header("Brakes")]
        public float maxBrakeForce = 3000;
        public float brakeForceToMaxSlip = 1000; // Brake force that needs to be applied so a moving wheel is at max slip
        /// <summary>
        /// Used as the braking slip cap in BrakeMode.Slip. maxBrakeRatio plays the same part in
        /// BrakeMode.Ratio.
        /// </summary>
        public float maxBrakeSlip = 2;
        [Range(0, 1)]
        public float maxBrakeRatio = 0.5f;
        public float maxHandbrakeSlip = 10;
        [Range(0, 1)]
        public float maxHandbrakeRatio = 1;

        [Range(0, 1)]
        public float tcRatio   = 1;
        [Range(0, 1)]
        public float absRatio  = 1;
        [Range(0, 1)]
        public float espRatio  = 0.5f;

        [Header("Experimental")]
        [Range(0, 0.5f)]
        public float sleepVelocity = 0.1f;
        public float defaultGroundGrip = 1;
        /// <summary>
        /// Seconds the car has stayed below 0.1 m/s forward speed with neither brake held after the
        /// match started. Any reverse speed also counts, because m_speed is signed. Above 1.5 s it
        /// triggers a respawn.
        /// </summary>
        private float stoppedTime = 0.0f;
        private float outOfTrackTime;
        /// <summary>
        /// Seconds spent with no track-layer ground below the car before it is sent back to a
        /// checkpoint.
        /// </summary>
        public float maxOutsideTrackTime = 1f;
        /// <summary>
        /// RpmToW is 2π/60, converting rpm to rad/s; WToRpm is its inverse.
        /// </summary>
        public static float RpmToW = 0.10471976f;
        public static float WToRpm = 9.549296f;
        /// <summary>
        /// Copy of the transform rotation, refreshed at the start of every FixedUpdate.
        /// </summary>
        public Quaternion rotation;

        /// <summary>
        /// Seconds left of the post-respawn lock, during which FixedUpdate holds the handbrake at 1
        /// and the throttle at 0. Because it starts at 0, the very first physics step is also
        /// locked.
        /// </summary>
        public float resetTime;
        // The player's reset key, read each frame and taken by the next physics step.
        private bool resetKeyDown;

        /// <summary>
        /// m_colLayers[i] keeps the original layer of m_colliders[i], so EnableCollidersRaycast can
        /// restore it after the temporary switch.
        /// </summary>
        private Collider[] m_colliders = new Collider[0];
        private int[] m_colLayers = new int[0];
        /// <summary>
        /// A default friction curve whose stiffness is set to 0 and copied to every WheelCollider.
        /// The colliders then add no friction of their own, and all grip comes from
        /// ComputeTireForces.
        /// </summary>
        private WheelFrictionCurve m_colliderFriction;

        /// <summary>
        /// Running sums over the collisions since the last onImpact. HandleImpacts averages them,
        /// hands them to listeners and clears them.
        /// </summary>
        private int m_sumImpactCount = 0;
        private int m_sumImpactHardness = 0;
        /// <summary>
        /// HandleImpacts moves this forward or back by a random jitter, so impact callbacks are not
        /// evenly spaced.
        /// </summary>
        private float m_lastImpactTime = float.MinValue;
        private Vector3 m_sumImpactPosition = Vector3.zero;
        private Vector3 m_sumImpactVelocity = Vector3.zero;
        /// <summary>
        /// Starts at 0, which isHardDrag reports as hard until a drag contact updates it.
        /// </summary>
        private int m_localDragHardness = 0;
        private Vector3 m_localDragPosition = Vector3.zero;
        private Vector3 m_localDragVelocity = Vector3.zero;
        /// <summary>
        /// UpdateWheelSleep only lets wheels rest once more than 0.2 s have passed since this time.
        /// </summary>
        private float m_lastStrongImpactTime = 0f;
        private PhysicMaterial m_lastImpactedMaterial;
        private GroundMaterial m_impactedGroundMaterial;
        public Vector3 localImpactPosition { get{ return m_sumImpactPosition; } }
        public Vector3 localImpactVelocity { get{ return m_sumImpactVelocity; } }
        /// <summary>
        /// Each hard-surface contact adds +1 and each other known material adds -1; an unknown
        /// material adds 0. A tie or unknown ground therefore reads as hard.
        /// </summary>
        public bool    isHardImpact { get{ return m_sumImpactHardness >= 0; } }
        public Vector3 localDragPosition { get{ return m_localDragPosition; } }
        public Vector3 localDragVelocity { get{ return m_localDragVelocity; } }
        public bool    isHardDrag { get{ return m_localDragHardness >= 0; } }
        public WheelData[] wheelData {get{return m_wheelData;}}
        public float speed{ get{ return m_speed; } }
        public float speedAngle{ get{ return m_speedAngle; } }
        public Transform cachedTransform{ get{ return m_transform;} }
        public Rigidbody cachedRigidbody{ get{ return m_rigidbody;} }
        /// <summary>
        /// Zeroed by the checkpoint respawn and once timeBetweenCollisions passes 1 s. An AI car
        /// recalculates its path after a stuck respawn only while this is below 0.75.
        /// </summary>
        private float collisionTimer;
        private float timeBetweenCollisions;
        /// <summary>
        /// Number of grounded wheels. The grounded FixedUpdate branch recounts it, and while it is
        /// 0 only Update's CheckGroundedWheels recounts it. A value of 0 switches both loops to
        /// their airborne paths.
        /// </summary>
        public int _groundedWheels { get; private set; }
        /// <summary>
        /// Unity calls this when inspector values change. It keeps slips, forces and speeds
        /// non-negative, and keeps both force-to-max-slip values at 1 or more because
        /// ComputeTireForces divides by them.
        /// </summary>
        private void OnValidate()
        {
            maxDriveSlip        = Mathf.Max(maxDriveSlip, 0);
            maxBrakeSlip        = Mathf.Max(maxBrakeSlip, 0);
            maxHandbrakeSlip    = Mathf.Max(maxHandbrakeSlip, 0);

            maxDriveForce       = Mathf.Max(maxDriveForce, 0);
            maxBrakeForce       = Mathf.Max(maxBrakeForce, 0);
            driveForceToMaxSlip = Mathf.Max(driveForceToMaxSlip, 1);
            brakeForceToMaxSlip = Mathf.Max(brakeForceToMaxSlip, 1);

            maxSpeedForward     = Mathf.Max(maxSpeedForward, 0);
            maxSpeedReverse     = Mathf.Max(maxSpeedReverse, 0);
        }

        private void Start()
        {
            // Start runs after LevelCheck has applied the car's and the character's modifiers.
            baseMaxSpeed = maxSpeedForward;
            // Only the player looks up the camera. For other cars cameraController stays null, yet
            // the Arena stuck respawn still passes it to DemolitionRespawn.
            if (this.CompareTag("Player"))
            {
                cameraController = GameObject.Find("PlayerCamera").GetComponent<VehicleCameraController>();
            }
        }

        private void OnEnable()
        {  
            // Caching runs before the wheels check, so a car disabled for having no wheels still
            // has its components and colliders cached.
            carStats = GetComponent<CarStatsManager>();
            audio = GetComponent<AudioSource>();
            audio.volume = GlobalManager.AudioVolume;
            m_transform = GetComponent<Transform>();
            m_rigidbody = GetComponent<Rigidbody>();
            m_groundMaterialManager = FindObjectOfType<GroundMaterialManager>();

            FindColliders();

            // Caps spin at 14 rad/s and the push-out speed from overlaps at 8 m/s.
            m_rigidbody.maxAngularVelocity = 14;
            m_rigidbody.maxDepenetrationVelocity = 8;

            if(centerOfMass)
            {
                // Rigidbody.centerOfMass is in local space, so the marker's world position is
                // converted before it is assigned.
                m_rigidbody.centerOfMass = m_transform.InverseTransformPoint(centerOfMass.position);
            }

            // With no wheels the component disables itself, so Update and FixedUpdate never run
            // without wheel data.
            if (wheels.Length == 0)
            {
                Debug.LogWarning("The wheels property is empty. You must configure wheels and WheelColliders first. Component is disabled.");
                enabled = false;
                return;
            }

            // Init _usesHandbrake flag
            m_usesHandbrake = false;

            m_wheelData = new WheelData[wheels.Length];
            // Returning early on a missing collider leaves the rest of m_wheelData null, but the
            // component is disabled before any update can read it.
            for(int i = 0; i < m_wheelData.Length; ++i)
            {
                m_wheelData[i] = new WheelData();
                m_wheelData[i].wheel     = wheels[i];

                if (wheels[i].wheelCollider == null)
                {
                    Debug.LogError("A WheelCollider is missing in the list of wheels for this vehicle: " + gameObject.name);
                    enabled = false;
                    return;
                }

                m_wheelData[i].collider  = wheels[i].wheelCollider;
                m_wheelData[i].transform = wheels[i].wheelCollider.transform;

                if (wheels[i].handbrake)
                {
                    m_usesHandbrake = true;
                }

                // The spring is tuned first because GetWheelForceDistance reads the targetPosition
                // that UpdateWheelCollider sets.
                UpdateWheelCollider(m_wheelData[i].collider);
                m_wheelData[i].forceDistance = this.GetWheelForceDistance(m_wheelData[i].collider);
            }

            WheelCollider anyWheelCollider = GetComponentInChildren<WheelCollider>();

            // This applies to every WheelCollider on the same Rigidbody. A threshold of 1000 with
            // one substep on each side means a single substep at every speed.
            anyWheelCollider.ConfigureVehicleSubsteps(1000, 1, 1); // Setting the vehicle substeps.

            // Second pass over all wheels to zero the built-in friction and re-tune the springs.
            foreach (var wheel in wheels)
            {
                SetupWheelCollider(wheel.wheelCollider);
                UpdateWheelCollider(wheel.wheelCollider);
            }

            // A new material differs from every collider's material, so the first contact always
            // triggers a ground-material lookup.
            m_lastImpactedMaterial = new PhysicMaterial();
        }

        private void Update()
        {
            // Example: with base 30, coin speed 2 and an increase of 5, boost or falling behind
            // gives 37, getting ahead gives 27, and otherwise the result is 32.
            if (carStats.GetIsBoostActivated() || carStats.fallingBehind)
            {
                // maxSpeedForward is rebuilt every frame from baseMaxSpeed, the modified top
                // speed taken in Start.
                maxSpeedForward = baseMaxSpeed + carStats.GetCoinSpeed() + carStats._MaxSpeedForwardIncrease;
            }
            else if(carStats.gettingAhead)
            {
                maxSpeedForward = baseMaxSpeed + carStats.GetCoinSpeed() - carStats._MaxSpeedForwardIncrease;
            }
            else
            {
                maxSpeedForward = baseMaxSpeed + carStats.GetCoinSpeed();
            }

            timeBetweenCollisions += Time.deltaTime;

            // The key is read per frame and only flagged, because the respawn itself is handled in
            // FixedUpdate.
            if (Input.GetKeyDown(KeyCode.O) && CompareTag("Player"))
            {
                resetKeyDown = true;
            }

            // While airborne, the angular velocity is overwritten every frame with 1 rad/s around
            // the car's right axis. The grounded count is also refreshed here, because
            // FixedUpdate's airborne branch does not count wheels.
            if (_groundedWheels == 0)
            {
                m_rigidbody.angularVelocity = transform.right * 1;

                CheckGroundedWheels();
                foreach(var wheel in m_wheelData)
                {
                    UpdateTransform(wheel);
                }
            }
            else
            {
                // The colliders are still steered, but the visual wheels are left where they are.
                if (spinUpdateRate == UpdateRate.Disabled)
                {
                    foreach(var wheel in m_wheelData)
                    {
                        UpdateSteering(wheel);
                    }
                }
                else if (spinUpdateRate == UpdateRate.OnUpdate || wheelPositionMode == PositionMode.Accurate)
                {
                    // With interpolation and Accurate mode, the car's own colliders go to the
                    // Ignore Raycast layer, so the raycasts in UpdateTransform miss the car body.
                    // Their original layers are restored right after.
                    bool disableCollision = (m_rigidbody.interpolation != RigidbodyInterpolation.None && wheelPositionMode == PositionMode.Accurate);

                    if(disableCollision)
                        DisableCollidersRaycast();

                    foreach(var wheel in m_wheelData)
                    {
                        UpdateSteering(wheel);
                        UpdateTransform(wheel);
                    }

                    if(disableCollision)
                        EnableCollidersRaycast();
                }

                // A zero drag velocity makes UpdateDragState fade the stored drag velocity toward
                // zero between contacts.
                if(processContacts)
                {
                    UpdateDragState(Vector3.zero, Vector3.zero, m_localDragHardness);
                }
            }
        }

        /// <summary>
        /// Counts grounded wheels from each WheelCollider's ground hit and also stores the hit in
        /// each WheelData.
        /// </summary>
        void CheckGroundedWheels()
        {
            _groundedWheels = 0;
            foreach(var wheel in m_wheelData)
            {
                wheel.grounded = wheel.collider.GetGroundHit(out wheel.hit);

                if (wheel.grounded)
                {
                    _groundedWheels++;
                }
            }
        }

        private void FixedUpdate()
        {
            // Counts the lock down and holds the car with the handbrake until the time runs out.
            if(resetTime >= 0)
            {
                resetTime -= Time.deltaTime;
                handbrakeInput = 1f;
                throttleInput = 0f;
            }
            rotation = transform.rotation;
            m_speed = Vector3.Dot(m_rigidbody.velocity, m_transform.forward);
            m_velocity = m_rigidbody.velocity.magnitude;
            m_speedAngle = Vector3.Angle(m_rigidbody.velocity, m_transform.forward) * Mathf.Sign(m_speed);
            audio.pitch = ((m_velocity / maxSpeedForward) * AudioMultiplicationPitch) + AudioBasePitch;
            Vector3 origin = transform.position;
            origin.y += 0.1f;
            Ray ray = new Ray(origin, transform.forward);
            Debug.DrawRay(ray.origin, ray.direction * 0.5f);

            if (resetKeyDown)
            {
                // The flag is cleared first so one key press gives exactly one respawn.
                resetKeyDown = false;
                CarStatsManager carStatsManager = this.GetComponent<CarStatsManager>();
                Debug.Log("O reset");

                // Respawns two checkpoints back, wrapping around the list. With 10 checkpoints,
                // current 1 goes to index 9, current 0 to index 8 and current 5 to index 3.
                if (carStatsManager.currentCheckpointNumber < 2)
                {
                    StartCoroutine(ResetVehicle(Singleton<GameplayManager>.Instance.checkpoints[carStatsManager.currentCheckpointNumber + Singleton<GameplayManager>.Instance.checkpoints.Count - 2].transform));
                }
                else
                {
                    StartCoroutine(ResetVehicle(Singleton<GameplayManager>.Instance.checkpoints[carStatsManager.currentCheckpointNumber - 2].transform));
                }
            }

            // Time only builds up after the match starts and while no brake is held, so a car
            // waiting at the start or one held on purpose is not respawned.
            if (m_speed < 0.1f && brakeInput == 0 && handbrakeInput == 0 && Singleton<GameplayManager>.Instance.MatchStarted)
            {
                stoppedTime += Time.deltaTime;
            }
            else
            {
                stoppedTime = 0.0f;
            }

            // After 1.5 s stuck, Arena mode calls DemolitionRespawn and other modes respawn at the
            // checkpoint two back.
            if (stoppedTime > 1.5f)
            {
                if (Singleton<GameplayManager>.Instance.CurrentGameMode == GameplayManager.EGameMode.Arena)
                {
                    this.GetComponent<CarStatsManager>().DemolitionRespawn(cameraController);
                }

                else
                {
                    CarStatsManager carStatsManager = this.GetComponent<CarStatsManager>();

                    if (carStatsManager.currentCheckpointNumber < 2)
                    {
                        StartCoroutine(ResetVehicle(Singleton<GameplayManager>.Instance.checkpoints[carStatsManager.currentCheckpointNumber + Singleton<GameplayManager>.Instance.checkpoints.Count - 2].transform));
                    }
                    else
                    {
                        StartCoroutine(ResetVehicle(Singleton<GameplayManager>.Instance.checkpoints[carStatsManager.currentCheckpointNumber - 2].transform));
                    }

                    if (this.CompareTag("Player"))
                    {
                        Singleton<GameplayManager>.Instance.SetPlayerResetting(true);
                    }
                    collisionTimer = 0f;

                }
                // In the checkpoint branch collisionTimer was just set to 0, so a stuck AI car
                // there always recalculates its path.
                if (this.CompareTag("AICar"))
                {
                    if (collisionTimer < 0.75f)
                    {
                        GetComponent<CarAI>().RecalculatePath();
                    }
                }
                else if (this.CompareTag("Player"))
                {
                }
                // Resetting the timer means a car that stays stuck triggers again only after
                // another 1.5 s.
                stoppedTime = 0.0f;
            }

            if (Singleton<GameplayManager>.Instance.CurrentGameMode != GameplayManager.EGameMode.Arena)
            {
                VehicleOutOfTrackCheck();
            }

            // Airborne: suspension state is refreshed but no tire forces or aero are applied.
            if (_groundedWheels == 0)
            { 
                foreach(var wheel in m_wheelData)
                {
                    UpdateSuspension(wheel);
                }
            }
            else
            {
                throttleInput = Mathf.Clamp(throttleInput, -1, 1);
                brakeInput    = Mathf.Clamp01(brakeInput);
                handbrakeInput= Mathf.Clamp01(handbrakeInput);

                float wheelCountRecp = 1f / wheels.Length;
                // Static share of weight per wheel, used to normalise downforce. For example, 1200
                // kg on 4 wheels gives 1200 × 9.81 / 4 = 2943 N.
                float referenceDownforce = computeExtendedTireData ? m_rigidbody.mass * Physics.gravity.magnitude * wheelCountRecp : 1f;
                bool wheelUpdateOnFixedUpdate = (spinUpdateRate == UpdateRate.OnFixedUpdate && wheelPositionMode == PositionMode.Fast);

                // Recounted below from each wheel's fresh UpdateSuspension result.
                _groundedWheels = 0;

                vehicleDrifting = false;
                // The order matters. Suspension sets grounded, the hit and the downforce. The
                // local frame turns those into contact velocity and holding force. The material
                // sets grip and drag. Tire forces use all of these, apply pushes the result into
                // the Rigidbody, and sleep reads the braking state just computed.
                foreach(var wheel in m_wheelData)
                {
                    if (!disallowRuntimeChanges)
                    {
                        UpdateWheelCollider(wheel.collider);
                    }

                    if (wheelUpdateOnFixedUpdate)
                    {
                        UpdateSteering(wheel);
                    }

                    UpdateSuspension(wheel);
                    UpdateLocalFrame(wheel);
                    UpdateGroundMaterial(wheel);
                    ComputeTireForces(wheel);
                    ApplyTireForces(wheel);
                    UpdateWheelSleep(wheel);

                    if (wheelUpdateOnFixedUpdate)
                    {
                        UpdateTransform(wheel);
                    }

                    if(wheel.grounded)
                    {
                        _groundedWheels++;
                    }

                    if (computeExtendedTireData)
                    {
                        ComputeExtendedTireData(wheel, referenceDownforce);
                    }

                    if (wheel.isDrifting)
                    {
                        vehicleDrifting = true;
                    }
                }
                float vehicleSpeedSquared = m_rigidbody.velocity.sqrMagnitude;
                // Both aero forces grow with speed squared. Drag acts against the velocity
                // direction, and downforce acts along the car's down axis.
                Vector3 aeroDragForce = -aeroDrag * vehicleSpeedSquared * m_rigidbody.velocity.normalized;
                Vector3 aeroDownForce = -aeroDownforce * vehicleSpeedSquared * m_transform.up;
                Vector3 aeroAppPointPosition = m_transform.position + (m_transform.forward * aeroAppPointOffset);
                m_rigidbody.AddForceAtPosition(aeroDragForce, aeroAppPointPosition);
                
                if (_groundedWheels > 0)
                {
                    m_rigidbody.AddForceAtPosition(aeroDownForce, aeroAppPointPosition);
                }
                

                if (processContacts)
                {
                    HandleImpacts();
                }

                // collisionTimer is cleared once more than a second has built up in
                // timeBetweenCollisions.
                if (timeBetweenCollisions > 1.0f)
                {
                    collisionTimer = 0.0f;
                }
            }
        }

        /// <summary>
        /// Sphere-casts 10 m down from 0.2 m above the pivot, with a 0.2 m radius, against layer 8
        /// only. After maxOutsideTrackTime seconds without a hit, it respawns the car two
        /// checkpoints back.
        /// </summary>
        void VehicleOutOfTrackCheck()
        {
            if (!Singleton<GameplayManager>.Instance.MatchStarted)
            {
                return;
            }

            Vector3 origin = transform.position;
            origin.y += 0.2f;
            Ray ray = new Ray(origin, -transform.up);
            RaycastHit hit;

            if(Physics.SphereCast(ray, 0.2f, out hit, 10f, 1 << 8))
            {
                outOfTrackTime = 0;
            }
            else
            {
                // While the player is resetting, the off-track timer pauses for every car, not
                // only the player.
                if (Singleton<GameplayManager>.Instance.PlayerIsResetting)
                {
                    return;
                }
                outOfTrackTime += Time.deltaTime;

                if (outOfTrackTime >= maxOutsideTrackTime)
                {
                    CarStatsManager carStatsManager = this.GetComponent<CarStatsManager>();

                    if (carStatsManager.currentCheckpointNumber < 2)
                    {
                        StartCoroutine(ResetVehicle(Singleton<GameplayManager>.Instance.checkpoints[carStatsManager.currentCheckpointNumber + Singleton<GameplayManager>.Instance.checkpoints.Count - 2].transform));
                    }
                    else
                    {
                        StartCoroutine(ResetVehicle(Singleton<GameplayManager>.Instance.checkpoints[carStatsManager.currentCheckpointNumber - 2].transform));
                    }

                    if(Singleton<GameplayManager>.Instance.CurrentGameMode != GameplayManager.EGameMode.Arena)
                    {
                        if (this.CompareTag("Player"))
                        {
                            Singleton<GameplayManager>.Instance.SetPlayerResetting(true);
                        }
                    }
                    // Cleared so the next respawn needs another full maxOutsideTrackTime off the
                    // track.
                    outOfTrackTime = 0f;
                }
            }
        }

        private void UpdateSteering(WheelData wd)
        {
            if(wd.wheel.steer)
            {
                // ESP caps the angle at asin(3 / (speed × espRatio)). At 20 m/s with ratio 0.5
                // that is asin(0.3) ≈ 17.5°. At 6 m/s or less the cap is 90°, so slow cars are not
                // limited. The cap is raised to the current slide angle so the wheels can still
                // follow the direction of travel.
                if(espEnabled && m_speed > 0)
                {
                    float rad = m_speed * espRatio;
                    float maxEspAngle = Mathf.Asin(Mathf.Clamp01(3/rad)) * Mathf.Rad2Deg;
                    maxEspAngle = Mathf.Max(maxEspAngle, m_speedAngle);
                    wd.steerAngle = Mathf.Clamp(maxSteerAngle * steerInput, -maxEspAngle, maxEspAngle);
                }
                else
                {
                    wd.steerAngle = maxSteerAngle * steerInput;
                }
            }
            else
            {
                wd.steerAngle = 0;
            }

            // The angle sent to the collider is, unless disabled, re-measured in the car's plane.
            // wd.steerAngle keeps the raw value for the visual wheel and force logic.
            if (disableSteerAngleCorrection)
                wd.collider.steerAngle = wd.steerAngle;
            else
                wd.collider.steerAngle = FixSteerAngle(wd, wd.steerAngle);
        }

        /// <summary>
        /// This method gets a rotation angle to be assigned to a wheel collider. 
        /// </summary>
        /// <param name="wd">Input wheel</param>
        /// <returns>Rotation angle to be assigned to wheel collider</returns>
        /// <remarks>
        /// Unity uses special rotation system for wheel colliders. Steer angle has to be corrected to avoid this issue.
        /// </remarks>
        private float FixSteerAngle(WheelData wd, float inputSteerAngle)
        {
            // Turns the wheel's forward axis about its own up axis and flattens the result onto
            // the car's horizontal plane. It returns that vector's angle from the car's forward
            // axis, signed by which side of the car it points to.
            Quaternion inputRotation = Quaternion.AngleAxis(inputSteerAngle, wd.transform.up);
            Vector3 steeredForward = inputRotation * wd.transform.forward;
            Vector3 steerAxis = steeredForward - Vector3.Project(steeredForward, m_transform.up);
            return Vector3.Angle(m_transform.forward, steerAxis) * Mathf.Sign(Vector3.Dot(m_transform.right, steerAxis));
        }

        private void UpdateSuspension(WheelData wd)
        {
            // The WheelHit supplies force, collider and direction axes. Only the point and normal
            // may be replaced by the raycast below.
            wd.grounded = wd.collider.GetGroundHit(out wd.hit);

            wd.origin = wd.transform.TransformPoint(wd.collider.center);

            RaycastHit hit;
            if (wd.grounded && !disableWheelHitCorrection && Physics.Raycast(wd.origin, -wd.transform.up, out hit, wd.collider.suspensionDistance + wd.collider.radius)) 
            {
                wd.hit.point = hit.point;
                wd.hit.normal = hit.normal;
            }

            if (wd.grounded)
            {
                // Compression is 1 minus the fraction of travel in use. With 0.3 m travel and 0.4
                // m radius, a hit 0.55 m below gives 1 − 0.15/0.3 = 0.5; 0.4 m below gives 1, and
                // 0.7 m below gives 0. The result is not clamped.
                wd.suspensionCompression = 1 - ((-wd.transform.InverseTransformPoint(wd.hit.point).y - wd.collider.radius) / wd.collider.suspensionDistance);
                
                if (wd.hit.force < 0)
                {
                    wd.hit.force = 0;
                }
                // Negative suspension force is clamped to 0, so downforce and the grip derived
                // from it are never negative.
                wd.downforce = wd.hit.force;
            }
            else
            {
                wd.suspensionCompression = 0;
                wd.downforce = 0;
            }
        }

        private void UpdateLocalFrame(WheelData wd)
        {
            // Airborne wheels get a virtual contact at full extension with a normal along the
            // wheel's up axis, so their velocity can still be computed.
            if (!wd.grounded)
            {
                wd.hit.point = wd.origin - wd.transform.up * (wd.collider.suspensionDistance + wd.collider.radius);
                wd.hit.normal = wd.transform.up;
                wd.hit.collider = null;
            }

            // The contact point's velocity is made relative to any Rigidbody under the wheel, so a
            // car standing on a moving body has no slip.
            Vector3 pointVelocity = m_rigidbody.GetPointVelocity(wd.hit.point);

            if (wd.hit.collider != null)
            {
                Rigidbody otherBody = wd.hit.collider.attachedRigidbody;
                if (otherBody != null)
                {
                    pointVelocity -= otherBody.GetPointVelocity(wd.hit.point);
                }
            }

            // The part along the normal is removed; the forward and sideways parts go into
            // localVelocity.y and localVelocity.x.
            wd.velocity = pointVelocity - Vector3.Project(pointVelocity, wd.hit.normal);
            wd.localVelocity.y = Vector3.Dot(wd.hit.forwardDir, wd.velocity);
            wd.localVelocity.x = Vector3.Dot(wd.hit.sidewaysDir, wd.velocity);

            if (!wd.grounded)
            {
                wd.localRigForce = Vector2.zero;
                return;
            }

            Vector2 groundedRigForce;

            // Weight of the holding force: 1 at or below 0.5 m/s, 0 at or above 1 m/s. At 0.75
            // m/s, for example, it is about 0.58.
            float lerpFromStaticRigForce = Mathf.InverseLerp(1, 0.25f, wd.velocity.sqrMagnitude);
            if (lerpFromStaticRigForce > 0)
            {
                Vector3 staticRigForce;
                float normalCos = Vector3.Dot(Vector3.up, wd.hit.normal);
                if (normalCos > 0.000001f)
                {
                    // A vertical support force of hit.force / cos(slope) has an in-plane part
                    // equal to what the wheel must push back so the car does not slide down the
                    // slope. Near-vertical ground gets a large fixed upward value instead.
                    Vector3 probableRigForce = (Vector3.up * wd.hit.force) / normalCos;
                    staticRigForce = probableRigForce - Vector3.Project(probableRigForce, wd.hit.normal);
                }
                else
                {
                    staticRigForce = Vector3.up * 1e5f;
                }

                groundedRigForce.y = Vector3.Dot(wd.hit.forwardDir, staticRigForce);
                groundedRigForce.x = Vector3.Dot(wd.hit.sidewaysDir, staticRigForce);

                groundedRigForce *= lerpFromStaticRigForce;
            }
            else
            {
                groundedRigForce = Vector2.zero;
            }

            // hit.force / g is the mass this wheel carries, capped at sprungMass and halved.
            // Multiplied by -velocity / dt, it gives the force that would undo half the sliding
            // within one step. Example: 150 kg at 0.2 m/s lateral with dt 0.02 gives -1500 N.
            float normalizedForceToVelocity = Mathf.Clamp(wd.hit.force / -Physics.gravity.y, 0, wd.collider.sprungMass) * 0.5f;
            Vector2 groundedVelocityForce = ((-normalizedForceToVelocity) * wd.localVelocity) / Time.deltaTime;
            wd.localRigForce = groundedVelocityForce + groundedRigForce;
        }

        private void UpdateGroundMaterial(WheelData wd)
        {
            if(wd.grounded)
            {
                // Only grounded wheels update, so an airborne wheel keeps its last ground
                // material.
                UpdateGroundMaterialCached(wd.hit.collider.sharedMaterial, ref wd.lastPhysicMaterial, ref wd.groundMaterial);
            }
        }

        private void ComputeTireForces(WheelData wd)
        {
            // Non-driven wheels get no drive input but can still brake.
            float finalDriveForce = wd.wheel.drive ? throttleInput : 0;
            float finalMaxSlip = maxDriveSlip;
            // When the throttle opposes the rolling direction, the allowed slip grows by the
            // wheel's speed. Example: maxDriveSlip 4, rolling at +10 m/s with full reverse gives
            // 14. Mathf.Sign(0) is 1, so zero throttle while rolling back at 5 m/s gives 9.
            if (Mathf.Sign(finalDriveForce) != Mathf.Sign(wd.localVelocity.y))
            {
                finalMaxSlip -= wd.localVelocity.y * Mathf.Sign(finalDriveForce);
            }
           
            float brakeRatio = 0;
            // brakeSlipLimit caps the braking wheel's slip in m/s; brakeSlipRatio is the share of
            // the wheel's speed that it slips by.
            float brakeSlipLimit = 0;
            float brakeSlipRatio = 0;

            // When a wheel has both brakes, the stronger input decides the brake force and which
            // mode and limits apply; a tie goes to the handbrake.
            if (wd.wheel.brake && wd.wheel.handbrake)
            {
                brakeRatio = Mathf.Max(brakeInput, handbrakeInput);

                if (handbrakeInput >= brakeInput)
                    ComputeBrakeValues(wd, handbrakeMode, maxHandbrakeSlip, maxHandbrakeRatio, out brakeSlipLimit, out brakeSlipRatio);
                else
                    ComputeBrakeValues(wd, brakeMode, maxBrakeSlip, maxBrakeRatio, out brakeSlipLimit, out brakeSlipRatio);
            }
            else if (wd.wheel.brake)
            {
                brakeRatio = brakeInput;
                ComputeBrakeValues(wd, brakeMode, maxBrakeSlip, maxBrakeRatio, out brakeSlipLimit, out brakeSlipRatio);
            }
            else if (wd.wheel.handbrake)
            {
                brakeRatio = handbrakeInput;
                ComputeBrakeValues(wd, handbrakeMode, maxHandbrakeSlip, maxHandbrakeRatio, out brakeSlipLimit, out brakeSlipRatio);
            }

            // Drive and brake cancel each other. Throttle 0.8 with brake 0.3 drives at 0.5;
            // throttle 0.2 with brake 0.6 brakes at 0.4. With no input at all the wheel counts as
            // driving with 0.
            float demandedForce = Mathf.Abs(finalDriveForce);
            if (demandedForce >= brakeRatio)
            {
                wd.finalInput = (demandedForce - brakeRatio) * Mathf.Sign(finalDriveForce);
                wd.isBraking = false;
            }
            else
            {
                wd.finalInput = brakeRatio - demandedForce;
                wd.isBraking = true;
            }

            float finalForce;
            if (wd.isBraking)
            {
                // Brake force is linear in input. Drive force goes through ComputeDriveForce,
                // which tapers it near top speed and pushes back above it.
                finalForce = wd.finalInput * maxBrakeForce;
            }
            else
            {
                finalForce = ComputeDriveForce(wd.finalInput * maxDriveForce, maxDriveForce, wd.grounded);
            }

            if (wd.grounded)
            {
                if (tcEnabled)
                {
                    finalMaxSlip = Mathf.Lerp(finalMaxSlip, 0.1f, tcRatio);
                }

                // ABS is skipped while the handbrake is the stronger input, so the handbrake can
                // still lock the wheels.
                if(absEnabled && brakeInput > handbrakeInput)
                {
                    brakeSlipLimit = Mathf.Lerp(brakeSlipLimit, 0.1f, absRatio);
                    brakeSlipRatio = Mathf.Lerp(brakeSlipRatio, brakeSlipRatio * 0.1f, absRatio);
                }
            }

            if ( wd.grounded )
            {
                // Update tireSlip
                wd.tireSlip.x = wd.localVelocity.x;
                // Longitudinal slip is ground speed minus wheel surface speed, using the angular
                // velocity from the previous step.
                wd.tireSlip.y = wd.localVelocity.y - (wd.angularVelocity * wd.collider.radius);

                float gr, dr; // Ground Grip & Drag
                if (wd.groundMaterial != null)
                {
                    gr = wd.groundMaterial.grip;
                    dr = wd.groundMaterial.drag;
                }
                else
                {
                    gr = defaultGroundGrip;
                    dr = defaultGroundDrag;
                }

                // Grip budget. Example: friction 1 × downforce 3000 N × grip 1 = 3000 N.
                float maxStaticFrictionForce = tireFriction * wd.downforce * gr;
                float finalTireSlip;
                if (wd.isBraking)
                {
                    // Target slip grows with applied force times lateral slip relative to the grip
                    // budget. Braking caps it between 0 and the larger of the ratio share of
                    // forward speed and the slip limit.
                    float maxBrakingSlip = Mathf.Max(Mathf.Abs(wd.localVelocity.y * brakeSlipRatio), brakeSlipLimit);
                    finalTireSlip = Mathf.Clamp(Mathf.Abs(finalForce * wd.tireSlip.x) / maxStaticFrictionForce, 0, maxBrakingSlip);
                }
                else
                {
                    finalTireSlip = Mathf.Min(Mathf.Abs(finalForce * wd.tireSlip.x) / maxStaticFrictionForce, finalMaxSlip);

                    // Any nonzero drive force gets at least 0.1 m/s of slip.
                    if(finalForce != 0 && finalTireSlip < 0.1f)
                    {
                        finalTireSlip = 0.1f;
                    }
                }

                // Slip is only raised, never lowered, and keeps its sign; a slip of exactly 0
                // becomes positive since Mathf.Sign(0) is 1.
                if (Mathf.Abs(wd.tireSlip.y) < finalTireSlip)
                {
                    wd.tireSlip.y = finalTireSlip * Mathf.Sign(wd.tireSlip.y);
                }

                // Compute tire forces
                Vector2 maxTireForce = -maxStaticFrictionForce * wd.tireSlip.normalized;
                maxTireForce.x = Mathf.Abs(maxTireForce.x);
                maxTireForce.y = Mathf.Abs(maxTireForce.y);

                wd.tireForce.x = Mathf.Clamp(wd.localRigForce.x, -maxTireForce.x, maxTireForce.x);
                if(wd.isBraking)
                {
                    // Braking can only resist the existing longitudinal motion, up to the smaller
                    // of grip and brake strength, so it never drives the car backward.
                    float min = Mathf.Min(maxTireForce.y, finalForce);
                    wd.tireForce.y = Mathf.Clamp(wd.localRigForce.y, -min, min);
                }
                else
                {
                    wd.tireForce.y = Mathf.Clamp(finalForce, -maxTireForce.y, maxTireForce.y);
                }

                //Compute vehicle drag    
                wd.dragForce = - maxStaticFrictionForce * wd.localVelocity.magnitude * dr * 0.001f * wd.localVelocity;
                

            }
            else
            {
                wd.tireSlip = Vector2.zero;
                wd.tireForce = Vector2.zero;
                wd.dragForce = Vector2.zero;
            }

            // Calculate driveshaft forces
            float forceToMaxSlip = wd.isBraking ? brakeForceToMaxSlip : driveForceToMaxSlip;
            // The share of requested force that the tire could not transmit sets how far toward
            // maximum slip the wheel spins. Example: 2000 requested, 1500 transmitted and 1000 to
            // max slip gives 0.5; with a max slip of 4 the wheel slips by 2 m/s.
            float lerp = Mathf.Clamp01((Mathf.Abs(finalForce) - Mathf.Abs(wd.tireForce.y)) / forceToMaxSlip);
            float slip;
            if (wd.isBraking)
                slip = Mathf.Clamp(-lerp * wd.localVelocity.y * brakeSlipRatio, -brakeSlipLimit, brakeSlipLimit);
            else
                slip = lerp * finalMaxSlip * Mathf.Sign(finalForce);

            // Slip below -1 m/s happens when braking a forward-rolling wheel or spinning a wheel
            // in reverse, and marks the wheel as drifting.
            if (slip < -1)
            {
                wd.isDrifting = true;
            }
            else
            {
                wd.isDrifting = false;
            }

            // Stored for the next step's slip and for the visual spin. At 10 m/s with 2 m/s slip
            // and a 0.35 m radius it is about 34.3 rad/s.
            wd.angularVelocity = (wd.localVelocity.y + slip) / wd.collider.radius;
        }

        private void ApplyTireForces(WheelData wd)
        {
            if(wd.grounded)
            {
                if(!disallowRuntimeChanges)
                {
                    wd.forceDistance = GetWheelForceDistance(wd.collider);
                }

                // forceDistance reaches from the contact up to the centre-of-mass height. antiRoll
                // 1 applies lateral force at that height, so cornering adds no roll, while 0
                // applies it at the ground.
                Vector3 tireForcePosition = wd.hit.point + wd.transform.up * antiRoll * wd.forceDistance;
                Vector3 driverForce = wd.hit.forwardDir * (wd.tireForce.y + wd.dragForce.y);
                Vector3 lateralForce = wd.hit.sidewaysDir * (wd.tireForce.x + wd.dragForce.x);

                if(wd.wheel.steer && wd.steerAngle != 0)
                {
                    if(Mathf.Sign(wd.steerAngle) != Mathf.Sign(wd.tireSlip.x))
                    {
                        tireForcePosition += wd.hit.forwardDir * steeringOverdrive;
                    }
                }

                // Longitudinal force always acts at the contact point; only the lateral force is
                // raised or shifted.
                m_rigidbody.AddForceAtPosition(driverForce, wd.hit.point);
                m_rigidbody.AddForceAtPosition(lateralForce, tireForcePosition);

                // A non-kinematic Rigidbody under the wheel receives the equal and opposite
                // forces.
                Rigidbody otherBody = wd.hit.collider.attachedRigidbody;
                
                if (otherBody != null && !otherBody.isKinematic)
                {
                    otherBody.AddForceAtPosition(-driverForce, wd.hit.point);
                    otherBody.AddForceAtPosition(-lateralForce, tireForcePosition);
                }
            }
        }

        private static float ComputeSlipAngle(Vector2 localVelocity)
        {
            // Slip angle in radians from lateral against absolute forward speed, and 0 below 0.01
            // m/s. Velocity (1, 1) gives π/4.
            return (localVelocity.magnitude > 0.01f ? Mathf.Atan2(localVelocity.x, Mathf.Abs(localVelocity.y)) : 0);
        }

        private static float ComputeCombinedSlip(Vector2 localVelocity, Vector2 tireSlip)
        {
            float magnitude = localVelocity.magnitude;
            if(magnitude > 0.01f)
            {
                // Lateral slip is scaled by the lateral share of speed before combining. Velocity
                // (3, 4) with slip (3, 1) gives x = 1.8 and a result of about 2.06.
                float x = tireSlip.x * localVelocity.x / magnitude;
                float y = tireSlip.y;
                return Mathf.Sqrt(x * x + y * y);
            }
            else
            {
                return tireSlip.magnitude;
            }
        }

        private void ComputeExtendedTireData(WheelData wd, float referenceDownforce)
        {

            wd.combinedTireSlip = ComputeCombinedSlip(wd.localVelocity, wd.tireSlip);
            // A value of 1 means the wheel carries exactly its static share of the car's weight.
            wd.downforceRatio = wd.hit.force / referenceDownforce;
        }

        private float ComputeDriveForce(float demandedForce, float maxForce, bool grounded)
        {
            // The top speed depends on direction, and zero speed counts as forward.
            float absSpeed = Mathf.Abs(m_speed);
            float maxSpeed = m_speed >= 0? maxSpeedForward : maxSpeedReverse;

            if (absSpeed < maxSpeed)
            {
                // Force against the direction of travel is only clamped to maxForce. Force with
                // the direction of travel is scaled down as speed approaches the top speed.
                if ((m_speed < 0 && demandedForce > 0) || (m_speed > 0 && demandedForce < 0))
                {
                    // Don't limit force
                }
                else
                {
                    maxForce *= CommonTools.BiasedLerp(1 - (absSpeed / maxSpeed), forceCurveShape, m_forceBiasCtx);
                }
                return Mathf.Clamp(demandedForce, -maxForce, maxForce);
            }
            else
            {
                // Above top speed the force pushes back. At 33 m/s against a top speed of 30 with
                // a 2000 N maximum, it is -200 N. The factor is floored at -1, and only opposing
                // demand is added to it.
                float force = maxForce * Mathf.Max(1 - (absSpeed / maxSpeed), -1) * Mathf.Sign(m_speed);
                if ((m_speed < 0 && demandedForce > 0) || (m_speed > 0 && demandedForce < 0))
                {
                    force = Mathf.Clamp(force + demandedForce, -maxForce, maxForce);
                }
                return force;
            }
        }

        private void ComputeBrakeValues(WheelData wd, BrakeMode mode, float maxSlip, float maxRatio, out float brakeSlip, out float brakeRatio)
        {
            // Slip mode gives a fixed limit and ratio 1. Ratio mode gives the wheel's own forward
            // speed as the limit and maxRatio as the ratio.
            if(mode == BrakeMode.Slip)
            {
                brakeSlip = maxSlip;
                brakeRatio = 1;
            }
            else
            {
                brakeSlip = Mathf.Abs(wd.localVelocity.y);
                brakeRatio = maxRatio;
            }
        }

        private void UpdateTransform(WheelData wd)
        {
            if(wd.wheel.wheelTransform != null)
            {
                // Spin angle builds up from angularVelocity. The remainder keeps the sign, so it
                // stays between -2π and 2π.
                wd.angularPosition = (wd.angularPosition + (wd.angularVelocity * Time.deltaTime)) % (2 * Mathf.PI);
                float distance;
                if(wheelPositionMode == PositionMode.Fast)
                {
                    // Fast mode needs no raycast. Half the radius is added to the free part of the
                    // suspension travel.
                    distance = wd.collider.suspensionDistance * (1 - wd.suspensionCompression) + (wd.collider.radius * 0.5f);
                    wd.rayHit.point = wd.hit.point;
                    wd.rayHit.normal = wd.hit.normal;
                }
                else if(Physics.Raycast(wd.origin, -wd.transform.up, out wd.rayHit, wd.collider.suspensionDistance))
                {
                    distance = wd.rayHit.distance - (wd.collider.radius * 0.5f);
                }
                else
                {
                    distance = wd.collider.suspensionDistance - (wd.collider.radius * 0.5f);
                }

                wd.wheel.wheelTransform.position = wd.transform.position - wd.transform.up * distance;

                // Spin about the local x axis, then steer about y. The result is only assigned
                // when it is not NaN, so a bad value cannot break the visual wheel.
                Quaternion newLRotation = wd.transform.rotation * Quaternion.Euler(wd.angularPosition * Mathf.Rad2Deg, wd.steerAngle, 0);
                
                if(!float.IsNaN(newLRotation.x))
                {
                    wd.wheel.wheelTransform.rotation = newLRotation;
                }
            }
            else
            {
                // Without a visual wheel, rayHit still mirrors the contact for anything that reads
                // it.
                wd.rayHit.point = wd.hit.point;
                wd.rayHit.normal = wd.hit.normal;
            }
        }

        private void UpdateGroundMaterialCached(PhysicMaterial colliderMaterial, ref PhysicMaterial cachedMaterial, ref GroundMaterial groundMaterial)
        {
            // The manager lookup runs only when the physics material changes. With no manager the
            // ground material is null and the cache is not touched.
            if (m_groundMaterialManager != null)
            {
                if(colliderMaterial != cachedMaterial)
                {
                    cachedMaterial = colliderMaterial;
                    groundMaterial = m_groundMaterialManager.GetGroundMaterial(colliderMaterial);
                }
            }
            else
            {
                groundMaterial = null;
            }
        }

        public void ResetVehicle()
        {   
            // Uprights the car, keeping only its yaw, lifts it 1.6 m and stops all motion.
            // MovePosition and MoveRotation act at the next physics step.
            m_rigidbody.MoveRotation(Quaternion.Euler(0.0f, transform.localEulerAngles.y, 0.0f));
            m_rigidbody.MovePosition(m_rigidbody.position + Vector3.up * 1.6f);
            m_rigidbody.velocity = Vector3.zero;
            m_rigidbody.angularVelocity = Vector3.zero;
        }

        /// <summary>
        /// Found in Start, and only for the car tagged Player.
        /// </summary>
        private VehicleCameraController cameraController;

        public IEnumerator ResetVehicle(Transform lastCheckpoint, Vector3 direction = default(Vector3))
        {
            // For the player this fades the camera and asks each AI at vehicleTransforms indices 1
            // to the AI count to check its position; index 0 is skipped.
            if(this.CompareTag("Player"))
            {
                cameraController.StartFade();

                for (int i = 1; i <= Singleton<GameplayManager>.Instance.GetAmountOfAIs(); i++)
                {
                    if(Singleton<GameplayManager>.Instance.vehicleTransforms[i])
                        Singleton<GameplayManager>.Instance.vehicleTransforms[i].GetComponent<CarStatsManager>().CheckToStayAroundPlayer();
                }
            }

            // The car is frozen for 0.33 s before teleporting. Setting constraints back to None
            // drops any constraints the Rigidbody had before.
            m_rigidbody.constraints = RigidbodyConstraints.FreezeAll;

            yield return new WaitForSeconds(0.33f);
            m_rigidbody.constraints = RigidbodyConstraints.None;

            yield return new WaitForSeconds(0.01f);

            m_transform.position = lastCheckpoint.GetComponent<Checkpoint>().RequestRespawn();
            steerInput = 0f;
            m_rigidbody.velocity = Vector3.zero;
            m_rigidbody.angularVelocity = Vector3.zero;

            // A zero direction means the checkpoint's rotation is used. Any other value is read as
            // Euler angles in degrees, so Euler (0, 0, 0) cannot be requested.
            if (direction == default(Vector3))
            {
                m_rigidbody.rotation = lastCheckpoint.rotation;
            }
            else
            {
                m_rigidbody.rotation = Quaternion.Euler(direction);
            }

            if(!this.CompareTag("Player"))
            {
                CarStatsManager carStatsManager = GetComponent<CarStatsManager>();
                CarAI ai = GetComponent<CarAI>();
                ai.SetResetTimer(1.16f);
                ai.CalculateNextPosition(carStatsManager.nextWaypoint);
            }

            // The handbrake lock of 1.16 s matches the reset timer given to an AI car above.
            StartCoroutine(this.UnfreezePlayer());
            this.resetTime = 1.16f;
        }

        IEnumerator UnfreezePlayer()
        {

            // After a 0.01 s wait the car is frozen again for 0.5 s. Clearing the player's
            // resetting flag afterward also resumes the off-track timers of every car.
            yield return new WaitForSeconds(0.01f);

            m_rigidbody.constraints = RigidbodyConstraints.FreezeAll;

            yield return new WaitForSeconds(0.5f);

            m_rigidbody.constraints = RigidbodyConstraints.None;

            if (this.CompareTag("Player"))
            {
                Singleton<GameplayManager>.Instance.SetPlayerResetting(false);
            }

        }

        private void FindColliders()
        {
            // WheelColliders are Colliders too, so they are included and their layers switched
            // with the rest.
            m_colliders = GetComponentsInChildren<Collider>();
            m_colLayers = new int[m_colliders.Length];

            for(int i = 0, l = m_colliders.Length; i < l; ++i)
            {
                m_colLayers[i] = m_colliders[i].gameObject.layer;
            }
        }

        private void DisableCollidersRaycast()
        {
            foreach(var col in m_colliders)
            {
                // Layer 2 is Unity's built-in Ignore Raycast layer.
                col.gameObject.layer = 2;
            }
        }

        private void EnableCollidersRaycast()
        {
            for(int i = 0, l = m_colliders.Length; i < l; ++i)
            {
                m_colliders[i].gameObject.layer = m_colLayers[i];
            }
        }

        private float GetWheelForceDistance(WheelCollider col)
        {
            // Vertical distance from the centre of mass down to where the wheel touches the ground
            // at its resting suspension position: the wheel's height below the centre of mass,
            // plus its radius, plus the unused travel.
            return (m_rigidbody.centerOfMass.y - m_transform.InverseTransformPoint(col.transform.position).y) 
                + (col.radius) 
                + ((1 - col.suspensionSpring.targetPosition) * col.suspensionDistance);
        }

        private void UpdateWheelCollider(WheelCollider col)
        {
            // Disabled colliders keep their springs unchanged.
            if (!col.enabled)
                return;

            JointSpring spr = col.suspensionSpring;
            float gravityForce = -col.sprungMass * Physics.gravity.y;
            // The rest position is the share of travel the current spring needs to carry this
            // wheel's weight. Example: 2943 N ÷ 35000 ÷ 0.2 m ≈ 0.42. It uses the spring as it was
            // before the clamp below.
            spr.targetPosition = Mathf.Clamp01(gravityForce / spr.spring / col.suspensionDistance);

            float minSpr = gravityForce / col.suspensionDistance;               // Vehicle weight speg. holds it when suspension is at max
            float maxSpr = gravityForce / (col.suspensionDistance * 0.1f);      // Speg is 10% when suspension at 10%
            // With the same numbers the spring is kept between 14715 and 147150.
            spr.spring = Mathf.Clamp(spr.spring, minSpr, maxSpr);

            col.suspensionSpring = spr;
        }

        void SetupWheelCollider(WheelCollider col)
        {
            // Zero stiffness switches off the collider's built-in friction. UpdateWheelSleep later
            // switches motor torque between this tiny value and 0.
            m_colliderFriction.stiffness = 0;
            col.sidewaysFriction = m_colliderFriction;
            col.forwardFriction  = m_colliderFriction;
            col.motorTorque = 0.00001f;
        }
        
        void UpdateWheelSleep(WheelData wd)
        {
            // A wheel may rest only while slow, more than 0.2 s after the last strong impact, and
            // either braking with input above 0.01 or on a handbraked car with handbrake above
            // 0.1.
            if (wd.localVelocity.magnitude < sleepVelocity && (Time.time - m_lastStrongImpactTime) > 0.2f)
            {
                if (    (wd.isBraking && wd.finalInput > 0.01f) 
                    || (m_usesHandbrake && handbrakeInput > 0.1f))
                {
                    wd.collider.motorTorque = 0;
                    return;
                }
            }
            wd.collider.motorTorque = 0.00001f;
        }

        //Physics
        void ProcessContacts(Collision col, bool forceImpact)
        {
            int impactsCount = 0;
            Vector3 impactPosition = Vector3.zero;
            Vector3 impactVelocity = Vector3.zero;
            int impactHardness = 0;

            int dragsCount = 0;
            Vector3 dragPosition = Vector3.zero;
            Vector3 dragVelocity = Vector3.zero;
            int dragHardness = 0;

            float minSqrMagnitude = impactMinSpeed * impactMinSpeed;

            foreach(var contact in col.contacts)
            {
                Collider otherCollider = contact.otherCollider;
                int hardness = 0;

                // One shared cache is used for all contacts, so each contact's hardness follows
                // its collider's material.
                UpdateGroundMaterialCached(otherCollider.sharedMaterial, ref m_lastImpactedMaterial, ref m_impactedGroundMaterial);
                if(m_impactedGroundMaterial != null)
                {
                    hardness = m_impactedGroundMaterial.surfaceType == GroundMaterial.SurfaceType.Hard? 1: -1;
                }

                Vector3 contactVelocity = m_rigidbody.GetPointVelocity(contact.point);
                if(otherCollider.attachedRigidbody != null)
                {
                    contactVelocity -= otherCollider.attachedRigidbody.GetPointVelocity(contact.point);
                }

                float speed = Vector3.Dot(contactVelocity, contact.normal);

                // forceImpact turns a contact into an impact whenever the collision's relative
                // speed exceeds impactMinSpeed, whatever its normal speed.
                if(speed < -impactThreeshold || (forceImpact && col.relativeVelocity.sqrMagnitude > minSqrMagnitude))
                {
                    impactsCount++;
                    impactPosition += contact.point;
                    impactVelocity += col.relativeVelocity;
                    impactHardness += hardness;

                    // Debug
                    if (showContactGizmos)
                    {
                        Debug.DrawLine(contact.point, contact.point + CommonTools.Lin2Log(contactVelocity), Color.red);
                    }
                }
                else if(speed < impactThreeshold)
                {
                    dragsCount++;
                    dragPosition += contact.point;
                    dragVelocity += contactVelocity;
                    dragHardness += hardness;

                    // Debug
                    if (showContactGizmos)
                    {
                        Debug.DrawLine(contact.point, contact.point + CommonTools.Lin2Log(contactVelocity), Color.cyan);
                    }
                }

                // Debug
                if (showContactGizmos)
                {
                    Debug.DrawLine(contact.point, contact.point + contact.normal * 0.25f, Color.yellow);
                }
            }

            if(impactsCount > 0)
            {
                float recip = 1f / impactsCount;
                impactPosition *= recip;
                impactVelocity *= recip;
                m_sumImpactCount++;
                // Averages are stored in local space, so they stay meaningful as the car moves
                // before HandleImpacts runs.
                m_sumImpactPosition += m_transform.InverseTransformPoint(impactPosition);
                m_sumImpactVelocity += m_transform.InverseTransformDirection(impactVelocity);
                m_sumImpactHardness += impactHardness;
            }

            if(dragsCount > 0)
            {
                float recip = 1f / dragsCount;
                dragPosition *= recip;
                dragVelocity *= recip;
                UpdateDragState(m_transform.InverseTransformPoint(dragPosition), m_transform.InverseTransformDirection(dragVelocity), dragHardness);
            }
        }

        void HandleImpacts()
        {
            float now = Time.time;
            // Collisions keep adding up until the interval has passed. The sums are then divided
            // by the number of collisions, not contacts.
            if (now - m_lastImpactTime >= impactInterval && m_sumImpactCount > 0)
            {
                float recip = 1f / m_sumImpactCount;
                m_sumImpactPosition *= recip;
                m_sumImpactVelocity *= recip;

                if(onImpact != null)
                {
                    // current is set only while the callback runs, so listeners can tell which car
                    // hit something.
                    current = this;
                    onImpact();
                    current = null;
                }
                if(showContactGizmos)
                {
                    if(localImpactVelocity.sqrMagnitude > 0.001f)
                    {
                        Debug.DrawLine(transform.TransformPoint(localImpactPosition), transform.TransformPoint(localImpactPosition) + CommonTools.Lin2Log(transform.TransformDirection(localImpactVelocity)), Color.red, 0.2f, false);
                    }
                }
                m_sumImpactCount = 0;
                m_sumImpactPosition = Vector3.zero;
                m_sumImpactVelocity = Vector3.zero;
                m_sumImpactHardness = 0;
                // The jitter moves the next allowed time. With interval 0.2 and random 0.4, the
                // gap between callbacks is 0.12–0.28 s.
                m_lastImpactTime = now + impactInterval * Random.Range(-impactIntervalRandom, impactIntervalRandom);
            }
        }

        void UpdateDragState(Vector3 dragPosition, Vector3 dragVelocity, int dragHardness)
        {
            if(dragVelocity.sqrMagnitude > 0.001f)
            {
                // Frame-rate based smoothing: at a delta time of 0.02, position moves 20% and
                // velocity 40% toward the new value per call. Hardness changes only when there is
                // drag.
                m_localDragPosition = Vector3.Lerp(m_localDragPosition, dragPosition, 10f * Time.deltaTime);
                m_localDragVelocity = Vector3.Lerp(m_localDragVelocity, dragVelocity, 20f * Time.deltaTime);
                m_localDragHardness = dragHardness;
            }
            else
            {
                // Without drag, the velocity fades by 20% per 0.02 s frame toward zero while the
                // position stays.
                m_localDragVelocity = Vector3.Lerp(m_localDragVelocity, Vector3.zero, 10f * Time.deltaTime);
            }

            if(showContactGizmos)
            {
                if(localDragVelocity.sqrMagnitude > 0.001f)
                {
                    Debug.DrawLine(transform.TransformPoint(localDragPosition), transform.TransformPoint(localDragPosition) + CommonTools.Lin2Log(transform.TransformDirection(localDragVelocity)), Color.cyan, 0.05f, false);
                }
            }
        }

        /// <summary>
        /// Sound on impact
        /// </summary>
        /// <param name="col">Collider the player hit</param>
        private void OnCollisionEnter(Collision col)
        {
            // Only the player car plays a hit sound, and only when audio is turned up.
            if (this.tag.Equals("Player") && GlobalManager.AudioVolume > 0f)
            {
                SoundManager.instance.PlayHitSound();
            }
        }

        /// <summary>
        /// Editor context-menu action that fits each configured WheelCollider to its visual wheel;
        /// wheels without a collider are skipped.
        /// </summary>
        [ContextMenu("Adjust WheelColliders to their meshes")]
        private void AdjustWheelColliders()
        {
            foreach(var wheel in wheels)
            {
                if(wheel.wheelCollider != null)
                {
                    AdjustColliderToWheelMesh(wheel.wheelCollider, wheel.wheelTransform);
                }
            }
        }

        private static void AdjustColliderToWheelMesh(WheelCollider wheelCollider, Transform wheelTransform)
        {
            if (wheelTransform == null)
            {
                Debug.LogError(wheelCollider.gameObject.name + ": A Wheel transform is required");
                return;
            }

            // The collider sits half its suspension travel above the mesh, so the mesh rests
            // mid-travel.
            wheelCollider.transform.position = wheelTransform.position + (wheelTransform.up * wheelCollider.suspensionDistance * 0.5f);
            wheelCollider.transform.rotation = wheelTransform.rotation;

            MeshFilter[] meshFilters = wheelTransform.GetComponentsInChildren<MeshFilter>();

            if(meshFilters == null || meshFilters.Length == 0)
            {
                Debug.LogWarning(wheelTransform.gameObject.name + ": Couldn't calculate radius. There are no meshes in the Wheel transform or its children");
                return;
            }

            Bounds meshBounds = GetScaledBounds(meshFilters[0]);

            for(int i = 1, l = meshFilters.Length; i < l; ++i)
            {
                var b = GetScaledBounds(meshFilters[i]);
                meshBounds.Encapsulate(b.min);
                meshBounds.Encapsulate(b.max);
            }

            // A round wheel has equal vertical and forward extents, so a mismatch above 0.01 only
            // logs a warning and the vertical extent is still used as radius.
            if (Mathf.Abs(meshBounds.extents.y - meshBounds.extents.z) > 0.01f)
            {
                Debug.LogWarning(wheelTransform.gameObject.name + ": The Wheel mesh might not be a correct wheel. The calculated radius is different along forward and vertical axis.");
            }

            wheelCollider.radius = meshBounds.extents.y;
        }

        private static Bounds GetScaledBounds(MeshFilter meshFilter)
        {
            // Mesh bounds are in the filter's local space. Scaling by lossyScale ignores rotation,
            // and the centre is scaled along with the extents.
            Bounds b = meshFilter.sharedMesh.bounds;
            Vector3 scale = meshFilter.transform.lossyScale;

            b.max = Vector3.Scale(b.max, scale);
            b.min = Vector3.Scale(b.min, scale);

            return b;
        }
    }
}
