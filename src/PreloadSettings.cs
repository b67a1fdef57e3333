/*
 * In Awake, pushes inspector settings into shared singletons: the tournament reset span goes into
 * GameplayManager, and the premium flag, the matching application ID and the Facebook picture URI
 * go into GlobalManager. Because this runs in Awake, the values are in place before any Start in
 * the scene reads them.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class PreloadSettings : MonoBehaviour
{ 
    [SerializeField]
    private bool usePremium;
    [SerializeField]
    private int Minutes;
    [SerializeField]
    private int Seconds;

    [SerializeField, Header("Application ID")]
    private string ApplicationIDPremium = "com.bratetia.gumballracing.premium";
    [SerializeField]
    private string ApplicationIDFree = "com.bratetia.gumballracing.free";

    [SerializeField, Header("The time it takes for tournament to reset after failing tournament"), Header("Tournament Reset Timer")]
    private int Hours = 20;

    [SerializeField, Header("Facebook Invite")]
    private string pictureURI = "http://cdn.example/images/racing_icon_180x180.png";

    void Awake()
    {
        // Built from days 0, Hours, Minutes and Seconds; TimeSpan normalizes overflow, so Hours 20
        // with Minutes 90 gives 21 h 30 min.
        Singleton<GameplayManager>.Instance.TournamentTimeSpan = new System.TimeSpan(0, Hours, Minutes, Seconds);

        if (usePremium)
        {
            Singleton<GlobalManager>.Instance.SetIsPremium(true);
            Singleton<GlobalManager>.Instance.ApplicationID = ApplicationIDPremium;
        }
        else
        {
            Singleton<GlobalManager>.Instance.SetIsPremium(false);
            Singleton<GlobalManager>.Instance.ApplicationID = ApplicationIDFree;
        }

        Singleton<GlobalManager>.Instance.FacebookPictureURI = pictureURI;

    }
}
