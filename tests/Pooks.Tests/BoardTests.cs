using Pooks;
using PooksHost;
using UnityEngine;
using Xunit;

// A level's board, reached through the host as a player reaches it: a play costs a life when its objective
// popup closes, two equal potions swiped together become one potion of twice the value and score its points, and a
// won play gives its life back (PlayerDefs ConsumeOnlyWhenLose).
public class BoardTests : EngineTest
{
    // The menu scene, then chapter 1 of book 1 until its objective popup has closed and the board waits for input.
    private GameBoard PlayChapterOne()
    {
        Program.Start(RepoRoot(), DataFolder, null);
        Commands.Run("tap OnlyOption");
        Commands.Run("tap StoryButton");
        Commands.Run("wait 5");
        Commands.Run("tap Book1/BookModel");
        Commands.Run("wait 3");
        Commands.Run("tap PlayButton");
        Assert.True(EngineHost.RunUntil(() => GameBoard.Instance != null && GameBoard.Instance.CanReset && GameBoard.Instance.IsWaitingInput(), 600, Program.FrameTime));
        return GameBoard.Instance;
    }

    // Only two potions of the value, at the right of the top line.
    private static void Place(GameBoard pBoard, PotionValue eValue)
    {
        SetBoard(pBoard, eValue, new Coordinate(0, 2), new Coordinate(0, 3));
    }

    [Fact]
    public void A_play_costs_a_life_equal_potions_combine_into_one_of_twice_the_value_and_a_win_gives_the_life_back()
    {
        PlayerStatus pPlayer = Player.Fresh();
        int iLives = pPlayer.GetEnergy();
        GameBoard pBoard = PlayChapterOne();
        Assert.Equal(iLives - 1, pPlayer.GetEnergy());

        Place(pBoard, PotionValue.VALUE_2);
        int iScore = pBoard.CurrentScore;
        Commands.Run("swipe left");

        PotionTile pCombined = pBoard.LogicalTilesPosition[0, 0];
        Assert.NotNull(pCombined);
        Assert.Equal(PotionValue.VALUE_4, pCombined.PotionValue);
        Assert.Equal(2, pBoard.ActiveTiles.Count);             // the combined potion and the one spawned after the move
        Assert.Equal(iScore + 4, pBoard.CurrentScore);
        Assert.Equal(1, pBoard.CurrentMoves);

        // Chapter 1 is won at 60 points once its 30 moves are played; a won play gives its life back.
        Place(pBoard, PotionValue.VALUE_32);
        pBoard.CurrentMoves = 29;
        Commands.Run("swipe left");
        Assert.True(pBoard.GameIsAlreadyWon);
        Assert.True(EngineHost.RunUntil(() => pBoard.GameResult == GameConstants.WIN_RESULT, 300, Program.FrameTime));
        Assert.Equal(iLives, pPlayer.GetEnergy());
        AssertNoExceptions();
    }
}
