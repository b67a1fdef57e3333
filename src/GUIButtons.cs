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
    /// is full. A battery that is not full is filled by spending one saved turbo, if there is one.
    /// </summary>
    public void Boost()
    {
        CarStatsManager stats = Singleton<GameplayManager>.Instance.vehicleTransforms[0].GetComponent<CarStatsManager>();
        if (stats.boostAmount < 100 && Singleton<GlobalManager>.Instance.GetTurbo() > 0)
        {
            Singleton<GlobalManager>.Instance.AddTurbo(-1);
            stats.boostAmount = 100f;
        }
        stats.StartBoost();
    }
}
