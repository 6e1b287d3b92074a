using System.Collections.Generic;
using Solmevio.Trigger;
using UnityEngine;
using Xunit;

// Achievements read from Achievements.json once the game data is there, each following its game event; the
// event's first number is the progress towards the achievement's target.
public class AchievementTests : EngineTest
{
    [Fact]
    public void An_achievement_follows_its_event_to_its_target()
    {
        Initialized("Achievements");
        List<string> lUnlocked = new List<string>();
        RenrenorTriggerEvent pListener = RenrenorTriggerManager.AddEvent("OKTLIB_ON_ACHIEVEMENT_UNLOCKED",
            e => lUnlocked.Add(e.GetParam<IRenrenorAchievement>(0).NameId + " " + e.GetParam<float>(1).ToString("0.00")));

        PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnChapterCompleted, 2);  // stars so far; the target is 3
        PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnChapterCompleted, 4);
        PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnBookUnlocked, 2);
        pListener.Cancel();

        Assert.Equal(new[] { "ACHIEVEMENT_THREE_STARS 0.67", "ACHIEVEMENT_THREE_STARS 1.00", "ACHIEVEMENT_SECOND_BOOK 1.00" }, lUnlocked);
    }

    [Fact]
    public void A_returning_players_three_star_win_is_recorded_and_reaches_the_platform_complete()
    {
        // A first session: the save keeps the achievements' progress.
        GameObject pRoot = Initialized("FirstSession");
        Player.Fresh().Save();
        Object.DestroyImmediate(pRoot);

        // A later session started by the host: signed in from the options, then a chapter won with 3 stars.
        PlayerStatus pPlayer = Player.Fresh();
        PooksHost.Program.Start(RepoRoot(), DataFolder, null);
        PooksHost.Commands.Run("tap OnlyOption");
        Assert.Contains("Label: Achievements", Play("tap StoryButton", "wait 5", "tap OptionsButton", "wait 2", "tap GooglePlayButton", "wait 3", "show"));
        PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnChapterCompleted, 3);

        Assert.True(pPlayer.Data.IsAchievementUnlocked(1));
        UnityEngine.SocialPlatforms.IAchievement[] vSent = null;
        Social.LoadAchievements(v => vSent = v);
        Assert.Contains(vSent, a => a.id == "ACHIEVEMENT_THREE_STARS" && a.percentCompleted == 100);
    }

    // The achievements manager, with the social platform it waits for, once it has read the achievements.
    private GameObject Initialized(string sRoot)
    {
        GameObject pRoot = Root(sRoot);
        pRoot.AddComponent<RenrenorSocialGameCenter>();
        RenrenorAchievementsManager pManager = pRoot.AddComponent<RenrenorAchievementsManager>();
        pRoot.SetActive(true);
        Assert.True(EngineHost.RunUntil(() => pManager.Initialized, 10, Frame));
        return pRoot;
    }
}
