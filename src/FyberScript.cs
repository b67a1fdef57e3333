using UnityEngine;
using FyberPlugin;

/// <summary>
/// Rewarded videos. A video is requested at start and again after each one is shown; its outcome
/// goes to AdsManager.HandleShowResult (1 completed, 0 failed, -1 skipped).
/// </summary>
public class FyberScript : Singleton<FyberScript>
{
    protected FyberScript() { }

    void Start()
    {
        RewardedVideoAd.Request();
    }

    public bool HasVideo()
    {
        return RewardedVideoAd.IsAvailable;
    }

    public void ShowVideo()
    {
        RewardedVideoAd.Show(OnVideoClosed);
    }

    private void OnVideoClosed(RewardedVideoResult result)
    {
        int res = 0;
        if (result == RewardedVideoResult.Completed)
        {
            res = 1;
        }
        else if (result == RewardedVideoResult.Skipped)
        {
            res = -1;
        }
        Singleton<AdsManager>.Instance.HandleShowResult(res);

        RewardedVideoAd.Request();
    }
}
