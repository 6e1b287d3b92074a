using Xunit;

// B: the star price of the next book (books.json and Levels.json read by LoadManager).
public class BookTests : EngineTest
{
    [Fact]
    public void The_next_book_opens_to_its_star_price_once_the_last_chapter_is_played()
    {
        PlayerStatus pPlayer = Player.Fresh();
        LoadManager pLoad = LoadManager.Instance;
        pPlayer.SetBookPrice(2, pLoad.GetBookStars(7));   // as Book.Init registers it
        pPlayer.SetCurrentBook(1);
        pPlayer.SetStars(pLoad.GetBookStars(7));

        Assert.Equal(0, pPlayer.GetBookToUnlock());       // chapter 6, the last of book 1, not played

        pPlayer.SaveScorePerLevel(6, 150);
        Assert.Equal(2, pPlayer.GetBookToUnlock());

        pPlayer.SetStars(pLoad.GetBookStars(7) - 1);
        Assert.Equal(0, pPlayer.GetBookToUnlock());
    }

    [Fact]
    public void The_event_book_and_its_background_come_in_the_servers_asset_bundle()
    {
        PlayerStatus pPlayer = Player.Fresh();
        pPlayer.Data.GetTutorialData().SetCompleted("Welcome_Back", true);
        pPlayer.Save();
        StartGameWithServer(StartGameServer());
        Assert.True(Until(() => Pooks.GameAssetBundles.IsReady()));

        // The shelf holds the event book; back from it, the intro shows the event book's button; it opens the event book
        // (and again after a second way back from the shelf, built again from its prefab), whose chapter plays on the
        // bundle's background.
        Play("tap OnlyOption", "tap StoryButton", "wait 5");
        Assert.NotNull(UnityEngine.GameObject.Find("Screens/BookSelectionScreen/VerticalMenu/EventBook(Clone)"));   // on the shelf
        Play("key Escape", "wait 3");
        Assert.Contains("MainMenu/EventBookModelSlot/EventBook(Clone)", Play("show"));
        Play("tap EventBookButton", "wait 8", "key Escape", "wait 5", "key Escape", "wait 4");
        Assert.Contains("screens: IntroScreen", Play("show"));
        string sShown = Play("tap EventBookButton", "wait 8", "tap PlayButton", "wait 8", "show");
        Assert.Contains("background: Background_Event_6(Clone)", sShown);
        Assert.Contains("board: score 0", sShown);
        AssertNoExceptions();
    }
}
