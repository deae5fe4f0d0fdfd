// Stand-in for the Unity Ads service (UnityEngine.Advertisements), which is not rebuilt: an ad is
// ready unless a test says none is, and Show plays it to its end at once: one printed line, then the
// callback with Finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool ready = true;

        public static bool isInitialized
        {
            get { return true; }
        }

        public static bool isSupported
        {
            get { return true; }
        }

        public static bool testMode
        {
            get { return true; }
        }

        public static bool IsReady(string zone)
        {
            return ready;
        }

        public static void Show(string zone, ShowOptions options)
        {
            Console.WriteLine("[ads stand-in] an ad played to its end");
            options.resultCallback(ShowResult.Finished);
        }
    }
}
