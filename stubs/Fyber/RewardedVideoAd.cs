// Stand-in for the Fyber rewarded-video SDK that the game's FyberScript wraps; the ad service is not
// rebuilt. A requested video is available at once; Show records the play, uses the video up and reports
// NextResult (Failed when none was available) to the callback.
using System;
using UnityEngine;

namespace FyberPlugin
{
    public enum RewardedVideoResult { Completed, Failed, Skipped }

    public static class RewardedVideoAd
    {
        public static bool IsAvailable { get; private set; }
        public static RewardedVideoResult NextResult { get; set; }
        public static int ShownCount { get; private set; }

        public static void Request()
        {
            IsAvailable = true;
        }

        public static void Show(Action<RewardedVideoResult> onClosed)
        {
            RewardedVideoResult result = IsAvailable ? NextResult : RewardedVideoResult.Failed;
            if (IsAvailable)
                ShownCount++;
            IsAvailable = false;
            Debug.Log("RewardedVideoAd.Show: " + result);
            onClosed(result);
        }

        internal static void Reset()
        {
            IsAvailable = false;
            NextResult = RewardedVideoResult.Completed;
            ShownCount = 0;
        }
    }
}
