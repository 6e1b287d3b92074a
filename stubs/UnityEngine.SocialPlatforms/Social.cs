// Stand-in for the engine's Social API (Game Center / Google Play sign-in, a service not available here): the local
// player signs in at once; the platform keeps the achievements' reported progress and records each opening of its
// achievements screen (it shows nothing). Scores go nowhere.
using System;
using System.Collections.Generic;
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

    /// <summary>
    /// Stand-in only: what the platform was shown, for the host's show: how many times its achievements screen opened.
    /// </summary>
    public static class LocalPlatform
    {
        public static int AchievementsShown { get; internal set; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private class LocalUser : ILocalUser
        {
            public string userName { get { return authenticated ? "Local Player" : string.Empty; } }
            public string id { get { return authenticated ? "local-player" : string.Empty; } }
            public bool authenticated { get; set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                if (callback != null) callback(true);
            }
        }

        private class LocalAchievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }
            public bool completed { get { return percentCompleted >= 100.0; } }
            public bool hidden { get { return false; } }
            public void ReportProgress(Action<bool> callback) { Social.ReportProgress(id, percentCompleted, callback); }
        }

        private static readonly LocalUser s_LocalUser = new LocalUser();
        private static readonly Dictionary<string, LocalAchievement> s_Achievements = new Dictionary<string, LocalAchievement>();

        public static ILocalUser localUser { get { return s_LocalUser; } }

        // A new run of the app: not signed in; the platform's records start empty.
        internal static void Forget()
        {
            s_LocalUser.authenticated = false;
            s_Achievements.Clear();
            LocalPlatform.AchievementsShown = 0;
        }

        public static void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) callback(false); }

        /// <summary>
        /// Kept for the signed-in player; progress never goes back.
        /// </summary>
        public static void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            if (s_LocalUser.authenticated)
            {
                LocalAchievement pAchievement;
                if (!s_Achievements.TryGetValue(achievementId, out pAchievement))
                    s_Achievements[achievementId] = pAchievement = new LocalAchievement { id = achievementId };
                pAchievement.percentCompleted = Math.Max(pAchievement.percentCompleted, progress);
            }
            if (callback != null) callback(s_LocalUser.authenticated);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            List<IAchievement> lAchievements = new List<IAchievement>();
            foreach (LocalAchievement pAchievement in s_Achievements.Values)
                lAchievements.Add(new LocalAchievement { id = pAchievement.id, percentCompleted = pAchievement.percentCompleted });
            if (callback != null) callback(lAchievements.ToArray());
        }

        public static void ShowAchievementsUI()
        {
            if (s_LocalUser.authenticated) LocalPlatform.AchievementsShown++;
        }
    }
}
