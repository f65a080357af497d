// Stand-in for Unity Ads: after Initialize an ad is ready on the next frame; Show plays it to the end at once.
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
        public Action<ShowResult> resultCallback;
    }

    public class Advertisement
    {
        static bool s_ready;

        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
            EngineLoop.NextFrame(delegate { s_ready = true; });
        }

        public static bool IsReady(string placementId)
        {
            return s_ready;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = s_ready ? ShowResult.Finished : ShowResult.Failed;
            s_ready = false;
            EngineLoop.NextFrame(delegate { s_ready = isInitialized; });
            options.resultCallback(result);
        }
    }
}
