// Stand-in for Unity Ads (UnityEngine.Advertisements): every zone is ready, and an ad shown stays open until the
// host or a test answers it Finished, Skipped or Failed.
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
        static ShowOptions open;

        public static bool IsReady(string placementId) => true;

        public static void Show(string placementId, ShowOptions showOptions)
        {
            open = showOptions;
            Debug.Log("Ad shown: " + placementId);
        }

        /// <summary>How the player left the ad on screen.</summary>
        public static void Answer(ShowResult result)
        {
            var options = open;
            open = null;
            options?.resultCallback(result);
        }
    }
}
