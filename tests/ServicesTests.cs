/*
 * Runs whole game launches through the test engine host and checks the services around the main
 * menu: audio settings, the rewarded video before a race, the rate prompt, terms of use, the
 * reminder notification, push channels, cross promotion from a local HTTP server, menu raycast
 * clicks and touch drags. Launch registers the intro and main menu scenes, loads scene 0, points
 * the cross promotion at a URL and runs frames until the menu is ready. Relaunch resets the host
 * and launches again. Tests that span launches rely on saved preferences surviving that reset,
 * since settings, the rate count and the cached promo are all checked on the next launch.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using FyberPlugin;
using Parse;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;

public class ServicesTests : EngineTest
{
    // Nothing listens there: the promo download fails at once and the test stays off the network.
    const string NoPromo = "http://127.0.0.1:1/promo.json";
    /// <summary>
    /// Store link the local promo server puts in its JSON; the click test expects exactly this URL
    /// to be opened.
    /// </summary>
    const string OtherGameStore = "market://details?id=com.example.othergame";

    // One launch: the intro (it makes the game the free app), its cross promotion pointed at
    // promoUrl, until the main menu is up.
    internal static MainMenuManager Launch(string promoUrl = NoPromo)
    {
        Scenes.RegisterIntro();
        Scenes.RegisterMainMenu();
        EngineHost.LoadFirstScene(0);
        // The handler is looked up right after the first scene is loaded and before any frame is
        // run, so the launch's download uses this URL.
        Object.FindObjectOfType<CrossPromotionHandler>().url = promoUrl;
        // The menu must exist and the LoadMainMenu loader must be gone within 30 seconds of engine
        // time; asserting here makes a stalled launch fail at once instead of in later checks.
        Assert.True(EngineHost.RunUntil(() => MainMenuManager.instance != null && Object.FindObjectOfType<LoadMainMenu>() == null, 30f));
        return MainMenuManager.instance;
    }

    static void Relaunch(string promoUrl = NoPromo)
    {
        EngineHost.Reset(true);
        Launch(promoUrl);
    }

    static string Shown(string button)
    {
        // Button state is read from the name of its renderer's shared material, such as "MusicOn"
        // or "MusicOff".
        return GameObject.Find(button).GetComponent<Renderer>().sharedMaterial.name;
    }

    static float Volume(UnityEngine.Audio.AudioMixerGroup group, string parameter)
    {
        float volume;
        // GetFloat returns false for a parameter the mixer doesn't expose, so a renamed parameter
        // fails here instead of yielding 0. The tests expect -80 for off and 0 for on.
        Assert.True(group.audioMixer.GetFloat(parameter, out volume));
        return volume;
    }

    // Music and sound off, then on again: each setting holds on the mixer and the buttons after a restart.
    [Fact]
    public void ToggleMusicAndSFX_SettingsLastAcrossLaunches()
    {
        MainMenuManager mm = Launch();
        Assert.Equal("MusicOn", Shown("MusicButton"));
        mm.ToggleMusic();
        EngineHost.Step();
        Assert.Equal(-80f, Volume(mm._MUSIC, "music_volume"));
        Assert.Equal("MusicOff", Shown("MusicButton"));
        Assert.Equal("SoundOn", Shown("SoundButton"));
        // Sound is switched off only after its button was checked, so both settings are off when
        // the relaunch loop starts.
        mm.ToggleSFX();

        // First pass: both are still off after the relaunch, so each is expected off at -80, then
        // both are toggled on. Second pass: both are expected on at 0, then toggled off again.
        // Each value is therefore checked after surviving one relaunch.
        foreach (bool on in new[] { false, true })
        {
            Relaunch();
            mm = MainMenuManager.instance;
            Assert.Equal(on, SoundManager.gMusicEnabled);
            Assert.Equal(on, SoundManager.gSoundEnabled);
            Assert.Equal(on ? 0f : -80f, Volume(mm._MUSIC, "music_volume"));
            Assert.Equal(on ? 0f : -80f, Volume(mm._SFX, "sfx_volume"));
            Assert.Equal(on ? "MusicOn" : "MusicOff", Shown("MusicButton"));
            Assert.Equal(on ? "SoundOn" : "SoundOff", Shown("SoundButton"));
            mm.ToggleMusic();
            mm.ToggleSFX();
        }
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ToggleSFX_OffSilencesEffects_OnAgainPlaysThem()
    {
        MainMenuManager mm = Launch();
        AudioSource effects = SoundManager.instance.GetComponent<AudioSource>();

        mm.ToggleSFX();
        // A camera move from the menu; with effects off, the source must record no played clip.
        mm.OnMoveCamera("Mode");
        EngineHost.Step();
        Assert.Empty(effects.played);
        Assert.Equal("SoundOff", Shown("SoundButton"));

        mm.ToggleSFX();
        // After effects are switched back on, exactly one "Hit" clip must be recorded, so nothing
        // from the earlier camera move was queued and played late.
        SoundManager.instance.PlayHitSound();
        float volume;
        // Unlike the Volume helper, the result of GetFloat isn't asserted here; only the value is
        // checked.
        mm._SFX.audioMixer.GetFloat("sfx_volume", out volume);
        Assert.Equal(0f, volume);
        Assert.Equal(new[] { "Hit" }, effects.played.ConvertAll(c => c.name));
    }

    // A player's way from the main menu to a race: 1 v 1, first car, track and character, Next.
    static MainMenuManager PickFirstRace(bool adServicesMade)
    {
        // Scene 9 is registered empty, so starting the race lands in an empty scene whose build
        // index the tests check.
        EngineHost.RegisterScene(9, "Loading", () => { });
        MainMenuManager mm = Launch();
        // The first ad check makes the ad services, which have a video a frame later.
        if (adServicesMade) Assert.False(Singleton<AdsManager>.Instance.HasRewardedAd());
        // Eight clicks in order: mode screen, one on one, Next, first car, Next, Next, first
        // character, Next.
        System.Action[] clicks = { () => mm.OnMoveCamera("Mode"), mm.OneOnOne, () => mm.OnMoveCamera("Next"),
            () => mm.OnBringBoxForward(0), () => mm.OnMoveCamera("Next"), () => mm.OnMoveCamera("Next"),
            () => mm.OnSelectCharacter(0), () => mm.OnMoveCamera("Next") };
        foreach (System.Action click in clicks)
        {
            click();
            // Two seconds after each click let the camera move finish before the next one.
            EngineHost.Run(2f);
        }
        return mm;
    }

    static MainMenuManager ToTurboOffer()
    {
        MainMenuManager mm = PickFirstRace(true);
        // The turbo offer must be open and the game still on build index 1, so the last Next
        // stopped on the offer instead of starting the race.
        Assert.True(mm.videoRewardTurbo.activeSelf);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        return mm;
    }

    [Fact]
    public void RewardedVideo_Watched_GivesTurboAndStartsRace()
    {
        MainMenuManager mm = ToTurboOffer();
        // The ads service must have been initialised with the game id from the project's settings.
        Assert.Equal("YOUR_UNITY_ADS_GAME_ID", Advertisement.InitializedGameId);
        Assert.Null(GameObject.Find("VideoReward"));
        Assert.NotNull(GameObject.Find("FreeCoinsVideoButton"));

        // No frames are stepped after this call, so the ad's result has to be handled within it
        // for the assertions below to hold.
        mm.ShowRewardedVideo();

        Assert.Equal(1, RewardedVideoAd.ShownCount);
        Assert.Equal(1, (int)Singleton<GlobalManager>.Instance.GetTurbo());
        Assert.Equal(9, SceneManager.GetActiveScene().buildIndex);
        // A video is still available after one has been watched.
        Assert.True(RewardedVideoAd.IsAvailable);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData(RewardedVideoResult.Failed)]
    [InlineData(RewardedVideoResult.Skipped)]
    public void RewardedVideo_NotCompleted_NoTurboButRaceStarts(RewardedVideoResult result)
    {
        MainMenuManager mm = ToTurboOffer();
        // Sets the outcome of the next shown video; failed and skipped both give no turbo but
        // still load scene 9.
        RewardedVideoAd.NextResult = result;

        mm.ShowRewardedVideo();

        Assert.Equal(1, RewardedVideoAd.ShownCount);
        Assert.Equal(0, (int)Singleton<GlobalManager>.Instance.GetTurbo());
        Assert.Equal(9, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void RewardedVideo_NoneReady_RaceStartsWithoutOffer()
    {
        // No ad check is made, so no video is ready and the last Next starts the race at once.
        PickFirstRace(false);

        Assert.Equal(0, RewardedVideoAd.ShownCount);
        Assert.Equal(0, (int)Singleton<GlobalManager>.Instance.GetTurbo());
        Assert.Equal(9, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void RatePrompt_OnSecondLaunch_RateNowOpensStoreOnce()
    {
        Launch();
        Assert.Null(GameObject.Find("RateCanvas"));

        Relaunch();
        Assert.NotNull(GameObject.Find("RateCanvas"));
        Assert.True(Singleton<GlobalManager>.Instance.isRateAppOpen);

        Object.FindObjectOfType<RateApp>().RateAppClicked();
        // Rate now opens the store page built from the application ID, and only that one URL.
        Assert.Equal(new[] { "market://details?id=" + Singleton<GlobalManager>.Instance.ApplicationID }, EngineHost.OpenedUrls);
        Assert.Null(GameObject.Find("RateCanvas"));
        Assert.False(Singleton<GlobalManager>.Instance.isRateAppOpen);

        Relaunch();
        Assert.Null(GameObject.Find("RateCanvas"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void RatePrompt_UnansweredComesBack_LaterPutsItOff()
    {
        Launch();
        Relaunch();
        Assert.NotNull(GameObject.Find("RateCanvas"));

        Relaunch();
        Assert.NotNull(GameObject.Find("RateCanvas"));
        // Later closes the prompt and keeps it away on the next launch, and nothing is opened.
        Object.FindObjectOfType<RateApp>().LaterClicked();
        Assert.Null(GameObject.Find("RateCanvas"));

        Relaunch();
        Assert.Null(GameObject.Find("RateCanvas"));
        Assert.Empty(EngineHost.OpenedUrls);
    }

    [Fact]
    public void RatePrompt_DueAgainOnTenthLaunch()
    {
        // With the saved count at 9 before launching, this launch is the tenth, and the prompt
        // must show again.
        ObscuredPrefs.SetInt("RateAppCount", 9);

        Launch();

        Assert.NotNull(GameObject.Find("RateCanvas"));
    }

    [Fact]
    public void TermsOfUse_ShownOnFirstLaunchOnly()
    {
        Launch();
        Assert.NotNull(GameObject.Find("TermsOfUseScreen"));

        Relaunch();
        Assert.Null(GameObject.Find("TermsOfUseScreen"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void Reminder_ScheduledSevenDaysAhead_ReplacedOnNextLaunch()
    {
        Launch();
        // Exactly one reminder is scheduled on launch, with id 1 and a delay of 7 * 24 * 3600 =
        // 604800 seconds.
        LocalNotification.Scheduled reminder = Assert.Single(LocalNotification.ScheduledNotifications);
        Assert.Equal(1, reminder.id);
        Assert.Equal(7 * 24 * 3600L, reminder.delay);
        Assert.Empty(LocalNotification.CancelledNotifications);

        Relaunch();
        // The next launch cancels reminder 1 and schedules a new one with the same id, so only one
        // reminder stays pending.
        Assert.Equal(new[] { 1 }, LocalNotification.CancelledNotifications);
        Assert.Equal(1, Assert.Single(LocalNotification.ScheduledNotifications).id);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void PushChannel_MadeFromLanguageAfter15s_KeptNextLaunch()
    {
        Launch();
        Assert.Equal("YOUR_PARSE_APPLICATION_ID", ParseClient.CurrentConfiguration.ApplicationId);
        // No channel exists right after launch; it is made only after more engine time has run.
        Assert.Null(ParseInstallation.CurrentInstallation.Channels);

        EngineHost.Run(3f);
        // The channel name joins "global_" with the language, which is "Unknown" under the host.
        Assert.Equal(new[] { "global_Unknown" }, ParseInstallation.CurrentInstallation.Channels);
        // Delivers a push payload; the final empty exceptions check shows it is handled without
        // throwing.
        ParsePush.Deliver(new Dictionary<string, object> { { "objectId", "news1" } });

        Relaunch();
        EngineHost.Run(3f);
        Assert.Contains("Channels: global_Unknown", EngineHost.Log);
        // The second launch logs the saved channel and logs no creation of a new one.
        Assert.DoesNotContain(EngineHost.Log, line => line.StartsWith("Creating new channel"));
        Assert.Empty(EngineHost.Exceptions);
    }

    // Serves the promo JSON and a 1x1 PNG icon on 127.0.0.1.
    sealed class PromoServer : System.IDisposable
    {
        static readonly byte[] png = System.Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
        readonly HttpListener listener = new HttpListener();
        public readonly string Root;
        public int JsonRequests;

        public PromoServer()
        {
            // Binding port 0 lets the OS pick a free loopback port; the probe is stopped so the
            // HTTP listener can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Root);
            listener.Start();
            // Requests are served on a thread-pool task for the whole lifetime of the server.
            Task.Run(Serve);
        }

        async Task Serve()
        {
            // The icon URL points back at this server, so the game fetches the PNG below.
            string json = "{\"game\":\"Other Game\",\"icon\":\"" + Root + "icon.png\",\"url\":\"" + OtherGameStore + "\"}";
            while (true)
            {
                HttpListenerContext c;
                // GetContextAsync throws once Dispose closes the listener; catching that ends the
                // loop.
                try { c = await listener.GetContextAsync(); } catch { return; }
                string path = c.Request.Url.AbsolutePath;
                // Interlocked is used because the counter is written on the server task and read
                // by the test thread.
                if (path == "/promo.json") Interlocked.Increment(ref JsonRequests);
                // Any other path, such as missing.json, gets an empty body and therefore a 404.
                byte[] body = path == "/promo.json" ? Encoding.UTF8.GetBytes(json) : path == "/icon.png" ? png : new byte[0];
                c.Response.StatusCode = body.Length > 0 ? 200 : 404;
                c.Response.OutputStream.Write(body, 0, body.Length);
                c.Response.Close();
            }
        }

        public void Dispose() { listener.Close(); }
    }

    [Fact]
    public void CrossPromotion_IconOnMainMenu_ClickOpensStore()
    {
        using (PromoServer server = new PromoServer())
        {
            Launch(server.Root + "promo.json");
            CrossPromotionHandler promo = Object.FindObjectOfType<CrossPromotionHandler>();

            Assert.True(promo.CanvasObject.activeInHierarchy);
            // A sprite width of 1 shows the downloaded 1x1 PNG became the icon.
            Assert.Equal(1f, promo.img.sprite.rect.width);
            promo.PromoPressed();
            Assert.Equal(new[] { OtherGameStore }, EngineHost.OpenedUrls);
            // The click is also reported as an analytics event.
            Assert.Contains(FlurryHandler.Instance.service.LoggedEvents, e => e.EndsWith("Promotional Icon Clicked"));

            MainMenuManager.instance.OnMoveCamera("Mode");
            Assert.True(EngineHost.RunUntil(() => MainMenuManager.instance.currentSection == MainMenuManager.sections.modeSelection, 10f));
            // One more frame after the mode section is reached, before checking that the promo
            // canvas is hidden.
            EngineHost.Step();
            Assert.False(promo.CanvasObject.activeInHierarchy);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void CrossPromotion_SavedPromoReusedNextLaunch()
    {
        using (PromoServer server = new PromoServer())
        {
            Launch(server.Root + "promo.json");
            Relaunch(server.Root + "promo.json");

            // One JSON request across two launches means the second launch showed the promo it had
            // saved.
            Assert.Equal(1, server.JsonRequests);
            Assert.True(Object.FindObjectOfType<CrossPromotionHandler>().CanvasObject.activeInHierarchy);
        }
    }

    [Fact]
    public void CrossPromotion_DownloadFails_NothingShownOrOpened()
    {
        using (PromoServer server = new PromoServer())
        {
            Launch(server.Root + "missing.json");
            CrossPromotionHandler promo = Object.FindObjectOfType<CrossPromotionHandler>();

            // The 404 is logged, the canvas stays hidden, and pressing the promo opens nothing.
            Assert.Contains("Could not load JSON", EngineHost.Log);
            Assert.False(promo.CanvasObject.activeInHierarchy);
            promo.PromoPressed();
            Assert.Empty(EngineHost.OpenedUrls);
        }
    }

    // A camera at the origin looking along +z and a menu piece straight ahead, under the screen's centre.
    static GameObject ClickScene(string tag, bool tournamentOptionsOpen)
    {
        GameObject piece = null;
        EngineHost.RegisterScene(0, "Menu", () =>
        {
            GameObject cam = new GameObject("Main Camera");
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            GameObject options = new GameObject("TournamentOptions");
            options.SetActive(tournamentOptionsOpen);
            // The options object's active state decides which tags react to a click.
            cam.AddComponent<RayCastAnimateMenu>().tournamentOptions = options;
            piece = new GameObject("Piece");
            piece.tag = tag;
            // Five units along +z puts the collider in front of the camera and under the centre of
            // the screen.
            piece.transform.position = new Vector3(0, 0, 5);
            piece.AddComponent<BoxCollider>();
            piece.AddComponent<Animator>();
            piece.AddComponent<Animation>();
            piece.AddComponent<IconAnimationManager>();
            Rigidbody body = piece.AddComponent<Rigidbody>();
            body.useGravity = false;
            // Kinematic and without gravity, the piece stays still until a click changes that.
            body.isKinematic = true;
        });
        EngineHost.LoadFirstScene(0);
        EngineHost.Step();
        return piece;
    }

    static void Click()
    {
        // 960, 540 is the centre of a 1920 by 1080 screen. The button is held for one frame and
        // released on the next.
        EngineHost.SetMousePosition(new Vector3(960, 540, 0));
        EngineHost.SetMouseButton(0, true);
        EngineHost.Step();
        EngineHost.SetMouseButton(0, false);
        EngineHost.Step();
    }

    [Fact]
    public void MenuClick_GameModeIcon_TriggersClickedAndPlaysAnimation()
    {
        GameObject icon = ClickScene("GameModeIcons", false);

        Click();
        // The Animator records its triggers; one click sets "Clicked" once.
        Assert.Equal(new[] { "Clicked" }, icon.GetComponent<Animator>().triggers);

        icon.GetComponent<IconAnimationManager>().PlayAnimation();
        Assert.Equal(1, icon.GetComponent<Animation>().playCount);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData("GameModeIcons", 0)]
    [InlineData("AnimatedMenu", 1)]
    public void MenuClick_WhileTournamentOptionsOpen_OnlyAnimatedMenuReacts(string tag, int triggers)
    {
        GameObject piece = ClickScene(tag, true);

        Click();

        // With tournament options open, a game mode icon gets no trigger and an animated menu
        // piece gets one.
        Assert.Equal(triggers, piece.GetComponent<Animator>().triggers.Count);
    }

    [Fact]
    public void MenuClick_ComicsPiece_TiltsAndDropsOnFirstClickOnly()
    {
        GameObject piece = ClickScene("ComicsMenu", false);

        Click();
        Assert.True(piece.GetComponent<Rigidbody>().useGravity);
        // The first click turns on gravity and tilts the piece to between about 20 and 29 degrees
        // on z.
        Assert.InRange(piece.transform.eulerAngles.z, 19.99f, 29.01f);

        piece.transform.rotation = Quaternion.Euler(0, 0, 45);
        Click();
        // After the piece is set to 45 degrees, a second click leaves it at 45 to two decimals, so
        // the tilt is applied only once.
        Assert.Equal(45f, piece.transform.eulerAngles.z, 2);
    }

    [Fact]
    public void MenuClick_SecondComicsPiece_ReleasedFromKinematic()
    {
        GameObject piece = ClickScene("ComicsMenu2", false);

        Click();

        Rigidbody body = piece.GetComponent<Rigidbody>();
        Assert.False(body.isKinematic);
        Assert.True(body.useGravity);
        // This piece is released from kinematic, falls under gravity and is set to 32 degrees on
        // z.
        Assert.Equal(32f, piece.transform.eulerAngles.z, 2);
    }

    [Fact]
    public void Touch_DragLogsOffsetFromStart_UntilDisabled()
    {
        GameObject listener = null;
        EngineHost.RegisterScene(0, "Menu", () =>
        {
            new GameObject("EasyTouch").AddComponent<HedgehogTeam.EasyTouch.EasyTouch>();
            listener = new GameObject("Touch");
            listener.AddComponent<MyFirstTouch>();
        });
        EngineHost.LoadFirstScene(0);
        EngineHost.SetMousePosition(new Vector3(100, 100, 0));
        EngineHost.SetMouseButton(0, true);
        EngineHost.Step();
        EngineHost.SetMousePosition(new Vector3(130, 120, 0));
        EngineHost.Step();
        EngineHost.SetMousePosition(new Vector3(160, 140, 0));
        EngineHost.Step();
        // Offsets are measured from the press point (100, 100): (130, 120) gives (30, 20) and
        // (160, 140) gives (60, 40). Frame-to-frame deltas would log (30, 20) twice instead.
        Assert.Equal(new[] { "delta position : (30.0, 20.0)", "delta position : (60.0, 40.0)" }, EngineHost.Log.FindAll(l => l.StartsWith("delta")));

        listener.SetActive(false);
        EngineHost.SetMousePosition(new Vector3(200, 140, 0));
        EngineHost.Step();
        // After the listener is deactivated, a further move logs nothing, so the count stays at 2.
        Assert.Equal(2, EngineHost.Log.FindAll(l => l.StartsWith("delta")).Count);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void DebugButton_Click_Logs()
    {
        // global:: selects the top-level type named Test.
        new GameObject("Button").AddComponent<global::Test>().Click();

        // The log must hold only this one line.
        Assert.Equal(new[] { "Ciao" }, EngineHost.Log);
    }
}
