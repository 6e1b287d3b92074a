/*
 * Checks the menus and popups around play: pausing, retrying and leaving a level, the options and
 * their back key, signing in for achievements, sound switches, credits, the rating prompt,
 * back-key handling on the intro and shelf, and the returning player's tutorial. StartGame makes a
 * fresh player, optionally marks it past its first session, starts the host and, for a first
 * session, closes the notice it shows; OpenFirstChapter goes from the intro through the shelf to
 * book 1's chapter screen and returns what is shown. Tests tap paths, press keys and wait, then
 * check the "show" text or state such as the board timer, audio volumes, opened URLs and quit
 * requests.
 */
using System;
using System.Reflection;
using PooksHost;
using UnityEngine;
using Xunit;

// The menus and popups around play, through the host's typed commands.
public class PopupJobsTests : EngineTest
{
    // A player past the first session's notice, on the intro. The menu tells that it opened once per app run (a
    // static): each test is a new run.
    private void StartGame(bool bFirstSession = true)
    {
        PlayerStatus pStatus = Player.Fresh();
        if (!bFirstSession)
        {
            // Set before the game starts so it reads a returning player; then no notice is shown,
            // and the welcome-back tutorial appears instead.
            pStatus.SetFirstSession(false);
        }
        Program.Start(RepoRoot(), DataFolder, null);
        // The notice appears only in a first session, so tapping it otherwise would hit nothing or
        // another option.
        if (bFirstSession)
        {
            Commands.Run("tap OnlyOption");
        }
        Commands.Run("wait 2");
    }

    private static string OpenFirstChapter()
    {
        Commands.Run("tap StoryButton");
        Commands.Run("wait 5");
        Commands.Run("tap Book1/BookModel");
        Commands.Run("wait 3");
        return Commands.Run("show");
    }

    [Fact]
    public void A_level_is_paused_retried_and_left()
    {
        StartGame();
        OpenFirstChapter();
        Commands.Run("tap PlayButton");
        Commands.Run("wait 6");

        Commands.Run("tap PauseButton");
        Assert.Contains("PopUpPause", Commands.Run("show"));
        // Pausing stops the board's timer as well as showing the popup.
        Assert.True(Pooks.GameBoard.Instance.TimerPaused);

        Commands.Run("tap RetryButton");
        Commands.Run("wait 8");
        string sShown = Commands.Run("show");
        Assert.DoesNotContain("PopUpPause", sShown);
        // A retry restarts the chapter: score and moves back to 0, with all 30 of its moves left.
        Assert.Contains("board: score 0, moves 0 (30 left)", sShown);

        Commands.Run("tap PauseButton");
        Commands.Run("tap LeaveButton");
        Commands.Run("wait 5");
        sShown = Commands.Run("show");
        Assert.DoesNotContain("GameScreen", sShown);
        Assert.Contains("ChapterSelectionScreen/content/FirstPage/PlayButton", sShown);
        AssertNoExceptions();
    }

    [Fact]
    public void The_options_open_from_the_menu_and_close_with_the_back_key()
    {
        StartGame();
        Commands.Run("tap OptionsButton");
        Assert.Contains("PopUpOptions/CreditsButton", Commands.Run("show"));

        // The back key closes the options popup.
        Commands.Run("key Escape");
        Assert.DoesNotContain("PopUpOptions", Commands.Run("show"));
        AssertNoExceptions();
    }

    [Fact]
    public void Signing_in_from_the_options_sends_the_achievements_and_opens_their_screen()
    {
        StartGame();
        string sShown = Play("tap StoryButton", "wait 5", "tap OptionsButton", "wait 2", "tap GooglePlayButton", "wait 3", "show");
        Assert.Contains("PopUpOptions/GooglePlayButton/Label: Achievements", sShown);
        UnityEngine.SocialPlatforms.IAchievement[] vSent = null;
        // The callback fills vSent; the next assert needs it to have run by then.
        Social.LoadAchievements(v => vSent = v);
        // Signing in sends the second-book achievement with some progress.
        Assert.Contains(vSent, a => a.id == "ACHIEVEMENT_SECOND_BOOK" && a.percentCompleted > 0);

        // The same button, now labelled Achievements, opens their screen on the next tap.
        Assert.Contains("the platform's achievements", Play("tap GooglePlayButton", "wait 1", "show"));
        AssertNoExceptions();
    }

    [Fact]
    public void Sound_and_music_are_switched_off_and_stay_off()
    {
        StartGame();
        Commands.Run("tap OptionsButton");
        Commands.Run("tap SfxSwitch");
        Commands.Run("tap MusicSwitch");
        Commands.Run("tap PopUpOptions/CloseButton");

        // Both the saved switches and the audio categories' volumes read 0 once switched off.
        Assert.Equal(0, PlayerStatus.Instance.GetSFXStatus());
        Assert.Equal(0, PlayerStatus.Instance.GetBGMStatus());
        Assert.Equal(0f, AudioController.GetCategory("SFX").Volume);
        Assert.Equal(0f, AudioController.GetCategory("BGM").Volume);

        // Reopening the options shows the switches from the saved state.
        Commands.Run("tap OptionsButton");
        string sShown = Commands.Run("show");
        Assert.Contains("PopUpOptions/SfxSwitch/Off: off", sShown);
        Assert.Contains("PopUpOptions/MusicSwitch/Off: off", sShown);
        AssertNoExceptions();
    }

    [Fact]
    public void The_credits_open_from_the_options_and_close()
    {
        StartGame();
        Commands.Run("tap OptionsButton");
        Commands.Run("tap CreditsButton");
        Assert.Contains("CreditsScreen/ScrollArea/Content/01_Element/title: ", Commands.Run("show"));

        Commands.Run("tap CreditsScreen/CloseButton");
        string sShown = Commands.Run("show");
        Assert.DoesNotContain("CreditsScreen", sShown);
        Assert.Contains("PopUpOptions", sShown);
        AssertNoExceptions();
    }

    [Fact]
    public void A_player_some_minutes_in_is_asked_to_rate_and_goes_to_the_store()
    {
        StartGame();
        // The clock synchronised with the server (what its answer does) and the stage that the prompt waits for.
        RenrenorTimerUtility.SetServerTime(DateTime.Now.Ticks);
        // Unlocks levels 1 up to MinStageToAskForRate; a missing setting gives 0 and unlocks none.
        for (int i = 1; i <= GameManager.GetInstance().GameDefs.GetInt("MinStageToAskForRate", 0); i++)
        {
            PlayerStatus.Instance.SaveUnblockedLevel(i);
        }
        // The cooldown times 60, e.g. a value of 3 gives "wait 180".
        Commands.Run("wait " + 60 * GameManager.GetInstance().GameDefs.GetInt("AskForRateStartupCooldown", 0));

        Assert.Contains("OptionTwo/Label: Rate now", OpenFirstChapter());
        Commands.Run("tap OptionTwo");

        // "Rate now" opens the store's URL and records that the player rated.
        Assert.Contains(GameManager.GetInstance().GameDefs.GetStoreUrl(), EngineHost.OpenedUrls);
        Assert.True(PlayerPrefsX.GetBool("PlayerRatedGame"));
        AssertNoExceptions();
    }

    [Fact]
    public void The_back_key_on_the_intro_quits_after_confirmation()
    {
        StartGame();
        Commands.Run("key Escape");
        Assert.Contains("Do you really want to leave the game?", Commands.Run("show"));
        // The quit is only requested after the confirmation's OptionTwo.
        Assert.False(EngineHost.QuitRequested);

        Commands.Run("tap OptionTwo");
        Assert.True(EngineHost.QuitRequested);
        AssertNoExceptions();
    }

    [Fact]
    public void The_back_key_on_the_shelf_goes_back_to_the_intro()
    {
        StartGame();
        Commands.Run("tap StoryButton");
        Commands.Run("wait 5");
        Commands.Run("key Escape");
        Commands.Run("wait 2");
        // Carriage returns are stripped so the trailing "\n" also matches Windows line endings; it
        // makes IntroScreen the last screen listed.
        Assert.Contains("screens: IntroScreen\n", Commands.Run("show").Replace("\r", string.Empty));

        Assert.Contains("ChapterSelectionScreen/content/FirstPage/PlayButton", OpenFirstChapter());
        AssertNoExceptions();
    }

    [Fact]
    public void A_returning_player_is_welcomed_back_by_the_data_tutorial()
    {
        StartGame(false);
        Assert.Contains("TutorialPopup/Content/Message/Description: Welcome back, apprentice!", Commands.Run("show"));

        // Each tap on the background moves to the tutorial's next message, and the last one closes
        // it.
        Commands.Run("tap TutorialPopup/Content/Background");
        Assert.Contains("Description: Your potions are waiting.", Commands.Run("show"));
        Commands.Run("tap TutorialPopup/Content/Background");

        Assert.DoesNotContain("TutorialPopup", Commands.Run("show"));
        Assert.True(Profile.IsTutorialCompleted("Welcome_Back"));
        AssertNoExceptions();
    }
}
