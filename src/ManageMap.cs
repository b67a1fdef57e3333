/*
 * Drives a track-selection screen where swipes step currentMapIndex through the maps textures,
 * light the matching entry in lights and pass the index to GameplayManager.SetTrack. A swipe first
 * shows the Static[0] texture and plays a static sound. It then sets the lock overlay, the
 * locked-map info and the next button from GlobalManager's availability of the target index. After
 * 0.1 s, SetNextMap or SetPreviousMap swaps the texture and moves the index. readyForNextDrag lets
 * only one swipe act until EndOfDrag is called. In Arena mode, the step forward from index 5 shows
 * maps[7], and the step back from index 7 goes to 5.
 */
using HedgehogTeam.EasyTouch;
using UnityEngine;

public class ManageMap : MonoBehaviour
{
    /// <summary>
    /// Whichever ManageMap runs Awake last becomes the shared instance.
    /// </summary>
    public static ManageMap instance;

    public Texture[] maps;
    public Texture[] Static;
    public GameObject[] lights;
    [SerializeField]
    private GameObject nextButton;

    public Color onColor;
    public Color offColor;

    public GameObject lockGO;

    public int currentMapIndex;

    /// <summary>
    /// Cleared by any left or right swipe on the track screen, even one that moves nothing, and set
    /// again only by Start and EndOfDrag.
    /// </summary>
    private bool readyForNextDrag = false;

    public GameObject lockedMapInfo;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        readyForNextDrag = true;
        lights[0].GetComponent<Renderer>().material.SetColor("_EmissionColor", onColor);
    }

    public void EndOfDrag()
    {
        readyForNextDrag = true;
    }

    public void OnMapChanged(EasyTouch.SwipeDirection direction)
    {
        if (MainMenuManager.instance.currentSection == MainMenuManager.sections.trackSelection && readyForNextDrag == true)
        {
            if (direction == EasyTouch.SwipeDirection.Left)
            {
                readyForNextDrag = false;
                // In any mode, a step forward happens only while currentMapIndex < maps.Length -
                // 2; with 8 maps, the last step forward starts from index 5.
                if ((Singleton<GameplayManager>.Instance.CurrentGameMode == GameplayManager.EGameMode.Arena && currentMapIndex < maps.Length - 2) || currentMapIndex < maps.Length - 2)
                {
                    // The delay lets the static texture show before SetNextMap, called by name,
                    // replaces it; the lock check below already uses the target index.
                    Invoke("SetNextMap", 0.1f);
                    GetComponent<Renderer>().material.SetTexture("_EmissionMap", Static[0]);
                    SoundManager.instance.PlayStaticSound();
                    if (Singleton<GlobalManager>.Instance.GetIsTrackAvailable(currentMapIndex + 1) == true)
                    {
                        lockGO.SetActive(false);
                        GetComponent<Renderer>().material.SetColor("_EmissionColor", Color.white);
                        lockedMapInfo.SetActive(false);
                        nextButton.SetActive(true);
                    }
                    else
                    {
                        lockGO.SetActive(true);
                        GetComponent<Renderer>().material.SetColor("_EmissionColor", Color.grey);
                        lockedMapInfo.SetActive(true);
                        nextButton.SetActive(false);
                    }
                }
            }
            else if (direction == EasyTouch.SwipeDirection.Right)
            {
                readyForNextDrag = false;
                // Index 0 is the floor; a right swipe there only uses up the drag.
                if (currentMapIndex > 0)
                {
                    Invoke("SetPreviousMap", 0.1f);
                    GetComponent<Renderer>().material.SetTexture("_EmissionMap", Static[0]);
                    SoundManager.instance.PlayStaticSound();
                    if (Singleton<GlobalManager>.Instance.GetIsTrackAvailable(currentMapIndex - 1) == true)
                    {
                        lockGO.SetActive(false);
                        GetComponent<Renderer>().material.SetColor("_EmissionColor", Color.white);
                        nextButton.SetActive(true);
                        lockedMapInfo.SetActive(false);
                    }
                    else
                    {
                        lockGO.SetActive(true);
                        GetComponent<Renderer>().material.SetColor("_EmissionColor", Color.grey);
                        lockedMapInfo.SetActive(true);
                        nextButton.SetActive(false);
                    }
                }
            }
        }
    }

    void SetNextMap()
    {
        // The lit light moves from the current index to the next one before the index is
        // incremented.
        lights[(currentMapIndex + 1)].GetComponent<Renderer>().material.SetColor("_EmissionColor", onColor);
        lights[currentMapIndex].GetComponent<Renderer>().material.SetColor("_EmissionColor", offColor);
        int extra = 0;
        // In Arena at index 5, the texture shown is maps[7] (5 + 1 + 1), while the light and
        // SetTrack still use 6.
        if (currentMapIndex == 5 && Singleton<GameplayManager>.Instance.CurrentGameMode == GameplayManager.EGameMode.Arena)
            extra = 1;
        GetComponent<Renderer>().material.SetTexture("_EmissionMap", maps[currentMapIndex + 1 + extra]);

        Singleton<GameplayManager>.Instance.SetTrack(currentMapIndex + 1);

        currentMapIndex++;
        print(currentMapIndex);
    }

    void SetPreviousMap()
    {
        // Arena counterpart of that skip: from index 7 it steps back two, to 5, turning lights[5]
        // on and the lit lights[7] off.
        if (Singleton<GameplayManager>.Instance.CurrentGameMode == GameplayManager.EGameMode.Arena && currentMapIndex == 7)
        {
            lights[(currentMapIndex - 2)].GetComponent<Renderer>().material.SetColor("_EmissionColor", onColor);
            lights[currentMapIndex].GetComponent<Renderer>().material.SetColor("_EmissionColor", offColor);
            GetComponent<Renderer>().material.SetTexture("_EmissionMap", maps[currentMapIndex - 2]);

            Singleton<GameplayManager>.Instance.SetTrack(currentMapIndex - 2);

            currentMapIndex -= 2;
        }
        else
        {
            lights[(currentMapIndex - 1)].GetComponent<Renderer>().material.SetColor("_EmissionColor", onColor);
            lights[currentMapIndex].GetComponent<Renderer>().material.SetColor("_EmissionColor", offColor);
            GetComponent<Renderer>().material.SetTexture("_EmissionMap", maps[currentMapIndex - 1]);

            Singleton<GameplayManager>.Instance.SetTrack(currentMapIndex - 1);

            currentMapIndex--;
        }
        print(currentMapIndex);
    }

    /// <summary>
    /// Returns the screen to track 0: every light off, then lights[0] on, the white unlocked
    /// texture and SetTrack(0); lockedMapInfo and nextButton keep their state.
    /// </summary>
    public void ResetMapToFirst()
    {
        currentMapIndex = 0;
        GetComponent<Renderer>().material.SetColor("_EmissionColor", Color.white);
        lockGO.SetActive(false);
        GetComponent<Renderer>().material.SetTexture("_EmissionMap", maps[0]);
        for (int i = 0; i < lights.Length; i++)
        {
            lights[i].GetComponent<Renderer>().material.SetColor("_EmissionColor", offColor);
        }
        lights[0].GetComponent<Renderer>().material.SetColor("_EmissionColor", onColor);

        Singleton<GameplayManager>.Instance.SetTrack(0);
    }
}
