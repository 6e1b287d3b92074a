// Stand-in for the engine's Social API (Game Center / Google Play sign-in, a service not available here): there is no
// platform account on this machine, so the local user never signs in and nothing is reported.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string userName { get; }
        string id { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private class LocalUser : ILocalUser
        {
            public string userName { get { return string.Empty; } }
            public string id { get { return string.Empty; } }
            public bool authenticated { get { return false; } }
            public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
        }

        private static readonly ILocalUser s_LocalUser = new LocalUser();

        public static ILocalUser localUser { get { return s_LocalUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) callback(false); }

        public static void ReportProgress(string achievementId, double progress, Action<bool> callback) { if (callback != null) callback(false); }

        public static void LoadAchievements(Action<IAchievement[]> callback) { if (callback != null) callback(new IAchievement[0]); }

        public static void ShowAchievementsUI() { }
    }
}
