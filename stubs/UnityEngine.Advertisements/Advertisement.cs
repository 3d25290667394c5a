// Stand-in for Unity Ads (UnityEngine.Advertisements, rewarded video): once initialized a video is
// ready, and showing it reports Finished on the frame loop.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions { public Action<ShowResult> resultCallback { get; set; } }

    public static class Advertisement
    {
        static bool initialized;
        public static bool isSupported => true;
        public static void Initialize(string gameId, bool testMode) => initialized = true;
        public static bool IsReady(string placementId) => initialized;
        public static void Show(string placementId, ShowOptions options) =>
            PlayerLoop.Post(() => options?.resultCallback?.Invoke(initialized ? ShowResult.Finished : ShowResult.Failed));
    }
}
