/*
 * Tests the startup path from the intro scene to the main menu. StartIntro registers the intro and
 * main menu scenes, loads scene 0 and returns the screen fader. The tests then run the engine host
 * and watch which legal screens are found, the fader's alpha and which scene is loaded. The menu
 * counts as up once a MainMenuManager exists and no LoadMainMenu is left.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StartupTests : EngineTest
{
    /// <summary>
    /// This is the order in which the screens are expected to appear during the intro, ending with
    /// the loading screen.
    /// </summary>
    static readonly string[] screens = { "LegalsScreenCN", "LegalsScreenBrateTia", "LegalsScreenGumball", "LoadingScreen" };

    // Scene 0 loaded as the engine starts the game, its cross promotion pointed at a closed local port.
    static ScreenFader StartIntro()
    {
        Scenes.RegisterIntro();
        Scenes.RegisterMainMenu();
        EngineHost.LoadFirstScene(0);
        Object.FindObjectOfType<CrossPromotionHandler>().url = "http://127.0.0.1:9/promo.json";
        return GameObject.Find("ScreenFader").GetComponent<ScreenFader>();
    }

    [Fact]
    public void Startup_LegalScreensFadeInTurnThenMainMenuLoads()
    {
        ScreenFader fader = StartIntro();
        List<string> shown = new List<string>();
        List<float> times = new List<float>();
        bool up = EngineHost.RunUntil(() =>
        {
            foreach (string s in screens)
                if (GameObject.Find(s) != null && (shown.Count == 0 || shown[shown.Count - 1] != s)) { shown.Add(s); times.Add(Time.time); }
            return MainMenuManager.instance != null && Object.FindObjectOfType<LoadMainMenu>() == null;
        }, 30f);
        EngineHost.Run(1f);

        Assert.True(up);
        Assert.Equal(screens, shown);
        // each legal screen: 0.5 s fade in, 3 s on show, 0.5 s fade out
        for (int i = 1; i < times.Count; i++) Assert.InRange(times[i] - times[i - 1], 3.95f, 4.1f);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(0f, fader.GetAlpha());
        Assert.Equal(0f, fader.GetComponent<Image>().color.a);
        // The free build reports no premium, and its application ID and a 20-hour tournament
        // cooldown are in place once the menu is up.
        Assert.False((bool)Singleton<GlobalManager>.Instance.GetIsPremium());
        Assert.Equal("com.bratetia.gumballracing.free", Singleton<GlobalManager>.Instance.ApplicationID);
        Assert.Equal(System.TimeSpan.FromHours(20), Singleton<GameplayManager>.Instance.TournamentTimeSpan);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void Startup_IntroSceneStaysOpenUntilTheFaderCoversTheSwap()
    {
        ScreenFader fader = StartIntro();
        float alphaAtSwap = -1f;
        bool up = EngineHost.RunUntil(() =>
        {
            // PreloadSettings disappearing marks the scene swap, and the fader must already be
            // fully opaque at that moment so the swap is hidden.
            if (alphaAtSwap < 0f && GameObject.Find("PreloadSettings") == null) alphaAtSwap = fader.GetAlpha();
            return MainMenuManager.instance != null && Object.FindObjectOfType<LoadMainMenu>() == null;
        }, 30f);

        Assert.True(up);
        Assert.Equal(1f, alphaAtSwap);
        // Only one scene remains loaded, so the intro was unloaded rather than kept beside the
        // menu.
        Assert.Equal(1, SceneManager.sceneCount);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void Startup_FirstScreenFadesInFromBlackAtFadeSpeed()
    {
        ScreenFader fader = StartIntro();
        EngineHost.Run(0.2f);
        // Alpha starts at 1 and falls by 2 a second: 1 − 2 × 0.2 gives 0.6 after 0.2 s, and it
        // reaches 0 by 0.5 s.
        Assert.InRange(fader.GetAlpha(), 0.59f, 0.61f);
        EngineHost.Run(0.3f);
        Assert.Equal(0f, fader.GetAlpha());
        Assert.True(GameObject.Find("LegalsScreenCN").activeSelf);
    }

    [Fact]
    public void Startup_FreeAppCannotSwitchPremiumBackOn()
    {
        StartIntro();
        // The free app ignores this call, and car 1, track 1 and character 3 stay locked.
        Singleton<GlobalManager>.Instance.SetIsPremium(true);
        Assert.False((bool)Singleton<GlobalManager>.Instance.GetIsPremium());
        Assert.False(Singleton<GlobalManager>.Instance.GetIsCarAvailable(1));
        Assert.False(Singleton<GlobalManager>.Instance.GetIsTrackAvailable(1));
        Assert.False(Singleton<GlobalManager>.Instance.GetIsCharacterAvailable(3));
    }
}
