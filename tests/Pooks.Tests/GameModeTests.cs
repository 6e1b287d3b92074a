using Pooks;
using PooksHost;
using UnityEngine;
using Xunit;

// The chapters of book 2 through the host, where the rules differ from a score level: special potions (a dark
// potion and a bomb, each with its effect from Resources/Particles) and a bomb that loses the play when it goes off;
// an "eliminate potions" level, won by emptying the board.
public class GameModeTests : EngineTest
{
    [Fact]
    public void Special_potions_come_with_their_effects_and_a_bomb_that_goes_off_loses_the_chapter()
    {
        GameBoard pBoard = PlayChapter(2, 5);              // "2d" and "2xe8t": a dark potion and a bomb of 8 turns

        PotionTileDarkStatus pDark = pBoard.LogicalTilesPosition[1, 1].GetComponent<PotionTileDarkStatus>();
        PotionTileBombStatus pBomb = pBoard.LogicalTilesPosition[2, 2].GetComponent<PotionTileBombStatus>();
        Assert.NotNull(pDark);
        Assert.NotNull(pBomb);
        Assert.NotNull(pDark.transform.Find("FX_Dark(Clone)"));
        Assert.Equal(8, pBomb.Countdown);

        pBomb.Countdown = 0;
        Commands.Run("swipe left");
        Assert.Equal(GameConstants.LOSE_RESULT, pBoard.GameResult);
        Assert.Equal("LOSE_BY_BOMB", pBoard.LoseReason);
        AssertNoExceptions();
    }

    [Fact]
    public void An_eliminate_potions_chapter_is_won_by_emptying_the_board()
    {
        GameBoard pBoard = PlayChapter(2, 2);
        SetBoard(pBoard, PotionValue.VALUE_8, new Coordinate(0, 2), new Coordinate(0, 3));

        Commands.Run("swipe left");                     // the two combine and leave the board: nothing spawns
        Assert.True(pBoard.HasNoPotionLeft());
        Assert.True(EngineHost.RunUntil(() => pBoard.GameResult == GameConstants.WIN_RESULT, 300, Program.FrameTime));
        AssertNoExceptions();
    }

    // Book 1's chapter 2 with its fixed spawn of an 8 ("8": ["0%", "8-12"]) set to the first move, where the other rules
    // spawn only 2 and 4: the 8 comes after that move.
    [Fact]
    public void A_chapters_fixed_spawn_comes_at_its_move()
    {
        LoadManager.Instance.GetChapterData("b1_l002")["level"]["potion_spawn_rules"]["8"][1].Value = "1";
        GameBoard pBoard = PlayChapter(1, 2);
        SetBoard(pBoard, PotionValue.VALUE_2, new Coordinate(0, 2), new Coordinate(0, 3));

        Commands.Run("swipe left");
        Assert.Equal(1, pBoard.CurrentMoves);
        Assert.Contains(pBoard.ActiveTiles, t => t.PotionValue == PotionValue.VALUE_8);
        AssertNoExceptions();
    }

    // The chapter screen keeps the gameplay scene's load in a static until it is destroyed (see HostPlayTest).
    public override void Dispose()
    {
        foreach (ChapterSelectionScreen pScreen in Object.FindObjectsOfType<ChapterSelectionScreen>())
        {
            Object.DestroyImmediate(pScreen);
        }
        base.Dispose();
    }
}
