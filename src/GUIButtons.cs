using UnityEngine;

/// <summary>
/// The race's on-screen buttons. The boost button stays hidden until the countdown reaches GO.
/// </summary>
public class GUIButtons : MonoBehaviour
{
    public static GUIButtons instance;

    public GameObject boostButton;

    void Awake()
    {
        instance = this;
        boostButton.SetActive(false);
    }

    /// <summary>
    /// Called by GameplayManager at GO.
    /// </summary>
    public void ActivateBoost()
    {
        boostButton.SetActive(true);
    }

    /// <summary>
    /// The boost button's click: the player's car (GameplayManager slot 0) boosts when its battery
    /// is full.
    /// </summary>
    public void Boost()
    {
        Singleton<GameplayManager>.Instance.vehicleTransforms[0].GetComponent<CarStatsManager>().StartBoost();
    }
}
