/*
 * Builds the intro and main menu scenes from code. Each scene builder is handed to EngineHost with
 * its build index and name. The builders create plain GameObjects through the Make, Add, Point and
 * LookAt helpers, then wire the components together by assigning their public fields, or through
 * EngineHost.SetField for fields set by name. Objects and children are made in a fixed order, and
 * many start inactive. Objects that are read by child position, or that are shown only when their
 * section opens, depend on that order and on those flags.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// The two scenes the start needs, built as the Unity editor would have saved them: the intro
/// (build index 0) and the main menu (build index 1). Only the objects and inspector fields that
/// their scripts read are made. The tests use the same builders.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Program calls this before it loads build index 0, so the name "Intro" and BuildIntro are
    /// already bound to index 0 when the first load happens.
    /// </summary>
    public static void RegisterIntro()
    {
        EngineHost.RegisterScene(0, "Intro", BuildIntro);
    }

    public static void RegisterMainMenu()
    {
        EngineHost.RegisterScene(1, "MainMenu", BuildMainMenu);
    }

    // Scene 0: the settings, the legal screens and the fader, and the start-up services that
    // outlive the intro (rate prompt, cross promotion, notifications).
    static void BuildIntro()
    {
        // Inspector defaults: the free app.
        Make("PreloadSettings").AddComponent<PreloadSettings>();

        // GameplayManager (made by PreloadSettings.Awake) takes the character icons from here.
        IngameIcons icons = Make("IngameIcons").AddComponent<IngameIcons>();
        // One sprite per character. Each sprite's name comes from casting its index to
        // GameplayManager.ECharacters, so sprite i is named after member i. An index with no named
        // member would give the number as text instead.
        icons.iconSprites = new Sprite[9];
        for (int i = 0; i < icons.iconSprites.Length; i++)
        {
            // Blank 128×128 textures, with the pivot at the bottom-left corner (Vector2.zero).
            icons.iconSprites[i] = Sprite.Create(new Texture2D(128, 128), new Rect(0, 0, 128, 128), Vector2.zero);
            icons.iconSprites[i].name = ((GameplayManager.ECharacters)i).ToString();
        }

        // Starts covered (opaque black).
        GameObject fader = Make("ScreenFader");
        // The Canvas and the black Image are added before ScreenFader, so both already exist when
        // ScreenFader is added and its Awake runs on this active object.
        fader.AddComponent<Canvas>();
        fader.AddComponent<Image>().color = new Color(0, 0, 0, 1);
        fader.AddComponent<ScreenFader>();

        // The four screens below carry the names that Program.introScreens looks for. Only
        // LegalsScreenCN starts active. GameObject.Find skips inactive objects, so Program's log
        // lists just the screens that are switched on at that moment.
        GameObject intro = Make("LoadMainMenu");
        intro.AddComponent<LoadMainMenu>();
        Make("LegalsScreenCN", intro.transform);
        Make("LegalsScreenBrateTia", intro.transform, false);
        Make("LegalsScreenGumball", intro.transform, false);
        Make("LoadingScreen", intro.transform, false);

        // Kept alive, so it sees the main menu load (OnLevelWasLoaded(1)) after counting the launch.
        GameObject rate = Make("RateApp");
        // RateApp and the two service objects below each get the DontDestroyOnLoad component
        // before their main script is added.
        rate.AddComponent<DontDestroyOnLoad>();
        RateApp rateApp = rate.AddComponent<RateApp>();
        // RateCanvas is set by name through EngineHost.SetField, not by a field assignment. The
        // canvas is a root object that starts inactive.
        EngineHost.SetField(rateApp, "RateCanvas", Make("RateCanvas", null, false));

        GameObject promo = Make("CrossPromotion");
        promo.AddComponent<DontDestroyOnLoad>();
        CrossPromotionHandler promoHandler = promo.AddComponent<CrossPromotionHandler>();
        // PromoCanvas is an active child of the CrossPromotion object, and the promo icon Image
        // sits under it.
        promoHandler.CanvasObject = Make("PromoCanvas", promo.transform);
        promoHandler.img = Add<Image>("PromoIcon", promoHandler.CanvasObject.transform);
        // The promotion server is not part of this project: the start asks this machine instead.
        promoHandler.url = "http://127.0.0.1:8787/promo.json";

        // Both notification scripts share one object, which is kept alive through scene loads like
        // RateApp.
        GameObject notifications = Make("Notifications");
        notifications.AddComponent<DontDestroyOnLoad>();
        notifications.AddComponent<PushNotificationScript>();
        notifications.AddComponent<RemotePushNotifications>();
    }

    // Scene 1: the 3D main menu. The camera helper flies between one point per section.
    static void BuildMainMenu()
    {
        // Each point is a root object at a fixed world position. The four selection points sit 10
        // units apart along x, and the credits point faces the main menu point across z.
        Transform mainMenuPoint = Point("MainMenuCameraPoint", new Vector3(0, 2, -10));
        Transform creditsPoint = Point("CreditsCameraPoint", new Vector3(0, 2, 10));
        Transform settingsPoint = Point("SettingsCameraPoint", new Vector3(-10, 2, -10));
        Transform modePoint = Point("ModeSelectionCameraPoint", new Vector3(10, 2, -10));
        Transform carPoint = Point("CarSelectionCameraPoint", new Vector3(20, 2, -10));
        Transform trackPoint = Point("TrackSelectionCameraPoint", new Vector3(30, 2, -10));
        Transform characterPoint = Point("CharacterSelectionCameraPoint", new Vector3(40, 2, -10));

        // The helper starts at the main menu point. The camera is a child at local zero, so the
        // camera starts at (0, 2, -10).
        GameObject cameraHelper = Make("CameraHelper");
        cameraHelper.transform.position = mainMenuPoint.position;
        GameObject cameraObject = Make("Main Camera", cameraHelper.transform);
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>();
        // Each section's look-at point lies 10 units along +z from its camera point. For example,
        // main menu (0, 2, -10) looks at (0, 2, 0), and credits (0, 2, 10) looks at (0, 2, 20).
        CameraMenuEffect sway = cameraObject.AddComponent<CameraMenuEffect>();
        sway.xDistance = 0.5f;
        sway.yDistance = 0.2f;
        sway.moveSpeed = 0.5f;
        sway.mainMenuCameraLookAtTransform = LookAt("MainMenuLookAt", mainMenuPoint);
        sway.creditsCameraLookAtTransform = LookAt("CreditsLookAt", creditsPoint);
        sway.settingsCameraLookAtTransform = LookAt("SettingsLookAt", settingsPoint);
        sway.modeSelectionCameraLookAtTransform = LookAt("ModeSelectionLookAt", modePoint);
        sway.carSelectionCameraLookAtTransform = LookAt("CarSelectionLookAt", carPoint);
        sway.trackSelectionCameraLookAtTransform = LookAt("TrackSelectionLookAt", trackPoint);
        sway.characterSelectionCameraLookAtTransform = LookAt("CharacterSelectionLookAt", characterPoint);
        // Kept in a local variable so TournamentOptions can be handed to it further down.
        RayCastAnimateMenu clicks = cameraObject.AddComponent<RayCastAnimateMenu>();

        GameObject menu = Make("MainMenuManager");
        // IAPManager is added to the same object, right after MainMenuManager.
        MainMenuManager mm = menu.AddComponent<MainMenuManager>();
        menu.AddComponent<IAPManager>();
        mm.cameraHelper = cameraHelper;
        mm.mainMenuCameraTransform = mainMenuPoint;
        mm.creditsCameraTransform = creditsPoint;
        mm.settingsCameraTransform = settingsPoint;
        mm.modeSelectionCameraTransform = modePoint;
        mm.carSelectionCameraTransform = carPoint;
        mm.trackSelectionCameraTransform = trackPoint;
        mm.characterSelectionCameraTransform = characterPoint;

        // Navigation buttons: all hidden on the main menu; OnMoveCamera shows what each section needs.
        GameObject canvas = Make("MenuCanvas");
        canvas.AddComponent<Canvas>();
        // Add returns the Image component on an inactive object, so the buttons are reachable
        // through the manager while hidden.
        mm.nextImage = Add<Image>("Next", canvas.transform, false);
        mm.backImage = Add<Image>("Back", canvas.transform, false);
        mm.toMainMenuImage = Add<Image>("ToMainMenu", canvas.transform, false);
        mm.startGame = Add<Image>("StartGame", canvas.transform, false);
        mm.videoRewardTurbo = Make("VideoRewardTurbo", canvas.transform, false);
        mm.zoomOutOfCharacter = Make("ZoomOutOfCharacter", canvas.transform, false);

        mm.buyScreen = Make("BuyScreen", canvas.transform, false);
        // The buy screen starts inactive. Its texts and buttons are active children, so they show
        // once the buy screen is switched on.
        mm.purchasableItemTitle = Add<Text>("ItemTitle", mm.buyScreen.transform).gameObject;
        mm.currentCoins = Add<Text>("CurrentCoins", mm.buyScreen.transform).gameObject;
        mm.carBuyButton = Make("CarBuyButton", mm.buyScreen.transform);
        Add<Text>("Label", mm.carBuyButton.transform);
        mm.characterBuyButton = Make("CharacterBuyButton", mm.buyScreen.transform);
        Add<Text>("Label", mm.characterBuyButton.transform);

        mm.mapLockedInfo = Make("MapLockedInfo", canvas.transform, false);
        // The tournament options start inactive. NewTournament and ContinueTournament are active
        // children, so they show with their parent.
        mm.tounamentOptions = Make("TournamentOptions", canvas.transform, false);
        mm.newTournament = Make("NewTournament", mm.tounamentOptions.transform);
        mm.continueTournament = Make("ContinueTournament", mm.tounamentOptions.transform);
        clicks.tournamentOptions = mm.tounamentOptions;

        // Main menu and mode selection props.
        mm.Larry = Make("Larry");
        mm.Larry.AddComponent<Animator>();
        mm.larryFace = Make("LarryFace", mm.Larry.transform);
        mm.larryFace.AddComponent<Animator>();
        mm.gumballLogoSign = Make("GumballLogoSign");
        mm.tournamentStand = Add<MeshRenderer>("TournamentStand").gameObject;
        GameObject timerPanel = Make("TournamentTimerPanel");
        mm.tournamentTimerText = Add<Text>("TournamentTimer", Make("TimerFrame", timerPanel.transform).transform);

        // The container starts inactive and is set on the manager by name. The icons inside it are
        // active themselves but stay hidden until the container is switched on.
        GameObject modes = Make("GameModeObjects", null, false);
        EngineHost.SetField(mm, "GameModeObjects", modes);
        foreach (string mode in new string[] { "1v1", "Arena", "Elimination", "Normal", "Tournament" })
        {
            GameObject icon = Make("Icon" + mode, modes.transform);
            // Every icon gets the same tag, a BoxCollider for clicks, both animation components
            // and an IconAnimationManager.
            icon.tag = "GameModeIcons";
            icon.AddComponent<BoxCollider>();
            icon.AddComponent<Animator>();
            icon.AddComponent<Animation>();
            icon.AddComponent<IconAnimationManager>();
        }
        // The five highlights start inactive inside the same container.
        mm.highlight1v1 = Make("Highlight1v1", modes.transform, false);
        mm.highlightArena = Make("HighlightArena", modes.transform, false);
        mm.highlightElimination = Make("HighlightElimination", modes.transform, false);
        mm.highlightNormal = Make("HighlightNormal", modes.transform, false);
        mm.highlightTournament = Make("HighlightTournament", modes.transform, false);

        // Car selection: 11 boxes in GameplayManager.ECarTypes order. Child 0 holds the stat bars
        // and their canvas, child "Car" the car with its rigidbody.
        float[,] carStats = {
            { 1.0f, 1.0f, 1.0f }, { 1.1f, 0.9f, 1.2f }, { 1.2f, 1.0f, 0.8f }, { 0.9f, 1.3f, 1.0f },
            { 1.3f, 0.8f, 0.9f }, { 1.0f, 1.2f, 1.1f }, { 0.8f, 1.4f, 0.8f }, { 1.4f, 0.9f, 1.0f },
            { 1.5f, 1.1f, 0.9f }, { 1.1f, 1.1f, 1.3f }, { 0.9f, 1.5f, 0.7f } };
        // The number of rows in carStats sets the size of the car arrays here and of hornSounds
        // further down, so adding a row keeps them in step.
        int cars = carStats.GetLength(0);
        mm.CarBoxes = new GameObject[cars];
        mm.carLocks = new GameObject[cars];
        mm.selectedCarBoxPosition = new Vector3(20.6f, 0.5f, -4);
        mm.selectedCarBoxRotation = new Vector3(0, 20, 0);
        GameObject boxes = Make("CarBoxes");
        for (int i = 0; i < cars; i++)
        {
            GameObject box = Make("CarBox" + i, boxes.transform);
            // The boxes are spaced 1.2 apart and centred on x = 20, the car selection point. For
            // example, i = 0 gives x = 14, i = 5 gives 20 and i = 10 gives 26. CarBoxes sits at
            // the origin, so these local positions are also world positions.
            box.transform.localPosition = new Vector3(20 + (i - 5) * 1.2f, 0, 2);
            CarModifiers mods = box.AddComponent<CarModifiers>();
            // The columns of carStats map in order to top speed, acceleration and turn radius.
            mods.maxSpeedMod = carStats[i, 0];
            mods.maxAccelerationMod = carStats[i, 1];
            mods.turnRadiusMod = carStats[i, 2];
            CarBoxes label = box.AddComponent<CarBoxes>();
            label.carNum = i;
            // Stats is the first child made, so it is child 0 as the comment above requires.
            // Creating any other child before it would change what child 0 is.
            GameObject stats = Make("Stats", box.transform);
            Add<MeshRenderer>("topSpeed", stats.transform);
            Add<MeshRenderer>("acceleration", stats.transform);
            Add<MeshRenderer>("turnRadius", stats.transform);
            label.carName = Add<Text>("CarName", Add<Canvas>("StatsCanvas", stats.transform).transform);
            // The kinematic holder named "Car" is the second child, and it holds a CarModel with
            // its own Rigidbody and MeshRenderer.
            Rigidbody holder = Add<Rigidbody>("Car", box.transform);
            holder.isKinematic = true;
            Add<Rigidbody>("CarModel", holder.transform).gameObject.AddComponent<MeshRenderer>();
            mm.CarBoxes[i] = box;
            // The lock is made last, so it comes after Stats and Car among the box's children.
            mm.carLocks[i] = Make("CarLock", box.transform);
        }
        // A separate root point at (20, 1, -6), between the car boxes and the car camera point.
        mm.zoomedInBoxTransform = Point("ZoomedInBoxPoint", new Vector3(20, 1, -6));

        // Track selection: the screen showing the chosen track, one light per race track.
        MeshRenderer screen = Add<MeshRenderer>("TrackScreen");
        screen.transform.position = new Vector3(30, 2, 0);
        ManageMap map = screen.gameObject.AddComponent<ManageMap>();
        // Eight track textures, named by casting each index to GameplayManager.ETracks.
        map.maps = new Texture[8];
        for (int i = 0; i < map.maps.Length; i++)
        {
            map.maps[i] = new Texture2D(512, 256);
            map.maps[i].name = ((GameplayManager.ETracks)i).ToString();
        }
        map.Static = new Texture[] { new Texture2D(512, 256) };
        map.Static[0].name = "Static";
        // One light fewer than maps: 8 maps give 7 lights.
        map.lights = new GameObject[map.maps.Length - 1];
        for (int i = 0; i < map.lights.Length; i++)
        {
            map.lights[i] = Add<MeshRenderer>("TrackLight" + i, screen.transform).gameObject;
        }
        // Green for a lit track light, dark grey for an unlit one.
        map.onColor = new Color(0, 1, 0, 1);
        map.offColor = new Color(0.2f, 0.2f, 0.2f, 1);
        map.lockGO = Make("TrackLock", screen.transform, false);
        map.lockedMapInfo = mm.mapLockedInfo;
        // ManageMap's nextButton is the same GameObject as the manager's Next image, so both
        // switch one shared button.
        EngineHost.SetField(map, "nextButton", mm.nextImage.gameObject);

        // Character selection: 8 characters (GameplayManager.ECharacters order, Rocky not offered)
        // with their name labels, camera, car box and dialog points.
        float[,] characterStats = {
            { 1.1f, 1.0f, 1.0f }, { 1.0f, 1.1f, 1.0f }, { 0.9f, 1.2f, 1.1f }, { 1.2f, 0.9f, 0.9f },
            { 0.8f, 0.9f, 1.2f }, { 1.0f, 1.0f, 1.2f }, { 1.1f, 1.1f, 0.8f }, { 0.9f, 0.9f, 1.1f } };
        // Eight rows give eight characters. The voice clips further down are still sized for nine.
        int characters = characterStats.GetLength(0);
        // The container starts inactive, so every character and name label is hidden until it is
        // switched on.
        mm.characterContainer = Make("CharacterContainer", null, false);
        mm.Characters = new GameObject[characters];
        mm.CharactersName = new GameObject[characters];
        mm.characterTransforms = new Transform[characters];
        mm.characterCarBoxTransform = new Transform[characters];
        mm.characterDialogTransforms = new Transform[characters];
        mm.characterLocks = new GameObject[characters];
        mm.characterClickLocks = new GameObject[characters];
        mm.challangeSprites = new GameObject[characters];
        mm.clickedSprites = new GameObject[characters];
        for (int i = 0; i < characters; i++)
        {
            string name = ((GameplayManager.ECharacters)i).ToString();
            // The characters are spaced 1.5 apart and centred on x = 40, the character selection
            // point. For example, i = 0 gives 34.75 and i = 7 gives 45.25.
            float x = 40 + (i - 3.5f) * 1.5f;
            GameObject character = Make(name, mm.characterContainer.transform);
            character.transform.localPosition = new Vector3(x, 0, 0);
            CharModifiers mods = character.AddComponent<CharModifiers>();
            mods.maxSpeedMod = characterStats[i, 0];
            mods.maxAccelerationMod = characterStats[i, 1];
            mods.turnRadiusMod = characterStats[i, 2];
            // Model is the first child of each character, followed by ChallengeSprite,
            // ClickedSprite (inactive), Lock and ClickLock.
            GameObject model = Make("Model", character.transform);
            model.AddComponent<MeshRenderer>();
            model.AddComponent<CharacterFadeManager>();
            mm.Characters[i] = character;
            mm.challangeSprites[i] = Make("ChallengeSprite", character.transform);
            mm.clickedSprites[i] = Make("ClickedSprite", character.transform, false);
            mm.characterLocks[i] = Make("Lock", character.transform);
            mm.characterClickLocks[i] = Make("ClickLock", character.transform);

            // The name label is a sibling of the character inside the container, not its child. It
            // sits 2.5 units above the character at the same x.
            GameObject nameLabel = Make(name + "Name", mm.characterContainer.transform);
            nameLabel.transform.localPosition = new Vector3(x, 2.5f, 0);
            nameLabel.AddComponent<Text>().text = name;
            nameLabel.AddComponent<CharacterFadeManager>();
            mm.CharactersName[i] = nameLabel;

            // Per-character points in world space: the camera 3 units in front at z = -3, the car
            // box 0.9 to the right and the dialog 0.9 to the left.
            mm.characterTransforms[i] = Point(name + "CameraPoint", new Vector3(x, 1.5f, -3));
            mm.characterCarBoxTransform[i] = Point(name + "CarBoxPoint", new Vector3(x + 0.9f, 0, -1));
            mm.characterDialogTransforms[i] = Point(name + "DialogPoint", new Vector3(x - 0.9f, 2, -1));
        }

        // Dialog texts, each on its own canvas (the parents are switched on and off).
        DialogManager dialogs = Make("DialogManager").AddComponent<DialogManager>();
        // Each Text is active under its own inactive root canvas, so switching the canvas shows or
        // hides the text.
        dialogs.staticCanvasText = Add<Text>("StaticText", Make("StaticCanvas", null, false).transform);
        dialogs.staticCanvasTextCar = Add<Text>("StaticTextCar", Make("StaticCanvasCar", null, false).transform);
        // The manager keeps the dynamic canvas itself, so it can switch that canvas directly.
        mm.dynamicCanvas = Make("DynamicCanvas", null, false);
        dialogs.dynamicCanvasText = Add<Text>("DynamicText", mm.dynamicCanvas.transform);
        // On an Arabic system the dialogs are laid out right to left.
        foreach (Text dialog in new[] { dialogs.staticCanvasText, dialogs.staticCanvasTextCar, dialogs.dynamicCanvasText })
            dialog.gameObject.AddComponent<LocalizationAlignment>();

        // Sound: one clip per effect, one voice per character and one horn per car.
        SoundManager sound = Make("SoundManager").AddComponent<SoundManager>();
        sound.boostPickupSound = Clip("BoostPickup");
        sound.coinPickupSound = Clip("CoinPickup");
        sound.countDownSound = Clip("CountDown");
        sound.hitSound = Clip("Hit");
        sound.loseFanfare = Clip("LoseFanfare");
        sound.winFanfare = Clip("WinFanfare");
        sound.menuSelectSound = Clip("MenuSelect");
        sound.pointGainSound = Clip("PointGain");
        sound.springSound = Clip("Spring");
        sound.staticSound = Clip("Static");
        sound.typingSound = Clip("Typing");
        sound.whooshSound = Clip("Whoosh");
        // Nine voice slots, each clip named "Voice" followed by the ECharacters member for that
        // index.
        sound.characterSounds = new AudioClip[9];
        for (int i = 0; i < sound.characterSounds.Length; i++)
        {
            sound.characterSounds[i] = Clip("Voice" + (GameplayManager.ECharacters)i);
        }
        // Horns follow the car count from carStats. Each horn name comes from
        // GameplayManager.ECarTypes.
        sound.hornSounds = new AudioClip[cars];
        for (int i = 0; i < cars; i++)
        {
            sound.hornSounds[i] = Clip("Horn" + (GameplayManager.ECarTypes)i);
        }

        // Settings: the mixer groups and the two toggles that show the setting.
        AudioMixer mixer = new AudioMixer();
        mixer.name = "MainMixer";
        // Both groups are given the same mixer.
        mm._MUSIC = new AudioMixerGroup();
        mm._MUSIC.name = "Music";
        mm._MUSIC.audioMixer = mixer;
        mm._SFX = new AudioMixerGroup();
        mm._SFX.name = "SFX";
        mm._SFX.audioMixer = mixer;
        // The MeshRenderer exists before the toggle script is added. Each toggle gets an on
        // material and an off material.
        Gumball_UpdateMaterialByMusic music = Add<MeshRenderer>("MusicButton").gameObject.AddComponent<Gumball_UpdateMaterialByMusic>();
        music._on = Mat("MusicOn");
        music._off = Mat("MusicOff");
        Gumball_UpdateMaterialBySound sfx = Add<MeshRenderer>("SoundButton").gameObject.AddComponent<Gumball_UpdateMaterialBySound>();
        sfx._on = Mat("SoundOn");
        sfx._off = Mat("SoundOff");

        GameObject credits = Make("Credits");
        credits.transform.position = new Vector3(0, 0, 15);
        // The credits object sits at z = 15, between the credits camera point and its look-at
        // point.
        credits.AddComponent<CreditsHandler>();

        TermsOfUse terms = Make("TermsOfUse").AddComponent<TermsOfUse>();
        // The terms screen is an inactive child of the TermsOfUse object.
        terms._termsOfUse = Make("TermsOfUseScreen", terms.transform, false);

        VideoReward videoReward = Make("VideoReward").AddComponent<VideoReward>();
        // The free coins button is an inactive root object that also carries DisableWithThePremum.
        videoReward._videoReward = Make("FreeCoinsVideoButton", null, false);
        videoReward._videoReward.AddComponent<DisableWithThePremum>();
    }

    /// <summary>
    /// A child's local position is reset after parenting, so it sits exactly on its parent. Root
    /// objects stay where a new GameObject starts, at the origin.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent;
            go.transform.localPosition = Vector3.zero;
        }
        // The object is switched off here, before callers add any components. Scripts added to an
        // inactive object have their Awake delayed until the object is activated.
        if (!active)
        {
            go.SetActive(false);
        }
        return go;
    }

    /// <summary>
    /// Every component added this way lives on its own new object, with the given name, parent and
    /// active flag.
    /// </summary>
    static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        return Make(name, parent, active).AddComponent<T>();
    }

    // A camera or placement point: a root object, so its position is exact world space.
    static Transform Point(string name, Vector3 position)
    {
        // No parent is set, so the position assigned next is the world position.
        Transform t = Make(name).transform;
        t.position = position;
        return t;
    }

    // What the camera looks at from a section's point: 10 units ahead of it.
    static Transform LookAt(string name, Transform from)
    {
        return Point(name, from.position + new Vector3(0, 0, 10));
    }

    static AudioClip Clip(string name)
    {
        // 44100 samples at 44100 Hz on one channel make a one-second clip that is not streamed.
        return AudioClip.Create(name, 44100, 1, 44100, false);
    }

    static Material Mat(string name)
    {
        // Each material uses the Standard shader and carries its own name.
        Material m = new Material(Shader.Find("Standard"));
        m.name = name;
        return m;
    }
}
