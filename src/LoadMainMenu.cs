/*
 * Runs the boot sequence as a state machine that Update advances once per frame. Each screen fades
 * in, stays for legalsScreenDuration seconds of real time, then fades out. A fade phase ends only
 * when ScreenFader.GetAlpha reaches exactly 0 after a fade-in or exactly 1 after a fade-out, and
 * screens are switched at the 1 point. After the last legal screen, the main menu scene loads
 * additively and the intro scene is unloaded. The object then removes itself; it survives the
 * unload because Start marks it DontDestroyOnLoad.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The intro sequence plays the CN, BrateTia and Gumball legal screens, then the loading screen,
/// then the main menu. The object destroys itself at the end.
/// </summary>
public class LoadMainMenu : MonoBehaviour
{
    private GameObject legalsScreenBrateTia;
    private GameObject legalsScreenCN;
    private GameObject legalsScreenGumball;
    private GameObject loadingScreen;
    private ScreenFader screenFader;

    private enum LoadingPhase
    {
        FadingInBrateTiaScreen,
        BrateTiaScreen,
        FadingOutBrateTiaScreen,
        FadingInGumballScreen,
        GumballScreen,
        FadingOutGumballScreen,
        FadingInCNScreen,
        CNScreen,
        FadingOutCNScreen,
        FadingInLoadingScreen,
        LoadingScreen,
        FadingOutLoadingScreen,
        FadingInMainMenu
    }

	private LoadingPhase loadingPhase;

    /// <summary>
    /// Seconds each legal screen stays up once its fade-in completes, measured in real time.
    /// </summary>
    public float legalsScreenDuration = 3f;
    /// <summary>
    /// Absolute realtimeSinceStartup deadline; if a fade-in ends at 10 s with the default of 3, the
    /// fade-out starts on the first frame at or after 13 s.
    /// </summary>
    private float legalsScreenEndTime;

    void Start()
    {
        // Needed because scene 0, which holds this object, is unloaded in FadingOutLoadingScreen;
        // without it the sequence would end there.
        DontDestroyOnLoad(transform.gameObject);

        legalsScreenBrateTia = transform.Find("LegalsScreenBrateTia").gameObject;
        legalsScreenCN = transform.Find("LegalsScreenCN").gameObject;
        loadingScreen = transform.Find("LoadingScreen").gameObject;
        legalsScreenGumball = transform.Find("LegalsScreenGumball").gameObject;

        // Looked up once by name; every phase in Update reads or drives it.
        screenFader = GameObject.Find("ScreenFader").GetComponent<ScreenFader>();

        legalsScreenBrateTia.SetActive(false);
        legalsScreenCN.SetActive(true);
        loadingScreen.SetActive(false);

        // The first phase, FadingInCNScreen, waits for the fade-in started here to bring alpha to
        // 0 before the CN timer starts.
        screenFader.FadeOut(true);
        screenFader.FadeIn(false);

        // The enum order is not the play order. The sequence starts at the CN screen, then goes to
        // BrateTia and Gumball.
        loadingPhase = LoadingPhase.FadingInCNScreen;
    }

    void Update()
    {
        switch (loadingPhase)
        {
            case LoadingPhase.FadingInBrateTiaScreen:
                // Exact float comparison: the phase advances only when the fader reports precisely
                // 0, so the fader has to settle on that value.
                if (screenFader.GetAlpha() == 0f)
                {
                    legalsScreenEndTime = Time.realtimeSinceStartup + legalsScreenDuration;
                    loadingPhase = LoadingPhase.BrateTiaScreen;
                }
                break;

            case LoadingPhase.BrateTiaScreen:
                // realtimeSinceStartup ignores Time.timeScale, so the screen time holds even while
                // time is scaled or paused.
                if (Time.realtimeSinceStartup >= legalsScreenEndTime)
                {
                    screenFader.FadeOut(false);
                    loadingPhase = LoadingPhase.FadingOutBrateTiaScreen;
                }
                break;

            case LoadingPhase.FadingOutBrateTiaScreen:
                if (screenFader.GetAlpha() == 1f)
                {
                    legalsScreenBrateTia.SetActive(false);
                    screenFader.FadeIn(false);
                    loadingPhase = LoadingPhase.FadingInGumballScreen;
                    legalsScreenBrateTia.SetActive(false);
                    legalsScreenGumball.SetActive(true);
                }
                break;

            case LoadingPhase.FadingInGumballScreen:
                if (screenFader.GetAlpha() == 0f)
                {
                    legalsScreenEndTime = Time.realtimeSinceStartup + legalsScreenDuration;
                    loadingPhase = LoadingPhase.GumballScreen;
                }
                break;

            case LoadingPhase.GumballScreen:
                if (Time.realtimeSinceStartup >= legalsScreenEndTime)
                {
                    screenFader.FadeOut(false);
                    loadingPhase = LoadingPhase.FadingOutGumballScreen;
                }
                break;

            case LoadingPhase.FadingOutGumballScreen:
                if (screenFader.GetAlpha() == 1f)
                {
                    legalsScreenBrateTia.SetActive(false);
                    loadingScreen.SetActive(true);
                    screenFader.FadeIn(false);
                    loadingPhase = LoadingPhase.FadingInLoadingScreen;
                    legalsScreenBrateTia.SetActive(false);
                    legalsScreenGumball.SetActive(false);
                }
                break;

            case LoadingPhase.FadingInCNScreen:
                if (screenFader.GetAlpha() == 0f)
                {
                    legalsScreenEndTime = Time.realtimeSinceStartup + legalsScreenDuration;
                    loadingPhase = LoadingPhase.CNScreen;
                }
                break;

            case LoadingPhase.CNScreen:
                if (Time.realtimeSinceStartup >= legalsScreenEndTime)
                {
                    screenFader.FadeOut(false);
                    loadingPhase = LoadingPhase.FadingOutCNScreen;
                }
                break;

            case LoadingPhase.FadingOutCNScreen:
                if (screenFader.GetAlpha() == 1f)
                {
                    // While the screen is fully covered, the CN screen is swapped for BrateTia
                    // before fading back in.
                    legalsScreenBrateTia.SetActive(true);
                    legalsScreenCN.SetActive(false);
                    loadingScreen.SetActive(false);
                    screenFader.FadeIn(false);
                    loadingPhase = LoadingPhase.FadingInBrateTiaScreen;
                }
                break;

            case LoadingPhase.FadingInLoadingScreen:
                if (screenFader.GetAlpha() == 0f) {
					// Additive, so the intro scene and its loading screen stay visible while the
					// menu loads in the background.
					SceneManager.LoadSceneAsync(1, LoadSceneMode.Additive);	// index 1 = MainMenu
					loadingPhase = LoadingPhase.LoadingScreen;
				}
                break;

            case LoadingPhase.LoadingScreen:
                // Polled every frame until the menu scene reports isLoaded.
                if (IsLevelLoaded(1)) {
					screenFader.FadeOut(false);
					loadingPhase = LoadingPhase.FadingOutLoadingScreen;
				}
                break;

            case LoadingPhase.FadingOutLoadingScreen:
                if (screenFader.GetAlpha() == 1f) {
					// The intro scene is unloaded only after the screen is covered, leaving the
					// menu scene in place.
					SceneManager.UnloadScene(0);	// Unload the intro scene
					screenFader.FadeIn(false);
					loadingPhase = LoadingPhase.FadingInMainMenu;
				}
                break;

            case LoadingPhase.FadingInMainMenu:
                // Runs on the frame after the last fade-in starts; this phase does not wait for
                // the fade to finish.
                Destroy(gameObject);
                break;
        }
    }

    /// <summary>
    /// Scans only the scenes currently in SceneManager's list. It returns false both before the
    /// async load adds the scene and while the scene is listed but not yet loaded, and true for the
    /// first loaded match.
    /// </summary>
    bool IsLevelLoaded(int buildIndex) {
		for (int i = 0; i < SceneManager.sceneCount; i++) {
			Scene scene = SceneManager.GetSceneAt(i);
			if (scene.buildIndex == buildIndex) {
				// Found scene in build index, check that it's loaded
				if (scene.isLoaded) {
					return true;
				}
			}
		}
		return false;
	}
}
