using System.Collections.Generic;
using Solmevio.Trigger;
using UnityEngine;
using Xunit;

// F6: achievements read from Achievements.json once the game data is there, each following its game event; the
// event's first number is the progress towards the achievement's target.
public class AchievementTests : EngineTest
{
    [Fact]
    public void An_achievement_follows_its_event_to_its_target()
    {
        GameObject pRoot = Root("Achievements");
        pRoot.AddComponent<RenrenorSocialGameCenter>();
        RenrenorAchievementsManager pManager = pRoot.AddComponent<RenrenorAchievementsManager>();
        pRoot.SetActive(true);
        Assert.True(EngineHost.RunUntil(() => pManager.Initialized, 10, Frame));
        List<string> lUnlocked = new List<string>();
        RenrenorTriggerEvent pListener = RenrenorTriggerManager.AddEvent("OKTLIB_ON_ACHIEVEMENT_UNLOCKED",
            e => lUnlocked.Add(e.GetParam<IRenrenorAchievement>(0).NameId + " " + e.GetParam<float>(1).ToString("0.00")));

        PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnChapterCompleted, 2);  // stars so far; the target is 3
        PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnChapterCompleted, 4);
        PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnBookUnlocked, 2);
        pListener.Cancel();

        Assert.Equal(new[] { "ACHIEVEMENT_THREE_STARS 0.67", "ACHIEVEMENT_THREE_STARS 1.00", "ACHIEVEMENT_SECOND_BOOK 1.00" }, lUnlocked);
    }
}
