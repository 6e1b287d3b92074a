/*
 * Provides static shortcuts that play, loop or stop clips through AudioController by string audio
 * ID, plus a scene instance that plays the button sound on click events. Music goes through
 * PlayBGM, which remembers the last requested ID in the static currentBGM so that a repeated
 * request returns the running track instead of restarting it. StopBGM clears that memory, and
 * ResumeBGM replays the remembered track if it has stopped. Effect methods hand back the
 * AudioObject from AudioController. Start subscribes the click handlers and OnDestroy removes
 * them.
 */
using Solmevio.NGUI;
using Solmevio.Trigger;
using UnityEngine;

/// <summary>
/// Gère la lecture musique de fond
/// </summary>
public class SoundManager : MonoBehaviour
{
    #region Private constants

    /// <summary>
    /// Music IDs passed to AudioController.PlayMusic through PlayBGM; each string has to match an
    /// audio item ID configured in AudioController, because the ID is the only link to a clip.
    /// </summary>
    private const string BGM_START_SCREEN = "bgm_start_screen";
    private const string BGM_SELECTION_SCREEN = "bgm_selection_screen";
    private const string BGM_GAMEPLAY_WORLD_1 = "bgm_gameplay_world_1";
    private const string BGM_GAMEPLAY_WORLD_2 = "bgm_gameplay_world_2";
    private const string BGM_FRENZYMODE_WORLD_1 = "bgm_frenzy_theme_1";
    private const string BGM_FRENZYMODE_WORLD_2 = "bgm_frenzy_theme_2";
    private const string BGM_WIN = "bgm_win";
    private const string BGM_LOSE = "bgm_lose";

    /// <summary>
    /// Effect IDs for AudioController.Play; changing a string here changes which configured item
    /// plays, while the method names callers use stay the same.
    /// </summary>
    private const string SFX_POTION_SOFT = "potion1";
    private const string SFX_POTION_MEDIUM = "potion2";
    private const string SFX_POTION_HIGH = "potion3";

    private const string SFX_BUTTON = "button";
    private const string SFX_LEVEL_SELECTIONS = "levelselection";
    private const string SFX_COMBINE_TILE = "combine";
    private const string SFX_PAINT_BOARD = "paintboard";
    private const string SFX_MOVEMENT_TILE = "movement";
    private const string SFX_SPAWN_TILE = "spawn";

    private const string SFX_DELIVER_POTION = "deliver";
    private const string SFX_WIN = "win";
    private const string SFX_LOSE = "lose";

    private const string SFX_BTN_A = "btn_hit_A";
    private const string SFX_BTN_B = "btn_hit_B";
    private const string SFX_TIP_HIT = "tip_hit";

    private const string SFX_OPTION_SELECT = "option_select";
    private const string SFX_OPTION_CANCEL = "option_cancel";
    private const string SFX_OPTION_SCREEN_OPEN = "option_screen_open";
    private const string SFX_OPTION_SCREEN_CLOSE = "option_screen_close";

    private const string SFX_STAGE_START = "stage_start";
    private const string SFX_TRANSITION_GAMEPLAY = "transition_gameplay";

    private const string SFX_LEVEL_ACHIEVED = "level_achieved";
    private const string SFX_SUPER_LEVEL_ACHIEVED = "super_level_achieved";
    private const string SFX_OBJECTIVE_A_ACHIEVED = "objective_a_achieved";
    private const string SFX_OBJECTIVE_B_ACHIEVED = "objective_b_achieved";
    private const string SFX_OBJECTIVE_FULL_ACHIEVED = "full_objective_achieved";
    private const string SFX_MOVE_OVER = "move_over_01_alt";
    private const string SFX_SPECIAL_MOVE = "special_move";
    private const string SFX_FALSE_MOVE = "false_move";
    private const string SFX_BOMB_COUNTDOWN = "bomb_countdown_loop";
    private const string SFX_BOMB_EXPLOSION = "bomb_explosion";

    private const string SFX_ITEM_COMBINE_A = "item_combine_a";
    private const string SFX_ITEM_COMBINE_B = "item_combine_b";
    private const string SFX_ITEM_COMBINE_C = "item_combine_c";
    private const string SFX_ITEM_COMBINE_D = "item_combine_d";

    private const string SFX_BOOK_MOVE = "book_move";
    private const string SFX_BOOK_CLOSE = "book_close";
    private const string SFX_BOOK_OPEN = "book_open";
    private const string SFX_BOOK_UNLOCKED = "book_unlocked";
    private const string SFX_BOOK_APPEAR = "book_appear";
    private const string SFX_BOOK_PAGE_TURNS = "page_turns";

    private const string SFX_BTN_HIT_GAME_ENTER = "btn_hit_game_enter";
    private const string SFX_MAGIC_DOOR_OPENS_01 = "magic_door_opens_01";
    private const string SFX_MAGIC_DOOR_OPENS_02 = "magic_door_opens_02";
    private const string SFX_MAGIC_DOOR_OPENS_03 = "magic_door_opens_03";
    private const string SFX_CHARACTER_APPEAR = "character_appear";
    private const string SFX_CHARACTER_MOVES = "character_moves";
    private const string SFX_CHARACTER_VANISHES = "character_vanishes";
    private const string SFX_STAR_01 = "star_01";
    private const string SFX_STAR_02 = "star_02";
    private const string SFX_STAR_03 = "star_03";
    private const string SFX_STAR_SUPER = "star_super";
    private const string SFX_CURRENCY_EARN = "currency_earn";
    private const string SFX_HIGHSCORE_ACHIEVED01 = "highscore_achieved01";
    private const string SFX_HIGHSCORE_ACHIEVED02 = "highscore_achieved02";
    private const string SFX_HIGHSCORE_ACHIEVED03 = "highscore_achieved03";
    private const string SFX_ACTIVATE_RUNE = "activate_rune";
    private const string SFX_CHAPTER_FAILED = "chapter_failed";
    private const string SFX_POTION_DELIVER = "potion_deliver";
    private const string SFX_SPECIAL_MOVE_UNDO = "special_move_undo";
    private const string SFX_UNDO_DISAPPEAR = "undo_disappear";
    private const string SFX_UNDO_MOVES = "undo_moves";
    /// <summary>
    /// The same constant is used by PlayTimeCounting to start the alert and by StopTimeCounting to
    /// find and stop it, which keeps the two paired.
    /// </summary>
    private const string SFX_TIME_COUNT = "time_alert01";
    private const string SFX_TIME_FINISH = "time_alert02";
    private const string SFX_TUTORIAL_START = "tutorial_start";
    private const string SFX_INGAME_GOAL = "ingame_goal";
    private const string SFX_OBJECT_IN = "object_in";
    private const string SFX_OBJECT_OUT = "object_out";
    private const string SFX_CONTENT_UNLOCK = "content-unlocked";
    private const string SFX_MODE_UNLOCK = "mode-unlocked";

    private const string SFX_DARKPOTION_CAST = "casting-darkpotion";
    private const string SFX_DEFAULT_CAST = "casting-default";
    /// <summary>
    /// Looped casting sound started and stopped by PlayCastingLevelupLoop; the one-shot ID above it
    /// is used by PlayCastingLevelupOneshot.
    /// </summary>
    private const string SFX_DEFAULT_CAST_LOOP = "casting-default-loop";
    private const string SFX_FIXEDPOTION_CAST = "casting-fixed";
    private const string SFX_FROZENPOTION_CAST = "casting-freeze";
    private const string SFX_HIDDENPOTION_CAST = "casting-hidden";
    private const string SFX_SILENCE_CAST = "casting-silence";
    private const string SFX_UNBLOCK_CAST = "casting-unblock";

    /// <summary>
    /// Chosen by PlayPvpCountdown from its step argument: 3, 2 and 1 map to the numbered clips, and
    /// 0 maps to the go clip.
    /// </summary>
    private const string SFX_PVP_COUNTDOWN_3 = "match-countdown-3";
    private const string SFX_PVP_COUNTDOWN_2 = "match-countdown-2";
    private const string SFX_PVP_COUNTDOWN_1 = "match-countdown-1";
    private const string SFX_PVP_COUNTDOWN_GO = "match-countdown-go";
    private const string SFX_PVP_WIN = "match-win";
    private const string SFX_PVP_LOSE = "match-lose";
    private const string SFX_PVP_RESULT_POPUP = "results-popup";

    #endregion

    /// <summary>
    /// Static, so it outlives scene loads and is shared by all callers; empty means no music is
    /// wanted, which ResumeBGM checks before restarting anything.
    /// </summary>
    private static string currentBGM = string.Empty;

    /// <summary>
    /// Each PlayBGM wrapper only picks an ID; the logic that avoids restarting a track lives in
    /// PlayBGM.
    /// </summary>
    public static AudioObject PlayBGMWin()
    {
        return PlayBGM(BGM_WIN);
    }

    public static AudioObject PlayBGMLose()
    {
        return PlayBGM(BGM_LOSE);
    }

    public static AudioObject PlayBGMStart()
    {
        return PlayBGM(BGM_START_SCREEN);
    }

    public static AudioObject PlayBGMSelection()
    {
        return PlayBGM(BGM_SELECTION_SCREEN);
    }

    public static AudioObject PlayBGMWorld1()
    {
        return PlayBGM(BGM_GAMEPLAY_WORLD_1);
    }

    public static AudioObject PlayBGMWorld2()
    {
        return PlayBGM(BGM_GAMEPLAY_WORLD_2);
    }

    public static AudioObject PlayBGMFrenzyModeWorld1()
    {
        return PlayBGM(BGM_FRENZYMODE_WORLD_1);
    }

    public static AudioObject PlayBGMFrenzyModeWorld2()
    {
        return PlayBGM(BGM_FRENZYMODE_WORLD_2);
    }

    /// <summary>
    /// Returns the existing music object when the same ID is requested while it still plays. For
    /// example, calling PlayBGMWorld1 twice in a row keeps the first playback going, but calling it
    /// after the track has ended, or after PlayBGMWorld2, starts it from the beginning.
    /// </summary>
    private static AudioObject PlayBGM(string BGM)
    {
        // IsPlaying covers the case where currentBGM still names a track that has ended or was
        // stopped elsewhere; that track is then played again.
        if (currentBGM == BGM && AudioController.IsPlaying(BGM))
        {
            return AudioController.GetCurrentMusic();
        }
        else
        {
            // Recorded before PlayMusic so that ResumeBGM later targets this track.
            currentBGM = BGM;
            return AudioController.PlayMusic(BGM);
        }
    }

    /// <summary>
    /// fadeOut is a duration in seconds; exactly 0, the default, stops the music at once through
    /// AudioController.StopMusic.
    /// </summary>
    public static void StopBGM(float fadeOut = 0)
    {
        // Cleared on both paths, so ResumeBGM does nothing afterwards and the next PlayBGM with
        // the same ID always starts fresh instead of returning the fading object.
        currentBGM = string.Empty;

        if (fadeOut == 0)
        {
            AudioController.StopMusic();
        }
        else if (AudioController.GetCurrentMusic() != null)
        {
            // Runs only when there is current music; the fade duration goes to a new SoundFadeOut
            // component added to the music's GameObject.
            SoundFadeOut fader = AudioController.GetCurrentMusic().gameObject.AddComponent<SoundFadeOut>();
            fader.init(fadeOut);
        }
    }
    
    /// <summary>
    /// Restarts the remembered track only when one is set and it is not playing, for example after
    /// music was stopped outside StopBGM; after StopBGM it does nothing because currentBGM is
    /// empty.
    /// </summary>
    public static void ResumeBGM()
    {
        if (currentBGM != string.Empty && !AudioController.IsPlaying(currentBGM))
        {
            PlayBGM(currentBGM);
        }
    }

    /// <summary>
    /// The effect methods from here on return the AudioObject that AudioController.Play gives back.
    /// </summary>
    public static AudioObject PlayDeliverPotionSFX()
    {
        return AudioController.Play(SFX_DELIVER_POTION);
    }

    public static AudioObject PlayButtonSFX()
    {
        return AudioController.Play(SFX_BUTTON);
    }

    public static AudioObject PlayLevelSelectionSFX()
    {
        return null;
    }

    public static AudioObject PlayPaintBoardSFX()
    {
        return AudioController.Play(SFX_PAINT_BOARD);
    }

    public static AudioObject PlayCombineSFX()
    {
        return AudioController.Play(SFX_COMBINE_TILE);
    }

    public static AudioObject PlayMovementSFX()
    {
        return AudioController.Play(SFX_MOVEMENT_TILE);
    }

    public static AudioObject PlaySpawn()
    {
        return null;
    }

    public static AudioObject PlayWin()
    {
        return AudioController.Play(SFX_WIN);
    }

    public static AudioObject PlayLose()
    {
        return AudioController.Play(SFX_LOSE);
    }

    public static AudioObject PlayPotionSoftSFX()
    {
        return AudioController.Play(SFX_POTION_SOFT);
    }
    public static AudioObject PlayPotionMediumSFX()
    {
        return AudioController.Play(SFX_POTION_MEDIUM);
    }
    public static AudioObject PlayPotionHighSFX()
    {
        return AudioController.Play(SFX_POTION_HIGH);
    }

    public static AudioObject PlayGoal()
    {
        return AudioController.Play(SFX_INGAME_GOAL);
    }

    public static AudioObject PlayTutorialStart()
    {
        return AudioController.Play(SFX_TUTORIAL_START);
    }

    public static AudioObject PlayBtnA()
    {
        return AudioController.Play(SFX_BTN_A);
    }

    public static AudioObject PlayBtnB()
    {
        return AudioController.Play(SFX_BTN_B);
    }

    public static AudioObject PlayTipHit()
    {
        return AudioController.Play(SFX_TIP_HIT);
    }

    public static AudioObject PlayOptionSelect()
    {
        return AudioController.Play(SFX_OPTION_SELECT);
    }

    public static AudioObject PlayOptionCancel()
    {
        return AudioController.Play(SFX_OPTION_CANCEL);
    }

    public static AudioObject PlayOptionScreenOpen()
    {
        return AudioController.Play(SFX_OPTION_SCREEN_OPEN);
    }

    public static AudioObject PlayOptionScreenClose()
    {
        return AudioController.Play(SFX_OPTION_SCREEN_CLOSE);
    }

    public static AudioObject PlayStageStart()
    {
        return AudioController.Play(SFX_STAGE_START);
    }

    public static AudioObject PlayTransitionGameplay()
    {
        return AudioController.Play(SFX_TRANSITION_GAMEPLAY);
    }

    public static AudioObject PlayButtonHitGameEnter()
    {
        return AudioController.Play(SFX_BTN_HIT_GAME_ENTER);
    }

    public static AudioObject PlayMagicDoorOpen(float delay = 0)
    {
        // Picks a door clip from the random integer; the default label shares case 1, so any value
        // without its own case plays the first clip.
        switch (Random.Range(1, 3))
        {
            case 1:
            default:
                return AudioController.Play(SFX_MAGIC_DOOR_OPENS_01, 1, delay, 0);
            case 2:
                return AudioController.Play(SFX_MAGIC_DOOR_OPENS_02, 1, delay, 0);
            case 3:
                return AudioController.Play(SFX_MAGIC_DOOR_OPENS_03, 1, delay, 0);
        }
    }



    public static AudioObject PlayLevelAchieved()
    {
        return AudioController.Play(SFX_LEVEL_ACHIEVED);
    }

    public static AudioObject PlaySuperLevelAchieved()
    {
        return AudioController.Play(SFX_SUPER_LEVEL_ACHIEVED);
    }

    public static AudioObject PlayObjectiveAchieved()
    {
        switch (Random.Range(1, 2))
        {
            case 1:
            default:
                return AudioController.Play(SFX_OBJECTIVE_A_ACHIEVED);
            case 2:
                return AudioController.Play(SFX_OBJECTIVE_A_ACHIEVED);
        }
    }

    public static AudioObject PlayObectiveFullAchieved()
    {
        return AudioController.Play(SFX_OBJECTIVE_FULL_ACHIEVED);
    }

    public static AudioObject PlayMoveOver()
    {
        return AudioController.Play(SFX_MOVE_OVER);
    }

    public static AudioObject PlaySpecialMove()
    {
        return AudioController.Play(SFX_SPECIAL_MOVE);
    }

    public static AudioObject PlayFalseMove()
    {
        return AudioController.Play(SFX_FALSE_MOVE);
    }

    /// <summary>
    /// AudioController.Play with a Transform plays the sound at that object and ties it to it, so
    /// the countdown follows the given parent.
    /// </summary>
    public static AudioObject PlayBombCountdown(Transform parent)
    {
        return AudioController.Play(SFX_BOMB_COUNTDOWN, parent);
    }

    public static AudioObject PlayBombExplosion()
    {
        return AudioController.Play(SFX_BOMB_EXPLOSION);
    }

    /// <summary>
    /// Picks an item-combine clip at random; the default branch falls back to clip A.
    /// </summary>
    public static AudioObject PlayItemCombine()
    {
        switch (Random.Range(1, 4))
        {
            case 1:
            default:
                return AudioController.Play(SFX_ITEM_COMBINE_A);
            case 2:
                return AudioController.Play(SFX_ITEM_COMBINE_B);
            case 3:
                return AudioController.Play(SFX_ITEM_COMBINE_C);
            case 4:
                return AudioController.Play(SFX_ITEM_COMBINE_D);
        }
    }

    // Book
    public static AudioObject PlayBookMove()
    {
        return AudioController.Play(SFX_BOOK_MOVE);
    }

    public static AudioObject PlayBookClose(float delay = 0)
    {
        return AudioController.Play(SFX_BOOK_CLOSE);
    }

    /// <summary>
    /// The arguments after the ID are volume 1, the delay in seconds and a start offset of 0; other
    /// methods that forward a delay use the same pattern.
    /// </summary>
    public static AudioObject PlayBookOpen(float delay = 0)
    {
        return AudioController.Play(SFX_BOOK_OPEN, 1, delay, 0);
    }

    public static AudioObject PlayBookUnlocked()
    {
        return AudioController.Play(SFX_BOOK_UNLOCKED);
    }

    public static AudioObject PlayBookAppear()
    {
        return AudioController.Play(SFX_BOOK_APPEAR);
    }

    public static AudioObject PlayBookPageTurns(float delay = 0)
    {
        return AudioController.Play(SFX_BOOK_PAGE_TURNS, 1, delay, 0);
    }

    public static AudioObject PlayObjectIn(float delay = 0)
    {
        return AudioController.Play(SFX_OBJECT_IN, 1, delay, 0);
    }

    public static AudioObject PlayObjectOut(float delay = 0)
    {
        return AudioController.Play(SFX_OBJECT_OUT, 1, delay, 0);
    }

    public static AudioObject PlayCharacterAppear()
    {
        return AudioController.Play(SFX_CHARACTER_APPEAR);
    }

    public static AudioObject PlayCharacterMoves()
    {
        return AudioController.Play(SFX_CHARACTER_MOVES);
    }

    public static AudioObject PlayCurrencyEarn()
    {
        return AudioController.Play(SFX_CURRENCY_EARN);
    }

    public static AudioObject PlayHighScoreAchieved()
    {
        switch (Random.Range(1, 3))
        {
            case 1:
            default:
                return AudioController.Play(SFX_HIGHSCORE_ACHIEVED01);
            case 2:
                return AudioController.Play(SFX_HIGHSCORE_ACHIEVED02);
            case 3:
                return AudioController.Play(SFX_HIGHSCORE_ACHIEVED03);
        }
    }

    /// <summary>
    /// Each star has its own clip and delay, so a caller can space them out: delays of 0, 0.3 and
    /// 0.6 play three stars 0.3 s apart.
    /// </summary>
    public static AudioObject PlayStar1(float delay = 0)
    {
        return AudioController.Play(SFX_STAR_01, 1, delay, 0);
    }

    public static AudioObject PlayStar2(float delay = 0)
    {
        return AudioController.Play(SFX_STAR_02, 1, delay, 0);
    }

    public static AudioObject PlayStar3(float delay = 0)
    {
        return AudioController.Play(SFX_STAR_03, 1, delay, 0);
    }

    public static AudioObject PlayStarSuper(float delay = 0)
    {
        return AudioController.Play(SFX_STAR_SUPER, 1, delay, 0);
    }

    public static AudioObject PlayActivateRune()
    {
        return AudioController.Play(SFX_ACTIVATE_RUNE);
    }

    public static AudioObject PlayChapterFailed()
    {
        return AudioController.Play(SFX_CHAPTER_FAILED);
    }

    public static AudioObject PlayPotionDeliver()
    {
        return AudioController.Play(SFX_POTION_DELIVER);
    }

    /// <summary>
    /// Unlike most methods here, delay has no default value, so callers must always supply it.
    /// </summary>
    public static AudioObject PlaySpecialMoveUndo(float delay)
    {
        return AudioController.Play(SFX_SPECIAL_MOVE_UNDO, 1, delay, 0);
    }

    public static AudioObject PlayUndoDisappear(float delay)
    {
        return AudioController.Play(SFX_UNDO_DISAPPEAR, 1, delay, 0);
    }

    public static AudioObject PlayUndoMoves(float delay)
    {
        return AudioController.Play(SFX_UNDO_MOVES, 1, delay, 0);
    }

    public static AudioObject PlayTimeCounting(float delay)
    {
        return AudioController.Play(SFX_TIME_COUNT, 1, delay, 0);
    }

    /// <summary>
    /// Stops the timer alert by its ID; the IsPlaying check skips the call when the alert is not
    /// active.
    /// </summary>
    public static void StopTimeCounting()
    {
        if (AudioController.IsPlaying(SFX_TIME_COUNT))
        {
            AudioController.Stop(SFX_TIME_COUNT);
        }
    }

    public static AudioObject PlayTimeFinish(float delay)
    {
        return null;
    }

    /// <summary>
    /// Maps a countdown step to its clip, with 3, 2, 1 and 0 (go) each playing one clip.
    /// </summary>
    public static AudioObject PlayPvpCountdown(int step)
    {
        if (step == 3)
        {
            return AudioController.Play(SFX_PVP_COUNTDOWN_3);
        }
        else if (step == 2)
        {
            return AudioController.Play(SFX_PVP_COUNTDOWN_2);
        }
        else if (step == 1)
        {
            return AudioController.Play(SFX_PVP_COUNTDOWN_1);
        }
        else if (step == 0)
        {
            return AudioController.Play(SFX_PVP_COUNTDOWN_GO);
        }
        // Any other step, such as 4 or -1, plays nothing and returns null, so callers must handle
        // a null result.
        return null;
    }

    public static AudioObject PlayPvpWin()
    {
        return AudioController.Play(SFX_PVP_WIN);
    }

    public static AudioObject PlayPvpLose()
    {
        return AudioController.Play(SFX_PVP_LOSE);
    }

    public static AudioObject PlayPvpResultPopup()
    {
        return AudioController.Play(SFX_PVP_RESULT_POPUP);
    }

    public static AudioObject PlayPowerupUnlocked()
    {
        return AudioController.Play(SFX_CONTENT_UNLOCK);
    }

    public static AudioObject PlayModeUnlocked()
    {
        return AudioController.Play(SFX_MODE_UNLOCK);
    }

    public static AudioObject PlayCastingBomb()
    {
        return null;
    }

    public static AudioObject PlayCastingFreeze()
    {
        return AudioController.Play(SFX_FROZENPOTION_CAST);
    }

    public static AudioObject PlayCastingDark()
    {
        return AudioController.Play(SFX_DARKPOTION_CAST);
    }

    public static AudioObject PlayCastingUnblock()
    {
        return AudioController.Play(SFX_UNBLOCK_CAST);
    }

    public static AudioObject PlayCastingSilence()
    {
        return AudioController.Play(SFX_SILENCE_CAST);
    }

    /// <summary>
    /// When bPlay is true, starts the looping casting clip and returns its AudioObject. When false,
    /// stops that ID with a 1-second fade and returns null, so one method both starts and ends the
    /// loop.
    /// </summary>
    public static AudioObject PlayCastingLevelupLoop(bool bPlay)
    {
        if(bPlay)
        {
           return AudioController.Play(SFX_DEFAULT_CAST_LOOP); 
        }
        
        AudioController.Stop(SFX_DEFAULT_CAST_LOOP, 1f);
        return null;
    }

    public static AudioObject PlayCastingLevelupOneshot()
    {
           return AudioController.Play(SFX_DEFAULT_CAST); 
    }

    public static AudioObject PlayCastingHiddenBlock()
    {
        return AudioController.Play(SFX_HIDDENPOTION_CAST);
    }

    /// <summary>
    /// Click sounds need a scene instance for these subscriptions; the static play methods work
    /// without one.
    /// </summary>
    protected void Start()
    {
        // Any ON_BUTTON_CLICKED event plays the B button sound, whatever its parameters.
        RenrenorTriggerManager.AddEvent(NGUI_EVENT.ON_BUTTON_CLICKED, OnClickButton);
        // Game-button clicks go through OnClickGameButton, which filters them before playing
        // anything.
        RenrenorTriggerManager.AddEvent(PooksGameEvents.OnClickButton, OnClickGameButton);
    }

    protected void OnDestroy()
    {
        // The counterpart of the AddEvent calls in Start; it keeps handlers from being called on a
        // destroyed component.
        RenrenorTriggerManager.RemoveEvent(this);
    }

    protected void OnClickButton(RenrenorTriggerEvent pEvent)
    {
        PlayBtnB();
    }

    protected void OnClickGameButton(RenrenorTriggerEvent pEvent)
    {
        // Only game-button events whose first parameter is a TutorialPopup play a sound; all
        // others are ignored here.
        if (pEvent.HasParam<TutorialPopup>(0))
        {
            PlayBtnB();
        }
    }
}
