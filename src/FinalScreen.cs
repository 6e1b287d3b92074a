/*
 * Builds and plays the end-of-level results screen, and writes the run's outcome into the player's
 * saved progress. Init must run first: it copies the run's results into the *Init fields, saves
 * progress and any powerup unlocked by a win, picks the music and shows an end-game label with a
 * Win or Lose trigger. EnablePopup then hides the label and sends the stored values to the
 * endless, win or lose builder. These builders compute score, stars and currency, save them and
 * start the animation coroutines. Each animated piece waits its own delay and then scales in from
 * zero, and one shared skip flag set by a click ends every pending wait at once. After the longest
 * delay the ranking or connect button appears, and UpdateInfo listens for the Facebook restore
 * event until the object is disabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using FyberPlugin;
using Solmevio.Trigger;
using Pooks;
using UnityEngine;
using Gartetec;
using Solmevio.Web;

/// <summary>
/// Keeps a run's results from Init until the popup is built, along with the score, star and
/// high-score state that the builders set and that sharing and the animations read later.
/// </summary>
public class FinalScreen : Singleton<FinalScreen>
{
    [SerializeField]
    private GameObject endGameLabel;

    [SerializeField]
    private GameObject popup;

    [SerializeField]
    private GameObject debugTextsContainer;

    [SerializeField]
    private GUIText result;

    [SerializeField]
    private GUIText scoreText;

    [SerializeField]
    private GUIText scoreBonusText;

    [SerializeField]
    private GUIText time;

    [SerializeField]
    private GUIText moves;

    [SerializeField]
    private GUIText bookPlayed;

    [SerializeField]
    private GUIText levelPlayed;

    [SerializeField]
    private tk2dTextMesh titleEndless;

    [SerializeField]
    private tk2dTextMesh titleChapter;

    [SerializeField]
    private tk2dTextMesh titleComplete;

    [SerializeField]
    private tk2dTextMesh titleFailed;

    [SerializeField]
    private tk2dTextMesh scoreTotalText;

    [SerializeField]
    private tk2dTextMesh highScoreText;

    [SerializeField]
    private tk2dTextMesh starsNumber;

    [SerializeField]
    private OkButton okButton;

    [SerializeField]
    private tk2dTextMesh loseReason;

    [SerializeField]
    private StarsManager starsManager;

    [SerializeField]
    private GameObject unlockedPowerup;

    [SerializeField]
    private PowerUpUnlockedPopUp pPowerupUnlockedPopUp;

    private List<int> starCondition;

    /// <summary>
    /// On a win, the run's score without the bonus part, used only by the debug texts.
    /// </summary>
    private int score;

    private int scoreBonus;

    /// <summary>
    /// Score shown and saved: score plus bonus on a win, the parsed score on a loss or an endless
    /// run.
    /// </summary>
    private int scoreTotal;

    [SerializeField]
    private SmallRanking smallRanking;

    [SerializeField]
    private GameObject connectButton;

    [SerializeField]
    private GameObject rankingPlayerPrefab;

    private GameObject avatar;

    private List<RankingPlayer> rankingObjects;

    private bool rankingGlobal;

    [SerializeField]
    private Animator pageBackgroundAnimator;

    /// <summary>
    /// Each delay field is the time in seconds that piece waits in WaitForDelay before it appears;
    /// a click can cut every wait short.
    /// </summary>
    [SerializeField]
    private float pageBackgroundDelay;

    [SerializeField]
    private Animator titleAnimator;

    [SerializeField]
    private float titleDelay;

    [SerializeField]
    private Animator clothAnimator;

    [SerializeField]
    private float clothDelay;

    [SerializeField]
    private Animator playAgainAnimator;

    [SerializeField]
    private Animator continueAnimator;

    [SerializeField]
    private float buttonsDelay;

    [SerializeField]
    private Animator highScoreLabelAnimator;

    [SerializeField]
    private float highScoreLabelDelay;

    [SerializeField]
    private Animator currentScoreAnimator;

    [SerializeField]
    private float currentScoreDelay;

    /// <summary>
    /// Delay before the score count-up starts, kept apart from the delay before the score panel
    /// pops in.
    /// </summary>
    [SerializeField]
    private float currentScoreCountDelay;

    [SerializeField]
    private Animator highScoreAnimator;

    [SerializeField]
    private float highScoreDelay;

    [SerializeField]
    private Animator rankingAnimator;

    [SerializeField]
    private float rankingDelay;

    [SerializeField]
    private Animator buttonConnectAnimator;

    [SerializeField]
    private Animator buttonShareAnimator;

    [SerializeField]
    private float buttonShareDelay;

    [SerializeField]
    private Animator loseReasonAnimator;

    [SerializeField]
    private float loseReasonDelay;

    /// <summary>
    /// Number of star thresholds in starConditionInit that this run's total reaches; ShareResult
    /// treats more than 3 as the aced case.
    /// </summary>
    private int numberOfStars;

    /// <summary>
    /// Number of thresholds that the level's saved score already reached before this run.
    /// </summary>
    private int oldNumberOfStars;

    /// <summary>
    /// Stars gained by this run: numberOfStars minus oldNumberOfStars, never below zero.
    /// </summary>
    private int numberOfNewStars;

    /// <summary>
    /// These four flags mark which of threshold indexes 0 to 3 this run reached for the first time;
    /// StarsManager.InitStars receives them.
    /// </summary>
    private bool isStarOneNew;

    private bool isStarTwoNew;

    private bool isStarThreeNew;

    private bool isStarAcedNew;

    private Vector3 originalCurrencyPosition;

    /// <summary>
    /// Set only on a win in a non-event chapter that unlocks a powerup. When it is non-null, the
    /// unlock popup comes before the win animations and the powerup icon pops in after them.
    /// </summary>
    private PowerupPvpData pUnlockedPowerupPvpData;

    /// <summary>
    /// The *Init fields copy the Init arguments, so EnablePopup can build the page later without
    /// having them passed again.
    /// </summary>
    private string resultInit;

    private string scoreInit;

    private string scoreBonusInit;

    private string timeInit;

    private string movesInit;

    private int gamePercentageInit;

    private GameMode gameModeInit;

    private List<int> starConditionInit;

    private string loseReasonInit;

    private string bookNameInit;

    private string chapterNumberInit;

    private int levelPlayedInit;

    private List<int> currencyGainedInit;

    private ProgressBar progressBarInit;

    private int undoTimesUsedInit;

    private float highestPotionCombinedInit;

    /// <summary>
    /// True when this run beat the saved level score; ShareResult uses it to choose the record
    /// texts.
    /// </summary>
    private bool isHighScore;

    /// <summary>
    /// One flag shared by every WaitForDelay and Scale coroutine. Once a click sets it, all pending
    /// waits end and every running scale snaps to full size. StartWinAnimations and
    /// StartLoseAnimations clear it again.
    /// </summary>
    private bool m_bSkipAnimations;

    /// <summary>
    /// Length in seconds of each Scale pop-in.
    /// </summary>
    private float m_fDuration = 0.3f;

    private EaseType m_eAnimEase = EaseType.CubeOut;

    /// <summary>
    /// Must be called before EnablePopup, because EnablePopup and the builders read only the fields
    /// stored here.
    /// </summary>
    public void Init(string _result, string _score, string _scoreBonus, string _time, string _moves, int _percentage, GameMode _gameMode, List<int> _starCondition, string _loseReason, string _bookName, int _levelPlayed, List<int> _currencyGained, ProgressBar _progressBar, int _undoTimesUsed, float _highestPotionCombined, string _chapterNumber)
    {
        isHighScore = false;

        resultInit = _result;
        scoreInit = _score;
        scoreBonusInit = _scoreBonus;
        timeInit = _time;
        movesInit = _moves;
        gamePercentageInit = _percentage;
        gameModeInit = _gameMode;
        starConditionInit = _starCondition;
        loseReasonInit = _loseReason;
        bookNameInit = _bookName;
        levelPlayedInit = _levelPlayed;
        currencyGainedInit = _currencyGained;
        progressBarInit = _progressBar;
        undoTimesUsedInit = _undoTimesUsed;
        highestPotionCombinedInit = _highestPotionCombined;
        chapterNumberInit = _chapterNumber;

        // Hides every animated piece, so each one appears only when its own animation coroutine
        // turns it on.
        DisableAllAnimators();

        // Cleared first so a powerup unlocked by an earlier run cannot show again.
        pUnlockedPowerupPvpData = null;
        unlockedPowerup.SetActive(false);

        if (_result == GameConstants.WIN_RESULT)
        {
            // Event chapters skip both saving progress and the powerup unlock lookup, so an event
            // win never unlocks a powerup here.
            var bIsEvent = Singleton<LoadManager>.Instance.IsChapterEvent(_levelPlayed);

            if (!bIsEvent)
            {
                PlayerStatus.Instance.SaveProgress(_levelPlayed);
                pUnlockedPowerupPvpData = PowerupsManager.Instance.GetUnlockedSuperPower(_levelPlayed);
            }

            SoundManager.PlayBGMWin();

            if (pUnlockedPowerupPvpData != null)
            {
                // The popup receives this object and the method name ContinueToResultsScreen,
                // which WinScreen otherwise calls directly. It stays hidden until WinScreen turns
                // it on, so the win animations wait until the player is done with it.
                pPowerupUnlockedPopUp =  Singleton<PopUpManager>.Instance.ShowPowerUpUnlockedPopUp( pUnlockedPowerupPvpData, gameObject, "ContinueToResultsScreen" );
                pPowerupUnlockedPopUp.gameObject.SetActive( false );

                // save the powerup in player status:
                string powerupTypeString = pUnlockedPowerupPvpData.GetPowerupType().ToString();

                int currentPowerupQtty = PlayerStatus.Instance.GetPowerupQuantity(powerupTypeString);
                // At powerup level 1 or below, the buy amount is added to the stock: 2 held with a
                // buy amount of 3 becomes 5. At a higher level the quantity is kept as it is and
                // only the unlock stage is stored.
                if (PlayerStatus.Instance.GetPowerupLevel(powerupTypeString) <= 1)
                {
                    PlayerStatus.Instance.SetPowerup(powerupTypeString, currentPowerupQtty + pUnlockedPowerupPvpData.GetBuyAmount(), pUnlockedPowerupPvpData.GetUnlockStage());
                }
                else
                {
                    PlayerStatus.Instance.SetPowerup(powerupTypeString, currentPowerupQtty, pUnlockedPowerupPvpData.GetUnlockStage());
                }                                
            }
        }
        else
        {
            SoundManager.PlayBGMLose();
        }

        // Stops the time-counting sound on every result, win or lose.
        SoundManager.StopTimeCounting();

        EnableLabel();
    }

    private void EnableLabel()
    {
        endGameLabel.SetActive(true);
        popup.SetActive(false);

        // A result that is neither WIN_RESULT nor LOSE_RESULT shows the label with no trigger.
        if (resultInit == GameConstants.WIN_RESULT)
        {
            endGameLabel.GetComponent<Animator>().SetTrigger("Win");
        }
        else if (resultInit == GameConstants.LOSE_RESULT)
        {
            endGameLabel.GetComponent<Animator>().SetTrigger("Lose");
        }
    }

    private void EnablePopup()
    {
        endGameLabel.SetActive(false);
        popup.SetActive(true);

        // Endless mode is checked first, so an endless run never reaches the win or lose builders
        // whatever its result, and it is given 0 currency.
        if (gameModeInit.Id == GameModeId.ENDLESS)
        {
            EndlessScreen(resultInit, scoreInit, scoreBonusInit, timeInit, movesInit, gameModeInit, starConditionInit, loseReasonInit, bookNameInit, levelPlayedInit, 0, progressBarInit, undoTimesUsedInit, highestPotionCombinedInit);
        }
        else if (resultInit == GameConstants.WIN_RESULT)
        {
            // The next level is chosen before WinScreen saves the level score and stars.
            SetupNextLevel();

            WinScreen(resultInit, scoreInit, scoreBonusInit, timeInit, movesInit, gameModeInit, starConditionInit, loseReasonInit, bookNameInit, levelPlayedInit, currencyGainedInit, progressBarInit, undoTimesUsedInit, highestPotionCombinedInit);
        }
        else if (resultInit == GameConstants.LOSE_RESULT)
        {
            LoseScreen(resultInit, scoreInit, scoreBonusInit, timeInit, movesInit, gameModeInit, starConditionInit, loseReasonInit, bookNameInit, levelPlayedInit, currencyGainedInit, progressBarInit, undoTimesUsedInit, highestPotionCombinedInit);
        }
    }

    /// <summary>
    /// Chooses the level to store as the player's last level after a win.
    /// </summary>
    protected void SetupNextLevel()
    {
        int iNextChapter = levelPlayedInit;

        int iCurrentLevel = iNextChapter;

        bool bIsEvent = Singleton<LoadManager>.Instance.IsChapterEvent(iNextChapter);

        // For an event chapter the next id is used only if it belongs to the same book; otherwise
        // the played level itself is kept.
        if (bIsEvent)
        {
            int iBookSelected = Singleton<LoadManager>.Instance.GetChapterBookIdByChapterId(iNextChapter);

            int iNextLevel = iNextChapter + 1;

            int iNextChapterBookId = Singleton<LoadManager>.Instance.GetChapterBookIdByChapterId(iNextLevel);

            if (iNextChapterBookId == iBookSelected)
            {
                iCurrentLevel = iNextLevel;
            }
        }
        else
        {
            int iNumberOfChapters = Singleton<LoadManager>.Instance.GetNumberOfChapters();
            // For a normal chapter the next level is capped at the chapter count: with 10
            // chapters, finishing level 10 gives 11, which is clamped back to 10.
            iCurrentLevel = Mathf.Clamp(levelPlayedInit + 1, 0, iNumberOfChapters);
        }

        int playerStars = PlayerStatus.Instance.GetNumberOfStars();
        int bookStars = Singleton<LoadManager>.Instance.GetBookStars(iCurrentLevel);
        // The last level is saved only when the player's total stars reach the star requirement of
        // that level's book, so a level the player cannot enter yet is never stored.
        if (playerStars >= bookStars)
        {
            PlayerStatus.Instance.SaveLastLevel(iCurrentLevel);
        }
    }


    /// <summary>
    /// Does nothing when there is no Facebook object. The current screen's name in title case is
    /// sent along with the login.
    /// </summary>
    private void ConnectToFacebook()
    {
        if (RenrenorDirect.Facebook != null)
        {
            string sScreenName = Singleton<Screens>.Instance.ActualScreen.ToString().toTitleCase();
            StartCoroutine(ConnectToFacebookCoroutine(sScreenName));
        }
    }

    protected IEnumerator ConnectToFacebookCoroutine(string sScreenName)
    {
        RenrenorFacebookExt.EnableLoading(true);

        // Shows the loading indicator and waits for the connection check to finish before starting
        // the login.
        yield return StartCoroutine(GameWebService.GetInstance().CheckConnectionCoroutine(false, false));

        RenrenorFacebookExt.LoginExt(RenrenorDirect.Facebook, sScreenName);
    }

    /// <summary>
    /// Same as the overload above, but it passes callback objects and method names to the login;
    /// ShareResult uses it to run itself again after a login.
    /// </summary>
    protected IEnumerator ConnectToFacebookCoroutine(string sScreenName, GameObject loggedInCallbackTarget, string loggedInCallback, GameObject loginFailCallbackTarget, string loginFailCallback)
    {
        RenrenorFacebookExt.EnableLoading(true);

        yield return StartCoroutine(GameWebService.GetInstance().CheckConnectionCoroutine(false, false));

        RenrenorFacebookExt.LoginExt(RenrenorDirect.Facebook, sScreenName, loggedInCallbackTarget, loggedInCallback, loginFailCallbackTarget, loginFailCallback);
    }

    /// <summary>
    /// Runs with null from RankingAnimation and EndlessScreen, and with the event object when the
    /// Facebook restore event fires. Only the event path refreshes the star count text.
    /// </summary>
    private void UpdateInfo(RenrenorTriggerEvent renrenorTriggerEvent)
    {
        bool bConnected = RenrenorDirect.Facebook != null && RenrenorDirect.Facebook.IsLogged();

        if (bConnected)
        {
            this.ShowRanking(this.levelPlayedInit);

            if (renrenorTriggerEvent != null)
            {
                this.starsNumber.text = PlayerStatus.Instance.GetNumberOfStars().ToString();
            }

            int iLevelPlayed = Singleton<Screens>.Instance.ChapterSelectionScreen.LevelBeingPlayed.LevelID;
            int highscore = PlayerStatus.Instance.GetScorePerLevel(iLevelPlayed);

            // The run counts as a high score when its total is at least the saved score of the
            // level now being played.
            this.isHighScore = this.scoreTotal >= highscore;

            if (this.isHighScore)
            {
                this.scoreTotal = highscore;
            }

            this.highScoreText.text = highscore.ToString();

            this.highScoreLabelAnimator.gameObject.SetActive(this.isHighScore);
        }

        // The connect button shows only while logged out; the share button and the ranking show
        // only while logged in.
        this.connectButton.gameObject.SetActive(!bConnected);
        this.buttonShareAnimator.gameObject.SetActive(bConnected);
        this.rankingAnimator.gameObject.SetActive(bConnected);
    }

    internal void ShareResult()
    {
        if(RenrenorDirect.Facebook == null)
        {
            return;
        }
        
        // When logged out, the login is started with ShareResult as its success callback on this
        // object, so sharing happens after the login. No failure callback is given.
        if (!RenrenorDirect.Facebook.IsLogged())
        {
            string sScreenName = string.Empty;

            GameScreen gameScreen = Pooks.GameBoard.Instance.GameScreen;

            if (gameScreen != null)
            {
                sScreenName = Pooks.GameBoard.Instance.GameScreen.name;
            }

            StartCoroutine(ConnectToFacebookCoroutine(sScreenName, gameObject, "ShareResult", null, string.Empty));
        }
        else
        {
            // Keeps only the digits of the book name, so "Book 12" becomes "12" for the <book>
            // placeholder.
            string bookName = System.Text.RegularExpressions.Regex.Replace(bookNameInit, "[^\\d]", string.Empty);

            string sShareName = string.Empty;
            string sShareDescription = string.Empty;
            string sShareLink = StringTable.GetText("FACEBOOK_SHARE_LINK");
            string sSharePicture = StringTable.GetText("FACEBOOK_SHARE_PICTURE");
            string sShareCaption = StringTable.GetText("share_caption_default");

            // Only wins post to the feed; a logged-in player who lost gets no post.
            if (this.resultInit == GameConstants.WIN_RESULT)
            {
                // The loading indicator is turned on here and turned off in OnPostFeedResult.
                RenrenorFacebookExt.EnableLoading(true);

                // Text priority is aced (more than 3 stars), then new record, then the common
                // text.
                if (this.numberOfStars > 3)
                {
                    sShareName = StringTable.GetText("share_score_aced_title");
                    sShareDescription = StringTable.GetText("share_score_aced_description");
                }
                else if (this.isHighScore)
                {
                    sShareName = StringTable.GetText("share_score_record_title");
                    sShareDescription = StringTable.GetText("share_score_record_description");
                }
                else
                {
                    sShareName = StringTable.GetText("share_score_common_title");
                    sShareDescription = StringTable.GetText("share_score_common_description");
                }

                sShareName = sShareName.Replace("<book>", bookName).Replace("<chapter>", chapterNumberInit);
                sShareDescription = sShareDescription.Replace("<score>", this.scoreInit.ToString()).Replace("<stars>", this.numberOfStars.ToString());

                RenrenorDirect.Facebook.PostFeed(sShareLink, sShareName, sShareCaption, sShareDescription, sSharePicture, OnPostFeedResult);
            }
        }
    }

    /// <summary>
    /// An empty error with no cancellation shows the success popup. A cancellation with no error
    /// shows nothing, and any error shows the failure popup. Both popups use the purchase popup
    /// titles.
    /// </summary>
    private void OnPostFeedResult(bool cancelled, string resultError)
    {
        RenrenorFacebookExt.EnableLoading(false);

        if (string.IsNullOrEmpty(resultError))
        {
            if (!cancelled)
            {
                Singleton<PopUpManager>.Instance.ShowMessagePopup(StringTable.GetText("PURCHASE_SUCCESSFUL_TITLE"), StringTable.GetText("FACEBOOK_SHARE_SUCCESSFUL"), "Ok");
            }
        }
        else
        {
            Singleton<PopUpManager>.Instance.ShowMessagePopup(StringTable.GetText("PURCHASE_FAILED_TITLE"), StringTable.GetText("FACEBOOK_SHARE_FAIL"), "Ok");
        }
    }

    private void WinScreen(string strResult, string strScore, string strScoreBonus, string strTime, string strMoves, GameMode gameMode, List<int> starCondition, string loseReason, string bookName, int levelPlayed, List<int> currencyGained, ProgressBar progressBar, int undoTimesUsed, float highestPotionCombined)
    {
        // Stops any pending Invoke calls on this component before the page is set up.
        CancelInvoke();

        isStarOneNew = false;
        isStarTwoNew = false;
        isStarThreeNew = false;
        isStarAcedNew = false;

        titleChapter.gameObject.SetActive(true);
        titleComplete.gameObject.SetActive(true);
        titleFailed.gameObject.SetActive(false);
        titleEndless.gameObject.SetActive(false);

        scoreTotalText.gameObject.SetActive(true);
        highScoreText.gameObject.SetActive(true);
        highScoreLabelAnimator.gameObject.SetActive(false);

        ChapterSelectionScreen chapterSelectionScreen = Singleton<Screens>.Instance.ChapterSelectionScreen;

        this.loseReason.gameObject.SetActive(false);
        // The OK button's current parameter is saved in previousParameter before its input mapping
        // is set.
        okButton.previousParameter = okButton.parameter;
        okButton.inputMapping = "Ok";

        Condition currentCondition = GameModeManager.Instance.CurrentCondition;

        // strScore already includes the bonus: "1500" with a "300" bonus gives score 1200, bonus
        // 300 and scoreTotal 1500. int.Parse throws if either string is not a number.
        score = int.Parse(strScore) - int.Parse(strScoreBonus);
        scoreBonus = int.Parse(strScoreBonus);

        PlayerStatus.Instance.SaveUnblockedLevel(levelPlayed + 1);

        scoreTotal = score + scoreBonus;

        // This is the best score saved before this run; SaveLevelScore further down writes the new
        // one, so this read must come first.
        int levelScore = PlayerStatus.Instance.GetScorePerLevel(chapterSelectionScreen.LevelBeingPlayed.LevelID);

        numberOfStars = 0;
        oldNumberOfStars = 0;

        // Example with thresholds [1000, 2000, 3000, 4000], a saved score of 1500 and a run of
        // 3200: old stars 1, stars 3, isStarTwoNew and isStarThreeNew set, new stars 2. A saved
        // score of 0 counts no old stars and marks every reached star as new.
        for (int i = 0; i < starCondition.Count; i++)
        {
            if (levelScore >= starCondition[i] && levelScore != 0)
            {
                oldNumberOfStars++;
            }

            if (scoreTotal >= starCondition[i])
            {
                numberOfStars++;

                if (levelScore < starCondition[i] || levelScore == 0)
                {
                    if (i == 0)
                    {
                        isStarOneNew = true;
                    }
                    else if (i == 1)
                    {
                        isStarTwoNew = true;
                    }
                    else if (i == 2)
                    {
                        isStarThreeNew = true;
                    }
                    else if (i == 3)
                    {
                        isStarAcedNew = true;
                    }
                }
            }
        }

        numberOfNewStars = numberOfStars - oldNumberOfStars;
        numberOfNewStars = numberOfNewStars >= 0 ? numberOfNewStars : 0;

        // The crystals of each new star go to the player, shown on the game screen's crystals.
        int iGainedCurrency = CalculateGainedCurrency(strResult, currencyGained, scoreTotal, oldNumberOfStars, numberOfNewStars);
        // CalculateGainedCurrency reads the numberOfNewStars field set just above, so the clamp
        // has to run first.
        if (iGainedCurrency > 0)
        {
            PlayerStatus.Instance.AddCurrency(iGainedCurrency);
            Pooks.GameBoard.Instance.GameScreen.ShowTotalCurrencyLabel();
        }

        starsNumber.text = PlayerStatus.Instance.GetNumberOfStars().ToString();

        // Stars are added to the player only when this run beats the saved score and reaches more
        // thresholds than before. They are added to the book found for the level being played.
        if (levelScore < scoreTotal)
        {
            isHighScore = true;

            if (numberOfStars - oldNumberOfStars > 0)
            {
                int chapterId = chapterSelectionScreen.LevelBeingPlayed.LevelID;
                int bookId = Singleton<LoadManager>.Instance.GetBookId(chapterId);
                PlayerStatus.Instance.AddStars(bookId, chapterId, numberOfNewStars);
            }
        }

        // Saves the new level score and then writes the player status to storage.
        chapterSelectionScreen.SaveLevelScore(scoreTotal);
        PlayerStatus.Instance.Save();

        string screenName = Singleton<Screens>.Instance.ActualScreen.ToString().toTitleCase();
        PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnChapterCompleted, PlayerStatus.Instance.GetNumberOfStars());

        // Shows the previous best. The count animation gets this label and calls
        // OnAchieveHighScore, which brings in the high-score label.
        highScoreText.text = levelScore.ToString();

        scoreTotalText.gameObject.GetComponent<ScoreCountAnimation>().SetScore(scoreTotal,highScoreText,OnAchieveHighScore);

        // With a powerup unlock, the unlock popup is shown and the animations wait for it;
        // otherwise the results animations start now.
        if ( pUnlockedPowerupPvpData != null )
        {
            pPowerupUnlockedPopUp.gameObject.SetActive( true );
            SoundManager.PlayPowerupUnlocked();
        }
        else
        {
            ContinueToResultsScreen();
        }

        StartCoroutine(StringTable.ReplaceTextsCoroutine(gameObject, true));

        if (Singleton<DebugUtils>.Instance.endGameScreenDebugInfo)
        {
            debugTextsContainer.SetActive(true);
            result.text = strResult;
            scoreText.text = score + " Score";
            scoreBonusText.text = scoreBonus + " Frenzy Score";
            time.text = strTime + " Seconds";
            moves.text = strMoves + " Moves";
            this.bookPlayed.text = "Book Played: " + bookName;
            this.levelPlayed.text = "Level Played: " + levelPlayed;
        }
        else
        {
            debugTextsContainer.SetActive(false);
        }

        // Back input leaves the screen through GoBackToGameplay until CloseScreen or OnDisable
        // removes the callback.
        Singleton<RenrenorBackButton>.Instance.AddCallback(GoBackToGameplay);
        Singleton<Screens>.Instance.EnableInput(true, "GameWon");
    }

    private void ContinueToResultsScreen()
    {
        StartCoroutine(StartWinAnimations());
    }

    private void LoseScreen(string strResult, string strScore, string strScoreBonus, string strTime, string strMoves, GameMode gameMode, List<int> starCondition, string loseReason, string bookName, int levelPlayed, List<int> currencyGained, ProgressBar progressBar, int undoTimesUsed, float highestPotionCombined)
    {
        // Stops any pending Invoke calls, as on the win page.
        CancelInvoke();

        titleChapter.gameObject.SetActive(true);
        titleComplete.gameObject.SetActive(false);
        titleFailed.gameObject.SetActive(true);
        titleEndless.gameObject.SetActive(false);

        buttonShareAnimator.gameObject.SetActive(false);
        scoreTotalText.gameObject.SetActive(false);
        highScoreText.gameObject.SetActive(false);
        highScoreLabelAnimator.gameObject.SetActive(false);

        ChapterSelectionScreen chapterSelectionScreen = Singleton<Screens>.Instance.ChapterSelectionScreen;

        int levelScore = PlayerStatus.Instance.GetScorePerLevel(chapterSelectionScreen.LevelBeingPlayed.LevelID);

        this.loseReason.gameObject.SetActive(true);
        // The lose reason is a string table key, not display text.
        this.loseReason.text = StringTable.GetText(loseReason);

        // On a loss the whole score counts as the total and the bonus is zeroed; nothing is saved
        // to the level score.
        scoreTotal = int.Parse(strScore);
        scoreBonus = 0;

        PlayerStatus.Instance.Save();

        string screenName = Singleton<Screens>.Instance.ActualScreen.ToString().toTitleCase();

        starsNumber.text = PlayerStatus.Instance.GetNumberOfStars().ToString();

        StartCoroutine(StartLoseAnimations());
        StartCoroutine(StringTable.ReplaceTextsCoroutine(gameObject, true));

        if (Singleton<DebugUtils>.Instance.endGameScreenDebugInfo)
        {
            debugTextsContainer.SetActive(true);
            scoreText.text = score + " Score";
            scoreBonusText.text = scoreBonus + " Frenzy Score";
            time.text = strTime + " Seconds";
            moves.text = strMoves + " Moves";
            this.bookPlayed.text = "Book Played: " + bookName;
            this.levelPlayed.text = "Level Played: " + levelPlayed;
        }
        else
        {
            debugTextsContainer.SetActive(false);
        }

        Singleton<RenrenorBackButton>.Instance.AddCallback(GoBackToGameplay);
        Singleton<Screens>.Instance.EnableInput(true, "GameLost");

        // Fired last, after the page, the back callback and input are set up.
        PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnChapterFailed);
    }

    private void EndlessScreen(string strResult, string strScore, string strScoreBonus, string strTime, string strMoves, GameMode gameMode, List<int> starCondition, string loseReason, string bookPlayed, int levelPlayed, int currencyGained, ProgressBar progressBar, int undoTimesUsed, float highestPotionCombined)
    {
        CancelInvoke();

        // Sets the connect, share and ranking visibility first; the share button is then forced
        // off below.
        this.UpdateInfo(null);

        titleChapter.gameObject.SetActive(false);
        titleComplete.gameObject.SetActive(false);
        titleFailed.gameObject.SetActive(false);
        titleEndless.gameObject.SetActive(true);

        buttonShareAnimator.gameObject.SetActive(false);

        ChapterSelectionScreen chapterSelectionScreen = Singleton<Screens>.Instance.ChapterSelectionScreen;

        if (Singleton<DebugUtils>.Instance.endGameScreenDebugInfo)
        {
            debugTextsContainer.SetActive(true);
            result.text = "GAME OVER";
        }
        else
        {
            debugTextsContainer.SetActive(false);
        }

        // The OK button's parameter is set to "StartScreen" here.
        okButton.parameter = "StartScreen";

        // Endless runs show no stars, and no stars or currency are awarded.
        starsManager.gameObject.SetActive(false);

        // The previous best is read before SaveLevelScore stores this run's score, so the
        // high-score label compares against the old value.
        highScoreText.text = PlayerStatus.Instance.GetScorePerLevel(chapterSelectionScreen.LevelBeingPlayed.LevelID).ToString();

        scoreTotal = int.Parse(strScore);
        chapterSelectionScreen.SaveLevelScore(scoreTotal);
        scoreTotalText.gameObject.SetActive(true);
        highScoreText.gameObject.SetActive(true);
        this.loseReason.gameObject.SetActive(false);
        scoreTotalText.gameObject.GetComponent<ScoreCountAnimation>().SetScore(scoreTotal, highScoreText, OnAchieveHighScore);

        // The page and its buttons come in as on the lose page, the score counts up as on the win page.
        StartCoroutine(StartLoseAnimations());
        StartCoroutine(CurrentScoreAnimation());
        StartCoroutine(CurrentScoreCountAnimation());
        StartCoroutine(HighScoreAnimation());

        StartCoroutine(StringTable.ReplaceTextsCoroutine(gameObject, true));

        if (Singleton<DebugUtils>.Instance.endGameScreenDebugInfo)
        {
            debugTextsContainer.SetActive(true);
            scoreText.text = score + " Score";
            scoreBonusText.text = scoreBonus + " Frenzy Score";
            time.text = strTime + " Seconds";
            moves.text = strMoves + " Moves";
            this.bookPlayed.text = "Book Played: " + bookPlayed;
            this.levelPlayed.text = "Level Played: " + levelPlayed;
        }
        else
        {
            debugTextsContainer.SetActive(false);
        }

        Singleton<RenrenorBackButton>.Instance.AddCallback(GoBackToGameplay);
        Singleton<Screens>.Instance.EnableInput(true, "GameLost");
    }

    private void DisableAllAnimators()
    {
        pageBackgroundAnimator.gameObject.SetActive(false);
        titleAnimator.gameObject.SetActive(false);
        clothAnimator.gameObject.SetActive(false);
        highScoreLabelAnimator.gameObject.SetActive(false);
        currentScoreAnimator.gameObject.SetActive(false);
        highScoreAnimator.gameObject.SetActive(false);
        rankingAnimator.gameObject.SetActive(false);
        playAgainAnimator.gameObject.SetActive(false);
        continueAnimator.gameObject.SetActive(false);
        buttonConnectAnimator.gameObject.SetActive(false);
        buttonShareAnimator.gameObject.SetActive(false);
        loseReasonAnimator.gameObject.SetActive(false);
    }

    private IEnumerator StartWinAnimations()
    {
        starsManager.InitStars(starConditionInit, scoreTotal, isStarOneNew, isStarTwoNew, isStarThreeNew, isStarAcedNew, StarsNumberAnimation);

        // Coroutines are started by method name, so every string must match a method here exactly.
        // The two arrays are paired by index.
        string[] methods = { "PageBackgroundAnimation", "TitleAnimation", "ClothAnimation", "CurrentScoreAnimation", "CurrentScoreCountAnimation", "HighScoreAnimation", "ButtonShareAnimation", "ButtonsAnimation" };
        float[] delays = { pageBackgroundDelay, titleDelay, clothDelay, currentScoreDelay, currentScoreCountDelay, highScoreDelay, buttonShareDelay, buttonsDelay };

        float fMaxDelay = 0.0f;

        m_bSkipAnimations = false;

        for (int i = 0; i < methods.Length; i++)
        {
            StartCoroutine(methods[i]);

            fMaxDelay = Mathf.Max(delays[i], fMaxDelay);
        }

        // Waits for the longest delay plus one second, for example 2.5 seconds when the largest
        // delay is 1.5. A click ends the wait early.
        yield return StartCoroutine(WaitForDelay(fMaxDelay + 1.0f));

        RankingAnimation();

        if (pUnlockedPowerupPvpData != null)
        {
            Vector3 normalScale = Vector3.one;
            // The powerup icon grows from zero to full size over 0.5 seconds with a back-out ease,
            // and its sprite comes from the powerup type.
            unlockedPowerup.transform.localScale = Vector3.zero;

            iTween.ScaleTo(unlockedPowerup, iTween.Hash(
                    new object[]
                        {
                            "x", normalScale.x,
                            "y", normalScale.y,
                            "z", normalScale.z,
                            "time", 0.5f,
                            "islocal",
                            true,
                            "easetype",
                            iTween.EaseType.easeOutBack
                        }));

            unlockedPowerup.GetComponent<SpriteRenderer>().sprite = GameSpriteResources.GetSprite(pUnlockedPowerupPvpData.GetPowerupType());
            unlockedPowerup.SetActive(true);
        }

        // Removing before adding keeps UpdateInfo registered once, even when the screen is shown
        // again.
        RenrenorTriggerManager.RemoveEvent("OKTLIB_ON_FB_RESTORED", UpdateInfo);
        RenrenorTriggerManager.AddEvent("OKTLIB_ON_FB_RESTORED", UpdateInfo);
    }

    private IEnumerator StartLoseAnimations()
    {
        // Same sequence as the win page, but with the lose reason in place of score, share and
        // stars, and with no ranking step.
        string[] methods = { "PageBackgroundAnimation", "TitleAnimation", "ClothAnimation", "LoseReasonAnimation", "ButtonsAnimation" };
        float[] delays = { pageBackgroundDelay, titleDelay, clothDelay, loseReasonDelay, buttonsDelay };

        float fMaxDelay = 0.0f;

        m_bSkipAnimations = false;

        for (int i = 0; i < methods.Length; i++)
        {
            StartCoroutine(methods[i]);

            fMaxDelay = Mathf.Max(delays[i], fMaxDelay);
        }

        yield return StartCoroutine(WaitForDelay(fMaxDelay + 1.0f));

        RenrenorTriggerManager.RemoveEvent("OKTLIB_ON_FB_RESTORED", UpdateInfo);
        RenrenorTriggerManager.AddEvent("OKTLIB_ON_FB_RESTORED", UpdateInfo);
    }

    /// <summary>
    /// A left-button press in this frame that is not over UI counts as a skip. It is virtual so a
    /// subclass can change the input.
    /// </summary>
    protected virtual bool CanSkip()
    {
        return (!UICamera.isOverUI) && Input.GetMouseButtonDown(0);
    }

    /// <summary>
    /// MoveTowards never passes fDelay, so the loop ends exactly on the delay, one frame per step.
    /// A delay of zero or an earlier skip returns at once.
    /// </summary>
    private IEnumerator WaitForDelay(float fDelay)
    {
        float fTime = 0.0f;

        while (fTime < fDelay && !m_bSkipAnimations)
        {
            if (CanSkip())
            {
                m_bSkipAnimations = true;
            }

            fTime = Mathf.MoveTowards(fTime, fDelay, Time.deltaTime);

            yield return null;
        }
    }

    /// <summary>
    /// Grows the transform from zero to full scale over m_fDuration along m_eAnimEase. The final
    /// assignment after the loop means a skip, including one set before the call, always leaves the
    /// piece at full size.
    /// </summary>
    private IEnumerator Scale(Transform pTransform)
    {
        Easer pEase = Ease.FromType(m_eAnimEase);

        float fElapsed = 0.0f;

        Vector3 vStart = Vector3.zero;
        Vector3 vTarget = Vector3.one;

        Vector3 vRange = (vTarget - vStart);

        while (fElapsed < m_fDuration && !m_bSkipAnimations)
        {
            if (CanSkip())
            {
                m_bSkipAnimations = true;
            }

            fElapsed = Mathf.MoveTowards(fElapsed, m_fDuration, Time.deltaTime);

            pTransform.localScale = vStart + (vRange * pEase(fElapsed / m_fDuration));

            yield return null;
        }

        pTransform.localScale = vTarget;
    }

    /// <summary>
    /// Waits its delay, turns the background on and scales it in. The other simple piece animations
    /// below follow the same three steps.
    /// </summary>
    private IEnumerator PageBackgroundAnimation()
    {
        yield return StartCoroutine(WaitForDelay(pageBackgroundDelay));

        pageBackgroundAnimator.gameObject.SetActive(true);

        StartCoroutine(Scale(pageBackgroundAnimator.transform));
    }

    private IEnumerator TitleAnimation()
    {
        yield return StartCoroutine(WaitForDelay(titleDelay));

        titleAnimator.gameObject.SetActive(true);

        StartCoroutine(Scale(titleAnimator.transform));
    }

    private IEnumerator ClothAnimation()
    {
        yield return StartCoroutine(WaitForDelay(clothDelay));

        clothAnimator.gameObject.SetActive(true);

        StartCoroutine(Scale(clothAnimator.transform));
    }

    private void OnAchieveHighScore()
    {
        HighscoreLabelAnimation();
    }

    /// <summary>
    /// Called from the score count-up once it reaches the high score. The sound plays only when
    /// animations were not skipped.
    /// </summary>
    private void HighscoreLabelAnimation()
    {
        highScoreLabelAnimator.gameObject.SetActive(true);

        if (!m_bSkipAnimations)
        {
            SoundManager.PlayHighScoreAchieved();
        }

        StartCoroutine(Scale(highScoreLabelAnimator.transform));
    }

    private IEnumerator CurrentScoreAnimation()
    {
        yield return StartCoroutine(WaitForDelay(currentScoreDelay));

        currentScoreAnimator.gameObject.SetActive(true);

        // The currency sound plays only when animations were not skipped.
        if (!m_bSkipAnimations)
        {
            SoundManager.PlayCurrencyEarn();
        }

        StartCoroutine(Scale(currentScoreAnimator.transform));
    }

    private IEnumerator CurrentScoreCountAnimation()
    {
        yield return StartCoroutine(WaitForDelay(currentScoreCountDelay));

        // Passes the skip flag to the count-up, which receives whether the player clicked past the
        // waits.
        scoreTotalText.gameObject.GetComponent<ScoreCountAnimation>().StartCountAnimation(m_bSkipAnimations);
    }

    private IEnumerator HighScoreAnimation()
    {
        yield return StartCoroutine(WaitForDelay(highScoreDelay));

        highScoreAnimator.gameObject.SetActive(true);

        StartCoroutine(Scale(highScoreAnimator.transform));
    }

    /// <summary>
    /// Refreshes the login-dependent buttons first. It then scales in the ranking and requests its
    /// data when logged in, or scales in the connect button when logged out.
    /// </summary>
    private void RankingAnimation()
    {   
        this.UpdateInfo(null);

        if (RenrenorDirect.Facebook != null && RenrenorDirect.Facebook.IsLogged())
        {
            this.ShowRanking(this.levelPlayedInit);

            rankingAnimator.gameObject.SetActive(true);
            StartCoroutine(Scale(rankingAnimator.transform));
        }
        else
        {
            buttonConnectAnimator.gameObject.SetActive(true);
            StartCoroutine(Scale(buttonConnectAnimator.transform));
        }
    }

    private IEnumerator ButtonShareAnimation()
    {
        yield return StartCoroutine(WaitForDelay(buttonShareDelay));

        // The share button stays hidden without a Facebook object or a login, but Scale still runs
        // on it either way.
        if (RenrenorDirect.Facebook != null)
        {   
            this.buttonShareAnimator.gameObject.SetActive(RenrenorDirect.Facebook.IsLogged());
        }
        else
        {
            this.buttonShareAnimator.gameObject.SetActive(false);
        }

        StartCoroutine(Scale(buttonShareAnimator.transform));
    }

    private IEnumerator LoseReasonAnimation()
    {
        yield return StartCoroutine(WaitForDelay(loseReasonDelay));

        loseReasonAnimator.gameObject.SetActive(true);

        StartCoroutine(Scale(loseReasonAnimator.transform));
    }

    /// <summary>
    /// The play-again and continue buttons share one delay and appear together.
    /// </summary>
    private IEnumerator ButtonsAnimation()
    {
        yield return StartCoroutine(WaitForDelay(buttonsDelay));

        playAgainAnimator.gameObject.SetActive(true);

        StartCoroutine(Scale(playAgainAnimator.transform));

        continueAnimator.gameObject.SetActive(true);

        StartCoroutine(Scale(continueAnimator.transform));
    }

    /// <summary>
    /// Called back by StarsManager. Each call raises the shown star count by one until it matches
    /// the count in player data: with "10" shown and 12 stored, it goes to 11, then 12, and then
    /// stays. It fails if the text is not a number.
    /// </summary>
    private void StarsNumberAnimation()
    {
        starsNumber.transform.localScale = Vector3.one;

        int starNumber = int.Parse(starsNumber.text);
        int playerStarCount = PlayerStatus.Instance.Data.GetStarCount();

        if (starNumber != playerStarCount)
        {
            starsNumber.text = (starNumber + 1).ToString();
        }
    }

    /// <summary>
    /// Makes no request while logged out; the result arrives in OnRequestMissionRank.
    /// </summary>
    private void ShowRanking(int iChapterId)
    {
        if (RenrenorDirect.Facebook != null && RenrenorDirect.Facebook.IsLogged())
        {
            GameWebService.GetInstance().CallRequestMissionRank(iChapterId, true, OnRequestMissionRank);
        }
    }

    public void OnRequestMissionRank(RenrenorWebRequestData pRequest, RenrenorWebRequestResponse pResponse)
    {
        // The login is checked again because the reply comes later and the player may have logged
        // out in the meantime. A failed response changes nothing.
        if (RenrenorDirect.Facebook != null && RenrenorDirect.Facebook.IsLogged() && pResponse.Passed())
        {
            RankingConfig rankingConfig = new RankingConfig(LayerMask.NameToLayer("HudGamePlay"), new Vector3(0.0f, 0.0f, 0f), new Vector3(1.0f, 1.0f, 1f), new Vector3(0.75f, 0.75f, 0.75f), false);

            this.smallRanking.SetupRanking(GameWebService.GetJsonObjectResult(pResponse), rankingConfig);
        }
    }

    /// <summary>
    /// A loss earns nothing. Otherwise each star index past the old stars adds its entry from
    /// baseCurrency. With [10, 20, 30], 1 old star and 2 new stars, indexes 1 and 2 give 50. Stars
    /// beyond the list's length earn nothing.
    /// </summary>
    private int CalculateGainedCurrency(string gameResult, List<int> baseCurrency, int score, int _oldNumberOfStars, int _newNumberOfStars)
    {
        if (gameResult == GameConstants.LOSE_RESULT)
        {
            return 0;
        }

        int totalEarnings = 0;

        // The gate reads the numberOfNewStars field, which WinScreen sets to the same value as the
        // argument before the call.
        if (numberOfNewStars > 0)
        {
            totalEarnings = 0;

            int currentStars = _oldNumberOfStars + _newNumberOfStars;

            for (int i = 0; i < Mathf.Min(currentStars, baseCurrency.Count); i++)
            {
                int starNumber = i + 1;

                if (starNumber > _oldNumberOfStars)
                {
                    totalEarnings += baseCurrency[i];
                }
            }
        }

        return totalEarnings;
    }

    /// <summary>
    /// Closes this screen first and then steps the screen stack back.
    /// </summary>
    private void GoBackToGameplay()
    {
        CloseScreen();

        Singleton<Screens>.Instance.BackScreen();
    }

    /// <summary>
    /// Refreshes the star count text before hiding. Deactivating the object also runs OnDisable.
    /// </summary>
    public void CloseScreen()
    {
        starsNumber.text = PlayerStatus.Instance.GetNumberOfStars().ToString();

        gameObject.SetActive(false);

        Singleton<RenrenorBackButton>.Instance.RemoveCallback(GoBackToGameplay);
        Singleton<Screens>.Instance.EnableInput(false, string.Empty);
    }

    private void OnDisable()
    {
        // The back-button singleton is checked for null before use; the trigger event is removed
        // either way.
        if (Singleton<RenrenorBackButton>.Instance != null)
        {
            Singleton<RenrenorBackButton>.Instance.RemoveCallback(GoBackToGameplay);
        }

        RenrenorTriggerManager.RemoveEvent("OKTLIB_ON_FB_RESTORED", UpdateInfo);
    }

    /// <summary>
    /// Opens the description popup only when this run unlocked a powerup.
    /// </summary>
    private void ShowUnlockedPowerupDescription()
    {
        if (pUnlockedPowerupPvpData != null)
        {
            Singleton<PopUpManager>.Instance.ShowPowerUpDescriptionPopUp(pUnlockedPowerupPvpData);
        }
    }
}
