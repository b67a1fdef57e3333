/*
 * Tests the tournament mode from the main menu through races and back. Saved progress lives in
 * ObscuredPrefs under keys such as ArcadeLevel, ArcadeCar and ArcadeCharacter, which the menu
 * reads when a tournament is continued. WinRace starts a race, gives racer 0 three laps and runs
 * on past the finish; GameGUIManager.Continue then either loads the next track scene or ends the
 * tournament. Track scenes are numbered from RaceScene.TrackScene upward in track order, so
 * Scene() tells which track is loaded.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TournamentTests : EngineTest
{
    static int Scene() { return SceneManager.GetActiveScene().buildIndex; }

    static void WinRace()
    {
        RaceScene.Go();
        RaceScene.Laps(0, 3);
        // Runs past the finish so the race result is settled before the caller continues.
        EngineHost.Run(3.1f);
    }

    // Continuing a tournament races its saved level; a win ends the cooldown and starts the next track.
    [Fact]
    public void Tournament_ContinueAndWin_SavesNextLevelAndStartsNextTrack()
    {
        // Saves an ongoing tournament at level 1 with car 2 and character 4, which is the state
        // ContinueTournament reads back.
        ObscuredPrefs.SetBool("ShouldReset", false);
        ObscuredPrefs.SetInt("ArcadeLevel", 1);
        ObscuredPrefs.SetInt("ArcadeCar", 2);
        ObscuredPrefs.SetInt("ArcadeCharacter", 4);
        Scenes.RegisterMainMenu();
        RaceScene.Register();
        // PreloadSettings is added by hand because the menu scene is loaded first here, without
        // the intro scene that otherwise holds it.
        new GameObject("PreloadSettings").AddComponent<PreloadSettings>();
        EngineHost.LoadFirstScene(1);
        EngineHost.Step();

        MainMenuManager.instance.ContinueTournament();
        Assert.True(EngineHost.RunUntil(() => Scene() == 3, 5f));
        EngineHost.Step();
        GameplayManager gm = Singleton<GameplayManager>.Instance;
        Assert.Equal(GameplayManager.ETracks.GumballsRoomA, gm.CurrentTrack);
        Assert.Equal(GameplayManager.ECarTypes.BuggyXXX, gm.Cars[0]);
        Assert.Equal(GameplayManager.ECharacters.Richard, gm.Characters[0]);
        // The cooldown is running while the race is on, and winning clears it, as the next assert
        // shows.
        Assert.False(gm.tournamentTime.CanPlayTournament());

        WinRace();
        Assert.True(gm.tournamentTime.CanPlayTournament());
        GameGUIManager.instance.Continue();

        // After the win the saved level has moved from 1 to 2 and the tournament is marked as
        // ongoing.
        Assert.Equal(2, ObscuredPrefs.GetInt("ArcadeLevel"));
        Assert.Equal(1, ObscuredPrefs.GetInt("TournamentOngoing"));
        Assert.True(EngineHost.RunUntil(() => Scene() == 4, 5f));
        Assert.Equal(GameplayManager.ETracks.CaffeteriaA, gm.CurrentTrack);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void Tournament_LostRace_KeepsCooldownAndLevelAfterRestart()
    {
        RaceScene.Register();
        GameplayManager gm = RaceScene.StartRace(GameplayManager.EGameMode.Tournament);
        RaceScene.Go();
        // Racer 1 completes its three laps first and passes racer 0, so the player's later three
        // laps end in a loss.
        RaceScene.Laps(1, 3);
        RaceScene.Pass(1, 0);
        EngineHost.Step();
        RaceScene.Laps(0, 3);
        EngineHost.Run(3.1f);

        Assert.True(GameGUIManager.instance.endgamePanels[1].activeSelf);
        Assert.Contains("LogEvent: Tournament Failed Level BackyardA", FlurryHandler.Instance.service.LoggedEvents);
        Assert.False(gm.tournamentTime.CanPlayTournament());
        // A 20-hour cooldown that has only just started shows 19:59 and some seconds left.
        Assert.StartsWith("19:59:", gm.tournamentTime.GetTimeLeft());
        GameGUIManager.instance.Continue();
        EngineHost.Run(1f);
        Assert.True(GameGUIManager.instance.mainMenuButton.activeSelf);
        Assert.Equal(RaceScene.TrackScene, Scene());
        // A loss keeps the saved level at 0 and does not set the reset flag.
        Assert.Equal(0, ObscuredPrefs.GetInt("ArcadeLevel"));
        Assert.False(gm.arcadeMode.GetShouldReset());

        // Prefs are kept through this reset, so the cooldown must come back from saved data.
        EngineHost.Reset(true);
        Assert.False(Singleton<GameplayManager>.Instance.tournamentTime.CanPlayTournament());
    }

    // From a fresh install: no prompt, the race tracks won in order, then the menu starts a new tournament.
    [Fact]
    public void Tournament_FromFreshInstall_RacesEveryTrackInOrderThenStartsAnew()
    {
        Scenes.RegisterMainMenu();
        RaceScene.Register();
        new GameObject("PreloadSettings").AddComponent<PreloadSettings>();
        EngineHost.LoadFirstScene(1);
        EngineHost.Step();
        GameplayManager gm = Singleton<GameplayManager>.Instance;

        for (int round = 0; round < 2; round++)
        {
            MainMenuManager mm = MainMenuManager.instance;
            MenuScene.Press(mm, "Mode");
            mm.Tournament();
            Assert.False(mm.tounamentOptions.activeSelf);
            Assert.Equal(0, gm.arcadeMode.GetLevel());
            MenuScene.Press(mm, "Next");
            mm.ContinueWithStartGame();
            // Each round drives every track up to SpaceRoadA, and the scene index for each track
            // is TrackScene plus its position in track order.
            for (int track = 0; track <= (int)GameplayManager.ETracks.SpaceRoadA; track++)
            {
                Assert.True(EngineHost.RunUntil(() => Scene() == RaceScene.TrackScene + track, 5f));
                EngineHost.Step();
                Assert.Equal((GameplayManager.ETracks)track, gm.CurrentTrack);
                // In the second round it is enough to see that a new tournament began at track 0
                // and moved on to track 1.
                if (round == 1 && track == 1)
                    return;
                WinRace();
                GameGUIManager.instance.Continue();
            }
            EngineHost.Run(1f);
            Assert.True(GameGUIManager.instance.mainMenuButton.activeSelf);
            // After the last track the saved level is back at 0, so the next round starts from the
            // first track.
            Assert.Equal(0, ObscuredPrefs.GetInt("ArcadeLevel"));
            GameGUIManager.instance.GoToMainMenu();
            EngineHost.Step();
            Assert.Equal(1, Scene());
        }
    }
}
