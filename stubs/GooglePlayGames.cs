// Stand-in for Google Play Games (GooglePlayGames.PlayGamesPlatform) and the engine's Social API it serves:
// sign-in gives a local player; score and achievement reports print and answer success.
using System;

namespace GooglePlayGames
{
    public static class PlayGamesPlatform
    {
        public static bool DebugLogEnabled { get; set; }

        public static void Activate() { UnityEngine.Engine.Print("[play games] activated"); }
    }
}

namespace UnityEngine
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }

    public static class Social
    {
        private sealed class LocalUser : ILocalUser
        {
            /// <summary>
            /// Signs in at once and always reports success, while the real sign-in runs
            /// asynchronously and can fail.
            /// </summary>
            public void Authenticate(Action<bool> callback)
            {
                Engine.Print("[play games] signed in as local player");
                callback(true);
            }
        }

        private static ILocalUser user = new LocalUser();

        static Social() { Engine.ResetWork += () => user = new LocalUser(); }

        public static ILocalUser localUser { get { return user; } }

        /// <summary>
        /// Always answers success without any network call.
        /// </summary>
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Engine.Print("[play games] score " + score + " reported to " + board);
            callback(true);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Engine.Print("[play games] achievement " + achievementID + " progress " + progress);
            callback(true);
        }

        public static void ShowLeaderboardUI() { Engine.Print("[play games] leaderboard shown"); }
    }
}
