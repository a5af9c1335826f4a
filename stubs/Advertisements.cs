// Stand-in for the ad network (UnityEngine.Advertisements): shows nothing and prints what was asked; an
// interstitial closes at once and a rewarded video is reported as watched to the end.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public static class Advertisement
    {
        public static bool IsReady(string placementId) { return true; }

        /// <summary>Shows an ad; its result comes a moment later, as when the player closes it.</summary>
        public static void Show(string placementId, Action<ShowResult> resultCallback)
        {
            Engine.Print("[ads] " + placementId + " shown");
            Engine.Schedule(0.1f, () => resultCallback(ShowResult.Finished));
        }

        public static class Banner
        {
            private static bool isShown;

            static Banner() { Engine.ResetWork += () => isShown = false; }

            public static void Show(string placementId)
            {
                if (isShown) return;
                isShown = true;
                Engine.Print("[ads] banner shown");
            }

            public static void Hide()
            {
                if (!isShown) return;
                isShown = false;
                Engine.Print("[ads] banner hidden");
            }
        }
    }
}
