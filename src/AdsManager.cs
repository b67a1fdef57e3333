/*
 * Gates rewarded video ads and pays out their rewards. Start sets up Unity Ads unless the player
 * is premium. Showing needs both a Fyber video and a ready Unity Ads zone. ShowRewardedAd stores
 * the pending reward type and amount in fields, and the result handlers read them later, so each
 * show request must come before its result. The handlers credit coins or turbo through
 * GlobalManager and resume either the menu's game start or the end-of-race screen.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using CodeStage.AntiCheat.ObscuredTypes;

public class AdsManager : Singleton<AdsManager> {

    #region Public_Enums
    /// <summary>
    /// Chooses what a completed ad pays: Coins and Turbo credit the stored quantity through
    /// GlobalManager, and Double reports success to the end-of-race screen.
    /// </summary>
    public enum EAdsRewardTypes
    {
        Coins,
        Turbo,
        Double
    }
    #endregion

    #region Private_Parameters_Editor
    /// <summary>
    /// Pending reward, written by ShowRewardedAd and read by whichever result handler runs next.
    /// </summary>
    EAdsRewardTypes currentReward;
    ObscuredInt rewardQuantity;
    readonly ObscuredString gameID = "YOUR_UNITY_ADS_GAME_ID"; 
    #endregion

    protected AdsManager() { }

    #region Unity_Methods
    void Start()
    {
        // Premium players never initialize ads here.
        if (Singleton<GlobalManager>.Instance.GetIsPremium())
            return;

        if(!Advertisement.isInitialized)
            Advertisement.Initialize(gameID);

    }
    #endregion

    #region Public_Methods
    public bool HasRewardedAd()
    {
        // Checks the same zone that ShowRewardedAd checks, so a true result means a show request
        // for any reward type will pass its readiness test.
        string zone = "rewardCoins";
        return FyberScript.Instance.HasVideo() && Advertisement.IsReady(zone);
    }

    public void ShowRewardedAd(EAdsRewardTypes reward, int quantity)
    {
        Debug.Log("ShowRewardedAd");
        Debug.Log("ShowRewardedAd Freemium");
        currentReward = reward;
        this.rewardQuantity = quantity;
        string zone = string.Empty;
        // All three reward types select the same zone.
        if (reward == EAdsRewardTypes.Coins)
        {
            zone = "rewardCoins";
        } if (reward == EAdsRewardTypes.Turbo)
        {
            zone = "rewardCoins";
        }
        if (reward == EAdsRewardTypes.Double)
        {
            zone = "rewardCoins";
        }

        // If either source is not ready, nothing is shown and no handler runs, but the pending
        // reward fields have already been overwritten.
        if (FyberScript.Instance.HasVideo() && Advertisement.IsReady(zone))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            FyberScript.Instance.ShowVideo();
        }
    }

    /// <summary>
    /// Code 1 pays the reward. Codes 0 and -1 pay nothing, but Turbo still resumes the game start
    /// and Double still closes the end screen with false. Any other code does nothing.
    /// </summary>
    public void HandleShowResult(int res)
    {
        if (res == 1)
        {
            Debug.Log(string.Format("You watched the ad! You got: {0} {1}", currentReward, rewardQuantity));
            if (currentReward == EAdsRewardTypes.Coins) {
                Singleton<GlobalManager>.Instance.AddCoins(rewardQuantity);
            }
            if (currentReward == EAdsRewardTypes.Turbo)
            {
                Singleton<GlobalManager>.Instance.AddTurbo(rewardQuantity);
                MainMenuManager.instance.ContinueWithStartGame();
            }
            if (currentReward == EAdsRewardTypes.Double)
            {
                GameGUIManager.instance.continueSetUpEnd(true);
            }
        }
        else if (res == 0)
        {
            Debug.Log("Ad failed to complete for some reason");
            if (currentReward == EAdsRewardTypes.Turbo)
            {
                MainMenuManager.instance.ContinueWithStartGame();
            }
            if (currentReward == EAdsRewardTypes.Double)
            {
                GameGUIManager.instance.continueSetUpEnd(false);
            }
        }
        else if (res == -1)
        {
            Debug.Log("Did we enable skip of ads?");
            if (currentReward == EAdsRewardTypes.Turbo)
            {
                MainMenuManager.instance.ContinueWithStartGame();
            }
            if (currentReward == EAdsRewardTypes.Double)
            {
                GameGUIManager.instance.continueSetUpEnd(false);
            }
        }
    }

    /// <summary>
    /// Only Finished pays Coins or Turbo, and Turbo also resumes the game start. Failed and Skipped
    /// only log, and Double is not handled in this overload.
    /// </summary>
    private void HandleShowResult(ShowResult obj)
    {
        if (obj == ShowResult.Finished)
        {
            Debug.Log(string.Format("You watched the ad! You got: {0} {1}", currentReward, rewardQuantity));
            if (currentReward == EAdsRewardTypes.Coins)
            {
                Singleton<GlobalManager>.Instance.AddCoins(rewardQuantity);
            }
            if (currentReward == EAdsRewardTypes.Turbo)
            {
                Singleton<GlobalManager>.Instance.AddTurbo(rewardQuantity);
                MainMenuManager.instance.ContinueWithStartGame();
            }
        }
        else if (obj == ShowResult.Failed)
        {
            Debug.Log("Ad failed to complete for some reason");
        }
        else if (obj == ShowResult.Skipped)
        {
            Debug.Log("Did we enable skip of ads?");
        }
    }
    #endregion

}
