// Stand-in for Unity Ads (UnityEngine.Advertisements); the ad service is not rebuilt. Initialize is
// recorded and makes the service initialized; a placement is ready once it is. Nothing is shown here:
// the game builds ShowOptions but plays its videos through FyberScript.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }
        public static string InitializedGameId { get; private set; }   // recorded: the id given to Initialize

        public static void Initialize(string appId)
        {
            InitializedGameId = appId;
            isInitialized = true;
            Debug.Log("Advertisement.Initialize: " + appId);
        }

        public static bool IsReady(string placementId)
        {
            return isInitialized;
        }

        internal static void Reset()
        {
            isInitialized = false;
            InitializedGameId = null;
        }
    }
}
