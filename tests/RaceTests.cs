/*
 * Drives whole races through RaceScene's builders and checks what the game's scripts do with them.
 * Race registers the prefabs and scenes and starts track 0 in a given mode, with an optional setup
 * applied before StartGame. The tests then advance time with EngineHost.Run, Step and RunUntil,
 * and feed checkpoint and pickup triggers by SendMessage. They read the singletons and HUD objects
 * afterwards. Sounds and Events return the played clip names and logged analytics lines in order.
 * TimeTrialRun calls EngineHost.Reset(true) before each run, so the best-time test can compare
 * three separate runs.
 */
using System.Collections.Generic;
using System.Linq;
using FyberPlugin;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RaceTests : EngineTest
{
    /// <summary>
    /// Race always uses track 0, which means scene 2 (BackyardA) for races and scene 10 for the
    /// arena.
    /// </summary>
    static GameplayManager Race(GameplayManager.EGameMode mode, System.Action<GameplayManager> setup = null)
    {
        RaceScene.Register();
        return RaceScene.StartRace(mode, 0, setup);
    }

    static List<string> Sounds() { return SoundManager.instance.GetComponent<AudioSource>().played.Select(c => c.name).ToList(); }

    /// <summary>
    /// The result is compared as an exact ordered sequence in the finish test, so every event
    /// logged during a race counts.
    /// </summary>
    static List<string> Events() { return FlurryHandler.Instance.service.LoggedEvents; }

    static int Scene() { return SceneManager.GetActiveScene().buildIndex; }

    // The menu's start button draws the AIs, shows the loading scene and loads the track in the background.
    [Fact]
    public void StartingARace_DrawsAIsShowsLoadingScreenAndLoadsTrack()
    {
        // This test also registers the main menu and starts from scene 1. The race starts from the
        // menu's button rather than from StartRace.
        Scenes.RegisterMainMenu();
        RaceScene.Register();
        EngineHost.LoadFirstScene(1);
        EngineHost.Step();
        GameplayManager gm = Singleton<GameplayManager>.Instance;
        gm.SetGameMode((int)GameplayManager.EGameMode.NormalRace);
        gm.SetAmountOfAIs(3);
        gm.SetCar(2, GameplayManager.EPlayerType.Player);
        gm.SetCharacter(3, GameplayManager.EPlayerType.Player);

        MainMenuManager.instance.ContinueWithStartGame();

        // Slot 0 belongs to the player, so Skip(1) keeps the three AI slots.
        int[] cars = gm.Cars.Skip(1).Select(c => (int)c).ToArray();
        int[] characters = gm.Characters.Skip(1).Select(c => (int)c).ToArray();
        // Counting distinct values inside the range, with the player's choice excluded, proves
        // three different AI cars (0 to 9, not 2) and three different characters (0 to 7, not 3).
        Assert.Equal(3, cars.Distinct().Count(c => c >= 0 && c <= 9 && c != 2));
        Assert.Equal(3, characters.Distinct().Count(c => c >= 0 && c <= 7 && c != 3));
        // AI slot i takes its max speed modifier from the menu's CarBoxes entry for its own car,
        // which is index cars[i - 1].
        for (int i = 1; i < 4; i++)
            Assert.Equal(MainMenuManager.instance.CarBoxes[cars[i - 1]].GetComponent<CarModifiers>().maxSpeedMod, gm.carModifiers[i].maxSpeedMod);
        // The target index 2 is set as soon as the button is pressed. After one step the loading
        // scene 9 is active with one random background.
        Assert.Equal(2, Singleton<GlobalManager>.Instance.sceneToBeLoaded);
        EngineHost.Step();
        Assert.Equal(RaceScene.LoadingScene, Scene());
        Assert.Single(LoadingScreenManager.instance.Backgrounds, b => b.activeSelf);

        // The race then has up to 5 seconds to load. The AI cars are named "AI Car - " followed by
        // their enum name.
        Assert.True(EngineHost.RunUntil(() => Scene() == RaceScene.TrackScene, 5f));
        EngineHost.Step();
        Assert.Equal(GameplayManager.ETracks.BackyardA, gm.CurrentTrack);
        for (int i = 1; i < 4; i++)
            Assert.Equal("AI Car - " + gm.Cars[i], gm.vehicleTransforms[i].name);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData(GameplayManager.EGameMode.NormalRace, RaceScene.TrackScene)]
    [InlineData(GameplayManager.EGameMode.Arena, RaceScene.ArenaScene)]
    public void StartingARace_LoadsTrackOrArenaScene(GameplayManager.EGameMode mode, int scene)
    {
        Race(mode);
        Assert.Equal(scene, Singleton<GlobalManager>.Instance.sceneToBeLoaded);
        Assert.Equal(scene, Scene());
        Assert.NotNull(Object.FindObjectOfType<LevelCheck>());
    }

    // LevelCheck spawns the player and the AIs from the car prefabs, applies the modifiers, makes the camera.
    [Fact]
    public void RaceSetup_SpawnsPlayerAndAIsWithModifiersAndCamera()
    {
        // AI slots 1 and 2 get cars 7 and 9, and the player's slot 0 gets both a car and a
        // character modifier.
        GameplayManager gm = Race(GameplayManager.EGameMode.NormalRace, g =>
        {
            g.SetCar(7, GameplayManager.EPlayerType.AI, 1);
            g.SetCar(9, GameplayManager.EPlayerType.AI, 2);
            CarModifiers car = new GameObject("CarMods").AddComponent<CarModifiers>();
            car.turnRadiusMod = 1.2f;
            car.tireFrictionMod = 0.5f;
            car.carWeightMod = 2f;
            car.maxSpeedMod = 0.9f;
            CharModifiers character = new GameObject("CharMods").AddComponent<CharModifiers>();
            character.maxSpeedMod = 0.9f;
            character.turnRadiusMod = 0.5f;
            character.carWeightMod = 1.5f;
            g.SetCarModifiers(0, car);
            g.SetCharModifiers(0, character);
        });
        Transform starts = GameObject.Find("StartPositionsA").transform;
        GameObject player = GameObject.Find("PlayerCar");
        BRIDAVEX.VehicleController vc = player.GetComponent<BRIDAVEX.VehicleController>();

        Assert.Same(player.transform, gm.vehicleTransforms[0]);
        Assert.True(Vector3.Distance(starts.GetChild(0).position, player.transform.position) < 0.1f);
        // Worked numbers: the steer angle is 35 * 1.2 (car) * 0.5 (character) = 21. The friction
        // comes straight from the car's 0.5, and the mass is 1000 * 2 * 1.5 = 3000.
        Assert.Equal(35f * 1.2f * 0.5f, vc.maxSteerAngle, 3);
        Assert.Equal(0.5f, vc.tireFriction, 3);
        Assert.Equal(3000f, player.GetComponent<Rigidbody>().mass, 1);
        Assert.NotNull(player.GetComponent<BRIDAVEX.VehicleStandardInput>());
        // CarNames follow the slots. The player has car 1, AI slots 1 and 2 have the set cars, and
        // AI 3 keeps StartRace's default FourGRC, named "Princess Party".
        Assert.Equal(new[] { "Bugzie", "Burger Boy", "Surfs Up!", "Princess Party" }, gm.CarNames);
        Assert.Equal(new[] { "AI Car - RaceCar", "AI Car - YellowTruck", "AI Car - FourGRC" }, gm.vehicleTransforms.Skip(1).Select(t => t.name));
        for (int i = 1; i < 4; i++)
        {
            GameObject ai = gm.vehicleTransforms[i].gameObject;
            CarStatsManager stats = ai.GetComponent<CarStatsManager>();
            Assert.True(Vector3.Distance(starts.GetChild(i).position, ai.transform.position) < 0.1f);
            // AI copies have their hull retagged AICar, no player input, an enabled CarAI, aiNum
            // equal to their slot, and the unmodified 35-degree steer.
            Assert.Equal("AICar", ai.transform.FindChild("car_collission").tag);
            Assert.Null(ai.GetComponent<BRIDAVEX.VehicleStandardInput>());
            Assert.True(ai.GetComponent<CarAI>().enabled);
            Assert.Equal(i, stats.aiNum);
            Assert.Equal(GameplayManager.EPlayerType.AI, stats.playerType);
            Assert.Equal(35f, ai.GetComponent<BRIDAVEX.VehicleController>().maxSteerAngle, 3);
        }
        Assert.NotNull(GameObject.Find("TrackPropsA"));
        Assert.Null(GameObject.Find("TrackPropsB"));

        Assert.Same(player.transform, GameObject.Find("PlayerCamera").GetComponent<BRIDAVEX.VehicleCameraController>().target);
        // After 4.5 seconds the countdown is over. The top speed is then 27.78 * 0.9 (car) * 0.9
        // (character), about 22.50, the player camera is on and the intro camera is destroyed.
        EngineHost.Run(4.5f);
        Assert.Equal(27.78f * 0.9f * 0.9f, vc.maxSpeedForward, 3);
        Assert.True(GameObject.Find("PlayerCamera").GetComponent<Camera>().enabled);
        Assert.Null(GameObject.Find("IntroCamera"));
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// StartRace asks for 3 AIs in every mode, but the mode overrides the count: Versus gives 1,
    /// Practice and TimeTrial give 0, and Elimination and Tournament keep 3. There is one
    /// CarStatsManager per car, player included.
    /// </summary>
    [Theory]
    [InlineData(GameplayManager.EGameMode.VersusRace, 1)]
    [InlineData(GameplayManager.EGameMode.Practice, 0)]
    [InlineData(GameplayManager.EGameMode.TimeTrial, 0)]
    [InlineData(GameplayManager.EGameMode.Elimination, 3)]
    [InlineData(GameplayManager.EGameMode.Tournament, 3)]
    public void RaceSetup_AICountFollowsMode(GameplayManager.EGameMode mode, int ais)
    {
        GameplayManager gm = Race(mode);
        Assert.Equal(ais, gm.AmountOfAIs);
        Assert.Equal(ais + 1, Object.FindObjectsOfType<CarStatsManager>().Length);
    }

    [Fact]
    public void RaceSetup_Arena_SpawnsAtDemolitionPointsAndHidesTrackObjects()
    {
        GameplayManager gm = Race(GameplayManager.EGameMode.Arena);
        Vector3[] spawns = GameObject.Find("DemolitionManager").GetComponent<CarDemolitionManager>().spawnPoints.Select(t => t.position).ToArray();
        Vector3[] cars = gm.vehicleTransforms.Select(t => t.position).ToArray();

        Assert.Equal(4, cars.Length);
        Assert.Equal(GameplayManager.ECarTypes.Buggy, gm.Cars[0]);
        Assert.All(gm.vehicleTransforms, t => Assert.NotNull(t.GetComponent<CarDemolition>()));
        // Each car must stand within 0.1 of some spawn point. The four distinct rounded x values
        // show that no two cars share a point, since the points are 6 apart.
        Assert.All(cars, p => Assert.Contains(spawns, s => Vector3.Distance(s, p) < 0.1f));
        Assert.Equal(4, cars.Select(p => Mathf.RoundToInt(p.x)).Distinct().Count());
        Assert.Equal(cars[0].x, GameObject.Find("StartCameraPosition/IntroCameraRaceHolder").transform.position.x, 2);
        foreach (string hidden in new[] { "Coins/Coin", "Boosts/Battery", "StaticClutter", "mesh_finishpanel", "TrackPropsA", "TrackPropsB" })
            Assert.Null(GameObject.Find(hidden));
    }

    [Fact]
    public void RaceSetup_CarIndexOutOfRange_RacesTheDefaultCar()
    {
        // Car 42 is out of range, so the player falls back to FourGRC ("Princess Party") and a
        // "SetCar Error" line is logged.
        GameplayManager gm = Race(GameplayManager.EGameMode.NormalRace, g => g.SetCar(42, GameplayManager.EPlayerType.Player));
        Assert.Equal(GameplayManager.ECarTypes.FourGRC, gm.Cars[0]);
        Assert.Equal("Princess Party", gm.CarNames[0]);
        Assert.Contains(EngineHost.Log, l => l.Contains("SetCar Error"));
    }

    // Countdown, three laps through the checkpoints, finish, first-place panel, fanfare and analytics.
    [Fact]
    public void RaceProgress_CountdownLapsAndFinish_ShowFirstPlaceResult()
    {
        GameplayManager gm = Race(GameplayManager.EGameMode.NormalRace);
        GameGUIManager gui = GameGUIManager.instance;
        // The countdown reaches 1 within 4 seconds, but the match has not started and the boost
        // button stays hidden until GO.
        Assert.True(EngineHost.RunUntil(() => gm.countDownValue == 1, 4f));
        Assert.False(gm.MatchStarted);
        Assert.False(GUIButtons.instance.boostButton.activeSelf);
        RaceScene.Go();
        Assert.Equal(0, gm.countDownValue);
        Assert.True(GUIButtons.instance.boostButton.activeSelf);
        Assert.Contains("CountDown", Sounds());

        // Each lap is driven 2 seconds after the last, so all three lap times read 2.00. lapTimes
        // is indexed [car, lap].
        for (int lap = 0; lap < 3; lap++)
        {
            EngineHost.Run(2f);
            RaceScene.Laps(0, 1);
        }
        Assert.Equal(2f, gm.lapTimes[0, 0], 2);
        Assert.Equal(2f, gm.lapTimes[0, 2], 2);
        // On finishing, the player's hull is retagged AICar, the boost panel hides and the result
        // panel waits.
        Assert.True(GameplayManager.raceFinished);
        Assert.Equal("AICar", gm.vehicleTransforms[0].FindChild("car_collission").tag);
        Assert.False(gui.boostPanel.activeSelf);
        Assert.False(gui.endgamePanels[0].activeSelf);

        // About three seconds later the panel for first place shows "1", the third lap reads
        // "0:02.00", the win fanfare plays and player input is removed.
        EngineHost.Run(3.1f);
        Assert.Equal(new[] { true, false, false, false }, gui.endgamePanels.Select(p => p.activeSelf));
        Assert.Equal("1", gui.finishingPositionText.text);
        Assert.Equal("0:02.00", gui.lapTimeTexts[2].text);
        Assert.Contains("WinFanfare", Sounds());
        Assert.False(gui.doubleCoinsOffer.activeSelf);
        Assert.Null(gm.vehicleTransforms[0].GetComponent<BRIDAVEX.VehicleStandardInput>());
        Assert.Equal(new[] {
            "BeginLogEvent: Level BackyardA PlayTime", "LogEvent: GameMode NormalRace Started",
            "EndLogEvent: Level BackyardA PlayTime", "LogEvent: Track BackyardA - Player Position 1" }, Events());
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData(GameplayManager.EGameMode.NormalRace, 1, null)]
    [InlineData(GameplayManager.EGameMode.VersusRace, 1, "LoseFanfare")]
    [InlineData(GameplayManager.EGameMode.NormalRace, 3, "LoseFanfare")]
    public void RaceProgress_CarsAheadAtTheFinish_SetPlacePanelAndFanfare(GameplayManager.EGameMode mode, int ahead, string fanfare)
    {
        // Cases: in NormalRace with 1 car ahead the player is second and no fanfare plays. Versus
        // with 1 car ahead, and NormalRace with 3 ahead (fourth place), both play LoseFanfare. The
        // win fanfare never plays.
        GameplayManager gm = Race(mode);
        RaceScene.Go();
        // AIs 1 up to ahead each finish three laps and pass gate 0 again before the player drives,
        // so they are ahead at the player's finish.
        for (int ai = 1; ai <= ahead; ai++)
        {
            RaceScene.Laps(ai, 3);
            RaceScene.Pass(ai, 0);
        }
        EngineHost.Step();
        RaceScene.Laps(0, 3);
        EngineHost.Run(3.1f);

        // The order entry at the player's place must have numClass 0, which is the player's slot.
        Assert.Equal(0, gm.GetCurrentOrderSingle(ahead).numClass);
        Assert.True(GameGUIManager.instance.endgamePanels[ahead].activeSelf);
        Assert.Equal((ahead + 1).ToString(), GameGUIManager.instance.finishingPositionText.text);
        Assert.DoesNotContain("WinFanfare", Sounds());
        Assert.Equal(fanfare != null, Sounds().Contains("LoseFanfare"));
        Assert.Contains("LogEvent: Track BackyardA - Player Position " + (ahead + 1), Events());
    }

    // The positions board names the racers in race order and follows an overtake.
    [Fact]
    public void RaceProgress_PositionsBoard_NamesRacersInRaceOrder()
    {
        GameplayManager gm = Race(GameplayManager.EGameMode.NormalRace);
        UnityEngine.UI.Text[] board = GameObject.Find("Game Canvas - Positions/Positions").GetComponentsInChildren<UnityEngine.UI.Text>();
        RaceScene.Go();
        // The player takes the lead after passing gate 0, under the name "Bugzie". AI 2, with the
        // FourGRC name "Princess Party", then passes two gates and moves ahead.
        RaceScene.Pass(0, 0);
        EngineHost.Step();
        Assert.Equal("Bugzie", board[0].text);
        RaceScene.Pass(2, 0);
        RaceScene.Pass(2, 1);
        EngineHost.Step();
        Assert.Equal(new[] { "Princess Party", "Bugzie" }, board.Take(2).Select(t => t.text));
    }

    [Fact]
    public void RaceProgress_WrongCheckpoint_DoesNotCount()
    {
        GameplayManager gm = Race(GameplayManager.EGameMode.NormalRace);
        RaceScene.Go();
        // Gate 2 is not the next gate. The player therefore still waits for gate 0 (number 1), and
        // the manager's count for slot 0 stays 0.
        RaceScene.Pass(0, 2);
        CarStatsManager stats = gm.vehicleTransforms[0].GetComponent<CarStatsManager>();
        Assert.Equal(1, stats.currentCheckpointNumber);
        Assert.Same(gm.checkpoints[0], stats.currentCheckpoint);
        Assert.Equal(0, gm.CheckpointNumber[0]);
    }

    [Fact]
    public void RaceProgress_AILap_IsRecordedInItsOwnRowNotThePlayers()
    {
        GameplayManager gm = Race(GameplayManager.EGameMode.NormalRace);
        RaceScene.Go();
        // The AI laps 1 second after the player, so its time goes into row 2, which then reads the
        // player's lap plus 1. The player's row is unchanged, and AI 2 moves on to lap 2.
        RaceScene.Laps(0, 1);
        float playerLap = gm.lapTimes[0, 0];
        EngineHost.Run(1f);
        RaceScene.Laps(2, 1);
        Assert.Equal(playerLap, gm.lapTimes[0, 0]);
        Assert.Equal(playerLap + 1f, gm.lapTimes[2, 0], 2);
        Assert.Equal(2, gm.LapNumber[2]);
    }

    // When the player passes a checkpoint, AIs more than one checkpoint behind speed up, those ahead slow down.
    [Fact]
    public void RaceProgress_AIPacing_FarBehindSpeedsUpFarAheadSlowsDown()
    {
        GameplayManager gm = Race(GameplayManager.EGameMode.NormalRace);
        RaceScene.Go();
        // After this sequence the player has passed 3 gates, AIs 1 and 2 one each, and AI 3 five.
        // The player's last pass at gate 2 triggers the pacing check.
        foreach (int[] pass in new[] { new[] { 1, 0 }, new[] { 2, 0 }, new[] { 3, 0 }, new[] { 0, 0 }, new[] { 3, 1 },
            new[] { 0, 1 }, new[] { 3, 2 }, new[] { 3, 3 }, new[] { 3, 4 }, new[] { 0, 2 } })
            RaceScene.Pass(pass[0], pass[1]);
        EngineHost.Step();

        CarStatsManager behind = gm.vehicleTransforms[1].GetComponent<CarStatsManager>();
        CarStatsManager ahead = gm.vehicleTransforms[3].GetComponent<CarStatsManager>();
        Assert.True(behind.fallingBehind);
        Assert.True(ahead.gettingAhead);
        Assert.False(ahead.fallingBehind);
        float fast = behind.GetComponent<BRIDAVEX.VehicleController>().maxSpeedForward;
        float slow = ahead.GetComponent<BRIDAVEX.VehicleController>().maxSpeedForward;
        // AIs 1 and 3 share the same unmodified car. Their top speeds differing by twice the
        // increase fits one raised and one lowered by the same step.
        Assert.Equal(2 * behind._MaxSpeedForwardIncrease, fast - slow, 3);
        // Race order after the passes: AI 3 leads, and the player is second.
        Assert.Equal(3, gm.GetCurrentOrderSingle(0).numClass);
        Assert.Equal(0, gm.GetCurrentOrderSingle(1).numClass);
    }

    // The result panel's coins are credited once; the Double ad doubles them only when watched to the end.
    [Theory]
    [InlineData(RewardedVideoResult.Completed, 2)]
    [InlineData(RewardedVideoResult.Skipped, 1)]
    public void RaceResult_DoubleAd_CreditsCoinsOnce(RewardedVideoResult result, int coins)
    {
        GameplayManager gm = Race(GameplayManager.EGameMode.NormalRace, g =>
        {
            // These read the ads singletons' Instance before StartGame. The GetType calls only
            // turn the reads into statements.
            Singleton<AdsManager>.Instance.GetType();
            FyberScript.Instance.GetType();
        });
        RaceScene.Go();
        GameObject coin = new GameObject("Coin");
        coin.tag = "Coin";
        coin.AddComponent<BoxCollider>().isTrigger = true;
        coin.AddComponent<MeshRenderer>();
        coin.AddComponent<ItemPickup>();
        // The coin reaches the player's car by SendMessage, like a checkpoint, so exactly one coin
        // is earned and shown as "1".
        gm.vehicleTransforms[0].gameObject.SendMessage("OnTriggerEnter", coin.GetComponent<Collider>());
        RaceScene.Laps(0, 3);
        EngineHost.Run(3.1f);
        GameGUIManager gui = GameGUIManager.instance;
        // The coin total is read while the result panel is open and before DoubleCoins or
        // Continue. The final check therefore counts only what those two calls credit.
        int before = Singleton<GlobalManager>.Instance.GetCoins();
        Assert.True(gui.doubleCoinsOffer.activeSelf);
        Assert.Equal("1", gui.coinsEarnedText.text);

        // NextResult chooses how the next rewarded video ends. Completed gives 2 coins in total,
        // Skipped leaves 1, and the ad is shown exactly once either way.
        RewardedVideoAd.NextResult = result;
        gui.DoubleCoins();
        gui.Continue();

        Assert.Equal(before + coins, (int)Singleton<GlobalManager>.Instance.GetCoins());
        Assert.Equal(coins.ToString(), gui.coinsEarnedText.text);
        Assert.Equal(1, RewardedVideoAd.ShownCount);
        Assert.False(gui.continueButton.activeSelf);
        Assert.True(gui.mainMenuButton.activeSelf);
    }

    // The time-trial clock runs from GO to the finish and is the overall time on the panel.
    [Fact]
    public void TimeTrial_ClockRunsFromGoToFinish()
    {
        GameplayManager gm = Race(GameplayManager.EGameMode.TimeTrial);
        Assert.Equal(GameplayManager.ETracks.BackyardA, gm.timeTrial.Track);
        EngineHost.Run(2f);
        // The clock stays at 0 before GO, even after 2 seconds of countdown.
        Assert.Equal(0f, gm.timeTrial.ElapsedTime);
        RaceScene.Go();
        EngineHost.Run(2f);
        RaceScene.Laps(0, 3);
        float elapsed = gm.timeTrial.ElapsedTime;
        // The clock counts only the 2 seconds after GO, because the three laps are driven
        // instantly. It then stays frozen after the finish.
        Assert.Equal(2f, elapsed, 1);
        EngineHost.Run(3.1f);

        Assert.Equal(elapsed, gm.timeTrial.ElapsedTime);
        Assert.True(GameGUIManager.instance.endgamePanels[0].activeSelf);
        // The overall time is formatted as "0:" plus seconds with two digits and two decimals, in
        // the invariant culture. For example, 2 seconds gives "0:02.00".
        Assert.Equal(string.Format(System.Globalization.CultureInfo.InvariantCulture, "0:{0:00.00}", elapsed), GameGUIManager.instance.overallTimeText.text);
        Assert.Equal("0:02.00", GameGUIManager.instance.lapTimeTexts[0].text);
        Assert.DoesNotContain("WinFanfare", Sounds());
        Assert.Empty(EngineHost.Exceptions);
    }

    // A launch, one time trial driven for the given seconds; returns its time and the best time shown.
    static string[] TimeTrialRun(float seconds)
    {
        EngineHost.Reset(true);
        Race(GameplayManager.EGameMode.TimeTrial);
        RaceScene.Go();
        EngineHost.Run(seconds);
        RaceScene.Laps(0, 3);
        EngineHost.Run(3.1f);
        return new[] { GameGUIManager.instance.overallTimeText.text, GameGUIManager.instance.bestTimeText.text };
    }

    [Fact]
    public void TimeTrial_BestTimeIsKeptAcrossLaunchesAndOnlyAFasterRunReplacesIt()
    {
        // The first run's best equals its own time. The 2-second run replaces that best, and the
        // 2.5-second run leaves the 2-second best in place.
        string[] slow = TimeTrialRun(3f);
        Assert.Equal(slow[0], slow[1]);
        string[] fast = TimeTrialRun(2f);
        Assert.Equal(fast[0], fast[1]);
        Assert.NotEqual(slow[0], fast[0]);
        string[] slower = TimeTrialRun(2.5f);
        Assert.Equal(fast[0], slower[1]);
    }
}
