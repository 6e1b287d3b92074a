/*
 * Runs a queue of tutorial steps inside one popup. Callers queue TutorialSettings through
 * AddTutorialStep or Open(array), and Open refuses to show an empty queue. Finish moves the head
 * of the queue into SetTutorialStep until the queue runs dry, then closes the popup. Each step's
 * settings decide what ends it (a background tap, a back press, a timer or a named trigger event)
 * and which message, shadow, mask, arrows and pause state appear. m_pCurrentTutorial is the state
 * that nearly every handler checks. Trigger events announce group start, step finish and group
 * completion, and OnSleep reports the final step after the close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Solmevio.NGUI;
using Solmevio.Spawnpool;
using Solmevio.Trigger;
using Solmevio.Utils;
using UnityEngine;
using Pooks;

public class TutorialPopup : UIPopup
{
    /// <summary>
    /// Name given to the arrow SpawnPool in Awake, before InitArrowPool starts the pool.
    /// </summary>
    public const string POOL_NAME_ARROWS = "TutorialArrowPool";

    [SerializeField]
    [Header("TutorialPopup")]
    protected UIWidget m_tContent = null;

    [SerializeField]
    protected UIWidget m_pBackground = null;

    [SerializeField]
    protected UISprite m_spriteBackground = null;

    [SerializeField]
    protected UIRenrenorLabel m_labelDescription = null;

    [SerializeField]
    protected UIWidget m_tMessage = null;

    [SerializeField]
    protected SpawnPool m_poolSpriteArrow = null;

    [SerializeField]
    [Header("OverlayMask")]
    protected UIWidget m_pMaskContent = null;

    [SerializeField]
    protected UIWidget m_pMaskFocus = null;

    [Header("Other")]
    [SerializeField]
    protected UIChangeSpriteProperty m_pBackgroundColour = null;

    [SerializeField]
    protected UIWidget m_pMageAnchor = null;

    protected TypewriterEffect m_pLabelDescriptionEffect = null;

    /// <summary>
    /// Tweeners on the description label, fetched on the first non-empty text in SetMessageText and
    /// reused afterwards; the first one's finish starts the skip timer.
    /// </summary>
    protected UITweener[] m_vLabelTweener = null;

    /// <summary>
    /// Pending steps in order, with the head at index 0. The current step is not in this list,
    /// because Finish removes the head before passing it to SetTutorialStep.
    /// </summary>
    protected readonly List<TutorialSettings> m_lTutorialsToShow = new List<TutorialSettings>();

    /// <summary>
    /// Step currently on screen; it is null before the first step starts and after the last one
    /// finishes, and most handlers do nothing while it is null.
    /// </summary>
    protected TutorialSettings m_pCurrentTutorial = null;

    /// <summary>
    /// Set by Finish when the final step ends so that OnSleep, which runs after the close, can
    /// still report that step and its group; OnSleep clears it.
    /// </summary>
    protected TutorialSettings m_pLastTutorial = null;

    /// <summary>
    /// Delegates added through AddOnSleepDelegate; OnSleep invokes them once and then drops them.
    /// </summary>
    protected Action m_delOnSleep = null;

    /// <summary>
    /// Shadow sprite alpha captured in Awake and used as the fully visible level whenever the
    /// shadow is shown or faded.
    /// </summary>
    protected float m_fStartAlpha = 0.0f;

    /// <summary>
    /// Measures the time since the dialogue text animation last finished; Step compares it against
    /// a half-second grace period.
    /// </summary>
    protected RenrenorStopwatch m_pTimerSkip = null;

    /********************
     * Virtual functions
     *****/

    #region Virtual Functions

    protected override void Awake()
    {
        base.Awake();

        // Created up front so Step and OnFinishDialogueAnimation can use it without null checks.
        m_pTimerSkip = new RenrenorStopwatch();

        if (m_poolSpriteArrow != null)
            m_poolSpriteArrow.m_PoolName = POOL_NAME_ARROWS;

        // Read before any code changes the alpha, so the value set on the sprite becomes the
        // reference level.
        if (m_spriteBackground != null)
            m_fStartAlpha = m_spriteBackground.alpha;
    }

    public override void Open()
    {
        // Calls made while already open do nothing; with an empty queue the popup warns and stays
        // closed.
        if (!IsOpen())
        {
            if (m_lTutorialsToShow.Count <= 0)
            {
                Debug.LogWarning("Can't Open a TutorialPopup without Tutorial Settings! (use AddTutorialStep)");
                return;
            }

            base.Open();
        }
    }

    protected override void DoShowAnimation()
    {
        // Both animations run as coroutines; see _DoShowAnimation and _DoHideAnimation.
        StartCoroutine( _DoShowAnimation() );
    }

    protected override void DoHideAnimation()
    {
        StartCoroutine( _DoHideAnimation() );
    }

    protected override void OnWake()
    {
        // Every visual part starts hidden without animation, and each step then turns on only what
        // it needs.
        SetMessageVisible(false, false);
        SetMessageBackgroundColorEnabled(false, false);
        SetBackgroundShadowVisible(false, false);
        SetMaskVisible(false, false);

        SetMessageText(string.Empty);

        // Only the first queued step's group is announced here; later group changes are announced
        // by SetTutorialStep.
        if (m_lTutorialsToShow.Count > 0)
        {
            TutorialSettings pSettings = m_lTutorialsToShow[0];
            if (pSettings != null)
            {
                string sTutorialName = TutorialSettingsFactory.GetTutorialGroupName(pSettings);
                RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnTutorialStarted, sTutorialName);
            }
        }

        // Lets the popup react to other popups waking; OnClose removes every event registered for
        // this popup.
        RenrenorTriggerManager.AddEvent(NGUI_EVENT.UIPOPUP_AFTER_WAKE, OnPopupAfterWake);

        base.OnWake();

    }

    protected override void AfterWake()
    {
        // If no step is current, Finish starts the head of the queue through SetTutorialStep; if
        // the queue is also empty, Finish changes nothing and returns false.
        base.AfterWake();

        // We didn't start any Tutorial, schedule him to be removed (In fact, it shouldn't be opened at all)
        if (m_pCurrentTutorial == null)
        {
            Finish();
        }
    }

    protected override void OnClose()
    {
        base.OnClose();

        // Drops every trigger listener tied to this popup, including the last step's finishing
        // triggers and the after-wake listener.
        RenrenorTriggerManager.RemoveEvent(this);
    }

    protected override void OnSleep()
    {
        base.OnSleep();

        // Finish's final branch closes without reporting, so the last step's StepFinish and its
        // group's Completed events are sent here instead.
        if (m_pLastTutorial != null)
        {
            m_pLastTutorial.SetFocus(false);

            string sTutorialName = TutorialSettingsFactory.GetTutorialGroupName(m_pLastTutorial);

            RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnTutorialStepFinish, m_pLastTutorial.m_sName);
            RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnTutorialCompleted, sTutorialName);

            m_pLastTutorial = null;
        }

        if(m_delOnSleep != null)
        {
            // Runs after the completion events and is then cleared, so each added delegate fires
            // at one sleep only.
            m_delOnSleep();
            m_delOnSleep = null;
        }
    }

    public override Color GetShadowColor()
    {
        // Fully transparent, so the base shadow stays invisible; the dimming comes from
        // m_spriteBackground.
        return new Color(0, 0, 0, 0);
    }

    protected override Vector3 GetInitialSize()
    {
        return Vector3.one;
    }

    protected override bool IsBackInputEnabled()
    {
        // Back input is turned off only for Ignore; Default still takes the input so it is consumed
        // without action.
        if (m_pCurrentTutorial != null && m_pCurrentTutorial.GetBackAction() == TutorialSettings.BACK_ACTION.Ignore)
            return false;

        return true;
    }

    protected override void OnInputBack()
    {
        // A back press goes through the same rules as the close button.
        OnClickCloseButton();
    }

    protected override void OnClickCloseButton()
    {
        if (m_pCurrentTutorial != null)
        {
            // Skip goes through Step, which still honours a running text animation and the grace
            // period; Finish ends the step at once.
            TutorialSettings.BACK_ACTION eAction = m_pCurrentTutorial.GetBackAction();

            // BACK_ACTION.Default means to act like IGNORE
            if (eAction == TutorialSettings.BACK_ACTION.Default)
                eAction = TutorialSettings.BACK_ACTION.Ignore;

            if (eAction == TutorialSettings.BACK_ACTION.Skip)
                Step();
            else if (eAction == TutorialSettings.BACK_ACTION.Finish)
                Finish();
            // else: IGNORE => do nothing (But prevent further processing of this input)
        }
    }

    #endregion

    protected void OnShow()
    {
        // Parameterless form of OnShow with a null argument.
        OnShow(null);
    }

    /********************
     * Public functions
     *****/

    #region Public Functions

    public void Open(TutorialSettings[] vSettings)
    {
        // Steps are queued first so that Open's check for an empty queue passes.
        AddTutorialStep(vSettings);
        Open();
    }

    public void OnClickBackground()
    {
        // The click is reported even when no step is current.
        RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnClickButton, this);

        // If the tutorial has a message OR waits for tap, then we want to finish the step when clicking on the background
        if (m_pCurrentTutorial != null)
        {
            // Step first completes a running text animation and only finishes steps that end with
            // a tap, so on a message-only step a click merely fast-forwards the text.
            if (m_pCurrentTutorial.HasMessage() || m_pCurrentTutorial.EndsWithTap())
            {
                Step();
            }
        }
    }

    public void Clear()
    {
        // Emptying the queue first makes Finish end the current step and close instead of moving
        // to the next one.
        m_lTutorialsToShow.Clear();

        Finish();
    }

    public void AddTutorialStep(params TutorialSettings[] vSettings)
    {
        if (vSettings == null)
        {
            // Empty entry.
            return;
        }

        if (vSettings.Length <= 0)
        {
            // Empty entry.
            return;
        }

        // Check if already playing something.
        if (IsOpen())
        {
            // Check if all finished.
            bool bFinishOnAdd = m_pCurrentTutorial == null && m_lTutorialsToShow.Count == 0;

            m_lTutorialsToShow.AddRange(vSettings);

            // Check if all finished.
            if (bFinishOnAdd)
            {
                Finish();
            }
        }
        else
        {
            // While closed, steps are only queued; Open and AfterWake start them.
            m_lTutorialsToShow.AddRange(vSettings);
        }
    }

    /// <summary>
    /// m_pCurrentTutorial still holds the previous step during the setup below and is replaced only
    /// at the end. Passing null skips the setup but still reports the previous step as finished and
    /// clears the current step.
    /// </summary>
    public void SetTutorialStep(TutorialSettings pSettings)
    {
        if (pSettings != null)
        {
            TutorialSettings pPreviousSettings = m_pCurrentTutorial;

            // The start delegate can call back into this popup, for example Finish. If the current
            // step changed meanwhile, the rest of the setup is abandoned and pSettings never
            // becomes current.
            pSettings.DoStartDelegate();

            // Check if something changed, if so stop here (other class maybe tries to finish one)
            if (!object.ReferenceEquals(pPreviousSettings, m_pCurrentTutorial))
            {
                return;
            }

            // Removes the previous step's finishing listeners so that only this step's trigger
            // names can end it.
            RenrenorTriggerManager.RemoveEvent(OnFinishEvent);

            if (pSettings.HasTutorialFinishingTrigger())
            {
                string[] vFinishingEvents = pSettings.GetTutorialFinishingTrigger();

                // Setup the tutorial finish events
                for (int i = 0; i < vFinishingEvents.Length; i++)
                {
                    RenrenorTriggerManager.AddEvent(vFinishingEvents[i], OnFinishEvent);
                }
            }

            // We need the pool (self.Open() sets it up if it hasn't been done before)
            if (pSettings.HasArrow())
            {
                InitArrowPool();
            }

            // When both flags are set, pause wins.
            if (pSettings.IsPause())
            {
                TutorialHelper.SetPause(true);
            }
            else if (pSettings.IsUnpause())
            {
                TutorialHelper.SetPause(false);
            }

            // The clickable background, which drives OnClickBackground, is active only for steps
            // that end with a tap or lock input; otherwise it is deactivated.
            if (pSettings.EndsWithTap() || pSettings.IsLockInput())
            {
                SetBackgroundEnabled(true);
            }
            else
            {
                SetBackgroundEnabled(false);
            }

            pSettings.SetArrowsVisible(true);

            if (pSettings.IsAutoFinish())
            {
                // After waiting, the coroutine checks that the same step is still current, so a
                // step that already ended is not finished a second time.
                StartCoroutine(ScheduleFinishTutorial(pSettings));
            }

            if (pSettings.IsAutoCancel())
            {
                StartCoroutine(ScheduleCancelTutorial(pSettings));
            }

            // Message Stuff.
            if (pSettings.HasMessage())
            {
                SetMessageVisible(true);
                SetMessageOffset(pSettings.m_vMessageOffset);
                SetMessageText(pSettings.GetMessage(), pSettings.GetMessageMageOffset());
                SetMessageBackgroundColor(pSettings.GetMessageBackgroundColor());
                SetMessageBackgroundColorEnabled(pSettings.HasMessageBackgroundColor(), false);
            }

            if (pSettings.HasFocus())
            {
                SetBackgroundShadowVisible(true);
            }

            if (pSettings.HasMask())
            {
                SetMaskSettings(pSettings, false);
            }

            string sPreviousGroupName = TutorialSettingsFactory.GetTutorialGroupName(pPreviousSettings);
            string sCurrentGroupName = TutorialSettingsFactory.GetTutorialGroupName(pSettings);

            // A group change is announced only when both names are non-null; the first group's
            // start comes from OnWake and the last group's completion from OnSleep.
            if (sPreviousGroupName != sCurrentGroupName && sCurrentGroupName != null && sPreviousGroupName != null)
            {
                RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnTutorialCompleted, sPreviousGroupName);
                RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnTutorialStarted, sCurrentGroupName);
            }
        }

        if (m_pCurrentTutorial != null)
        {
            // This is still the previous step, so its finish is reported before pSettings replaces
            // it.
            RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnTutorialStepFinish, m_pCurrentTutorial.m_sName);
        }

        m_pCurrentTutorial = pSettings;
    }

    public void Step()
    {
        // The first tap completes the text animation, and only a later tap can finish the step.
        if (IsAnimatingDialogueContent())
        {
            EndAnimatingDialogueContent();
        }
        else if (m_pCurrentTutorial != null)
        {
            if (m_pCurrentTutorial.EndsWithTap())
            {
                // Example: if the text animation finishes at time t, taps before t + 0.5 s are
                // ignored, so the tap that opened a step cannot also close it.
                const float fGraceTime = 0.5f;

                // Because the Tutorial ends with a "tap", we need to check if the opening button press is still in the delay states
                // Otherwise it will skip over multiple tutorial steps at once.
                if (m_pTimerSkip.GetTimePast() > fGraceTime)
                {
                    Finish();
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when a step was current. Between two steps, only the parts whose presence
    /// differs are faded; after the last step, its parts fade out and the popup closes.
    /// </summary>
    public bool Finish()
    {
        bool bFinished = false;

        TutorialSettings pNextSettings = null;

        if (m_pCurrentTutorial != null)
        {
            bFinished = true;

            EndAnimatingDialogueContent();

            m_pCurrentTutorial.SetArrowsVisible(false);
            m_pCurrentTutorial.DoEndDelegate();
        }

        if (m_lTutorialsToShow.Count > 0)
        {
            pNextSettings = m_lTutorialsToShow[0];
        }

        if (m_pCurrentTutorial != null)
        {
            if (pNextSettings == null)
            {
                if (m_pCurrentTutorial.HasMessage())
                {
                    SetMessageVisible(false, true);
                }

                if (m_pCurrentTutorial.HasFocus())
                {
                    SetBackgroundShadowVisible(false, true);
                }

                if (m_pCurrentTutorial.HasMask())
                {
                    SetMaskVisible(false, true);
                }
            }
            else
            {
                // Focus is handed to the next step before its setup runs in SetTutorialStep.
                m_pCurrentTutorial.SetFocus(false);
                pNextSettings.SetFocus(true);

                // Parts both steps share stay up without a fade; their content is refreshed by
                // SetTutorialStep.
                if (pNextSettings.HasMessage() != m_pCurrentTutorial.HasMessage())
                {
                    // Animate the transition.
                    SetMessageVisible(pNextSettings.HasMessage(), true);
                    SetMessageBackgroundColorEnabled(pNextSettings.HasMessageBackgroundColor(), true);
                }

                if (pNextSettings.HasFocus() != m_pCurrentTutorial.HasFocus())
                {
                    // Animate the transition.
                    SetBackgroundShadowVisible(pNextSettings.HasFocus(), true);
                }

                // When both steps have a mask, its new position and size are applied by
                // SetTutorialStep rather than here.
                if (pNextSettings.HasMask() != m_pCurrentTutorial.HasMask())
                {
                    // Animate the transition.
                    SetMaskSettings(pNextSettings, true);
                }
            }
        }

        if (pNextSettings != null)
        {
            m_lTutorialsToShow.RemoveAt(0);

            SetTutorialStep(pNextSettings);
        }
        else if (m_pCurrentTutorial != null)
        {
            // Kept so that OnSleep can report this step once the close completes.
            m_pLastTutorial = m_pCurrentTutorial;

            m_lTutorialsToShow.Clear();

            m_pCurrentTutorial = null;
            
            Close();
        }

        return bFinished;
    }

    /// <summary>
    /// Finishes only when both names are non-empty and equal; otherwise it returns false and
    /// changes nothing.
    /// </summary>
    public bool Finish(string sName)
    {
        if (m_pCurrentTutorial == null)
        {
            return false;
        }
        if ( string.IsNullOrEmpty(sName) || string.IsNullOrEmpty(m_pCurrentTutorial.m_sName))
        {
            return false;
        }

        if ( m_pCurrentTutorial.m_sName == sName )
        {
            return Finish();
        }

        return false;
    }

    public string GetCurrentTutorialName()
    {
        if (m_pCurrentTutorial != null)
        {
            return m_pCurrentTutorial.m_sName;
        }
        return null;
    }

    #endregion

    /********************
     * Private functions
     *****/

    #region Private Functions

    protected TutorialSettings GetFirstTutorial()
    {
        // Returns the current step if there is one, otherwise the queue head; the show animation
        // uses it to set focus.
        if (m_pCurrentTutorial != null)
        {
            // Currently in action, we'd return it as this is already the "Now".
            return m_pCurrentTutorial;
        }

        if (m_lTutorialsToShow.Count > 0 && m_lTutorialsToShow[0] != null)
        {
            return m_lTutorialsToShow[0];
        }

        return null;
    }

    protected IEnumerator ScheduleFinishTutorial(TutorialSettings pSetting)
    {
        // A null setting ends the coroutine at once without waiting.
        if (pSetting != null)
        {
            yield return new WaitForSecondsRealTime( pSetting.m_fAutoFinish );

            if (object.ReferenceEquals(m_pCurrentTutorial, pSetting))
            {
                Finish();
            }
        }

        yield break;
    }

    /// <summary>
    /// On expiry, Clear ends the whole tutorial, queued steps included, not just this step.
    /// </summary>
    protected IEnumerator ScheduleCancelTutorial(TutorialSettings pSetting)
    {
        if (pSetting != null)
        {
            // WaitForSeconds counts scaled game time.
            yield return new WaitForSeconds( pSetting.m_fAutoCancel );

            if (object.ReferenceEquals(m_pCurrentTutorial, pSetting))
            {
                Clear();
            }
        }

        yield break;
    }

    public void SetBackgroundEnabled(bool bEnabled)
    {
        if (m_pBackground != null)
            m_pBackground.gameObject.SetActive(bEnabled);
    }

    /// <summary>
    /// An animated show fades from 0 to m_fStartAlpha, and a hide swaps the range and schedules
    /// deactivation after the same duration. Example: with a start alpha of 0.6, a show fades 0 to
    /// 0.6 and a hide fades 0.6 to 0.
    /// </summary>
    public void SetBackgroundShadowVisible(bool bVisible, bool bAnimate = false)
    {
        if (m_spriteBackground == null)
        {
            return;
        }

        if (bAnimate)
        {
            float fStart = 0.0f;
            float fEnd = m_fStartAlpha;

            float fDuration = GetShowAnimDur();

            if (bVisible)
            {
                m_spriteBackground.gameObject.SetActive(true);
            }
            else
            {
                RenrenorGeneralUtility.Swap(ref fStart, ref fEnd);

                // The animation should be ok as the Tutorial HAS focus.
                Scheduler.ActiveObject(m_spriteBackground.gameObject, false, fDuration );
            }

            ClbFade.DoAlpha(m_spriteBackground, EZAnimation.ANIM_MODE.FromTo, fStart, fEnd, EZAnimation.linear, fDuration);
        }
        else
        {
            if (bVisible)
            {
                m_spriteBackground.gameObject.SetActive(true);
                m_spriteBackground.alpha = m_fStartAlpha;
            }
            else
            {
                m_spriteBackground.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Same scheme as the shadow, but the message fades over the full range from 0 to 1.
    /// </summary>
    public void SetMessageVisible(bool bVisible, bool bAnimate = false)
    {
        if (m_tMessage == null)
        {
            return;
        }

        if (bAnimate)
        {
            float fStart = 0.0f;
            float fEnd = 1.0f;

            float fDuration = GetShowAnimDur();


            if (bVisible)
            {
                m_tMessage.gameObject.SetActive(true);
            }
            else
            {
                RenrenorGeneralUtility.Swap(ref fStart, ref fEnd);

                // The animation should be ok as the Tutorial HAS message.
                Scheduler.ActiveObject(m_tMessage.gameObject, false, fDuration );
            }

            // The alpha is set to the start value immediately so the first frame does not show the
            // old alpha.
            m_tMessage.alpha = fStart;

            ClbFade.DoAlpha(m_tMessage, EZAnimation.ANIM_MODE.FromTo, fStart, fEnd, EZAnimation.linear, fDuration);
        }
        else
        {
            if (bVisible)
            {
                m_tMessage.gameObject.SetActive(true);
                m_tMessage.alpha = 1.0f;
            }
            else
            {
                m_tMessage.gameObject.SetActive(false);
            }
        }
    }

    public void SetMessageOffset(Vector3 vOffset)
    {
        if (m_tMessage != null)
        {
            m_tMessage.cachedTransform.localPosition = vOffset;
        }
    }

    public void SetDialogueOffset(Vector3 vOffset)
    {
    }

    /// <summary>
    /// Sets the text, refreshes anchors, and restarts the label tweeners so the first one's finish
    /// starts the skip timer. It then moves the mascot to the anchor plus an optional offset when
    /// the mascot is more than 10 units away.
    /// </summary>
    protected void SetMessageText( string sText, Vector3? vMageOffset = default(Vector3?) )
    {
        if (m_labelDescription != null)
        {
            m_labelDescription.text = sText;

            // Child widgets re-anchor to the new text size; children without an UpdateAnchors
            // receiver are allowed.
            m_labelDescription.BroadcastMessage("UpdateAnchors", SendMessageOptions.DontRequireReceiver);

            if(!string.IsNullOrEmpty(sText))
            {
                if(m_vLabelTweener == null)
                {
                    m_vLabelTweener = m_labelDescription.GetComponents<UITweener>();
                }

                if(m_vLabelTweener != null)
                {
                    for(int i = 0; i < m_vLabelTweener.Length; i++)
                    {
                        UITweener pTweener = m_vLabelTweener[i];

                        pTweener.ResetToBeginning();
                        pTweener.Play(true);

                        // Only the first tweener drives the skip timer, so its duration sets when
                        // the grace period begins.
                        if(i == 0)
                        {
                            // A tweener that is disabled after Play counts as already finished, so
                            // the timer starts now.
                            if(!pTweener.enabled)
                            {
                                OnFinishDialogueAnimation();
                            }
                            else
                            {
                                pTweener.AddOnFinished( OnFinishDialogueAnimation );
                            }
                        }
                    }
                }
            }

            if(m_pMageAnchor != null)
            {
                Transform pParent = m_pMageAnchor.cachedTransform.parent;

                Vector3 vAnchor = m_pMageAnchor.cachedTransform.localPosition;
                // Offset
                vAnchor += vMageOffset ?? Vector3.zero;
                
                // Example: anchor (0,100,0) plus offset (20,0,0) gives (20,100,0); a mascot at
                // local (25,100,0) is 5 units away, below the 10-unit tolerance, so it stays put.
                Vector3 vWorldAnchor = pParent.TransformPoint(vAnchor);
                Vector3 vMageLocal = MageMascot.Instance.transform.position;

                // Transform into local space
                vMageLocal = pParent.InverseTransformPoint(vMageLocal);

                // Compute distance in his local space
                float fDist = Vector3.Distance(vAnchor, vMageLocal);

                const float fDistanceTolerance = 10.0f;

                if(fDist > fDistanceTolerance)
                {
                    TutorialHelper.MoveMage(vWorldAnchor);
                }
            }
        }
    }

    protected void SetMessageBackgroundColor(Color cColor)
    {
        if (m_pBackgroundColour != null)
        {
            m_pBackgroundColour.SetColor(cColor);
        }
    }

    protected void SetMessageBackgroundColorEnabled(bool bEnabled, bool bAnimate)
    {
        if (m_pBackgroundColour != null)
        {
            m_pBackgroundColour.gameObject.SetActive(bEnabled);
        }
    }

    public void InitArrowPool()
    {
        if (m_poolSpriteArrow != null)
        {
            // Called for each step that has arrows, right after the pool was named in Awake.
            m_poolSpriteArrow.Start();
        }
    }

    protected IEnumerator _DoShowAnimation()
    {
        // We wait a frame to get the proper position of all elements.
        GetPanel().alpha = 0.0f;

        yield return null;

        if ( GetFirstTutorial() != null )
        {
            GetFirstTutorial().SetFocus(true);
        }

        GetPanel().alpha = 1.0f;
        OnShow(null);
    }

    /// <summary>
    /// The typewriter effect takes precedence when present; otherwise the content counts as
    /// animating if any label tweener is still enabled.
    /// </summary>
    public bool IsAnimatingDialogueContent()
    {
        bool bAnimating = false;

        if(m_pLabelDescriptionEffect != null)
        {
            bAnimating = m_pLabelDescriptionEffect.isActive;
        }
        else if(m_vLabelTweener != null)
        {
            for(int i = 0; i < m_vLabelTweener.Length; i++)
            {
                UITweener pTweener = m_vLabelTweener[i];

                if(pTweener.enabled)
                {
                    bAnimating = true;

                    break;
                }
            }
        }

        return bAnimating;
    }

    /// <summary>
    /// Snaps each tweener to its end state and disables it. The skip timer restarts only if a
    /// tweener was still running, so a call while idle does not reset the grace period.
    /// </summary>
    public void EndAnimatingDialogueContent()
    {
        if(IsAnimatingDialogueContent())
        {
            if(m_pLabelDescriptionEffect != null)
            {
                m_pLabelDescriptionEffect.Finish();
            }

            if(m_vLabelTweener != null)
            {
                bool bEnded = false;

                for(int i = 0; i < m_vLabelTweener.Length; i++)
                {
                    UITweener pTweener = m_vLabelTweener[i];

                    if(pTweener.enabled)
                    {
                        bEnded = true;
                    }

                    pTweener.Sample(1.0f, true);
                    pTweener.enabled = false;
                }

                if(bEnded)
                {
                    OnFinishDialogueAnimation();
                }
            }
        }
    }

    protected void OnFinishDialogueAnimation()
    {
        m_pTimerSkip.Reset();
        m_pTimerSkip.Start();
    }

    protected IEnumerator _DoHideAnimation()
    {
        // Waits 0.2 s before handing over to the base hide.
        yield return new WaitForSecondsRealTime( 0.2f );

        OnHide(null);
    }

    protected IColorable[] GetAnimationSprites()
    {
        // The label always comes first, and the close button's sprite is appended when the button
        // exists.
        List<IColorable> vSprites = new List<IColorable>(2);

        vSprites.Add(m_labelDescription);

        if(m_buttonClose != null)
        {
            vSprites.Add(m_buttonClose.GetComponent<UISprite>());
        }

        return vSprites.ToArray();
    }

    /// <summary>
    /// Delegates accumulate, and each one runs at the next OnSleep.
    /// </summary>
    public void AddOnSleepDelegate(Action pAction)
    {
        m_delOnSleep += pAction;
    }

    #endregion

    #region Trigger callbacks


    protected void OnFinishEvent(RenrenorTriggerEvent pEvent)
    {
        // Ignored when no step is current; SetTutorialStep removes this listener before each new
        // step, but the last step's listeners stay registered after the final Finish until OnClose
        // removes all events for this popup.
        if (m_pCurrentTutorial != null && m_pCurrentTutorial.IsValidated(pEvent))
        {
            Finish();

            pEvent.Cancel();
        }
    }

    protected void OnPopupAfterWake(RenrenorTriggerEvent pEvent)
    {
        // While the Tutorial is open, if another popup gets opened, bring ourselves to the front.
        if (pEvent.HasParam<UIPopup>(0))
        {
            UIPopup pPopup = pEvent.GetParam<UIPopup>(0);

            Scheduler.Execute(BringToFront);
        }
    }

    #endregion

    /// <summary>
    /// Shows the mask at the step's position and size, or hides it when the step has none.
    /// </summary>
    protected void SetMaskSettings(TutorialSettings pSettings, bool bAnimation)
    {
        if (pSettings.HasMask())
        {
            SetMaskVisible(true, bAnimation);
            SetMaskPosition(pSettings.GetMaskPosition(), bAnimation);
            SetMaskSize(pSettings.GetMaskSize(), bAnimation);
        }
        else
        {
            SetMaskVisible(false, bAnimation);
        }
    }

    protected void SetMaskVisible(bool bVisible, bool bAnimation)
    {
        if (m_pMaskContent != null)
        {
            m_pMaskContent.cachedGameObject.SetActive(bVisible);
        }
    }

    protected void SetMaskPosition(Vector3 vPosition, bool bAnimation)
    {
        if (m_pMaskFocus != null)
        {
            m_pMaskFocus.cachedTransform.localPosition = vPosition;
        }
    }

    protected void SetMaskSize(Vector3 vSize, bool bAnimation)
    {
        if (m_pMaskFocus != null)
        {
            // Sizes are rounded to whole widget units, so for example 120.6 becomes 121.
            m_pMaskFocus.width = Mathf.RoundToInt(vSize.x);
            m_pMaskFocus.height = Mathf.RoundToInt(vSize.y);
        }
    }
}
