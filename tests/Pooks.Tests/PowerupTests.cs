using System.Linq;
using Pooks;
using PooksHost;
using UnityEngine;
using Xunit;

// Powerups unlock at the stage their data (PowerupPvp) names once the player has scored that chapter.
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

    // The chapter that unlocks Undo (book 2's fifth), won twice through the host: the power is announced and stocked once.
    [Fact]
    public void A_power_is_unlocked_once_however_often_its_chapter_is_won()
    {
        PlayerStatus pPlayer = Player.Fresh();
        pPlayer.SaveUnblockedBook(2);
        pPlayer.SaveUnblockedLevel(11);
        pPlayer.CompleteTutorial("tutorial_undo");
        Program.Start(RepoRoot(), DataFolder, null);
        Play("tap OnlyOption", "tap StoryButton", "wait 5", "key DownArrow", "wait 2", "tap Book2/BookModel", "wait 3", "tap Chapter5", "tap PlayButton", "wait 8");

        string[] vShown = new string[2];
        for (int i = 0; i < 2; i++)
        {
            GameBoard pBoard = GameBoard.Instance;
            SetBoard(pBoard, PotionValue.VALUE_64, new Coordinate(0, 2), new Coordinate(0, 3));
            vShown[i] = Play("swipe left", "wait 125", "show");             // 128 points when the time is up: won
            Play("tap OnlyOption", "wait 4", "tap PlayAgainButton", "wait 8");
        }

        Assert.Contains("PowerUpName: Undo", vShown[0]);
        Assert.DoesNotContain("PowerUpName: Undo", vShown[1]);
        Assert.Equal(3, pPlayer.GetPowerupQuantity("UNDO"));
        AssertNoExceptions();
    }

    // Undo in a combinations chapter (book 1's second: combine 8 three times) takes back the turn's combination: the
    // goal's count and the score shown are those before it.
    [Fact]
    public void Undo_takes_back_a_combinations_goal_and_the_shown_score()
    {
        PlayerStatus pPlayer = Player.Fresh();
        pPlayer.SetPowerupAvailable("UNDO", true);
        pPlayer.SetPowerup("UNDO", 3);
        pPlayer.SaveUnblockedLevel(2);
        pPlayer.CompleteTutorial("tutorial_moves");
        Program.Start(RepoRoot(), DataFolder, null);
        Play("tap OnlyOption", "tap StoryButton", "wait 5", "tap Book1/BookModel", "wait 3", "tap Chapter2", "tap PlayButton", "wait 8");
        GameBoard pBoard = GameBoard.Instance;
        SetBoard(pBoard, PotionValue.VALUE_4, new Coordinate(0, 2), new Coordinate(0, 3));
        string sShown = Play("swipe left", "wait 2", "show");
        Assert.Contains("Infometer/Goal1/Quantity: 2", sShown);
        Assert.Contains("Infometer/Score: 8", sShown);

        sShown = Play("tap Undo", "wait 3", "show");
        Assert.Contains("Infometer/Goal1/Quantity: 3", sShown);
        Assert.Contains("Infometer/Score: 0", sShown);
        AssertNoExceptions();
    }

    // Switch in book 1's fifth chapter, cancelled (touched again) after one potion is picked: the pick's hand goes with it.
    [Fact]
    public void A_switch_cancelled_after_a_pick_leaves_no_hand_on_the_board()
    {
        PlayerStatus pPlayer = Player.Fresh();
        pPlayer.SetPowerupAvailable("SWITCH", true);
        pPlayer.SetPowerup("SWITCH", 3);
        pPlayer.SaveUnblockedLevel(5);
        pPlayer.CompleteTutorial("tutorial_switch");
        Program.Start(RepoRoot(), DataFolder, null);
        Play("tap OnlyOption", "tap StoryButton", "wait 5", "tap Book1/BookModel", "wait 3", "tap Chapter5", "tap PlayButton", "wait 8", "tap Switch", "wait 1");
        GameBoard.Instance.ActiveTiles.Find(t => t.IsMovable()).gameObject.SendMessage("OnMouseUpAsButton");   // what a tap on a potion does
        Play("wait 1");
        Assert.Equal(1, Object.FindObjectsOfType<Transform>().Count(t => t.name == "Hand(Clone)" && t.gameObject.activeInHierarchy));

        Play("tap Switch", "wait 1");
        Assert.Equal(0, Object.FindObjectsOfType<Transform>().Count(t => t.name == "Hand(Clone)" && t.gameObject.activeInHierarchy));
        AssertNoExceptions();
    }
}
