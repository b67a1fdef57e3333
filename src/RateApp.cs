/*
 * Counts launches for non-premium users and shows a rate prompt on the 2nd launch and every 10th.
 * Start decides and sets shouldOpen, OnLevelWasLoaded shows the kept canvas when scene 1 loads,
 * and either button hides it and saves the count.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class RateApp : MonoBehaviour
{
    [SerializeField]
    private GameObject RateCanvas;
    [SerializeField, Header("iOS")]
    private string PackageNameFreeIOS;
    [SerializeField]
    private string PackageNamePremiumOOS;
    private ObscuredInt count;

    bool shouldOpen;

    void Start()
    {
        if (Singleton<GlobalManager>.Instance.GetIsPremium())
            return;

        DontDestroyOnLoad(RateCanvas);

        count = ObscuredPrefs.GetInt("RateAppCount", 0);

        count += 1;

        // When the prompt is due, only a button saves the new count, so quitting before answering
        // repeats the prompt: a stored 1 gives 2 on each launch until Rate or Later saves 2.
        if (count == 2 || (count % 10 == 0 && count != 0))
        {
            shouldOpen = true;
        }
        else
        {
            ObscuredPrefs.SetInt("RateAppCount", count);
        }
    }

    void OnLevelWasLoaded(int level)
    {
        if (Singleton<GlobalManager>.Instance.GetIsPremium())
            return;

        if (level == 1 && shouldOpen == true)
        {
            Singleton<GlobalManager>.Instance.isRateAppOpen = true;
            RateCanvas.SetActive(true);
        }
    }
    public void RateAppClicked()
    {
        if (Singleton<GlobalManager>.Instance.GetIsPremium())
        {
            // Both branches open the same store link, built from ApplicationID.
            Application.OpenURL(string.Format("market://details?id={0}", Singleton<GlobalManager>.Instance.ApplicationID));
        }
        else
        {
            Application.OpenURL(string.Format("market://details?id={0}", Singleton<GlobalManager>.Instance.ApplicationID));

        }

        RateCanvas.SetActive(false);
        Singleton<GlobalManager>.Instance.isRateAppOpen = false;
        ObscuredPrefs.SetInt("RateAppCount", count);
        shouldOpen = false;
    }

    public void LaterClicked()
    {
        RateCanvas.SetActive(false);
        Singleton<GlobalManager>.Instance.isRateAppOpen = false;
        ObscuredPrefs.SetInt("RateAppCount", count);
        shouldOpen = false;
    }
}
