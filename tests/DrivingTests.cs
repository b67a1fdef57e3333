/*
 * Tests driving, AI, camera, falling and race behaviour with cars assembled in code. Kart builds
 * what a car prefab holds, a flat box track on layer 8, and the GameplayManager race state with
 * its checkpoints. The car is a 1000 kg body free only in yaw, with a VehicleController whose four
 * WheelColliders steer at the front and drive at the back, plus stats, hull, body, sparks and a
 * camera target. Tests advance frames through EngineHost while setting axes, keys, touches and
 * tilt, or send collision and trigger messages directly. They then assert on positions, speeds,
 * inputs and constraints. Other tests use the full registered race scene, or older cars that keep
 * their state in VehicleClass.
 */
using System.Collections.Generic;
using BRIDAVEX;
using UnityEngine;
using Xunit;

// One car as the car prefabs are built, on a flat track (layer 8), with the race state it reads.
static class Kart
{
    /// <summary>
    /// Creates a named child at a local offset; every car part and checkpoint below is built this
    /// way.
    /// </summary>
    public static GameObject Child(GameObject parent, string name, Vector3 local)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        go.transform.localPosition = local;
        return go;
    }

    /// <summary>
    /// The 400 x 1 x 400 box is centred half a metre below top, so its upper face lies exactly at
    /// top; with the default 0 the road surface is y = 0.
    /// </summary>
    public static GameObject Ground(float top = 0f)
    {
        GameObject g = new GameObject("Track");
        g.layer = 8;
        g.transform.position = new Vector3(0, top - 0.5f, 0);
        g.AddComponent<BoxCollider>().size = new Vector3(400, 1, 400);
        return g;
    }

    // A race with one checkpoint per position (none in the arena); MatchStarted as given.
    public static GameplayManager Race(bool started, int ais = 0, params Vector3[] checkpoints)
    {
        // The GameplayManager singleton is shared, so what is set here holds for everything else
        // in the test. Its checkpoint list is replaced, and each checkpoint is tagged and named by
        // its index, e.g. the third is "Checkpoint 2".
        GameplayManager gm = Singleton<GameplayManager>.Instance;
        gm.SetAmountOfAIs(ais);
        gm.MatchStarted = started;
        gm.checkpoints = new List<GameObject>();
        foreach (Vector3 p in checkpoints)
        {
            GameObject cp = new GameObject("Checkpoint " + gm.checkpoints.Count);
            cp.tag = "Checkpoint";
            cp.transform.position = p;
            cp.AddComponent<Checkpoint>();
            gm.checkpoints.Add(cp);
        }
        return gm;
    }

    // Inactive until the caller activates it, so inspector fields can be set first.
    public static GameObject Build(string tag = "AICar", Vector3 at = default(Vector3))
    {
        // The object is deactivated before anything is added, so its components see wheels, aiNum
        // and shadowTransform only once the caller activates it. The body starts half a metre
        // above at, e.g. (0, 0.5, 0) by default.
        GameObject car = new GameObject(tag == "Player" ? "PlayerCar" : "Car");
        car.SetActive(false);
        car.tag = tag;
        car.transform.position = at + new Vector3(0, 0.5f, 0);
        Rigidbody rb = car.AddComponent<Rigidbody>();
        rb.mass = 1000;
        // Only yaw stays free, so the car can turn but cannot pitch or roll over.
        rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
        car.AddComponent<AudioSource>();
        VehicleController vc = car.AddComponent<VehicleController>();
        CarStatsManager stats = car.AddComponent<CarStatsManager>();
        stats.aiNum = 0;
        // shadowTransform is private, so it is set through SetField.
        EngineHost.SetField(stats, "shadowTransform", Child(car, "Shadow", Vector3.zero).transform);
        // The hull carries the car's own tag, Player or AICar.
        Child(car, "car_collission", Vector3.zero).AddComponent<MeshCollider>().tag = tag;
        GameObject body = Child(car, "carBody", Vector3.zero);
        string[] tires = { "VisualTireFrontL", "VisualTireFrontR", "VisualTireBackL", "VisualTireBackR" };
        Wheel[] wheels = new Wheel[4];
        for (int i = 0; i < 4; i++)
        {
            // Index i picks the corner: even i is left (x = -0.8), odd i right, and i < 2 front (z
            // = 1.2). So wheel 0 is front left and wheel 3 back right, matching the order of the
            // tires names. Each visual tire sits under carBody at the same offset.
            Vector3 p = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0, i < 2 ? 1.2f : -1.2f);
            wheels[i] = new Wheel
            {
                wheelCollider = Child(car, "Wheel" + i, p).AddComponent<WheelCollider>(),
                wheelTransform = Child(body, tires[i], p).transform,
                steer = i < 2, drive = i >= 2, brake = true, handbrake = i >= 2
            };
        }
        // The boost test reads the first particle system under the car as its flame.
        Child(body, "BackLeftSparks", Vector3.zero).AddComponent<ParticleSystem>();
        Child(body, "BackRightSparks", Vector3.zero).AddComponent<ParticleSystem>();
        vc.wheels = wheels;
        Child(car, "CameraTarget", new Vector3(0, 1, 0));
        return car;
    }

    // The player's race camera (LevelCheck instantiates it as "PlayerCamera") and the start marker it reads.
    public static VehicleCameraController PlayerCamera()
    {
        // A "Start 0" marker under StartPositionsA is created for the camera to read. The camera
        // is built inactive, so its Camera and the "Fade" sprite (child 0) exist before the
        // controller wakes.
        Child(new GameObject("StartPositionsA"), "Start 0", Vector3.zero);
        GameObject cam = new GameObject("PlayerCamera");
        cam.SetActive(false);
        cam.AddComponent<Camera>();
        Child(cam, "Fade", Vector3.zero).AddComponent<SpriteRenderer>();
        VehicleCameraController c = cam.AddComponent<VehicleCameraController>();
        cam.SetActive(true);
        return c;
    }
}

public class DrivingTests : EngineTest
{
    /// <summary>
    /// Builds a whole player race: the ground, checkpoints at z = 50, 100 and 150, the player car
    /// and its camera. Any input scripts are added before activation, and the car is then
    /// registered in slot 0.
    /// </summary>
    static GameObject Player(bool started, params System.Type[] scripts)
    {
        Kart.Ground();
        Kart.Race(started, 0, new Vector3(0, 0, 50), new Vector3(0, 0, 100), new Vector3(0, 0, 150));
        GameObject car = Kart.Build("Player");
        Kart.PlayerCamera();
        foreach (System.Type t in scripts) car.AddComponent(t);
        car.SetActive(true);
        Singleton<GameplayManager>.Instance.SetVehicleTransform(0, car.transform);
        return car;
    }

    static float Speed(GameObject car) { return car.GetComponent<Rigidbody>().velocity.magnitude; }

    /// <summary>
    /// Sets one touch and steps one frame, so the input script sees it in that frame.
    /// </summary>
    static void Touch(float x, float y, TouchPhase phase)
    {
        EngineHost.SetTouches(new Touch { position = new Vector2(x, y), phase = phase });
        EngineHost.Step();
    }

    [Fact]
    public void Driving_ThrottleAndSteerKeysDriveThePlayerCar()
    {
        // One second at full throttle must move the car forward with under 1 cm of sideways drift.
        // Full right steer for a second more must then yaw it 20 to 120 degrees and carry it past
        // x = 1.
        GameObject car = Player(true, typeof(VehicleStandardInput));
        EngineHost.SetAxis("Vertical", 1f);
        EngineHost.Run(1f);
        Vector3 straight = car.transform.position;
        EngineHost.SetAxis("Horizontal", 1f);
        EngineHost.Run(1f);

        Assert.True(straight.z > 1f && System.Math.Abs(straight.x) < 0.01f);
        Assert.Equal(1f, car.GetComponent<VehicleController>().steerInput);
        Assert.InRange(car.transform.eulerAngles.y, 20f, 120f);
        Assert.True(car.transform.position.x > 1f);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void Driving_CarIsHeldOnHandbrakeUntilGoThenSpaceHoldsIt()
    {
        // Before the match starts the input holds the handbrake and passes no throttle, so even
        // with Vertical at 1 the car stays within 5 cm of its start. After the start, holding
        // Space keeps it still, and releasing it lets the car move off.
        GameObject car = Player(false, typeof(VehicleStandardInput));
        VehicleController vc = car.GetComponent<VehicleController>();
        EngineHost.SetAxis("Vertical", 1f);
        EngineHost.Run(1f);
        Assert.Equal(1f, vc.handbrakeInput);
        Assert.Equal(0f, vc.throttleInput);
        Assert.InRange(car.transform.position.z, -0.05f, 0.05f);

        Singleton<GameplayManager>.Instance.MatchStarted = true;
        EngineHost.SetKey(KeyCode.Space, true);
        EngineHost.Run(0.5f);
        Assert.InRange(car.transform.position.z, -0.05f, 0.05f);
        EngineHost.SetKey(KeyCode.Space, false);
        EngineHost.Run(0.5f);
        Assert.Equal(0f, vc.handbrakeInput);
        Assert.True(car.transform.position.z > 0.2f);
    }

    // The handbrake at speed slips the rear wheels past 1 m/s (a drift) and stops the car.
    [Fact]
    public void Driving_HandbrakeAtSpeedDriftsAndStopsTheCar()
    {
        // Two seconds of throttle build up speed. Two steps with Space held must set
        // vehicleDrifting, and three more seconds bring the car under 0.5 m/s.
        GameObject car = Player(true, typeof(VehicleStandardInput));
        VehicleController vc = car.GetComponent<VehicleController>();
        EngineHost.SetAxis("Vertical", 1f);
        EngineHost.Run(2f);
        EngineHost.SetAxis("Vertical", 0f);
        EngineHost.SetKey(KeyCode.Space, true);
        EngineHost.Step();
        EngineHost.Step();
        Assert.True(vc.vehicleDrifting);
        EngineHost.Run(3f);
        Assert.InRange(Speed(car), 0f, 0.5f);
    }

    [Fact]
    public void Driving_KeyboardControlsCopyAxesIntoController()
    {
        // KeyboardControls must pass the axes through unchanged within 0.1 s, e.g. -0.5 steer and
        // 0.75 throttle.
        GameObject car = Player(true, typeof(KeyboardControls));
        EngineHost.SetAxis("Horizontal", -0.5f);
        EngineHost.SetAxis("Vertical", 0.75f);
        EngineHost.Run(0.1f);
        Assert.Equal(-0.5f, car.GetComponent<VehicleController>().steerInput);
        Assert.Equal(0.75f, car.GetComponent<VehicleController>().throttleInput);
    }

    [Fact]
    public void Driving_SpinKeyTurnsCarOnceRoundInSpinTime()
    {
        GameObject car = Player(true, typeof(VehicleStandardInput));
        // Holding L spins the car. By the formula below, 0.24 s at 720 degrees a second is 172.8
        // degrees right, leaving a yaw of 187.2.
        EngineHost.SetKey(KeyCode.L, true);
        EngineHost.Run(0.24f);
        float mid = car.transform.eulerAngles.y;
        EngineHost.Run(0.6f);
        // 12 frames of 0.02 s x 360 degrees / 0.5 s, turning right (negative yaw)
        Assert.InRange(mid, 186f, 189f);
        // Adding 1 and taking mod 360 accepts any yaw from 359 through 1 degree, so after 0.84 s
        // in all the turn must have come back round to the start heading.
        Assert.InRange((car.transform.eulerAngles.y + 1f) % 360f, 0f, 2f);
    }

    [Fact]
    public void Driving_MobileDragSteersAndFastSwipeSpins()
    {
        GameObject car = Player(true, typeof(VehicleStandardInput));
        VehicleStandardInput input = car.GetComponent<VehicleStandardInput>();
        // A touch at (500, 300) held for 0.3 s, then dragged 60 px left, must give steer -0.6,
        // throttle 1 and a left turning direction.
        input.ControlType = VehicleStandardInput.VehicleControlType.Mobile;
        VehicleController vc = car.GetComponent<VehicleController>();
        Touch(500, 300, TouchPhase.Began);
        EngineHost.Run(0.3f);
        Touch(440, 300, TouchPhase.Moved);
        Assert.Equal(-0.6f, vc.steerInput, 4);
        Assert.Equal(1f, vc.throttleInput);
        Assert.Equal(VehicleStandardInput.VehicleTurningDirection.Left, input.TurningDirection);

        // A new touch swiped 250 px up in a single frame must centre the steer and pitch the car,
        // seen as a non-zero x angle.
        Touch(500, 300, TouchPhase.Began);
        Touch(500, 550, TouchPhase.Moved);
        Assert.Equal(0f, vc.steerInput);
        Assert.NotEqual(0f, car.transform.eulerAngles.x);
    }

    [Fact]
    public void Driving_BoostButtonRaisesTopSpeedAndDriveUntilBatteryDrains()
    {
        GameObject car = Player(true, typeof(VehicleStandardInput));
        // The canvas is built inactive so boostButton is set before GUIButtons starts.
        GameObject canvas = new GameObject("GameCanvas");
        canvas.SetActive(false);
        GUIButtons buttons = canvas.AddComponent<GUIButtons>();
        buttons.boostButton = new GameObject("BoostButton");
        canvas.SetActive(true);
        VehicleController vc = car.GetComponent<VehicleController>();
        CarStatsManager stats = car.GetComponent<CarStatsManager>();
        ParticleSystem flame = car.GetComponentInChildren<ParticleSystem>();
        // One step lets the controller settle its top speed and drive force, which are then read
        // as the baseline.
        EngineHost.Step();
        float top = vc.maxSpeedForward, drive = vc.maxDriveForce;
        stats.boostAmount = 100f;
        buttons.Boost();
        // After 0.1 s of boost, top speed must be 1.5 and drive force 1.9 above baseline, and
        // about 10 of the 100 battery gone, i.e. roughly a second of boost per full battery. One
        // second later the boost, the flame and the battery are spent, and both values are back at
        // baseline.
        EngineHost.Run(0.1f);
        Assert.True(stats.GetIsBoostActivated() && flame.isPlaying);
        Assert.Equal(top + 1.5f, vc.maxSpeedForward, 3);
        Assert.Equal(drive + 1.9f, vc.maxDriveForce, 3);
        Assert.InRange(stats.boostAmount, 89f, 91f);

        EngineHost.Run(1f);
        Assert.False(stats.GetIsBoostActivated() || flame.isPlaying);
        Assert.Equal(0f, stats.boostAmount);
        Assert.Equal(top, vc.maxSpeedForward, 3);
        Assert.Equal(drive, vc.maxDriveForce, 3);
    }

    [Theory]
    [InlineData(VehicleNitro.Mode.Acceleration, 0f, 5f)]
    [InlineData(VehicleNitro.Mode.Impulse, 0f, 10f)]
    [InlineData(VehicleNitro.Mode.Acceleration, 50f, 0f)]
    public void Driving_NitroKeyPushesCarForwardBelowMaxVelocity(VehicleNitro.Mode mode, float start, float gain)
    {
        // A bare body turned 90 degrees faces +x, so the nitro's forward push shows on velocity.x.
        // Holding N for 0.5 s adds 5 m/s in Acceleration mode and 10 m/s in Impulse mode, while a
        // body already at 50 m/s gains nothing.
        GameObject car = new GameObject("Car");
        car.transform.rotation = Quaternion.Euler(0, 90, 0);
        Rigidbody rb = car.AddComponent<Rigidbody>();
        rb.velocity = new Vector3(start, 0, 0);
        car.AddComponent<VehicleNitro>().mode = mode;
        EngineHost.SetKey(KeyCode.N, true);
        EngineHost.Run(0.5f);
        Assert.Equal(start + gain, rb.velocity.x, 3);
    }

    [Fact]
    public void Driving_TiltIntoTurnDriftsWithSparksThenKicksSpeed()
    {
        GameObject car = Player(true, typeof(VehicleStandardInput), typeof(VehicleDrifting));
        car.GetComponent<VehicleStandardInput>().ControlType = VehicleStandardInput.VehicleControlType.Mobile;
        VehicleDrifting drift = car.GetComponent<VehicleDrifting>();
        // After a second of driving, a touch dragged 100 px right plus a sideways tilt of 0.5 hold
        // a turn for 1.6 s. That must start the drift, emit over 50 sparks at the back left, and
        // yaw carBody 20 to 60 degrees.
        EngineHost.Run(1f);
        Touch(500, 300, TouchPhase.Began);
        Touch(600, 300, TouchPhase.Moved);
        EngineHost.SetAcceleration(new Vector3(0.5f, 0, 0));
        EngineHost.Run(1.6f);
        Assert.True(drift.IsDrifting);
        Assert.True(car.transform.Find("carBody/BackLeftSparks").GetComponent<ParticleSystem>().emitted > 50);
        Assert.InRange(car.transform.Find("carBody").localEulerAngles.y, 20f, 60f);

        // Clearing the tilt ends the drift within two steps, and over the second of those steps
        // the speed must grow about 2.5 times.
        EngineHost.SetAcceleration(Vector3.zero);
        EngineHost.Step();
        float before = Speed(car);
        EngineHost.Step();
        Assert.False(drift.IsDrifting);
        Assert.InRange(Speed(car) / before, 2.3f, 2.7f);
    }

    // Staying in a ramp trigger pushes the car on by 1.5 times its speed per second, not per physics step.
    [Fact]
    public void Driving_RampTriggerAcceleratesByOneAndAHalfTimesSpeedPerSecond()
    {
        GameObject car = Player(true, typeof(VehicleStandardInput));
        // A second at full throttle gives a speed to multiply, and the throttle is then cut so
        // only the ramp adds speed.
        EngineHost.SetAxis("Vertical", 1f);
        EngineHost.Run(1f);
        GameObject ramp = new GameObject("Ramp");
        ramp.tag = "Ramp";
        BoxCollider box = ramp.AddComponent<BoxCollider>();
        box.isTrigger = true;
        EngineHost.SetAxis("Vertical", 0f);
        float before = Speed(car);
        // Ten OnTriggerStay messages, one per step, are about 0.2 s at 0.02 s a step. At 1.5 times
        // speed per second that compounds to about 1.03 to the 10th power, roughly 1.34; per step
        // it would be far more.
        for (int i = 0; i < 10; i++)
        {
            car.SendMessage("OnTriggerStay", box);
            EngineHost.Step();
        }
        Assert.InRange(Speed(car) / before, 1.3f, 1.45f);
    }

    // At 25 frames a second (two physics steps a frame) one press resets the player once, and no AI car.
    [Fact]
    public void Driving_ResetKeyPutsCarAtCheckpointTwoBack()
    {
        // A 0.04 s frame holds two physics steps, so a key check made each step would see one
        // press twice. The last checkpoint is turned to 90 degrees so the respawn heading can be
        // checked.
        EngineHost.FrameTime = 0.04f;
        GameObject car = Player(true, typeof(VehicleStandardInput));
        GameObject ai = Kart.Build("AICar", new Vector3(10, 0, 0));
        ai.SetActive(true);
        GameObject last = Singleton<GameplayManager>.Instance.checkpoints[2];
        last.transform.rotation = Quaternion.Euler(0, 90, 0);
        EngineHost.Step();
        RigidbodyConstraints aiConstraints = ai.GetComponent<Rigidbody>().constraints;
        // The player is moved to (20, 0.5, 20), away from the road. Holding O for two frames must
        // freeze it fully.
        car.transform.position = new Vector3(20, 0.5f, 20);
        EngineHost.SetKey(KeyCode.O, true);
        EngineHost.Step();
        EngineHost.Step();
        Assert.Equal(RigidbodyConstraints.FreezeAll, car.GetComponent<Rigidbody>().constraints);
        EngineHost.Run(0.4f);
        // 0.4 s later the car stands 0.5 m above the checkpoint at z = 150, facing 90 degrees. Its
        // resetTime is over 1, and the log holds exactly one "O reset" line.
        Assert.InRange(Vector3.Distance(new Vector3(0, 0.5f, 150), car.transform.position), 0f, 0.05f);
        Assert.Equal(90f, car.transform.eulerAngles.y, 2);
        Assert.True(car.GetComponent<VehicleController>().resetTime > 1f);
        Assert.Single(EngineHost.Log, l => l.Contains("O reset"));
        // The AI car's constraints must match those read before the press, so the reset changes
        // only the player.
        Assert.Equal(aiConstraints, ai.GetComponent<Rigidbody>().constraints);
        Assert.Empty(EngineHost.Exceptions);
    }

    static GameObject AICar(GameplayManager gm, int slot)
    {
        // AI cars stand 3 m apart along x by slot and take their slot as aiNum. AIStartScript is
        // added after activation, then the car is registered at its slot.
        GameObject car = Kart.Build("AICar", new Vector3(3 * slot, 0, 0));
        car.GetComponent<CarStatsManager>().aiNum = slot;
        car.SetActive(true);
        car.AddComponent<AIStartScript>();
        gm.SetVehicleTransform(slot, car.transform);
        return car;
    }

    [Fact]
    public void AI_CarDrivesToEachWaypointInTurn()
    {
        Kart.Ground();
        GameplayManager gm = Kart.Race(true, 1, new Vector3(0, 0, 60));
        GameObject waypoints = new GameObject("Waypoints A");
        // Waypoints are children of "Waypoints A", W0 first, then W1.
        Kart.Child(waypoints, "W0", new Vector3(3, 0, 15)).AddComponent<Waypoint>();
        Kart.Child(waypoints, "W1", new Vector3(15, 0, 30)).AddComponent<Waypoint>();
        GameObject car = AICar(gm, 1);
        CarAI ai = car.GetComponent<CarAI>();
        // After one step the car's NavMeshAgent must be disabled.
        EngineHost.Step();
        Assert.False(car.GetComponent<NavMeshAgent>().enabled);

        // The car must be aiming at waypoint 1 within 15 s while still within 4 m of W0, then come
        // within 3 m of W1 within 15 s more.
        Assert.True(EngineHost.RunUntil(() => ai.currentWaypoint == 1, 15f));
        Assert.InRange(Vector3.Distance(car.transform.position, new Vector3(3, 0.5f, 15)), 0f, 4f);
        Assert.True(EngineHost.RunUntil(() => Vector3.Distance(car.transform.position, new Vector3(15, 0.5f, 30)) < 3f, 15f));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void AI_CarsStopWhilePlayerResetsThenGetTheirSpeedBack()
    {
        Kart.Ground();
        GameplayManager gm = Kart.Race(true, 1, new Vector3(0, 0, 60));
        Kart.Child(new GameObject("Waypoints A"), "W0", new Vector3(3, 0, 40));
        GameObject car = AICar(gm, 1);
        // A second of driving gives a velocity to remember. While the player resets, the car must
        // fall under 0.2 m/s within 0.5 s. One step after the reset ends, its speed must be within
        // 10% of the remembered one.
        EngineHost.Run(1f);
        Vector3 v = car.GetComponent<Rigidbody>().velocity;
        gm.SetPlayerResetting(true);
        EngineHost.Run(0.5f);
        Assert.InRange(Speed(car), 0f, 0.2f);
        gm.SetPlayerResetting(false);
        EngineHost.Step();
        Assert.InRange(Speed(car), v.magnitude * 0.9f, v.magnitude * 1.1f);
    }

    [Fact]
    public void AI_BrakeZoneBrakesAICarsOnlyWhileOverItsSpeed()
    {
        GameObject car = new GameObject("Car");
        Rigidbody rb = car.AddComponent<Rigidbody>();
        // CarAI is disabled, so only the zone changes BrakePower.
        CarAI ai = car.AddComponent<CarAI>();
        ai.enabled = false;
        Collider hull = Kart.Child(car, "car_collission", Vector3.zero).AddComponent<MeshCollider>();
        GameObject zone = new GameObject("BrakeZone");
        zone.AddComponent<BoxCollider>().isTrigger = true;
        zone.AddComponent<BrakeZone>();

        // An untagged hull is ignored. Tagged AICar at 10 m/s, it brakes at 0.5. On stay, 7 m/s
        // releases and 8 m/s brakes again, and leaving the zone releases.
        rb.velocity = new Vector3(0, 0, 10);
        zone.SendMessage("OnTriggerEnter", hull);
        Assert.Equal(0f, ai.BrakePower);
        hull.tag = "AICar";
        zone.SendMessage("OnTriggerEnter", hull);
        Assert.Equal(0.5f, ai.BrakePower);
        rb.velocity = new Vector3(0, 0, 7);
        zone.SendMessage("OnTriggerStay", hull);
        Assert.Equal(0f, ai.BrakePower);
        rb.velocity = new Vector3(0, 0, 8);
        zone.SendMessage("OnTriggerStay", hull);
        Assert.Equal(0.5f, ai.BrakePower);
        zone.SendMessage("OnTriggerExit", hull);
        Assert.Equal(0f, ai.BrakePower);
    }

    [Fact]
    public void AI_ArenaCarChasesAnotherCar()
    {
        Kart.Ground();
        // Game mode 5 is set, and a demolition manager with no pickups is present. The target is a
        // bare object registered in slot 0 at (-12, 0.5, 12), about 19.2 m from the AI car at (3,
        // 0.5, 0), and the car must come within 2 m of it in 15 s.
        Singleton<GameplayManager>.Instance.SetGameMode(5);
        GameplayManager gm = Kart.Race(true, 1);
        new GameObject("DemolitionManager").AddComponent<CarDemolitionManager>().pickups = new ItemPickup[0];
        GameObject target = new GameObject("Target");
        target.transform.position = new Vector3(-12, 0.5f, 12);
        gm.SetVehicleTransform(0, target.transform);
        GameObject car = AICar(gm, 1);
        Assert.True(EngineHost.RunUntil(() => Vector3.Distance(car.transform.position, target.transform.position) < 2f, 15f));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void Camera_RaceCameraTakesOverFromIntroThenFollowsBehindCar()
    {
        // An IntroCamera exists when the race camera starts. The race camera must still be off at
        // 3.9 s and on by 4.1 s, with the intro deactivated.
        GameObject intro = new GameObject("IntroCamera");
        intro.transform.position = new Vector3(0, 5, -10);
        GameObject car = Player(false);
        VehicleCameraController cam = Object.FindObjectOfType<VehicleCameraController>();
        EngineHost.Run(3.9f);
        Assert.False(cam.GetComponent<Camera>().enabled);
        EngineHost.Run(0.2f);
        Assert.True(cam.GetComponent<Camera>().enabled);
        Assert.False(intro.activeSelf);

        // Three seconds later the camera must sit 2 m above and 5 m behind the car, which faces
        // +z, and look at CameraTarget.
        EngineHost.Run(3f);
        Transform target = car.transform.Find("CameraTarget");
        Assert.InRange(Vector3.Distance(cam.transform.position, car.transform.position + new Vector3(0, 2f, -5)), 0f, 0.05f);
        Assert.InRange(Vector3.Angle(cam.transform.forward, target.position - cam.transform.position), 0f, 0.5f);

        // In the Ending mode the camera stays where it was and keeps turning to face the car, here
        // moved to (10, 0.5, 10). raceFinished is static, so it is cleared again before the test
        // ends.
        GameplayManager.raceFinished = true;
        EngineHost.Step();
        Vector3 at = cam.transform.position;
        car.transform.position = new Vector3(10, 0.5f, 10);
        EngineHost.Run(0.5f);
        Assert.Equal(VehicleCameraController.ECameraMode.Ending, cam.mode);
        Assert.Equal(at, cam.transform.position);
        Assert.InRange(Vector3.Angle(cam.transform.forward, car.transform.position - at), 0f, 0.5f);
        GameplayManager.raceFinished = false;
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void Camera_FadeFlashesWhiteInAThirdOfASecondThenClears()
    {
        Player(false);
        VehicleCameraController cam = Object.FindObjectOfType<VehicleCameraController>();
        EngineHost.Step();
        SpriteRenderer fade = cam.transform.GetChild(0).GetComponent<SpriteRenderer>();
        Assert.Equal(0f, fade.color.a);
        // Alpha must be 0.6 at 0.2 s, i.e. 3 a second, so full white arrives by 0.34 s; after
        // another 0.34 s it is back to 0.
        cam.StartFade();
        EngineHost.Run(0.2f);
        Assert.InRange(fade.color.a, 0.59f, 0.61f);
        EngineHost.Run(0.14f);
        Assert.Equal(Color.white, fade.color);
        EngineHost.Run(0.34f);
        Assert.Equal(0f, fade.color.a);
    }

    [Fact]
    public void Camera_ChaseCameraSettlesBehindTargetFacingIt()
    {
        // The target at (10, 0, 10) faces +x. After one 0.02 s frame the camera has moved from the
        // origin to (0.2, 0.04, 0.4), 4% of the way to its resting point. After 4 s it rests at
        // (5, 1, 10), 5 m behind the target and 1 m up, facing it.
        GameObject target = new GameObject("Car");
        target.transform.position = new Vector3(10, 0, 10);
        target.transform.rotation = Quaternion.Euler(0, 90, 0);
        CarRacingCamera cam = new GameObject("Camera").AddComponent<CarRacingCamera>();
        cam.target = target.transform;
        EngineHost.Run(0.02f);
        Assert.InRange(Vector3.Distance(cam.transform.position, new Vector3(0.2f, 0.04f, 0.4f)), 0f, 1e-4f);
        EngineHost.Run(4f);
        Assert.InRange(Vector3.Distance(cam.transform.position, new Vector3(5, 1, 10)), 0f, 0.01f);
        Assert.InRange(Vector3.Angle(cam.transform.forward, target.transform.position - cam.transform.position), 0f, 0.5f);
    }

    [Fact]
    public void Camera_LookAtAdjustKeepsFacingItsTarget()
    {
        // A target at (0, 0, -5) gives yaw 180; moved to (5, 0, 0) it gives 90, so the sign
        // re-aims every frame.
        LookAtAdjust look = new GameObject("Sign").AddComponent<LookAtAdjust>();
        look.lookAtTarget = new GameObject("Target");
        look.lookAtTarget.transform.position = new Vector3(0, 0, -5);
        EngineHost.Step();
        Assert.Equal(180f, look.transform.eulerAngles.y, 2);
        look.lookAtTarget.transform.position = new Vector3(5, 0, 0);
        EngineHost.Step();
        Assert.Equal(90f, look.transform.eulerAngles.y, 2);
    }

    [Fact]
    public void Camera_SwipeMovesCameraOppositeToTheSwipe()
    {
        GameObject main = new GameObject("Main Camera");
        main.tag = "MainCamera";
        main.AddComponent<Camera>();
        main.transform.position = new Vector3(1, 2, 3);
        MoveCamera move = new GameObject("Rig").AddComponent<MoveCamera>();
        // The gestures are passed straight to OnSwipe. A 30 px swipe left must move the rig
        // towards +x with y and z at 0. An equal swipe right must bring it back within 1 mm of the
        // origin.
        move.OnSwipe(new HedgehogTeam.EasyTouch.Gesture { deltaPosition = new Vector2(-30, 0) });
        Vector3 afterLeft = move.transform.position;
        move.OnSwipe(new HedgehogTeam.EasyTouch.Gesture { deltaPosition = new Vector2(30, 0) });

        Assert.True(afterLeft.x > 1f);
        Assert.Equal(0f, afterLeft.y, 4);
        Assert.Equal(0f, afterLeft.z, 4);
        Assert.InRange(move.transform.position.magnitude, 0f, 0.001f);
    }

    // An older car that keeps its race state in VehicleClass, as DeathManager reads it.
    static GameObject Legacy(string tag, int slot)
    {
        // The car has no VehicleController: VehicleClass holds its slot and an empty checkpoint
        // list. The hull and carBody children carry the same names as in Build.
        GameObject car = new GameObject(tag);
        car.SetActive(false);
        car.tag = tag;
        car.AddComponent<Rigidbody>();
        VehicleClass state = car.AddComponent<VehicleClass>();
        state.aiNum = slot;
        state.checkpoints = new List<GameObject>();
        Kart.Child(car, "car_collission", Vector3.zero).AddComponent<MeshCollider>();
        Kart.Child(car, "carBody", Vector3.zero);
        car.SetActive(true);
        return car;
    }

    static void Container()
    {
        // One checkpoint C0 at z = 20, under a "Checkpoint Container A" parent, as the older cars
        // expect.
        Kart.Child(new GameObject("Checkpoint Container A"), "C0", new Vector3(0, 0, 20)).AddComponent<Checkpoint>();
    }

    [Fact]
    public void Driving_RampLayerContactLocksRotationUntilLeft()
    {
        // Layer 10 is named Ramp before the car starts. A stay against an object on another layer
        // leaves rotation free, a stay on the ramp layer freezes all rotation, and exiting the
        // ramp frees it again.
        EngineHost.SetLayerName(10, "Ramp");
        Kart.Race(false, 0);
        Container();
        GameObject car = Legacy("Player", 0);
        GameObject ramp = new GameObject("Ramp"), wall = new GameObject("Wall");
        ramp.layer = 10;
        EngineHost.Step();
        Rigidbody rb = car.GetComponent<Rigidbody>();
        car.SendMessage("OnCollisionStay", new Collision(wall, Vector3.zero, Vector3.zero));
        Assert.Equal(RigidbodyConstraints.None, rb.constraints);
        car.SendMessage("OnCollisionStay", new Collision(ramp, Vector3.zero, Vector3.zero));
        Assert.Equal(RigidbodyConstraints.FreezeRotation, rb.constraints);
        car.SendMessage("OnCollisionExit", new Collision(ramp, Vector3.zero, Vector3.zero));
        Assert.Equal(RigidbodyConstraints.None, rb.constraints);
    }

    // An older AI car that goes round every checkpoint ends its lap at checkpoint 0 and records its time.
    [Fact]
    public void Race_OlderAICarCountsItsLapAtCheckpointZero()
    {
        // Three laps, one AI, and six checkpoints 20 m apart along z, each with a collider.
        GameplayManager gm = Kart.Race(false, 1);
        gm.SetAmountOfLaps(3);
        GameObject container = new GameObject("Checkpoint Container A");
        for (int i = 0; i < 6; i++)
        {
            GameObject cp = Kart.Child(container, "C" + i, new Vector3(0, 0, 20 * i));
            cp.tag = "Checkpoint";
            cp.AddComponent<Checkpoint>();
            cp.AddComponent<BoxCollider>();
        }
        VehicleClass ai = Legacy("AICar", 1).GetComponent<VehicleClass>();
        EngineHost.Step();
        // The AI enters C0 to C5 and then C0 again, each after a 0.5 s wait. Those seven entries
        // close one lap, so lapNumber becomes 2 and the first lap time of slot 1 is 7 x 0.5 = 3.5
        // s.
        for (int i = 0; i <= 6; i++)
        {
            EngineHost.Run(0.5f);
            ai.SendMessage("OnTriggerEnter", container.transform.GetChild(i % 6).GetComponent<Collider>());
        }
        Assert.Equal(2, ai.lapNumber);
        Assert.Equal(3.5f, gm.lapTimes[1, 0], 2);
    }

    [Fact]
    public void Falling_OffTrackPlayerIsPutBackAtLastCheckpoint()
    {
        RaceScene.Register();
        GameplayManager gm = RaceScene.StartRace(GameplayManager.EGameMode.NormalRace);
        RaceScene.Go();
        // The player passes checkpoints 0 and 1 and is then moved 1300 m to the side. The reset
        // must begin 0.95 to 1.1 s later, and 0.4 s on the car stands half a metre above
        // checkpoint 1, the last one passed. The reset flag then clears within a second.
        RaceScene.Pass(0, 0);
        RaceScene.Pass(0, 1);
        Transform car = gm.vehicleTransforms[0];
        car.position = new Vector3(1300, 0, 30);
        float off = Time.time;
        Assert.True(EngineHost.RunUntil(() => gm.PlayerIsResetting, 1.5f));
        Assert.InRange(Time.time - off, 0.95f, 1.1f);
        EngineHost.Run(0.4f);
        Assert.InRange(Vector3.Distance(gm.checkpoints[1].transform.position + Vector3.up * 0.5f, car.position), 0f, 0.15f);
        Assert.True(EngineHost.RunUntil(() => !gm.PlayerIsResetting, 1f));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData(1, 2)]
    [InlineData(3, 1)]
    public void Falling_StoppedCarIsPutBackTwoCheckpointsBehindItsTarget(int target, int respawn)
    {
        // The player is left standing. With three checkpoints, the stopped-car reset lands two
        // behind the target: target 1 wraps round to 2, and target 3 gives 1.
        GameObject car = Player(true, typeof(VehicleStandardInput));
        EngineHost.Step();
        car.GetComponent<CarStatsManager>().currentCheckpointNumber = target;
        GameplayManager gm = Singleton<GameplayManager>.Instance;
        Assert.True(EngineHost.RunUntil(() => gm.PlayerIsResetting, 1.6f));
        EngineHost.Run(0.4f);
        Assert.InRange(Vector3.Distance(gm.checkpoints[respawn].transform.position + Vector3.up * 0.5f, car.transform.position), 0f, 0.05f);
    }

    [Fact]
    public void Falling_DeathZoneGivesEachCarAFreeSlotAtItsCheckpoint()
    {
        RaceScene.Register();
        GameplayManager gm = RaceScene.StartRace(GameplayManager.EGameMode.NormalRace);
        // Checkpoint 1 is turned to 90 degrees. The player passes 0 and 1, the AI only 0, and both
        // are then dropped below the road.
        gm.checkpoints[1].transform.rotation = Quaternion.Euler(0, 90, 0);
        RaceScene.Go();
        RaceScene.Pass(0, 0);
        RaceScene.Pass(0, 1);
        RaceScene.Pass(1, 0);
        GameObject zone = GameObject.Find("DeathZone");
        Transform player = gm.vehicleTransforms[0], ai = gm.vehicleTransforms[1];
        player.position = ai.position = new Vector3(0, -20, 0);

        // The zone places the player at (0, 0, 40) facing 90 and the AI at (2, 0, 20), frozen.
        // Slots 0 and 1 are then marked taken.
        zone.SendMessage("OnTriggerEnter", player.Find("car_collission").GetComponent<Collider>());
        zone.SendMessage("OnTriggerEnter", ai.Find("car_collission").GetComponent<Collider>());
        Assert.Equal(new Vector3(0, 0, 40), player.position);
        Assert.Equal(90f, player.Find("carBody").eulerAngles.y, 2);
        Assert.Equal(new Vector3(2, 0, 20), ai.position);
        Assert.Equal(RigidbodyConstraints.FreezeAll, ai.GetComponent<Rigidbody>().constraints);
        Assert.Equal(new[] { false, false, true, true }, CheckpointManager.instance.respawnPositionAvailable);
        // 0.12 s later the AI is free again, and within 2 s more every slot is marked available
        // again.
        EngineHost.Run(0.12f);
        Assert.Equal(RigidbodyConstraints.None, ai.GetComponent<Rigidbody>().constraints);
        EngineHost.Run(2f);
        Assert.Equal(new[] { true, true, true, true }, CheckpointManager.instance.respawnPositionAvailable);
        Assert.Empty(EngineHost.Exceptions);
    }

    // Every car of a race stays on its wheels on the road under its own downforce, and none is reset.
    [Fact]
    public void Driving_RaceCarsAtFullThrottleStayOnTheirWheelsForThirtySeconds()
    {
        RaceScene.Register();
        GameplayManager gm = RaceScene.StartRace(GameplayManager.EGameMode.NormalRace);
        RaceScene.Go();
        EngineHost.SetAxis("Vertical", 1f);
        // 1500 frames at 0.02 s are 30 s at full throttle. On every frame each car's height must
        // stay between 0.25 and 0.35 m, and no car may be fully frozen by a reset. At the end the
        // player must be past z = 400 and not resetting.
        for (int frame = 0; frame < 1500; frame++)
        {
            EngineHost.Step();
            foreach (Transform car in gm.vehicleTransforms)
            {
                Assert.InRange(car.position.y, 0.25f, 0.35f);
                Assert.NotEqual(RigidbodyConstraints.FreezeAll, car.GetComponent<Rigidbody>().constraints);
            }
        }
        Assert.True(gm.vehicleTransforms[0].position.z > 400f);
        Assert.False(gm.PlayerIsResetting);
    }

    [Fact]
    public void Driving_CarDroppedAboveTheRoadLandsOnItsWheels()
    {
        RaceScene.Register();
        GameplayManager gm = RaceScene.StartRace(GameplayManager.EGameMode.NormalRace);
        RaceScene.Go();
        Transform car = gm.vehicleTransforms[0];
        VehicleController vc = car.GetComponent<VehicleController>();
        float rest = car.position.y;
        // 2 m is beyond the reach of the wheels' downward cast, which is 0.3 + 0.5 = 0.8 m at the
        // defaults, so after one step no wheel is grounded. Within a second all four are down and
        // the car is within 5 cm of its resting height.
        car.position += Vector3.up * 2f;
        EngineHost.Step();
        Assert.Equal(0, vc._groundedWheels);
        EngineHost.Run(1f);
        Assert.Equal(4, vc._groundedWheels);
        Assert.InRange(car.position.y, rest - 0.05f, rest + 0.05f);
    }

    // The boost button spends a saved turbo to fill a battery that is not full; with none left it does nothing.
    [Fact]
    public void Driving_BoostButtonSpendsASavedTurboOnABatteryNotFull()
    {
        RaceScene.Register();
        GameplayManager gm = RaceScene.StartRace(GameplayManager.EGameMode.NormalRace);
        // One turbo is added before Go. With the battery at 40, the button must start the boost,
        // fill the battery to 100 and spend the turbo. That spend must show both in GlobalManager
        // and in the saved AmountOfTurbo pref, where the -1 default would show a key never
        // written.
        Singleton<GlobalManager>.Instance.AddTurbo(1);
        RaceScene.Go();
        CarStatsManager stats = gm.vehicleTransforms[0].GetComponent<CarStatsManager>();
        stats.boostAmount = 40f;
        GUIButtons.instance.Boost();
        Assert.True(stats.GetIsBoostActivated());
        Assert.Equal(100f, stats.boostAmount);
        Assert.Equal(0, (int)Singleton<GlobalManager>.Instance.GetTurbo());
        Assert.Equal(0, CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("AmountOfTurbo", -1));

        // After 1.5 s the boost has run out. Pressing again with no turbo left and an empty
        // battery does nothing.
        EngineHost.Run(1.5f);
        Assert.False(stats.GetIsBoostActivated());
        GUIButtons.instance.Boost();
        Assert.False(stats.GetIsBoostActivated());
        Assert.Equal(0f, stats.boostAmount);
    }
}
