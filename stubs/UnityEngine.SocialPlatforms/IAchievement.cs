// Stand-in for the engine's social platform IAchievement (engine not available here): the members the game reads and sets.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
        bool completed { get; }
        bool hidden { get; }
        void ReportProgress(Action<bool> callback);
    }
}
