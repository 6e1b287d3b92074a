/*
 * Drives the top-bar counters for currency, stars and lives, and the tweens that slide them in and
 * out. Each frame, Update compares the currency and star labels with PlayerStatus and updates them
 * when they differ. On ticks from m_pTimer it also refreshes the lives count, runs the energy
 * refill and shows a countdown. ShowOtherLabels slides the containers to their visible positions.
 * HideOtherLabels sends currency straight to hidden, while lives and stars first stop at a
 * transition position and finish in OnHideTransitionComplete.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Menu : Singleton<Menu> 
{
    public GameObject continueButton;
    public GameObject goBackButton;
    public GameObject optionsButton;

    //Labels:
    public tk2dTextMesh m_pTotalStarsTextMesh;
    public tk2dTextMesh m_pTotalCurrencyTextMesh;

    public List<GameObject> upperMenuElements;
    public List<GameObject> bottomMenuElements;

    [SerializeField]
    private GameObject totalCurrencyLabel;

    [SerializeField]
    private GameObject m_pStarsContainer;

    [SerializeField]
    private GameObject m_pLifeContainer;

    [SerializeField]
    private tk2dTextMesh m_labelLifeTimer;

    [SerializeField]
    private tk2dTextMesh m_labelLivesCount;

    //Container anim info
    [Serializable]
    internal struct MenuContainersAnimInfo
    {
        /// <summary>
        /// Tween data for one container. HiddenPosition and VisiblePosition are where it rests when
        /// hidden and when shown, TransitionPosition is an extra stop used only when lives and
        /// stars hide, and AnimationTime is the length of each leg in seconds.
        /// </summary>
        [SerializeField]
        public Vector3 HiddenPosition;
        [SerializeField]
        public Vector3 VisiblePosition;
        [SerializeField]
        public Vector3 TransitionPosition;
        [SerializeField]
        public float AnimationTime;
    }

    [SerializeField]
    private MenuContainersAnimInfo m_pCurrencyAnimInfo;

    [SerializeField]
    private MenuContainersAnimInfo m_pLivesAnimInfo;

    [SerializeField]
    private MenuContainersAnimInfo m_pStarsAnimInfo;

    /// <summary>
    /// Created in Start. Update skips the timed block while this is still null, so the lives text
    /// is not refreshed before Start.
    /// </summary>
    ClbTimingChecker m_pTimer;

    #region MonoBehaviour

    private void Awake()
    {
        ResetPositions();
    }

    public void ResetPositions()
    {
        totalCurrencyLabel.transform.localPosition = m_pCurrencyAnimInfo.HiddenPosition;
        m_pLifeContainer.transform.localPosition = m_pCurrencyAnimInfo.HiddenPosition;
        m_pStarsContainer.transform.localPosition = m_pCurrencyAnimInfo.HiddenPosition;

        totalCurrencyLabel.SetActive(false);

        CheckForUnlimitedLives();
    }

    /// <summary>
    /// With unlimited lives the infinity child replaces the count. VIP players get no timer text,
    /// while others see the remaining days rounded in a narrower 160 wrap, so 2.6 days shows as 3.
    /// Without unlimited lives only the wrap width goes back to 500, and Update fills in the text.
    /// </summary>
    public void CheckForUnlimitedLives()
    {
        bool bUnlimitedLifeActive = PlayerStatus.Instance.IsUnlimitedLivesActive();

        //Infinity sign
        m_labelLivesCount.transform.FindChild("infinite_symbol").gameObject.SetActive(bUnlimitedLifeActive);

        if (bUnlimitedLifeActive)
        {
            m_labelLivesCount.text = string.Empty;

            if (PlayerStatus.Instance.IsVip())
            {
                m_labelLifeTimer.text = string.Empty;
            }
            else
            {
                string strDays = Mathf.RoundToInt((float)PlayerStatus.Instance.UnlimitedLifeDaysRemaining()).ToString();
                m_labelLifeTimer.wordWrapWidth = 160;
                m_labelLifeTimer.text = StringTable.GetText("LIFESHOP_DAYS", "<days>", strDays);
            }
        }
        else
        {
            m_labelLifeTimer.wordWrapWidth = 500;
        }
    }

    private void Start()
    {
        m_pTimer = new ClbTimingChecker(30);
        m_pTimer.SetDelayRate(1.0f);
    }

    void OnEnable()
    {
        ResetPositions();
    }

    private void Update()
    {
        // Only the block inside this test is paced by m_pTimer, while the currency and star checks
        // below run every frame.
        if (m_pTimer != null && m_pTimer.MayEndFrame(true))
        {
            bool bIsUnlimitedLivesActive = PlayerStatus.Instance.IsUnlimitedLivesActive();
            if (m_labelLivesCount != null && !bIsUnlimitedLivesActive)
            {
                m_labelLivesCount.text = PlayerStatus.Instance.GetEnergy().ToString();
            }

            // Check for energy refill first. It may change the energy amount.
            PlayerStatus.Instance.CheckEnergyRefill();

            if (!PlayerStatus.Instance.IsEnergyFull())
            {
                // Calculate the timer based on the date.
                CheckLifeTimer();
            }
            else if (m_labelLifeTimer != null && !bIsUnlimitedLivesActive)
            {
                m_labelLifeTimer.text = string.Empty;
            }
        }

        if (m_pTotalCurrencyTextMesh != null)
        {
            int nCurrency = 0;

            // The label is compared only when its text parses as an integer, and otherwise nothing
            // changes this frame. A difference is handed to ScoreCountAnimation as the new current
            // value.
            if (int.TryParse(m_pTotalCurrencyTextMesh.text, out nCurrency))
            {
                int nPlayerCurrency = PlayerStatus.Instance.GetPlayerCurrency();

                if (nPlayerCurrency != nCurrency)
                {
                    m_pTotalCurrencyTextMesh.GetComponent<ScoreCountAnimation>().SetCurrentValue(nPlayerCurrency);
                }
            }

        }

        if (m_pTotalStarsTextMesh != null)
        {
            int nStars = 0;

            // Stars are written straight into the label, without animation, and only when the
            // parsed value differs.
            if (int.TryParse(m_pTotalStarsTextMesh.text, out nStars))
            {
                int nCurrentStars = PlayerStatus.Instance.GetNumberOfStars();

                if (nCurrentStars != nStars)
                {
                    m_pTotalStarsTextMesh.text = nCurrentStars.ToString();
                }
            }

        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Minutes come from the total seconds, so they are not capped at 59, and 3725 seconds shows as
    /// 62:05. The remaining fill time is cut to whole seconds before formatting.
    /// </summary>
    private void CheckLifeTimer()
    {
        DateTime serverTimeDate = RenrenorTimerUtility.GetServerTimeDate();

        TimeSpan ts = serverTimeDate - PlayerStatus.Instance.GetLastEnergyRefillDate();
        TimeSpan span = new TimeSpan(0, 0, (int)PlayerStatus.Instance.GetRemainingTimeEnergyFill());

        string timeRemaining = string.Format("{0:D2}:{1:D2}", (int)span.TotalSeconds / 60, span.Seconds);

        m_labelLifeTimer.text = timeRemaining;
    }

    #endregion

    /// <summary>
    /// Changes only the colliders of the back and options buttons, and leaves the continue button
    /// untouched.
    /// </summary>
    public void EnableInput()
    {
        goBackButton.GetComponent<Collider>().enabled = true;
        optionsButton.GetComponent<Collider>().enabled = true;
    }

    public void DisableInput()
    {
        goBackButton.GetComponent<Collider>().enabled = false;
        optionsButton.GetComponent<Collider>().enabled = false; 
    }

    #region Coins and Stars

    public void UpdateTotalCurrency()
    {
        int nCharCurrency = PlayerStatus.Instance.GetPlayerCurrency();
        m_pTotalCurrencyTextMesh.GetComponent<ScoreCountAnimation>().SetCurrentValue(nCharCurrency);
    }


    /// <summary>
    /// The currency text is set to the player's total before the tween, so Update finds no
    /// difference and starts no count animation. The tweens move only x and y in local space, so z
    /// keeps its current value.
    /// </summary>
    public void ShowOtherLabels(bool resetPositions = false)
    {
        if (resetPositions)
        {
            Menu.Instance.ResetPositions();
        }

        SetAllLabelsVisible(true);

        // Update the total values.
        m_pTotalCurrencyTextMesh.text = PlayerStatus.Instance.GetPlayerCurrency().ToString();

        iTween.MoveTo(totalCurrencyLabel, iTween.Hash("x", m_pCurrencyAnimInfo.VisiblePosition.x, "y", m_pCurrencyAnimInfo.VisiblePosition.y, "time", m_pCurrencyAnimInfo.AnimationTime, "easetype", iTween.EaseType.easeOutBack, "islocal", true));
        iTween.MoveTo(m_pLifeContainer, iTween.Hash("x", m_pLivesAnimInfo.VisiblePosition.x, "y", m_pLivesAnimInfo.VisiblePosition.y, "time", m_pLivesAnimInfo.AnimationTime, "easetype", iTween.EaseType.easeOutBack, "islocal", true));
        iTween.MoveTo(m_pStarsContainer, iTween.Hash("x", m_pStarsAnimInfo.VisiblePosition.x, "y", m_pStarsAnimInfo.VisiblePosition.y, "time", m_pStarsAnimInfo.AnimationTime, "easetype", iTween.EaseType.easeOutBack, "islocal", true));

        totalCurrencyLabel.SetActive(true);
    }

    /// <summary>
    /// bInstant sets every tween time to zero. Only the stars tween carries the completion
    /// callback, so the second leg for lives and stars starts when the stars' first leg ends, and
    /// bInstant is passed on to it.
    /// </summary>
    public void HideOtherLabels(bool bInstant = false)
    {
        iTween.MoveTo(totalCurrencyLabel, iTween.Hash("x", m_pCurrencyAnimInfo.HiddenPosition.x, "y", m_pCurrencyAnimInfo.HiddenPosition.y, "time", bInstant ? 0.0f : m_pCurrencyAnimInfo.AnimationTime, "easetype", iTween.EaseType.easeInBack, "islocal", true));
        iTween.MoveTo(m_pLifeContainer, iTween.Hash("x", m_pLivesAnimInfo.TransitionPosition.x, "y", m_pLivesAnimInfo.TransitionPosition.y, "easetype", iTween.EaseType.easeInBack, "time", bInstant ? 0.0f : m_pLivesAnimInfo.AnimationTime, "islocal", true));
        iTween.MoveTo(m_pStarsContainer, iTween.Hash("x", m_pStarsAnimInfo.TransitionPosition.x, "y", m_pStarsAnimInfo.TransitionPosition.y, "time", bInstant ? 0.0f : m_pStarsAnimInfo.AnimationTime, "islocal", true, "easetype", iTween.EaseType.easeInBack, "oncomplete", "OnHideTransitionComplete", "oncompletetarget", this.gameObject, "oncompleteparams", bInstant));
    }

    /// <summary>
    /// Second leg of hiding, which moves lives and stars from their transition positions to their
    /// hidden ones. HideOtherLabels names this method by string, so renaming it breaks the hide.
    /// </summary>
    public void OnHideTransitionComplete(bool bInstant = false)
    {
        iTween.MoveTo(m_pLifeContainer, iTween.Hash("x", m_pLivesAnimInfo.HiddenPosition.x, "y", m_pLivesAnimInfo.HiddenPosition.y, "time", bInstant ? 0.0f : m_pLivesAnimInfo.AnimationTime, "islocal", true));
        iTween.MoveTo(m_pStarsContainer, iTween.Hash("x", m_pStarsAnimInfo.HiddenPosition.x, "y", m_pStarsAnimInfo.HiddenPosition.y, "time", bInstant ? 0.0f : m_pStarsAnimInfo.AnimationTime, "islocal", true));
    }

    public void SetAllLabelsVisible(bool bVisible)
    {
        m_pLifeContainer.SetActive(bVisible);
        m_pStarsContainer.SetActive(bVisible);
        totalCurrencyLabel.SetActive(bVisible);
    }

    void OnHideCurrencyLabel()
    {
        totalCurrencyLabel.SetActive(false);
    }

    /// <summary>
    /// Moves the currency label at once, without a tween, and leaves whether it is active
    /// unchanged.
    /// </summary>
    public void ForceCurrencyHiddenPosition()
    {
        totalCurrencyLabel.transform.localPosition = m_pCurrencyAnimInfo.HiddenPosition;
    }

    #endregion
}
