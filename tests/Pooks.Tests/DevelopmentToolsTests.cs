using PooksHost;
using Xunit;

// D: the development build's tools through the host: F1 opens the tester panel, whose cache label counts the downloaded
// bundles and whose button empties the cache, whose script box runs a typed script, and whose "Unlock all books" opens
// every book and sets the crystals, as the book shelf then shows.
public class DevelopmentToolsTests : EngineTest
{
    [Fact]
    public void The_tester_panel_clears_the_bundle_cache_runs_a_typed_script_and_unlocks_every_book()
    {
        Player.Fresh();
        Scenes.Development = true;
        StartGameWithServer(StartGameServer());
        Assert.True(Until(() => Pooks.GameAssetBundles.IsReady()));
        Commands.Run("tap OnlyOption");
        Assert.DoesNotContain("Unlock all books", Commands.Run("show"));

        Commands.Run("key F1");
        Assert.Contains("Clear Bundle Cache / (35B);", Commands.Run("show"));      // the books bundle
        Commands.Run("tap Clear Bundle Cache / (35B);");
        Assert.Contains("Clear Bundle Cache / (0B);", Commands.Run("show"));
        Commands.Run("type TutorialHelper.SetCompletedAll(true);");
        Commands.Run("tap Eval");
        Assert.Contains("gui: (null)", Commands.Run("show"));
        Assert.True(PlayerStatus.Instance.Data.GetTutorialData().IsCompleted("Welcome_Back"));
        Commands.Run("tap Unlock all books");
        Commands.Run("key F1");
        Commands.Run("tap StoryButton");
        Commands.Run("wait 5");
        Commands.Run("key DownArrow");                  // the shelf's next book

        string sShown = Commands.Run("show");
        Assert.Contains("Book2(Clone)/BookModel", sShown);
        Assert.DoesNotContain("Book2(Clone)/Padlock", sShown);
        Assert.Contains("Menu/TotalCurrency/Value: 9999", sShown);
        AssertNoExceptions();
    }

    public override void Dispose()
    {
        Scenes.Development = false;
        base.Dispose();
    }
}
