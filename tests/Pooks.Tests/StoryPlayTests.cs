using Pooks;
using PooksHost;
using UnityEngine;
using Xunit;

// S: story and endless play through the host: the potions-on-board and deliver-potion chapters are won by play, a win
// pays its chapter's crystals of its new stars, a retried chapter's special tiles start as the data gives them, the
// endless mode from the intro ends on its results page (with the best of the earlier runs) and goes back to the intro;
// the objective before a level and the shelf's drag.
public class StoryPlayTests : EngineTest
{
    [Fact]
    public void A_potions_on_board_chapter_is_won_by_holding_its_potions_and_the_win_pays_the_crystals_of_its_new_star()
    {
        LoadManager.Instance.GetChapterData("b1_l003")["level"]["currency_on_win"][0].Value = "100";   // not chapter 1's 10
        GameBoard pBoard = PlayChapter(1, 3);           // "have a 16 on the board", one star at 16 points, 100 crystals
        int iCrystals = PlayerStatus.Instance.GetPlayerCurrency();
        SetBoard(pBoard, PotionValue.VALUE_8, new Coordinate(3, 2), new Coordinate(3, 3));

        Commands.Run("swipe right");                    // the two 8 make a 16
        Assert.True(pBoard.GameIsAlreadyWon);

        Assert.True(EngineHost.RunUntil(() => pBoard.GameResult == GameConstants.WIN_RESULT, 6000, Program.FrameTime));
        Commands.Run("wait 4");
        Commands.Run("tap OnlyOption");                 // a power unlocked by the win, if any
        Commands.Run("wait 4");
        Assert.Equal(iCrystals + 100, PlayerStatus.Instance.GetPlayerCurrency());
        Assert.Contains("GameScreen/TotalCurrency/Value: " + (iCrystals + 100), Commands.Run("show"));
        AssertNoExceptions();
    }

    [Fact]
    public void A_deliver_potion_chapter_is_won_by_bringing_its_potion_to_the_mark()
    {
        GameBoard pBoard = PlayChapter(2, 6);           // an 8 to deliver at the top left
        SetBoard(pBoard, PotionValue.VALUE_4, new Coordinate(3, 2), new Coordinate(3, 3));
        Commands.Run("swipe right");                    // an 8 and its points, away from the mark
        Assert.False(pBoard.GameIsAlreadyWon);

        SetBoard(pBoard, PotionValue.VALUE_8, new Coordinate(0, 2));
        Commands.Run("swipe left");
        Assert.True(pBoard.LogicalTilesPosition[0, 0].ForcedImmovable);   // delivered: it stays on its mark
        Assert.True(pBoard.GameIsAlreadyWon);
        AssertNoExceptions();
    }

    [Fact]
    public void A_retried_chapter_starts_its_special_tiles_with_the_turns_of_the_data()
    {
        GameBoard pBoard = PlayChapter(1, 5);           // "4p3t": protected for 3 turns
        ProtectedPotionTile pTile = (ProtectedPotionTile)pBoard.LogicalTilesPosition[1, 1];
        Assert.Equal(3, pTile.TurnsToUnblock);
        Assert.False(pTile.IsCombinable);
        pTile.TurnsToUnblock = 0;                       // as at the end of a play
        pTile.IsCombinable = true;

        Commands.Run("tap PauseButton");
        Commands.Run("wait 1");
        Commands.Run("tap PopUpPause/RetryButton");
        Assert.True(EngineHost.RunUntil(() => pBoard.CanReset && pBoard.IsWaitingInput() && pBoard.LogicalTilesPosition[1, 1] is ProtectedPotionTile, 600, Program.FrameTime));
        pTile = (ProtectedPotionTile)pBoard.LogicalTilesPosition[1, 1];
        Assert.Equal(3, pTile.TurnsToUnblock);
        Assert.False(pTile.IsCombinable);
        AssertNoExceptions();
    }

    [Fact]
    public void Endless_from_the_intro_pauses_on_the_back_key_ends_on_its_results_page_and_goes_back_to_the_intro()
    {
        Player.Fresh();
        Program.Start(RepoRoot(), DataFolder, null);
        Commands.Run("tap OnlyOption");
        Commands.Run("tap EndlessButton");
        Assert.True(EngineHost.RunUntil(() => GameBoard.Instance != null && GameBoard.Instance.IsWaitingInput(), 600, Program.FrameTime));
        Assert.DoesNotContain("Menu/", Commands.Run("show"));

        Commands.Run("key Escape");
        Assert.Contains("PopUpPause", Commands.Run("show"));
        Commands.Run("tap PopUpPause/CloseButton");
        Commands.Run("wait 1");
        SetBoard(GameBoard.Instance, PotionValue.VALUE_8, new Coordinate(3, 2), new Coordinate(3, 3));
        Commands.Run("swipe right");                    // 16 points

        GameBoard.Instance.GoToLosingState();           // the play ends
        Commands.Run("wait 6");
        string sShown = Commands.Run("show");
        Assert.Contains("GameOverScreen/Popup/_dyn_ENDLESS", sShown);
        Assert.DoesNotContain("_dyn_FAILED", sShown);

        Commands.Run("tap ContinueButton");
        Commands.Run("wait 3");
        sShown = Commands.Run("show");
        Assert.Contains("screens: IntroScreen", sShown);
        Assert.Contains("IntroScreen/MainMenu/StoryButton", sShown);

        Commands.Run("tap EndlessButton");              // and plays again: its page shows the best of the earlier runs
        Assert.True(EngineHost.RunUntil(() => GameBoard.Instance != null && GameBoard.Instance.IsWaitingInput(), 600, Program.FrameTime));
        GameBoard.Instance.GoToLosingState();
        Commands.Run("wait 6");
        Assert.Contains("Popup/highScoreText: 16", Commands.Run("show"));
        Commands.Run("tap ContinueButton");
        Commands.Run("wait 3");
        Commands.Run("tap EndlessButton");
        Assert.True(EngineHost.RunUntil(() => GameBoard.Instance != null && GameBoard.Instance.IsWaitingInput(), 600, Program.FrameTime));
        AssertNoExceptions();

        Commands.Run("key Escape");                     // then leaves for a chapter of the story (the board's own
        Commands.Run("tap PopUpPause/LeaveButton");     // progress bar gone with its scene)
        Commands.Run("wait 5");
        Commands.Run("tap StoryButton");
        Commands.Run("wait 5");
        Commands.Run("tap Book1/BookModel");
        Commands.Run("wait 3");
        Commands.Run("tap Chapter1");
        Commands.Run("tap PlayButton");
        Assert.True(EngineHost.RunUntil(() => GameBoard.Instance != null && GameBoard.Instance.IsWaitingInput(), 600, Program.FrameTime));
        AssertNoExceptions();
    }

    // A player with book 2 open and no chapter played yet (as after a restored save) finds the shelf at book 2.
    [Fact]
    public void The_shelf_comes_in_at_the_last_book_open()
    {
        Player.Fresh().SaveUnblockedBook(2);
        Program.Start(RepoRoot(), DataFolder, null);
        Commands.Run("tap OnlyOption");
        Commands.Run("tap StoryButton");
        Commands.Run("wait 5");
        Assert.Equal(2, VerticalMenu.Instance.GetActualWorldId());
        AssertNoExceptions();
    }

    [Fact]
    public void The_objective_shows_before_a_level_and_a_swipe_browses_the_shelf()
    {
        Player.Fresh();
        Program.Start(RepoRoot(), DataFolder, null);
        Commands.Run("tap OnlyOption");
        Commands.Run("tap StoryButton");
        Commands.Run("wait 5");
        Commands.Run("swipe up");
        Commands.Run("wait 2");
        Assert.Contains("Book2(Clone)/BookModel", Commands.Run("show"));
        Commands.Run("swipe down");
        Commands.Run("wait 2");
        Commands.Run("tap Book1/BookModel");
        Commands.Run("wait 3");
        Commands.Run("tap PlayButton");
        Commands.Run("wait 1.5");
        Assert.Contains("PopupObjective/ContentScore/Value: 60", Commands.Run("show"));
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
