using PooksHost;
using Xunit;

// D: the development build's tools through the host: F1 opens the tester panel, whose "Unlock all books" opens every
// book and sets the crystals, as the book shelf then shows.
public class DevelopmentToolsTests : EngineTest
{
    [Fact]
    public void The_tester_panel_unlocks_every_book()
    {
        Player.Fresh();
        Scenes.Development = true;
        Program.Start(RepoRoot(), DataFolder, null);
        Commands.Run("tap OnlyOption");
        Assert.DoesNotContain("Unlock all books", Commands.Run("show"));

        Commands.Run("key F1");
        Assert.Contains("Unlock all books", Commands.Run("show"));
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
