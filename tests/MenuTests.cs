/*
 * Drives the main menu through its sections and checks the camera, buttons, dialogs, selections
 * and saved state after each step. MenuScene puts the menu in a known state: Preload adds the
 * settings object, Load registers and starts the menu scene, and Press sends a camera button, then
 * waits until the move ends. AtCars, AtTracks and AtCharacters chain those presses so a test can
 * start at a later section. The tests read the GameplayManager singleton and
 * DialogManager.instance, and each starts from the fresh engine that EngineTest's constructor sets
 * up.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using HedgehogTeam.EasyTouch;
using Xunit;
using GM = GameplayManager;

/// <summary>The main menu as the intro leaves it (free app's settings preloaded), and its buttons pressed.</summary>
static class MenuScene
{
    /// <summary>
    /// Preload is kept apart from Load so a test can change saved game state in between, as the
    /// tournament tests do.
    /// </summary>
    public static void Preload() { new GameObject("PreloadSettings").AddComponent<PreloadSettings>(); }

    public static MainMenuManager Load()
    {
        Scenes.RegisterMainMenu();
        // Starts the engine at scene index 1. The 0.1 s run lets the menu's start-up frames pass
        // before MainMenuManager.instance is read.
        EngineHost.LoadFirstScene(1);
        EngineHost.Run(0.1f);
        return MainMenuManager.instance;
    }

    public static MainMenuManager Open() { Preload(); return Load(); }

    public static void Press(MainMenuManager mm, string button) { mm.OnMoveCamera(button); Settle(mm); }

    /// <summary>
    /// Polls until cameraInTransition clears, giving up after 10 s. The extra Step lets work meant
    /// for the frame after arrival run. A press that starts no move returns after that one Step.
    /// </summary>
    public static void Settle(MainMenuManager mm)
    {
        EngineHost.RunUntil(() => !mm.cameraInTransition, 10f);
        EngineHost.Step();
    }

    // Normal race chosen, camera at the cars; box >= 0 is brought forward.
    public static MainMenuManager AtCars(int box)
    {
        MainMenuManager mm = Open();
        Press(mm, "Mode");
        mm.NormalRace();
        Press(mm, "Next");
        // The 1.5 s run lets the chosen box finish moving to the front.
        if (box >= 0) { mm.OnBringBoxForward(box); EngineHost.Run(1.5f); }
        return mm;
    }

    /// <summary>
    /// Box 0 is brought forward first because Next only shows after a box is picked, as the
    /// car-choice test checks.
    /// </summary>
    public static MainMenuManager AtTracks() { MainMenuManager mm = AtCars(0); Press(mm, "Next"); return mm; }

    public static MainMenuManager AtCharacters() { MainMenuManager mm = AtTracks(); Press(mm, "Next"); return mm; }

    /// <summary>
    /// Buttons keep their Text on a child named Label, so the object itself is tried first and the
    /// child after.
    /// </summary>
    public static string Text(GameObject go) { return (go.GetComponent<Text>() ?? go.transform.Find("Label").GetComponent<Text>()).text; }

    /// <summary>
    /// Scans every AudioSource on the sound manager. It returns true if any has ever played a clip
    /// with that name, not only the latest.
    /// </summary>
    public static bool Played(string clip) { return SoundManager.instance.GetComponents<AudioSource>().Any(s => s.played.Exists(c => c.name == clip)); }

    /// <summary>
    /// Reads the "_value" float of a stat bar's material. The bars sit under the box's first child,
    /// found by name.
    /// </summary>
    public static float Bar(MainMenuManager mm, int box, string bar) { return mm.CarBoxes[box].transform.GetChild(0).Find(bar).GetComponent<MeshRenderer>().material.GetFloat("_value"); }
}

public class MenuTests : EngineTest
{
    static GM Game { get { return Singleton<GM>.Instance; } }
    static DialogManager Dialogs { get { return DialogManager.instance; } }

    // ---- navigation ----

    [Fact]
    public void Menu_ModeButtonFliesCameraThereAndTypesItsDialog()
    {
        MainMenuManager mm = MenuScene.Open();
        // OnMoveCamera is called directly rather than through Press, so the section and transition
        // flag can be checked before the camera settles.
        mm.OnMoveCamera("Mode");
        Assert.True(mm.cameraInTransition);
        Assert.Equal(MainMenuManager.sections.modeSelection, mm.currentSection);
        MenuScene.Settle(mm);

        Assert.Equal(mm.modeSelectionCameraTransform.position, mm.cameraHelper.transform.position);
        Assert.True(mm.toMainMenuImage.gameObject.activeSelf);
        Assert.False(mm.nextImage.gameObject.activeSelf);
        Assert.NotNull(GameObject.Find("IconNormal"));
        Assert.Contains("GameMode", mm.Larry.GetComponent<Animator>().triggers);
        Assert.False(mm.gumballLogoSign.activeSelf);
        // Right after the camera settles the dialog is still being typed, so its text is shorter
        // than the full sentence. After one more second it is complete.
        Assert.True(Dialogs.staticCanvasText.text.Length < "Pick a game mode.".Length);
        EngineHost.Run(1f);
        Assert.Equal("Pick a game mode.", Dialogs.staticCanvasText.text);

        MenuScene.Press(mm, "Back");
        Assert.Equal(MainMenuManager.sections.mainMenu, mm.currentSection);
        Assert.Equal(mm.mainMenuCameraTransform.position, mm.cameraHelper.transform.position);
        // The mode icons exist only while the mode section is open and are gone again once back on
        // the main menu.
        Assert.Null(GameObject.Find("IconNormal"));
        Assert.True(mm.gumballLogoSign.activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData("Settings", MainMenuManager.sections.settings, "SettingsCameraPoint")]
    [InlineData("Credits", MainMenuManager.sections.credits, "CreditsCameraPoint")]
    public void Menu_SectionButtonMovesCameraToItsPoint(string button, MainMenuManager.sections section, string point)
    {
        MainMenuManager mm = MenuScene.Open();
        MenuScene.Press(mm, button);
        EngineHost.Run(1f);
        Assert.Equal(section, mm.currentSection);
        Assert.Equal(GameObject.Find(point).transform.position, mm.cameraHelper.transform.position);
        Assert.True(mm.toMainMenuImage.gameObject.activeSelf);
        // Only in the Credits section is the Credits object raised above y = 0.5. In Settings it
        // stays below.
        Assert.Equal(button == "Credits", GameObject.Find("Credits").transform.localPosition.y > 0.5f);
    }

    [Fact]
    public void Menu_ButtonPressedDuringCameraMoveIsDropped()
    {
        MainMenuManager mm = MenuScene.Open();
        mm.OnMoveCamera("Settings");
        // This second press comes while the first move is still running and is dropped, so the
        // menu ends in Settings.
        mm.OnMoveCamera("Credits");
        MenuScene.Settle(mm);
        Assert.Equal(MainMenuManager.sections.settings, mm.currentSection);
        Assert.Equal(mm.settingsCameraTransform.position, mm.cameraHelper.transform.position);
    }

    [Theory]
    [InlineData("CarDialog", DialogManager.CanvasType.staticCanvas, "StaticTextCar", "Pick a car.")]
    [InlineData("TrackDialog", DialogManager.CanvasType.staticCanvas, "StaticText", "Pick a track.")]
    [InlineData("DarwinDialog", DialogManager.CanvasType.dynamicCanvas, "DynamicText", "I'll do my best to win!")]
    public void Menu_DialogIsTypedIntoItsCanvas(string key, DialogManager.CanvasType canvas, string textObject, string expected)
    {
        MenuScene.Open();
        Dialogs.ShowDialog(key, canvas);
        EngineHost.Run(1f);
        Text[] texts = { Dialogs.staticCanvasText, Dialogs.staticCanvasTextCar, Dialogs.dynamicCanvasText };
        // Only the text object named for the given canvas gets the sentence. The other two stay
        // empty.
        foreach (Text t in texts) Assert.Equal(t.name == textObject ? expected : "", t.text);
        Assert.True(MenuScene.Played("Typing"));
    }

    [Fact]
    public void Menu_CameraSwaysOnMainMenuButStandsStillOnCars()
    {
        MainMenuManager mm = MenuScene.Open();
        CameraMenuEffect sway = CameraMenuEffect.instance;
        // Waits until two seconds have passed since the sway began. The 1e-4 slack lets a frame
        // landing a hair early count, and 3 s caps the wait.
        EngineHost.RunUntil(() => Time.time - sway.startTime >= 2f - 1e-4f, 3f);
        // x = xDistance(0.5) * main menu coefficient(0.7) * cos(2 s * 0.5 + pi/2)
        Assert.Equal(-0.35f * Mathf.Sin(1f), sway.transform.localPosition.x, 3);
        Assert.Equal(0f, sway.transform.localPosition.y);
        // Besides being offset, the camera keeps facing the main menu look-at point, within a
        // hundredth of a degree.
        Assert.True(Vector3.Angle(sway.transform.forward, sway.mainMenuCameraLookAtTransform.position - sway.transform.position) < 0.01f);

        MenuScene.Press(mm, "Mode");
        Assert.Equal(sway.modeSelectionCameraLookAtTransform, sway.currentLookAtTransform);
        mm.NormalRace();
        MenuScene.Press(mm, "Next");
        EngineHost.Run(2f);
        // Two seconds after arriving at the cars, the sway has left the camera exactly at its zero
        // local position.
        Assert.Equal(Vector3.zero, sway.transform.localPosition);
    }

    // ---- game mode ----

    [Fact]
    public void Menu_NormalRaceThenNextGoesToCarChoiceWithThreeAIs()
    {
        MainMenuManager mm = MenuScene.Open();
        MenuScene.Press(mm, "Mode");
        mm.NormalRace();
        EngineHost.Step();
        Assert.Equal(GM.EGameMode.NormalRace, Game.CurrentGameMode);
        Assert.True(mm.highlightNormal.activeSelf);
        Assert.True(mm.nextImage.gameObject.activeSelf);
        // Two seconds give the mode's description time to finish typing.
        EngineHost.Run(2f);
        Assert.Equal("A normal race: three laps against three rivals. Finish first!", Dialogs.staticCanvasText.text);

        MenuScene.Press(mm, "Next");
        Assert.Equal(MainMenuManager.sections.carSelection, mm.currentSection);
        Assert.Equal(mm.carSelectionCameraTransform.position, mm.cameraHelper.transform.position);
        // The three AIs are set when Next leaves mode choice for car choice, not when the mode is
        // picked.
        Assert.Equal(3, Game.AmountOfAIs);
        Assert.True(mm.backImage.gameObject.activeSelf);
        Assert.False(mm.nextImage.gameObject.activeSelf);
        EngineHost.Run(1f);
        Assert.Equal("Pick a car.", Dialogs.staticCanvasTextCar.text);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData("OneOnOne", GM.EGameMode.VersusRace, "Highlight1v1")]
    [InlineData("Elimination", GM.EGameMode.Elimination, "HighlightElimination")]
    [InlineData("Practice", GM.EGameMode.Practice, "HighlightTournament")]
    [InlineData("TimeTrial", GM.EGameMode.TimeTrial, "HighlightElimination")]
    [InlineData("Demolition", GM.EGameMode.Arena, "HighlightArena")]
    [InlineData("NormalRace", GM.EGameMode.NormalRace, "HighlightNormal")]
    public void Menu_ModeButtonSetsItsModeAndFlashesItsHighlight(string button, GM.EGameMode mode, string highlight)
    {
        MainMenuManager mm = MenuScene.Open();
        MenuScene.Press(mm, "Mode");
        // Calls the public method named by the button by reflection. A name with no such
        // parameterless method makes GetMethod return null, and Invoke then throws. Practice and
        // TimeTrial flash highlights shared with other modes, per the data.
        typeof(MainMenuManager).GetMethod(button).Invoke(mm, null);
        Assert.Equal(mode, Game.CurrentGameMode);
        Assert.True(GameObject.Find(highlight) != null);
        // Each highlight is gone again 0.52 s after the press.
        EngineHost.Run(0.52f);
        Assert.Null(GameObject.Find(highlight));
        Assert.True(MenuScene.Played("Spring"));
    }

    [Theory]
    [InlineData(7)]
    [InlineData(-1)]
    public void Menu_ModeIndexOutOfRangeLeavesModeUnchanged(int index)
    {
        MainMenuManager mm = MenuScene.Open();
        MenuScene.Press(mm, "Mode");
        mm.TimeTrial();
        // Indexes 7 and -1 are both outside the modes, so the earlier TimeTrial choice stays and
        // an error line is logged.
        Game.SetGameMode(index);
        Assert.Equal(GM.EGameMode.TimeTrial, Game.CurrentGameMode);
        Assert.Contains(EngineHost.Log, l => l.Contains("SetGameMode Error"));
    }

    // A tournament saved at level 2 with the Jeep (5) and Anais (2).
    static MainMenuManager MenuWithSavedTournament()
    {
        // Saved state is set between Preload and Load, so the menu starts with a car, a character
        // and two completed tournament levels. SetShouldReset(false) is the last step before
        // loading, and the continue test then finds the prompt offered.
        MenuScene.Preload();
        Game.SetCar(5, GM.EPlayerType.Player);
        Game.SetCharacter(2, GM.EPlayerType.Player);
        Game.arcadeMode.LevelCompleted();
        Game.arcadeMode.LevelCompleted();
        Game.arcadeMode.SetShouldReset(false);
        MainMenuManager mm = MenuScene.Load();
        MenuScene.Press(mm, "Mode");
        return mm;
    }

    [Fact]
    public void Menu_TournamentWithSavedProgressContinuesAtItsLevel()
    {
        MainMenuManager mm = MenuWithSavedTournament();
        mm.Tournament();
        Assert.True(mm.tounamentOptions.activeSelf);
        Assert.Equal(GM.EGameMode.Tournament, Game.CurrentGameMode);

        // Continuing fills the whole race setup at once: the saved car and character, three AIs,
        // the track and scene 4 to load, with no further menu steps.
        mm.ContinueTournament();
        Assert.False(mm.tounamentOptions.activeSelf);
        Assert.False(mm.nextImage.gameObject.activeSelf);
        Assert.Equal(GM.ECarTypes.Jeep, Game.Cars[0]);
        Assert.Equal(GM.ECharacters.Anais, Game.Characters[0]);
        Assert.Equal(3, Game.AmountOfAIs);
        Assert.Equal(GM.ETracks.CaffeteriaA, Game.CurrentTrack);
        Assert.Equal(4, Singleton<GlobalManager>.Instance.sceneToBeLoaded);
        // The player and the three AIs hold four different cars.
        Assert.Equal(4, Game.Cars.Distinct().Count());
    }

    [Fact]
    public void Menu_NewTournamentFromPromptGoesToCarChoice()
    {
        MainMenuManager mm = MenuWithSavedTournament();
        mm.Tournament();
        mm.NewTournament();
        // Settle waits out the camera move that NewTournament starts toward car choice.
        MenuScene.Settle(mm);
        Assert.False(mm.tounamentOptions.activeSelf);
        Assert.Equal(MainMenuManager.sections.carSelection, mm.currentSection);
        Assert.Equal(GM.EGameMode.Tournament, Game.CurrentGameMode);
    }

    [Fact]
    public void Menu_FirstTournamentStartsNewWithoutPrompt()
    {
        MainMenuManager mm = MenuScene.Open();
        MenuScene.Press(mm, "Mode");
        mm.Tournament();
        // With no saved progress, Tournament sets the mode and shows Next, without the prompt and
        // without moving the camera.
        Assert.Equal(GM.EGameMode.Tournament, Game.CurrentGameMode);
        Assert.False(mm.tounamentOptions.activeSelf);
        Assert.True(mm.nextImage.gameObject.activeSelf);
        Assert.Equal(MainMenuManager.sections.modeSelection, mm.currentSection);
        EngineHost.Run(2.5f);
        Assert.Equal("The tournament: win every race in a row to become the champion.", Dialogs.staticCanvasText.text);
    }

    [Fact]
    public void Menu_TournamentClosedDuringCooldownShowsTimeLeft()
    {
        MenuScene.Preload();
        // Starting a tournament before the menu loads puts it in cooldown. The stand is grayed,
        // and 1.1 s later the timer reads 19:59:5x.
        Game.tournamentTime.StartedTournament();
        MainMenuManager mm = MenuScene.Load();
        Assert.Equal(Color.gray, mm.tournamentStand.GetComponent<Renderer>().material.color);
        EngineHost.Run(1.1f);
        Assert.StartsWith("19:59:5", mm.tournamentTimerText.text);
        Assert.NotNull(GameObject.Find("TournamentTimerPanel"));

        MenuScene.Press(mm, "Mode");
        mm.NormalRace();
        // While the tournament is closed, Tournament leaves the earlier NormalRace choice and
        // shows the time left in the dialog instead.
        mm.Tournament();
        Assert.Equal(GM.EGameMode.NormalRace, Game.CurrentGameMode);
        Assert.False(mm.tounamentOptions.activeSelf);
        EngineHost.Run(2f);
        Assert.StartsWith("The tournament is closed for now. Come back in 19:59:5", Dialogs.staticCanvasText.text);

        // After ResetTournament the same call selects the tournament.
        mm.ResetTournament();
        mm.Tournament();
        Assert.Equal(GM.EGameMode.Tournament, Game.CurrentGameMode);
    }

    // ---- car choice ----

    [Fact]
    public void Menu_BoxBroughtForwardPicksCarAndFillsStatBars()
    {
        MainMenuManager mm = MenuScene.AtCars(-1);
        // The car type and its acceleration modifier of 1.3 are set at the click, before the box
        // has moved.
        mm.OnBringBoxForward(3);
        Assert.Equal(GM.ECarTypes.GumballCar5, Game.CurrentCarType);
        Assert.Equal(1.3f, Game.carModifiers[0].maxAccelerationMod);
        EngineHost.Run(1.5f);

        Assert.Equal(mm.selectedCarBoxPosition, mm.CarBoxes[3].transform.localPosition);
        Assert.True(mm.CarBoxes[3].transform.Find("Stats/topSpeed").GetComponent<MeshRenderer>().enabled);
        Assert.True(mm.CarBoxes[3].GetComponent<CarBoxes>().carName.enabled);
        // Box 3's stat bars are read once the box is in front and show 0.45, 0.65 and 0.5.
        Assert.Equal(0.45f, MenuScene.Bar(mm, 3, "topSpeed"));
        Assert.Equal(0.65f, MenuScene.Bar(mm, 3, "acceleration"));
        Assert.Equal(0.5f, MenuScene.Bar(mm, 3, "turnRadius"));
        Assert.True(mm.nextImage.gameObject.activeSelf);
        Assert.Equal("Nice choice! Zoom in for a closer look, or go on.", Dialogs.staticCanvasTextCar.text);
        Assert.True(MenuScene.Played("Whoosh"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void Menu_NextBoxSendsThePreviousOneHome()
    {
        MainMenuManager mm = MenuScene.AtCars(3);
        // Box 3's home slot: x = 20 + (3 - 5) * 1.2 = 17.6, y = 0, z = 2. Each box sits 1.2 apart
        // along x around box 5.
        Vector3 home = new Vector3(20 + (3 - 5) * 1.2f, 0, 2);
        mm.OnBringBoxForward(4);
        EngineHost.Run(1.5f);
        Assert.Equal(home, mm.CarBoxes[3].transform.localPosition);
        Assert.False(mm.CarBoxes[3].transform.Find("Stats/topSpeed").GetComponent<MeshRenderer>().enabled);
        Assert.Equal(mm.selectedCarBoxPosition, mm.CarBoxes[4].transform.localPosition);
        Assert.Equal(GM.ECarTypes.GumballCar6, Game.CurrentCarType);
    }

    [Fact]
    public void Menu_BoxClickedWhileAnotherMovesLeavesTheRaceCarOnTheMovingBox()
    {
        MainMenuManager mm = MenuScene.AtCars(-1);
        mm.OnBringBoxForward(0);
        // This click comes while box 0 is still moving. The race car stays the first box's car
        // with modifier 1, whatever box 3 shows.
        mm.OnBringBoxForward(3);
        EngineHost.Run(1.5f);
        MenuScene.Press(mm, "Next");
        Assert.Equal(MainMenuManager.sections.trackSelection, mm.currentSection);
        Assert.Equal(GM.ECarTypes.FourGRC, Game.CurrentCarType);
        Assert.Equal(1f, Game.carModifiers[0].maxAccelerationMod);
    }

    [Fact]
    public void Menu_ZoomInOnlyOnBoxInFrontAndOutAgain()
    {
        MainMenuManager mm = MenuScene.AtCars(3);
        Transform car = mm.CarBoxes[3].transform.Find("Car");
        Quaternion carRotation = car.rotation;
        // Box 4 is not in front, so zooming on it starts no camera move.
        mm.ZoomInOnCarBox(4);
        Assert.False(mm.cameraInTransition);

        mm.ZoomInOnCarBox(3);
        EngineHost.Run(1.5f);
        Assert.Equal(mm.zoomedInBoxTransform.localPosition, mm.CarBoxes[3].transform.localPosition);
        Assert.False(mm.backImage.gameObject.activeSelf);
        Assert.NotEqual(carRotation, car.rotation);
        Assert.Equal("Take a good look at it.", Dialogs.staticCanvasTextCar.text);
        // While zoomed in, bringing another box forward does not change the chosen car.
        mm.OnBringBoxForward(4);
        Assert.Equal(GM.ECarTypes.GumballCar5, Game.CurrentCarType);

        mm.ZoomOutOfCarBox(3);
        EngineHost.Run(1.5f);
        Assert.Equal(mm.selectedCarBoxPosition, mm.CarBoxes[3].transform.localPosition);
        Assert.True(mm.backImage.gameObject.activeSelf);
        // Zooming out returns the box to the front slot and the car to its rotation from before
        // the zoom.
        Assert.Equal(carRotation, car.rotation);
    }

    [Theory]
    [InlineData(0, "Princess Party")]
    [InlineData(8, "The Dart")]
    [InlineData(10, "Monstah Wheels")]
    public void Menu_CarBoxShowsCarNameWithStatsHiddenAtLoad(int box, string name)
    {
        MainMenuManager mm = MenuScene.Open();
        Transform stats = mm.CarBoxes[box].transform.Find("Stats");
        Assert.Equal(name, mm.CarBoxes[box].GetComponent<CarBoxes>().carName.text);
        // Names are filled in at load but hidden, and the stat bars too, until the box comes
        // forward.
        Assert.False(mm.CarBoxes[box].GetComponent<CarBoxes>().carName.enabled);
        Assert.False(stats.Find("topSpeed").GetComponent<MeshRenderer>().enabled);
        Assert.False(stats.Find("acceleration").GetComponent<MeshRenderer>().enabled);
    }

    [Fact]
    public void Menu_CarIndexOutOfRangeFallsBackToFirstCar()
    {
        MenuScene.AtCars(3);
        // Index 11 is past the last box (10), so the player falls back to the first car and an
        // error is logged.
        Game.SetCar(11, GM.EPlayerType.Player);
        Assert.Equal(GM.ECarTypes.FourGRC, Game.CurrentCarType);
        Assert.Contains(EngineHost.Log, l => l.Contains("SetCar Error"));
    }

    // ---- track choice ----

    static void Swipe(EasyTouch.SwipeDirection direction)
    {
        // OnMapChanged starts the switch, 0.2 s lets it finish, and EndOfDrag closes the drag so
        // the next swipe counts. Without it a second swipe in the same drag is ignored.
        ManageMap.instance.OnMapChanged(direction);
        EngineHost.Run(0.2f);
        ManageMap.instance.EndOfDrag();
    }

    static Material Screen { get { return ManageMap.instance.GetComponent<Renderer>().material; } }

    [Fact]
    public void Menu_SwipeToLockedTrackBlocksNextUntilBackOnUnlockedOne()
    {
        MainMenuManager mm = MenuScene.AtTracks();
        ManageMap map = ManageMap.instance;
        map.OnMapChanged(EasyTouch.SwipeDirection.Left);
        // During the switch the screen shows the texture named Static. After 0.2 s it shows the
        // new map's texture.
        Assert.Equal("Static", Screen.GetTexture("_EmissionMap").name);
        EngineHost.Run(0.2f);
        Assert.Equal(1, map.currentMapIndex);
        Assert.Equal(map.maps[1], Screen.GetTexture("_EmissionMap"));
        Assert.Equal(GM.ETracks.GumballsRoomA, Game.CurrentTrack);
        Assert.Equal(map.onColor, map.lights[1].GetComponent<Renderer>().material.GetColor("_EmissionColor"));
        Assert.Equal(map.offColor, map.lights[0].GetComponent<Renderer>().material.GetColor("_EmissionColor"));
        Assert.True(map.lockGO.activeSelf);
        Assert.True(mm.mapLockedInfo.activeSelf);
        Assert.False(mm.nextImage.gameObject.activeSelf);

        // On a locked track Next starts no move and the section stays on track choice.
        mm.OnMoveCamera("Next");
        Assert.False(mm.cameraInTransition);
        Assert.Equal(MainMenuManager.sections.trackSelection, mm.currentSection);

        // The earlier drag was never ended, so it is closed here before swiping back.
        map.EndOfDrag();
        Swipe(EasyTouch.SwipeDirection.Right);
        Assert.Equal(0, map.currentMapIndex);
        Assert.False(map.lockGO.activeSelf);
        Assert.True(mm.nextImage.gameObject.activeSelf);
        MenuScene.Press(mm, "Next");
        Assert.Equal(MainMenuManager.sections.characterSelection, mm.currentSection);
        Assert.True(mm.characterContainer.activeSelf);
        Assert.Equal(GM.ETracks.BackyardA, Game.CurrentTrack);
    }

    [Fact]
    public void Menu_UnlockedTrackCanBePicked()
    {
        MainMenuManager mm = MenuScene.AtTracks();
        // Track 1 is unlocked after reaching track choice, and the swipe then shows it unlocked,
        // with a white emission color.
        Singleton<GlobalManager>.Instance.UnlockTrack(1);
        Swipe(EasyTouch.SwipeDirection.Left);
        Assert.False(ManageMap.instance.lockGO.activeSelf);
        Assert.Equal(Color.white, Screen.GetColor("_EmissionColor"));
        MenuScene.Press(mm, "Next");
        Assert.Equal(MainMenuManager.sections.characterSelection, mm.currentSection);
        Assert.Equal(GM.ETracks.GumballsRoomA, Game.CurrentTrack);
    }

    [Fact]
    public void Menu_OneTrackPerDragAndNoneBeyondTheEnds()
    {
        MainMenuManager mm = MenuScene.AtTracks();
        ManageMap map = ManageMap.instance;
        Swipe(EasyTouch.SwipeDirection.Right);
        Assert.Equal(0, map.currentMapIndex);
        map.OnMapChanged(EasyTouch.SwipeDirection.Left);
        map.OnMapChanged(EasyTouch.SwipeDirection.Left);
        EngineHost.Run(0.2f);
        Assert.Equal(1, map.currentMapIndex);
        // Eight more swipes from index 1 stop at 6, the last track, and swiping right from 0 stays
        // at 0.
        for (int i = 0; i < 8; i++) Swipe(EasyTouch.SwipeDirection.Left);
        Assert.Equal(6, map.currentMapIndex);
        Assert.Equal(GM.ETracks.SpaceRoadA, Game.CurrentTrack);

        MenuScene.Press(mm, "Back");
        Assert.Equal(MainMenuManager.sections.carSelection, mm.currentSection);
        // Going back to car choice resets the map to index 0, and swipes outside track choice no
        // longer move it.
        Assert.Equal(0, map.currentMapIndex);
        Swipe(EasyTouch.SwipeDirection.Left);
        Assert.Equal(0, map.currentMapIndex);
    }

    // ---- character choice ----

    static float Alpha(GameObject character) { return character.transform.Find("Model").GetComponent<Renderer>().material.color.a; }

    [Fact]
    public void Menu_SelectCharacterZoomsFadesOthersAndAddsModifierBars()
    {
        MainMenuManager mm = MenuScene.AtCharacters();
        // The character and its 1.1 acceleration modifier are set at the click. The zoom, fades
        // and bars follow once the camera settles.
        mm.OnSelectCharacter(1);
        Assert.Equal(GM.ECharacters.Darwin, Game.CurrentCharacter);
        Assert.Equal(1.1f, Game.charModifiers[0].maxAccelerationMod);
        Assert.True(mm.startGame.gameObject.activeSelf);
        Assert.True(mm.clickedSprites[1].activeSelf);
        Assert.False(mm.challangeSprites[1].activeSelf);
        MenuScene.Settle(mm);
        EngineHost.Run(1f);

        Assert.Equal(MainMenuManager.sections.characterZoom, mm.currentSection);
        Assert.Equal(mm.characterTransforms[1].position, mm.cameraHelper.transform.position);
        Assert.Equal(mm.characterCarBoxTransform[1].position, mm.CarBoxes[0].transform.position);
        // The other characters and their names fade to zero alpha, and the selected one stays
        // fully shown.
        Assert.Equal(0f, Alpha(mm.Characters[0]));
        Assert.Equal(0f, mm.CharactersName[0].GetComponent<Text>().color.a);
        Assert.Equal(1f, Alpha(mm.Characters[1]));
        Assert.Equal("I'll do my best to win!", Dialogs.dynamicCanvasText.text);
        Assert.Equal(0.5f, MenuScene.Bar(mm, 0, "topSpeed"));
        // The acceleration bar is checked within a range, not exactly. It sits above the 0.5 it
        // returns to after zooming out, while the other bars keep 0.5.
        Assert.InRange(MenuScene.Bar(mm, 0, "acceleration"), 0.55f, 0.561f);
        Assert.Equal(0.5f, MenuScene.Bar(mm, 0, "turnRadius"));
        Assert.True(MenuScene.Played("VoiceDarwin"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void Menu_ZoomOutOfCharacterFadesAllBackAndResetsBars()
    {
        MainMenuManager mm = MenuScene.AtCharacters();
        mm.OnSelectCharacter(1);
        MenuScene.Settle(mm);
        EngineHost.Run(1f);
        mm.OnZoomOutOfCharacter();
        MenuScene.Settle(mm);
        EngineHost.Run(1f);
        Assert.Equal(MainMenuManager.sections.characterSelection, mm.currentSection);
        Assert.Equal(1f, Alpha(mm.Characters[0]));
        Assert.Equal(1f, mm.CharactersName[0].GetComponent<Text>().color.a);
        Assert.True(mm.challangeSprites[1].activeSelf);
        Assert.False(mm.startGame.gameObject.activeSelf);
        Assert.True(mm.backImage.gameObject.activeSelf);
        Assert.Equal(0.5f, MenuScene.Bar(mm, 0, "acceleration"));
    }

    [Fact]
    public void Menu_CharacterClickIgnoredDuringZoomOrOutsideCharacterChoice()
    {
        MainMenuManager mm = MenuScene.AtCars(0);
        // On the car screen a character click is ignored and the default character stays.
        mm.OnSelectCharacter(2);
        Assert.Equal(GM.ECharacters.Gumball, Game.CurrentCharacter);
        MenuScene.Press(mm, "Next");
        MenuScene.Press(mm, "Next");
        mm.OnSelectCharacter(1);
        // The second click comes during the zoom that the first started, so character 1 remains
        // chosen.
        mm.OnSelectCharacter(2);
        Assert.Equal(GM.ECharacters.Darwin, Game.CurrentCharacter);
    }

    [Fact]
    public void Menu_LockedCharacterOpensBuyScreenAndStaysLockedWithoutCoins()
    {
        MainMenuManager mm = MenuScene.AtCharacters();
        mm.OnSelectCharacter(3);
        MenuScene.Settle(mm);
        // Pressing Next on a locked character opens the buy screen instead of moving the camera,
        // with title, price and the coins held.
        mm.OnMoveCamera("Next");
        Assert.True(mm.buyScreen.activeSelf);
        Assert.True(mm.characterBuyButton.activeSelf);
        Assert.Equal("Nicole", MenuScene.Text(mm.purchasableItemTitle));
        Assert.Equal("Buy for 200", MenuScene.Text(mm.characterBuyButton));
        Assert.Equal("Coins: 0", MenuScene.Text(mm.currentCoins));
        Assert.False(mm.nextImage.gameObject.activeSelf);

        // With no coins the purchase fails: the character stays locked, the buy screen stays open
        // and a message is logged.
        mm.BuyCharacter();
        Assert.False(Singleton<GlobalManager>.Instance.GetIsCharacterAvailable(3));
        Assert.True(mm.characterLocks[3].activeSelf);
        Assert.True(mm.buyScreen.activeSelf);
        Assert.Contains("Not enough coins to buy 0", EngineHost.Log);
        mm.CloseBuyScreen();
        Assert.False(mm.buyScreen.activeSelf);
        Assert.True(mm.backImage.gameObject.activeSelf);
    }
}
