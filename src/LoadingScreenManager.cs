//  Handles the async loading of levels

using UnityEngine;

/// <summary>
/// Loading screen controller. The static instance always points to the most recently woken copy.
/// </summary>
public class LoadingScreenManager : MonoBehaviour {
    // Reference to this script
    public static LoadingScreenManager instance;

    // Continue button to go to next scene
    public GameObject continueGO;

    // Top level game object
    public GameObject mainPanelGO;

    // Array of all the different tips for the loading screen
    public GameObject[] Tips;

    // Arrau of all the different background images for the loading screen
    public GameObject[] Backgrounds;

    // Looping loading sound
    public AudioSource LoadingSorce;

    /// <summary>
    /// Sets the instance to this script and the volumes of the sound sorce
    /// </summary>
    void Awake()
    {
        instance = this;
        // The volume is read once in Awake, so later music volume changes do not reach it.
        LoadingSorce.volume = GlobalManager.MusicVolume;
    }

    /// <summary>
    /// Starts the loading process and shows a random background
    /// </summary>
    void Start()
    {
        // Starts loading the scene held in GlobalManager.sceneToBeLoaded.
        Singleton<GameplayManager>.Instance.AsyncLoad(Singleton<GlobalManager>.Instance.sceneToBeLoaded);
	    RandomizeBackground();
    }

    /// <summary>
    /// Geta a random background image to be displayed
    /// </summary>
    void RandomizeBackground()
    {
        // The int Random.Range excludes the upper bound, so every background can be picked. An
        // empty array throws here.
        int index = Random.Range(0, Backgrounds.Length);
        Backgrounds[index].SetActive(true);
    }

    /// <summary>
    /// Geta a random lodaing tip to be displayed
    /// </summary>
    void RandomizeTips()
    {
        int index = Random.Range(0, Tips.Length);
        Tips[index].SetActive(true);
    }
}
