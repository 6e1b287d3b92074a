using Xunit;

// Texts in the languages GameDefs lists, from Localization/<file>; the choice is kept in the player's prefs.
public class LocalisationTests : EngineTest
{
    [Fact]
    public void Texts_follow_the_chosen_language()
    {
        StringTable.Init();
        Assert.Equal("English", StringTable.CurrentLanguage);
        Assert.Equal("Cancel", StringTable.GetText("CANCEL"));

        StringTable.ToggleLanguage();
        Assert.Equal("Portuguese", StringTable.CurrentLanguage);
        Assert.Equal("Cancelar", StringTable.GetText("cancel"));

        StringTable.Init(); // the next start
        Assert.Equal("Portuguese", StringTable.CurrentLanguage);
    }

    [Fact]
    public void A_missing_text_shows_its_id_and_argument_pairs_replace_tokens()
    {
        StringTable.Init();
        Assert.Equal("#NO_SUCH_TEXT#", StringTable.GetText("NO_SUCH_TEXT"));
        Assert.Equal("3 Crystals", StringTable.GetText("GIFT_DESCRIPTION", "<gift_amount>", 3, "<gift_name>", "Crystals"));
    }
}
