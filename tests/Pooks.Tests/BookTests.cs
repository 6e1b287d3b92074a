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
}
