using Xunit;

// D4: powerups unlock at the stage their data (PowerupPvp) names once the player has scored that chapter.
public class PowerupTests : EngineTest
{
    [Fact]
    public void Powerups_unlock_up_to_the_last_scored_chapter_and_keep_their_stock()
    {
        PlayerStatus pPlayer = Player.Fresh();
        pPlayer.AddPowerup("MOVES", 2);
        pPlayer.SaveScorePerLevel(3, 100);

        pPlayer.UnlockAllPowerupsBasedOnCurrentLevel();

        Assert.Equal(2, pPlayer.GetPowerupLevel("MOVES"));
        Assert.Equal(3, pPlayer.GetPowerupLevel("TIME"));
        Assert.Equal(1, pPlayer.GetPowerupLevel("SHUFFLE"));   // unlocks at chapter 4
        Assert.Equal(2, pPlayer.GetPowerupQuantity("MOVES"));
    }
}
