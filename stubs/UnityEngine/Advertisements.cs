// Stand-in for Unity Ads (an ad service, not rebuilt), written from this project's calls: an ad is
// always ready and plays at once to the end, unless a test's own call sets the next result. As with
// the real service, the result comes after Show has returned (at the end of the frame).
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static ShowResult nextResult = ShowResult.Finished;

        public static bool IsReady(string placementId)
        {
            return true;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = nextResult;
            nextResult = ShowResult.Finished;
            Debug.Log("Ad " + placementId + ": " + result);
            if (options != null && options.resultCallback != null)
            {
                EngineHost.AtEndOfFrame(() => options.resultCallback(result));
            }
        }

        /// <summary>
        /// For tests only: the result of the next ad shown.
        /// </summary>
        public static void SetNextResultForTest(ShowResult result)
        {
            nextResult = result;
        }
    }
}
