/*
 * Drives an in-game information bar. Each frame it passes the current score to the star indicators
 * and the progress bar, feeds the clock from the moves or time counters, and switches a glow
 * animation and a ticking sound as the limit nears. Setup must run first: it stores the star
 * thresholds and the lose condition that Update reads, and shows only the counters that condition
 * uses. The four-argument overload also loads alert thresholds and fills one support slot per
 * potion. In network mode further members rescale the bar total, show a combination goal tile and
 * mirror both players' scores.
 */
using UnityEngine;
using System.Collections.Generic;

using Pooks;
using Solmevio.Patterns;
using Pooks.Networking;
using Solmevio.Trigger;
using Gartetec;
using Gartetec.Networking;

class Infometer : MonoBehaviour
{
    [SerializeField]
    ScoreBar progressBar;

    /// <summary>
    /// Written from outside this class and read every frame by Update; it is the only score fed to
    /// the stars and the progress bar.
    /// </summary>
    [HideInInspector]
    public int currentPontuation;

    [SerializeField]
    MovesObject movesObject;

    [SerializeField]
    TimeObject timeObject;

    [SerializeField]
    Clock clock;

    [SerializeField]
    GameObject arrows;

    [SerializeField]
    List<StarIndicator> starList;

    [SerializeField]
    List<Support> supportList;

    [SerializeField]
    Animator glowAnimation;

    [SerializeField]
    GameObject m_pStars;

    Dictionary<PotionValue, int> potionsOnBoard;
    /// <summary>
    /// The last entry becomes the full-bar score and every star's second argument; in network mode
    /// the first entry is the goal.
    /// </summary>
    List<int> starCondition;

    /// <summary>
    /// Selects which branch of Update drives the clock and the alerts; any other value leaves both
    /// untouched.
    /// </summary>
    ConditionId loseCondition;

    /// <summary>
    /// Holds the playing tick sound so that Update starts it only once; StopTimeCountingSfx clears
    /// it.
    /// </summary>
    [SerializeField]
    AudioObject sfxTimeCount;

    [SerializeField]
    bool finished;

    //
    // NETWORKING
    //
    [Header("Networking")]

    [Tooltip("The progress of enemy")]
    [SerializeField]
    protected ScoreBar m_pProgressBarEnemy;
    [SerializeField]
    protected tk2dTextMesh m_labelScoreGoal;
    [SerializeField]
    protected tk2dTextMesh m_labelScorePlayer;
    [SerializeField]
    protected tk2dTextMesh m_labelScoreEnemy;
    [Tooltip("The star shown in the middle of bar. Disabled during Combination mode.")]
    [SerializeField]
    protected UIRenrenorToggledObjects m_toggleStars;
    [SerializeField]
    protected Transform m_tCombinationGoal;
    [SerializeField]
    protected GameObject m_pOnPlayerGoal;
    /// <summary>
    /// Filled lazily by GetPlayer and GetEnemy on their first successful lookup.
    /// </summary>
    protected GameNetworkPlayer m_pPlayer;
    protected GameNetworkPlayer m_pEnemy;

    /// <summary>
    /// At or below the start threshold the glow shows in its calm state. At or below the speed-up
    /// threshold it turns frantic and the tick plays. The four-argument Setup can overwrite all
    /// four values.
    /// </summary>
    [SerializeField]
    private float timeToStartAlert = 10.0f;
    [SerializeField]
    private float timeToSpeedUpAlert = 5.0f;
    [SerializeField]
    private int moveCountToStartAlert = 10;
    [SerializeField]
    private int moveCountToSpeedUpAlert = 5;

    /// <summary>
    /// Setup to set this the infometer.
    /// </summary>
    /// <param name="_starCondition"> The score needed to pass from one star to another. </param>
    /// <param name="eGameModeId"> The current game mode's id. </param>
    /// <param name="_loseCondition"> What kind of lose condition we have. Time or moves. </param>
    public void Setup(List<int> _starCondition, GameModeId eGameModeId, ConditionId _loseCondition)
    {
        // Hides every support slot and silences the tick before the new configuration is applied.
        Restart();

        starCondition = _starCondition;
        loseCondition = _loseCondition;

        // With fewer than three thresholds, star keeps the last value read, so the remaining stars
        // repeat it: with [100, 250] the third star also gets 250. An empty list throws.
        int star = 0;

        for (int i = 0; i < 3; i++)
        {
            if (i < starCondition.Count)
            {
                star = starCondition[i];
            }

            // Each of the three stars receives its own threshold together with the final one.
            starList[i].Setup(star, starCondition[starCondition.Count - 1]);
        }

		// Networking_Setup may replace this total afterward.
		progressBar.TotalPontuation = starCondition [starCondition.Count - 1];
		progressBar.TargetScore = 0;

        if (eGameModeId != GameModeId.ENDLESS)
        {
            m_pStars.SetActive(true);

            if (loseCondition == ConditionId.MOVES_CONDITION)
            {
                movesObject.gameObject.SetActive(true);
                timeObject.gameObject.SetActive(false);
                clock.gameObject.SetActive(true);
                arrows.gameObject.SetActive(false);

                // With a target of zero, Clock's Update disables its renderer and skips the arrow,
                // so in moves mode the sweep stays hidden.
                clock.TargetValue = 0.0f;

            }
            else if (loseCondition == ConditionId.TIME_CONDITION)
            {
                movesObject.gameObject.SetActive(false);
                timeObject.gameObject.SetActive(true);
                // The clock sweeps from the elapsed time toward the level's time target.
                clock.CurrentValue = timeObject.Time;
                clock.TargetValue = timeObject.TimeTarget;
            }
        }
        else
        {
            // Endless mode shows no stars, counters or clock.
            m_pStars.SetActive(false);
            movesObject.gameObject.SetActive(false);
            timeObject.gameObject.SetActive(false);
            clock.gameObject.SetActive(false);
            arrows.gameObject.SetActive(false);
        }

        // Runs after the base setup so that network mode can override the bar total set above.
        Networking_Setup(_starCondition, eGameModeId, _loseCondition);
        StopTimeCountingSfx();
        finished = false;
    }

    /// <summary>
    /// Overload. The Setup function that accepts a match log.
    /// </summary>
    /// <param name="_starCondition"> The score needed to pass from one star to another. </param>
    /// <param name="eGameModeId"> The current game mode's id. </param>
    /// <param name="_loseCondition"> What kind of lose condition we have. Time or moves. </param>
    /// <param name="_potionsOnBoard"> The match log of this minigame. </param>
    public void Setup(List<int> _starCondition, GameModeId eGameModeId, ConditionId _loseCondition, Dictionary<PotionValue, int> _potionsOnBoard)
    {
        GameManager _gameManager = SingletonClass<GameManager>.GetInstance();
        
        // Game definitions replace the serialized alert thresholds, with the GameConstants values
        // passed as defaults.
        if(_gameManager != null && _gameManager.GameDefs != null)
        {
            timeToStartAlert = _gameManager.GameDefs.GetFloat("TimeToStartAlert", GameConstants.TIME_TO_START_ALERT);
            timeToSpeedUpAlert = _gameManager.GameDefs.GetFloat("TimeToSpeedUpAlert", GameConstants.TIME_TO_SPED_UP_ALERT);
            moveCountToStartAlert = _gameManager.GameDefs.GetInt("MoveCountToStartAlert", GameConstants.MOVE_COUNT_TO_START_ALERT);
            moveCountToSpeedUpAlert = _gameManager.GameDefs.GetInt("MoveCountToSpeedUpAlert", GameConstants.MOVE_COUNT_TO_SPED_UP_ALERT);
        }

        // Runs after the thresholds are loaded and before the slots are filled, because its
        // Restart hides every support slot.
        Setup(_starCondition, eGameModeId, _loseCondition);

        potionsOnBoard = _potionsOnBoard;
        List<PotionValue> posts = new List<PotionValue>();
        List<int> values = new List<int>();

        // The Keys and Values of one unmodified Dictionary enumerate in matching order, so
        // posts[i] pairs with values[i].
        foreach (var pote in _potionsOnBoard.Keys)
        {
            posts.Add(pote);
        }

        foreach (var value in _potionsOnBoard.Values)
        {
            values.Add(value);
        }

        // One support slot per potion type; more potions than slots throws.
        for (int i = 0; i < _potionsOnBoard.Count; i++)
        {
            supportList[i].gameObject.SetActive(true);
            supportList[i].Setup(posts[i], values[i]);
        }

    }

    /// <summary>
    /// Restart this instance to the beginning state.
    /// </summary>
    void Restart()
    {
        for (int i = 0; i < supportList.Count; i++)
        {
            supportList[i].gameObject.SetActive(false);
        }

        finished = false;

        if (timeObject != null)
        {
            // Resets the shown time to zero before Setup copies it into the clock.
            timeObject.UpdateTime(0f);
        }

        StopTimeCountingSfx();
    }

    void Update()
    {
        // While paused, any playing tick is stopped; the branches below start it again only when
        // timeScale is above zero.
        if (Time.timeScale == 0)
        {
            StopTimeCountingSfx();
        }

        for (int i = 0; i < starList.Count; i++)
        {
            starList[i].ExecuteAnimations(currentPontuation);
        }
        progressBar.MyPontuation = currentPontuation;

        // True while the board reports the game as not yet won, or when no board exists; the glow
        // is shown only when this is true.
        bool isGameWon = true;
        if (Pooks.GameBoard.Instance != null) 
        {
            isGameWon = !Pooks.GameBoard.Instance.GameIsAlreadyWon;
        }

        if (loseCondition == ConditionId.MOVES_CONDITION)
        {
            clock.CurrentValue = movesObject.MovesTarget - movesObject.Moves;

            // With the defaults 10 and 5, Moves from 1 to 5 gives the frantic glow and the tick, 6
            // to 10 a calm glow without the tick, and above 10 no glow. A value of 0 or less falls
            // into the calm branch.
            if (movesObject.Moves <= moveCountToSpeedUpAlert && movesObject.Moves > 0)
            {
                glowAnimation.gameObject.SetActive(isGameWon);
                if (glowAnimation.gameObject.activeSelf)
                {
                    glowAnimation.SetBool("FreneticState", true);
                    if (sfxTimeCount == null && Time.timeScale > 0)
                    {
                        // Started once, phased by the fractional part of the time counter; this
                        // moves branch also reads timeObject.
                        sfxTimeCount = SoundManager.PlayTimeCounting(timeObject.Time % 1f);
                    }
                }
                else
                {
                    StopTimeCountingSfx();
                }
            }
            else if (movesObject.Moves <= moveCountToStartAlert)
            {
                glowAnimation.gameObject.SetActive(isGameWon);
                if (glowAnimation.gameObject.activeSelf)
                {
                    glowAnimation.SetBool("FreneticState", false);
                    StopTimeCountingSfx();
                }
            }
            else
            {
                StopTimeCountingSfx();
                glowAnimation.gameObject.SetActive(false);
            }
        }
        else if (loseCondition == ConditionId.TIME_CONDITION)
        {
            clock.CurrentValue = timeObject.Time;

            // The same two-stage alert runs on the time left: with the defaults 10 and 5, the
            // frantic glow shows from 5 down to just above 0, and the calm glow up to 10. A value
            // of 0 or less also lands in the calm branch.
            float remaningTime = timeObject.TimeTarget - timeObject.Time;
            if (remaningTime <= timeToSpeedUpAlert && remaningTime > 0)
            {
                glowAnimation.gameObject.SetActive(isGameWon);
                if (glowAnimation.gameObject.activeSelf)
                {
                    glowAnimation.SetBool("FreneticState", true);   
                    if(sfxTimeCount == null && Time.timeScale > 0)
                    {
                        sfxTimeCount = SoundManager.PlayTimeCounting(timeObject.Time % 1f);
                    }
                }
                else
                {
                    StopTimeCountingSfx();
                }
            }
            else if (remaningTime <= timeToStartAlert)
            {
                glowAnimation.gameObject.SetActive(isGameWon);
                if (glowAnimation.gameObject.activeSelf)
                {
                    glowAnimation.SetBool("FreneticState", false);
                    StopTimeCountingSfx();
                }
            }
            else
            {
                StopTimeCountingSfx();
                glowAnimation.gameObject.SetActive(false);
            }
        }

        // Network score labels refresh every frame, after the local displays.
        Networking_Update();
    }

    private void OnDisable()
    {
        StopTimeCountingSfx();
    }

    protected void OnDestroy()
    {
        Networking_OnDestroy();
    }

    private void StopTimeCountingSfx()
    {
        // A handle whose subItem is null is kept, so Update neither stops nor restarts it.
        if (sfxTimeCount != null && sfxTimeCount.subItem != null)
        {
            sfxTimeCount.Stop();
            sfxTimeCount = null;

        }
    }

    /// <summary>
    /// Updates the combinations counter.
    /// </summary>
    /// <param name="_potionsCombined">How much of each post has we combined.</param>
    public void UpdateCombinations(Dictionary<PotionValue, int> _potionsCombined)
    {
        // Matches each slot to its potion by value; potions without a slot are ignored.
        for (int i = 0; i < supportList.Count; i++)
        {
            foreach (var pot in _potionsCombined)
            {
                if (supportList[i].PotionValue == pot.Key)
                {
                    supportList[i].UpdateCombinations(pot.Value);
                }
            }
        }
    }


    internal void SetTargetScore(int targetScore)
    {
        // The same target is mirrored onto the enemy bar when one is assigned.
        progressBar.TargetScore = targetScore;
		progressBar.ResetTargetScore ();

        // Networking
        Networking_SetTargetScore(targetScore);
    }



    #region Networking

    // Start
    private void Networking_Setup(List<int> _starCondition, GameModeId eGameModeId, ConditionId _loseCondition)
    {
        if (PooksUtility.IsNetworkMode())
        {
            // First start is always the score goal.
            int iNetworkingGoalStar = starCondition[0];
            // The full bar is the first threshold times 2.4, so a goal of 1000 gives both bars a
            // total of 2400.
            int iProgressTotal = Mathf.RoundToInt(iNetworkingGoalStar * GetNetworkingProgressTotalFactor());
            progressBar.TotalPontuation = iProgressTotal;
            if (m_pProgressBarEnemy != null)
            {
                m_pProgressBarEnemy.TotalPontuation = iProgressTotal;
				m_pProgressBarEnemy.TargetScore = 0;
            }

            GameMode pGameMode = GameModeManager.Instance.CurrentGameMode;
            // Combination games hide the middle star and show the potion to combine; other modes
            // clear any goal tile.
            if (pGameMode is Combinations)
            {
                Combinations pCombiGame = (Combinations)pGameMode;
                if (m_toggleStars != null)
                {
                    m_toggleStars.SetToggle(false);
                }
                SetGoalPotion(pCombiGame.GetPotionValueGoal());
            }
            else
            {
                if (m_toggleStars != null)
                {
                    m_toggleStars.SetToggle(true);
                }
                SetGoalPotion(PotionValue.NON_VALUE);
            }

            // Score goal label
            if (m_labelScoreGoal != null)
            {
                m_labelScoreGoal.text = iNetworkingGoalStar.ToString();
            }

            // Listen for win condition
            RenrenorTriggerManager.AddEvent(PooksGameEvents.Network_ObjectiveComplete, Network_ObjectiveComplete);
        }

        // The goal-reached marker starts hidden in every mode, until Network_ObjectiveComplete
        // shows it.
        if (m_pOnPlayerGoal != null)
        {
            m_pOnPlayerGoal.SetActive(false);
        }
    }

    // Update
    private void Networking_Update()
    {
        // Update score of the player
        if (m_labelScorePlayer != null && GetPlayer() != null)
        {
            m_labelScorePlayer.text = GetPlayer().GetScore().ToString();
        }

        // Update score of the enemy
        if (m_labelScoreEnemy != null && GetEnemy() != null)
        {
            m_labelScoreEnemy.text = GetEnemy().GetScore().ToString();
        }
    }
    
    private void Networking_SetTargetScore(int iTargetScore)
    {
        if (m_pProgressBarEnemy != null)
        {
            m_pProgressBarEnemy.TargetScore = iTargetScore;
			m_pProgressBarEnemy.ResetTargetScore ();
        }
    }

    // OnDestroy
    private void Networking_OnDestroy()
    {
        // Unregisters the event listener that network setup added for this object.
        RenrenorTriggerManager.RemoveEvent(this);
    }

    // Helper
    protected GameNetworkPlayer GetPlayer()
    {
        // Retries the lookup on each call until it returns a player, then caches that player.
        if (m_pPlayer == null)
        {
            m_pPlayer = GameNetworkPlayer.GetLocalPlayer();
        }
        return m_pPlayer;
    }

    // Helper
    protected GameNetworkPlayer GetEnemy()
    {
        if (m_pEnemy == null)
        {
            m_pEnemy = GameNetworkPlayer.GetEnemyPlayer();
        }
        return m_pEnemy;
    }

    // Helper
    protected void SetGoalPotion(PotionValue eValue)
    {
        if (m_tCombinationGoal == null)
        {
            return;
        }
        // Desstroy child
        if (m_tCombinationGoal.childCount > 0)
        {
            // Destroy takes effect at the end of the frame, so the old tile briefly coexists with
            // the new one.
            Destroy(m_tCombinationGoal.GetChild(0).gameObject);
        }
        // Create new child
        if (eValue != PotionValue.NON_VALUE)
        {
            PotionTile pTile = GameBoard.Instance.InstantiateRemote(eValue, PotionTile.Status.COMMON);
            // The new tile is parented under the goal anchor, placed at its origin and set to unit
            // scale.
            pTile.CachedTransform.parent = m_tCombinationGoal;
            pTile.CachedTransform.localPosition = Vector3.zero;
            pTile.CachedTransform.localScale = Vector3.one;
        }
    }

    public static float GetNetworkingProgressTotalFactor()
    {
        return 2.4f;
    }

    //
    // Trigger
    //
    protected void Network_ObjectiveComplete(RenrenorTriggerEvent pEvent)
    {
        if (m_pOnPlayerGoal != null)
        {
            m_pOnPlayerGoal.SetActive(true);
        }
    }

    #endregion // Networking
}
