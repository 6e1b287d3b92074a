using Xunit;

// B: books and their chapters read from books.json and Levels.json (LoadManager), and the star price of the next book.
public class BookTests : EngineTest
{
    [Fact]
    public void Books_and_chapters_are_loaded_from_the_game_data()
    {
        LoadManager pLoad = LoadManager.Instance;

        Assert.Equal(2, pLoad.GetNumberOfBooks());        // Book_PvP is not_shown
        Assert.Equal(13, pLoad.GetNumberOfChapters());
        Assert.Equal(7, pLoad.GetNumberOfChapters("2"));
        Assert.Equal(2, pLoad.GetBookId(7));               // chapter ids run on across books
        Assert.Equal(1, pLoad.GetChapterIndex(7));
        Assert.Equal("COMBINATIONS", pLoad.GetChapterData("b1_l002")["level"]["game_mode"].Value);
        Assert.Equal(8, pLoad.GetBookStars(7));
    }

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
}
