/*
 * Builds the race prefabs and scenes in code and drives a race from outside for the tests.
 * Register hands builder callbacks to EngineHost under resource paths and build indices, and the
 * tests call it before StartRace. StartRace configures the GameplayManager singleton, starts the
 * game and steps the engine until the wanted scene is active. Go, Pass and Laps then advance a
 * running race. Pass fakes a checkpoint trigger, and Laps repeats it from each car's own next
 * checkpoint. Make creates and parents every object, and Common gives the track and the arena the
 * same floor, start grid, HUD, effect pool and sounds.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The race side as the Unity editor would have saved it: car, camera, effect and demolition
/// prefabs, the loading scene (9), one track (2, BackyardA) and one arena (10), with the objects and
/// inspector fields their scripts read. Every race track index (2-8) gets the same track.
/// </summary>
public static class RaceScene
{
    /// <summary>
    /// Track scenes take indices from 2 up to but not including 9, so ETracks value v loads scene
    /// TrackScene + v. Checkpoints is both the number of gates BuildTrack lays out and the number
    /// of passes Laps counts per lap.
    /// </summary>
    public const int TrackScene = 2, LoadingScene = 9, ArenaScene = 10, Checkpoints = 6;

    public static void Register()
    {
        // Every ECarTypes name gets a prefab path with the same builder, so all cars share one
        // body. The extra cars/4GRC path also maps to BuildCar.
        foreach (string car in Enum.GetNames(typeof(GameplayManager.ECarTypes)))
            EngineHost.RegisterPrefab("cars/" + car, BuildCar);
        EngineHost.RegisterPrefab("cars/4GRC", BuildCar);
        EngineHost.RegisterPrefab("PlayerCamera", BuildCamera);
        EngineHost.RegisterPrefab("DemolitionManager", BuildDemolitionManager);
        // This one particle object serves as the coin, battery and checkpoint effect, because
        // Common loads it for all three EffectPooler slots.
        EngineHost.RegisterPrefab("effects/RaceEffect", root => root.AddComponent<ParticleSystem>());
        EngineHost.RegisterScene(LoadingScene, "Loading", BuildLoading);
        // The scene name is the ETracks name of i - 2. For example, scene 2 is named after ETracks
        // value 0, and scene 8 after value 6.
        for (int i = TrackScene; i < LoadingScene; i++)
            EngineHost.RegisterScene(i, ((GameplayManager.ETracks)(i - TrackScene)).ToString(), BuildTrack);
        // Only index 10 is registered for arenas. StartRace waits for ArenaScene + track, so an
        // arena started with any track but 0 has no scene to reach.
        EngineHost.RegisterScene(ArenaScene, "ArenaBackyardA", BuildArena);
    }

    /// <summary>Starts a race as the intro and menu do (free app, 20 h tournament cooldown; car 1, character 0,
    /// 3 AIs in FourGRC cars, 3 laps, then setup) and runs until the track is up.</summary>
    public static GameplayManager StartRace(GameplayManager.EGameMode mode, int track = 0, Action<GameplayManager> setup = null)
    {
        new GameObject("PreloadSettings").AddComponent<PreloadSettings>();
        GameplayManager gm = Singleton<GameplayManager>.Instance;
        EngineHost.Step();
        gm.SetGameMode((int)mode);
        gm.SetCar(1, GameplayManager.EPlayerType.Player);
        gm.SetCharacter(0, GameplayManager.EPlayerType.Player);
        gm.SetAmountOfAIs(3);
        gm.SetAmountOfLaps(3);
        // The setup callback runs after the defaults above and before StartGame. It can therefore
        // override the car, character, AI count or laps, and the tests use it to give AIs other
        // cars and to attach modifiers.
        if (setup != null) setup(gm);
        gm.StartGame(track);
        // Example: NormalRace with track 0 waits for scene 2, and Arena with track 0 waits for
        // scene 10. RunUntil's result is not checked, so after a 10-second timeout gm is still
        // returned and callers assert the scene themselves.
        int scene = mode == GameplayManager.EGameMode.Arena ? ArenaScene + track : TrackScene + track;
        EngineHost.RunUntil(() => SceneManager.GetActiveScene().buildIndex == scene, 10f);
        EngineHost.Step();
        return gm;
    }

    /// <summary>Runs the countdown to GO.</summary>
    public static void Go()
    {
        // The result of RunUntil is dropped. If MatchStarted is not set within 6 seconds, the
        // caller carries on anyway.
        EngineHost.RunUntil(() => Singleton<GameplayManager>.Instance.MatchStarted, 6f);
    }

    /// <summary>The car drives through checkpoint index (0-based), as the physics engine reports it.</summary>
    public static void Pass(int car, int index)
    {
        GameplayManager gm = Singleton<GameplayManager>.Instance;
        // SendMessage calls OnTriggerEnter on every component of the car that defines it, with the
        // gate's collider, in place of a physics contact. The index selects the gate directly, so
        // a car can be sent through a gate out of order.
        gm.vehicleTransforms[car].gameObject.SendMessage("OnTriggerEnter", gm.checkpoints[index].GetComponent<Collider>());
    }

    /// <summary>The car drives whole laps from its current checkpoint.</summary>
    public static void Laps(int car, int laps)
    {
        // Laps makes laps * Checkpoints passes, and reads currentCheckpointNumber again before
        // each one. That number is 1-based: 1 means checkpoints[0]. Each pass therefore targets
        // the gate the car is waiting for. One lap from the start reads 1 to 6 and drives gates 0
        // to 5, and laps = 0 makes no passes.
        CarStatsManager stats = Singleton<GameplayManager>.Instance.vehicleTransforms[car].GetComponent<CarStatsManager>();
        for (int i = 0; i < laps * Checkpoints; i++)
            Pass(car, stats.currentCheckpointNumber - 1);
    }

    // Every car prefab: the player's car as saved (tagged Player); LevelCheck turns copies into AIs.
    public static void BuildCar(GameObject root)
    {
        root.tag = "Player";
        root.layer = 9;
        Rigidbody rb = root.AddComponent<Rigidbody>();
        // A mass of 1000 is the base weight. With a car weight modifier of 2 and a character
        // modifier of 1.5, the race tests expect 1000 * 2 * 1.5 = 3000.
        rb.mass = 1000;
        // Physics can only turn the car about its vertical axis, so it cannot roll or pitch over.
        rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
        root.AddComponent<AudioSource>();
        GameObject body = Make("carBody", root.transform);
        string[] tires = { "VisualTireFrontL", "VisualTireFrontR", "VisualTireBackL", "VisualTireBackR" };
        string[] wheels = { "WheelFL", "WheelFR", "WheelBL", "WheelBR" };
        BRIDAVEX.VehicleController vc = root.AddComponent<BRIDAVEX.VehicleController>();
        vc.wheels = new BRIDAVEX.Wheel[4];
        for (int i = 0; i < 4; i++)
        {
            // Even indices go left (x -0.8) and indices 0 and 1 go front (z 1.2), which matches
            // the FL, FR, BL, BR order of both name arrays. Example: i = 3 gives (0.8, 0.35,
            // -1.2), which is WheelBR.
            Vector3 at = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0.35f, i < 2 ? 1.2f : -1.2f);
            GameObject wheel = Make(wheels[i], root.transform, at);
            // The collider sits on a child of the root, while the visual tire hangs under carBody
            // at the same offset. The front pair steers, the rear pair drives and takes the
            // handbrake, and all four brake.
            vc.wheels[i] = new BRIDAVEX.Wheel
            {
                wheelCollider = wheel.AddComponent<WheelCollider>(),
                wheelTransform = Make(tires[i], body.transform, at).transform,
                steer = i < 2, drive = i >= 2, brake = true, handbrake = i >= 2
            };
        }
        Make("BackLeftSparks", body.transform).AddComponent<ParticleSystem>();
        Make("BackRightSparks", body.transform).AddComponent<ParticleSystem>();
        // The name car_collission is looked up by exact path in the race tests, which read its tag
        // to tell AI-controlled cars from the player's. The scale gives a 1.6 by 0.6 by 3 box.
        GameObject hull = Make("car_collission", root.transform, new Vector3(0, 0.8f, 0));
        hull.transform.localScale = new Vector3(1.6f, 0.6f, 3f);
        hull.AddComponent<MeshCollider>();
        Make("CameraTarget", root.transform, new Vector3(0, 1, 0));
        root.AddComponent<BRIDAVEX.VehicleStandardInput>();
        CarStatsManager stats = root.AddComponent<CarStatsManager>();
        EngineHost.SetField(stats, "shadowTransform", Make("Shadow", root.transform).transform);
        root.AddComponent<NavMeshAgent>().enabled = false;
        root.AddComponent<VehicleDrifting>();
        root.AddComponent<VehicleNitro>();
    }

    /// <summary>
    /// The tests expect the spawned camera's VehicleCameraController to target the player's car.
    /// The camera starts as a plain Camera tagged MainCamera.
    /// </summary>
    static void BuildCamera(GameObject root)
    {
        root.tag = "MainCamera";
        root.AddComponent<Camera>();
        Make("Fade", root.transform).AddComponent<SpriteRenderer>();
        root.AddComponent<BRIDAVEX.VehicleCameraController>();
    }

    static void BuildDemolitionManager(GameObject root)
    {
        CarDemolitionManager dm = root.AddComponent<CarDemolitionManager>();
        // The six spawn points lie at x = 6i - 15, that is -15, -9, -3, 3, 9 and 15, all at z 20.
        // They are 6 apart, so cars on different points round to different x values.
        dm.spawnPoints = new Transform[6];
        for (int i = 0; i < dm.spawnPoints.Length; i++)
            dm.spawnPoints[i] = Make("Spawn" + i, root.transform, new Vector3(i * 6 - 15, 0, 20)).transform;
        dm.pickupSpawnPoints = new Transform[3];
        for (int i = 0; i < dm.pickupSpawnPoints.Length; i++)
            dm.pickupSpawnPoints[i] = Make("PickupSpot" + i, root.transform, new Vector3(i * 8 - 8, 0.5f, 40)).transform;
        dm.pickups = new ItemPickup[2];
        // Entry 0 is a coin tagged Coin, and entry 1 is a battery tagged Boost. Both have trigger
        // colliders, so cars register them through OnTriggerEnter.
        for (int i = 0; i < 2; i++)
        {
            GameObject item = Make(i == 0 ? "Coin" : "Battery", root.transform, new Vector3(i * 4, 0.5f, 30));
            item.tag = i == 0 ? "Coin" : "Boost";
            item.AddComponent<BoxCollider>().isTrigger = true;
            item.AddComponent<MeshRenderer>();
            dm.pickups[i] = item.AddComponent<ItemPickup>();
        }
        dm.explosionEffect = Make("Explosion", root.transform).AddComponent<ParticleSystem>();
    }

    static void BuildLoading()
    {
        GameObject go = Make("LoadingScreen");
        LoadingScreenManager loading = go.AddComponent<LoadingScreenManager>();
        loading.LoadingSorce = go.AddComponent<AudioSource>();
        loading.mainPanelGO = Make("MainPanel", go.transform);
        // The continue button, both backgrounds and both tips start inactive. The menu test then
        // expects exactly one background to be shown once the loading scene is up.
        loading.continueGO = Make("Continue", loading.mainPanelGO.transform, Vector3.zero, false);
        loading.Backgrounds = new GameObject[2];
        loading.Tips = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            loading.Backgrounds[i] = Make("Background" + i, loading.mainPanelGO.transform, Vector3.zero, false);
            loading.Tips[i] = Make("Tip" + i, loading.mainPanelGO.transform, Vector3.zero, false);
        }
    }

    static void BuildTrack()
    {
        Common();
        GameObject container = Make("Checkpoint Container A");
        GameObject waypoints = Make("Waypoints A");
        // The gates stand at z 20, 40 and so on up to 120, each a 20-wide trigger tagged
        // Checkpoint. Each gate has a waypoint at the same position.
        for (int i = 0; i < Checkpoints; i++)
        {
            GameObject cp = Make("Checkpoint" + i, container.transform, new Vector3(0, 0, 20 * (i + 1)));
            cp.tag = "Checkpoint";
            BoxCollider box = cp.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(20, 4, 1);
            cp.AddComponent<Checkpoint>();
            Make("Gate", cp.transform).AddComponent<MeshRenderer>();
            Make("Waypoint" + i, waypoints.transform, new Vector3(0, 0, 20 * (i + 1))).AddComponent<Waypoint>();
        }
        // The death zone is a 400 by 400 trigger 20 units under the floor, so a car that falls off
        // the track passes through it.
        GameObject death = Make("DeathZone", null, new Vector3(0, -20, 0));
        BoxCollider deathBox = death.AddComponent<BoxCollider>();
        deathBox.isTrigger = true;
        deathBox.size = new Vector3(400, 1, 400);
        death.AddComponent<DeathManager>();
        Make("CheckpointManager").AddComponent<CheckpointManager>();
        // SpawnAI is switched on, and the race tests expect this LevelCheck to place the player
        // and the AIs on StartPositionsA.
        EngineHost.SetField(Make("LevelCheck").AddComponent<LevelCheck>(), "SpawnAI", true);
    }

    static void BuildArena()
    {
        Common();
        // The race tests expect the intro camera holder under this tagged object to be moved to
        // the player's x position.
        GameObject introHolder = Make("StartCameraPosition");
        introHolder.tag = "StartCameraPosition";
        Make("IntroCameraRaceHolder", introHolder.transform);
        Make("mesh_finishpanel");
        Make("StaticClutter").tag = "Static Clutter";
        // The coin and battery holders are handed to LevelCheck below. The arena test expects
        // their children, StaticClutter and mesh_finishpanel to be gone after setup.
        Transform coins = Make("Coins").transform, boosts = Make("Boosts").transform;
        Make("Coin", coins);
        Make("Battery", boosts);
        Text timer = Make("DemolitionTimer").AddComponent<Text>();
        DemolitionTimer demolitionTimer = timer.gameObject.AddComponent<DemolitionTimer>();
        demolitionTimer.warningTimerText = Make("WarningTimer", timer.transform, Vector3.zero, false).AddComponent<Text>();
        // The three timer colours are yellow, orange (1, 0.5, 0) and red.
        demolitionTimer.timerColours = new Color[] { Color.yellow, new Color(1, 0.5f, 0, 1), Color.red };
        // Unity names a copy with a "(Clone)" suffix. Renaming it lets
        // GameObject.Find("DemolitionManager") in the tests reach it.
        UnityEngine.Object.Instantiate(Resources.Load("DemolitionManager")).name = "DemolitionManager";
        LevelCheck level = Make("LevelCheck").AddComponent<LevelCheck>();
        level.AmountOfAIsInDemolition = 3;
        EngineHost.SetField(level, "SpawnAI", true);
        EngineHost.SetField(level, "CoinHolder", coins);
        EngineHost.SetField(level, "BoostHolder", boosts);
    }

    // Floor, start grid, intro camera, HUD, effects and sound of both race scenes.
    static void Common()
    {
        // The box is 1 high and centred at -0.6, so its top surface is at -0.1. It is 2000 wide on
        // each side.
        GameObject floor = Make("Track", null, new Vector3(0, -0.6f, 0));
        floor.layer = 8;
        floor.AddComponent<BoxCollider>().size = new Vector3(2000, 1, 2000);
        GameObject starts = Make("StartPositionsA");
        for (int i = 0; i < 4; i++)
            Make("Start" + i, starts.transform, new Vector3(i * 2.5f - 3.75f, 0, -2 * i));
        Make("IntroCamera", null, new Vector3(0, 5, -10)).AddComponent<Camera>();
        TrackManager track = Make("TrackManager").AddComponent<TrackManager>();
        // The tests expect TrackPropsA to stay and TrackPropsB to be removed in a race, and both
        // to be removed in the arena.
        track.trackObjectsA = new GameObject[] { Make("TrackPropsA") };
        track.trackObjectsB = new GameObject[] { Make("TrackPropsB") };

        // The positions board is four Text children reached by the path "Game Canvas -
        // Positions/Positions". The tests read them in order as first to fourth place.
        GameObject positions = Make("Positions", Make("Game Canvas - Positions").transform);
        for (int i = 0; i < 4; i++)
            Make("Position" + i, positions.transform).AddComponent<Text>();

        GameObject canvas = Make("GameCanvas");
        GameGUIManager gui = canvas.AddComponent<GameGUIManager>();
        gui.boostPanel = Make("BoostPanel", canvas.transform);
        gui.demolitionKillsText = Label("Kills", canvas);
        gui.demolitionCoinsText = Label("DemolitionCoins", canvas);
        gui.coinsPickedUpText = Label("CoinsPickedUp", canvas);
        GameObject end = Make("EndPanels", canvas.transform);
        for (int i = 0; i < 4; i++)
            gui.endgamePanels[i] = Make("EndPanel" + (i + 1), end.transform, Vector3.zero, false);
        gui.finishingPositionText = Label("FinishingPosition", end);
        gui.lapTimeTexts = new Text[] { Label("Lap1", end), Label("Lap2", end), Label("Lap3", end) };
        gui.overallTimeText = Label("OverallTime", end);
        gui.bestTimeText = Label("BestTime", end);
        gui.coinsEarnedText = Label("CoinsEarned", end);
        gui.demolitionPointsText = Label("DemolitionPoints", end);
        gui.goldMedal = Make("GoldMedal", end.transform);
        gui.silverMedal = Make("SilverMedal", end.transform);
        gui.bronzeMedal = Make("BronzeMedal", end.transform);
        gui.doubleCoinsOffer = Make("DoubleCoins", end.transform, Vector3.zero, false);
        gui.continueButton = Make("ContinueButton", end.transform, Vector3.zero, false);
        gui.mainMenuButton = Make("MainMenuButton", end.transform, Vector3.zero, false);
        canvas.AddComponent<GUIButtons>().boostButton = Make("BoostButton", canvas.transform);
        canvas.AddComponent<GUIManager>().wrongDirectionText = Make("WrongDirection", canvas.transform, Vector3.zero, false);

        EffectPooler effects = Make("EffectPooler").AddComponent<EffectPooler>();
        // The resource path is the effect prefab registered in Register, so Register must have run
        // before a race scene is built.
        effects.coinEffectPrefab = effects.batteryEffectPrefab = effects.checkpointEffectPrefab = (GameObject)Resources.Load("effects/RaceEffect");

        SoundManager sound = Make("SoundManager").AddComponent<SoundManager>();
        // The tests compare played sounds by clip name, so each name here is what a test looks
        // for.
        sound.countDownSound = Clip("CountDown");
        sound.winFanfare = Clip("WinFanfare");
        sound.loseFanfare = Clip("LoseFanfare");
        sound.hitSound = Clip("Hit");
        sound.coinPickupSound = Clip("CoinPickup");
        sound.boostPickupSound = Clip("BoostPickup");
        sound.pointGainSound = Clip("PointGain");
    }

    /// <summary>
    /// Without a parent the object stays at the scene root. The position is set after parenting, so
    /// at is relative to the parent. Inactive objects are switched off only after they exist.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, Vector3 at = default(Vector3), bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent;
        go.transform.localPosition = at;
        if (!active) go.SetActive(false);
        return go;
    }

    static Text Label(string name, GameObject parent) { return Make(name, parent.transform).AddComponent<Text>(); }

    /// <summary>
    /// The clip is 44100 samples at 44100 Hz on one channel, not streamed, so it lasts one second.
    /// </summary>
    static AudioClip Clip(string name) { return AudioClip.Create(name, 44100, 1, 44100, false); }
}
