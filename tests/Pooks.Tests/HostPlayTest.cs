using PooksHost;
using Xunit;

// H: the start. The host builds the menu scene, and a player's typed commands play the first chapter from the intro
// to the results screen.
public class HostPlayTest : EngineTest
{
    [Fact]
    public void A_chapter_is_played_from_the_intro_to_the_results()
    {
        Player.Fresh();
        Program.Start(RepoRoot(), DataFolder, null);

        Assert.Contains("screens: IntroScreen", Commands.Run("show"));
        Commands.Run("tap OnlyOption");                 // the first session's notice
        Commands.Run("tap StoryButton");
        Commands.Run("wait 5");
        Assert.Contains("Book2(Clone)/Padlock/Stars", Commands.Run("show"));   // the next book's lock, from its Init
        Commands.Run("tap Book1/BookModel");
        Commands.Run("wait 3");
        Assert.Contains("ChapterSelectionScreen", Commands.Run("show"));
        Commands.Run("tap PlayButton");
        Commands.Run("wait 6");
        Assert.Contains("board: score 0", Commands.Run("show"));

        string[] vSwipes = { "left", "down", "right", "up" };
        string sShown = string.Empty;
        for (int i = 0; i < 200 && !sShown.Contains("GameOverScreen"); i++)
        {
            Commands.Run("swipe " + vSwipes[i % vSwipes.Length]);
            sShown = Commands.Run("show");
        }
        Commands.Run("wait 3");
        Commands.Run("tap OnlyOption");                 // a power unlocked by the win, if any
        Commands.Run("wait 4");

        sShown = Commands.Run("show");
        Assert.Contains("GameOverScreen", sShown);
        Assert.Matches(@"GameOverScreen/Popup/scoreTotalText: [1-9]", sShown);
        Assert.Contains("stars lit: ", sShown);
        AssertNoExceptions();
    }

    // The chapter screen keeps the gameplay scene's load in a static until the screen is destroyed, as leaving the menu
    // scene would do; the next test's menu then loads the gameplay scene afresh.
    public override void Dispose()
    {
        foreach (ChapterSelectionScreen pScreen in UnityEngine.Object.FindObjectsOfType<ChapterSelectionScreen>())
        {
            UnityEngine.Object.DestroyImmediate(pScreen);
        }
        base.Dispose();
    }
}
