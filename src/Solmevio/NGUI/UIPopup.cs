/*
 * Drives a popup panel's open and close cycle together with UIPopupManager: Open and Close only
 * forward the popup to the manager, while the internal Show and Hide set the open and animating
 * flags and run OnWake or OnClose. Opening activates the content and plays either an attached
 * Animation clip or a panel fade plus a scale tween from GetInitialSize down to one, after which
 * OnShow clears the animating flag and calls AfterWake. Closing plays the reverse tween, or skips
 * it after CloseInstant, then fades a modal popup's shadow sprite out and returns it to the
 * manager's pool before OnSleep deactivates the content. Both ends release the camera input lock
 * keyed "UIPopupManager.PopupAnimation", and Escape closes the popup only while it is the
 * manager's current, settled popup.
 */
using System.Collections;
using Solmevio.Trigger;
using UnityEngine;
namespace Solmevio.NGUI
{
    /// <summary>
    /// Please use <para>Open() instead of gameObject.SetActive().</para>
    /// And <para>Close() instead of  GameObject.Destroy()</para>
    /// </summary>
    public abstract class UIPopup : UIRenrenorPanel
    {
        /// <summary>
        /// Time for a modal shadow to fade to transparent once the hide tween ends; OnHide uses
        /// zero instead when the shadow is already invisible.
        /// </summary>
        protected const float SHADOW_FADE_OUT_DURATION = .1f;

#region Shared Animation Data
        /// <summary>
        /// Default show duration in seconds, returned by GetShowAnimDur unless a subclass overrides
        /// it.
        /// </summary>
        protected const float SHOW_ANIM_DURATION = .2f;

        /// <summary>
        /// Default hide duration in seconds, returned by GetHideAnimDur, which times the panel
        /// fades as well as the hide scale tween.
        /// </summary>
        protected const float HIDE_ANIM_DURATION = .2f;

		protected const float DEFAULT_ANIM_DELAY = .1f;
#endregion

		/// <summary>
		/// When modal, Show refuses to run while m_pShadow is set, and closing fades that shadow
		/// out and removes its click listener before the popup sleeps.
		/// </summary>
		[Header("UIPopup")]
		public bool m_bModal = true;

		/// <summary>
		/// When set, OnWake attaches a click listener to the shadow sprite that calls
		/// OnClickShadow.
		/// </summary>
		public bool m_bShadowReceiveInput = false;

		public float m_DestroyIfInactiveFor;

#region Additional Buttons
        // These are buttons with predetermined functions

		[SerializeField] protected UIButton m_buttonClose;
#endregion


#region Internal Variables
        // just to make shure that we don't accidently reference these
        [HideInInspector] internal UISprite m_pShadow;
        /// <summary>
        /// Listener added to the shadow by AddShadowDelegate; RemoveShadowDelegate destroys the
        /// component but leaves this reference in place.
        /// </summary>
        [HideInInspector] internal UIEventListener m_pShadowEventListener;

        // if this is a scene instance and not a prefab, (Instanced in-editor)
        internal bool m_bSceneInstance = false;

        // If the popup is queued and waiting to show
        internal PopupQueueItem m_pQueueItem;

        /// <summary>
        /// Set by Show and cleared by Hide; Hide does nothing while it is false.
        /// </summary>
        private bool m_bIsOpen;
        /// <summary>
        /// True from Show or Hide until OnShow or OnHide runs; Show and ToggleOpen do nothing while
        /// it is set.
        /// </summary>
        private bool m_bIsAnimating;

        /// <summary>
        /// Handle of the scale tween only; the panel fade started alongside it is not kept, so
        /// ClearAnimator cancels just the scale.
        /// </summary>
        protected EZAnimation m_pMainAnimator;
        /// <summary>
        /// Set by CloseInstant and read by OnClose to skip the hide tween; only OnClose clears it,
        /// so it stays set until OnClose next runs.
        /// </summary>
        private bool m_bInstantClose;
#endregion

    protected UIPopup()
    {
    }

    #region Messages
            /// <summary>
            /// Starts the popup inactive so it appears only through the open path, resets both
            /// state flags, and wires the optional close button to OnClickCloseButton.
            /// </summary>
            protected virtual void Awake()
            {

                gameObject.SetActive(false);
                
                m_bIsAnimating = false;
                m_bIsOpen = false;

                if (m_buttonClose != null)
                {
                    m_buttonClose.onClick.Add(new EventDelegate(OnClickCloseButton));
                }
            }

			/// <summary>
			/// Escape is the Android back button in Unity; the press first goes out as an
			/// OnInputBack trigger event, then to OnInputBack, which closes the popup.
			/// </summary>
			protected virtual void Update ()
			{
				// Android Back Button Callback
				if(Input.GetKeyDown(KeyCode.Escape) && IsBackInputEnabled())
				{
					RenrenorTriggerManager.TriggerEvent(NGUI_EVENT.OnInputBack,this);
					OnInputBack();
				}
			}
            
            /// <summary>
            /// Closes through the manager and drops the popup from it, hides any shadow it still
            /// holds and releases the popup-animation input lock, so a popup destroyed
            /// mid-animation does not leave input locked; it then clears the queue entry and
            /// cancels the running scale tween.
            /// </summary>
            protected virtual void OnDestroy()
            {
                Close();
                UIPopupManager.RemovePopup(this,false);

                //Destroy the shadow too
                if (m_pShadow != null)
                {
                    m_pShadow.gameObject.SetActive(false);

                    if (UIRenrenorCamera.HasInstance())
                    {
                        UIRenrenorCamera.GetInstance().UnlockInput("UIPopupManager.PopupAnimation",false);
                    }
                }
                m_pShadow = null;

                //Destroy the queue item too
                if (m_pQueueItem != null)
                {
                    m_pQueueItem.Clear();
                }

                m_pQueueItem = null;
                
                CancelRemoveSchedule();
                ClearAnimator();
            }
    #endregion

#region Public
        /// <summary>
        /// Gets the initial size of the popup. If you want to change this, please override this method to what you like
        /// </summary>
        /// <returns>The initial size.</returns>
        protected virtual Vector3 GetInitialSize()
        {
            // The popup scales from this size to one when shown and back to it when hidden; with
            // 1.3, a show tween starts 30 percent oversized and shrinks to normal over the show
            // duration.
            return 1.3f * Vector3.one;
        }

        /// <summary>
        /// Gets the color of the shadow. You'll need to override this method in your own popups to create custom shadow colors
        /// </summary>
        /// <returns>The shadow color.</returns>
        public virtual Color GetShadowColor()
        {
            // Black at 80 percent opacity.
            return new Color(0f,0f,0f,.8f);
        }

        /// <summary>
        /// Set if is open or not
        /// </summary>
        /// <param name="bOpen"></param>
        public void SetOpen(bool bOpen)
        {
            // Matching the current state does nothing, so repeated calls never reopen or reclose.
            if (bOpen == m_bIsOpen) return;

            if (bOpen)
            {
                Open();
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Toggles the open/close state. This is just the inverse of the parameter in SetOpen()
        /// </summary>
        public void ToggleOpen()
        {
            // Ignored mid-animation, so a toggle cannot interrupt a running show or hide.
            if (IsAnimating()) return;
            SetOpen(!IsOpen());
        }

        /// <summary>
        /// Shows this popup in the manager
        /// Use gameObject.SetActive(true) if you wish to show a popup on the fly instead
        /// </summary>
        public override void Open()
        {
            if (IsOpen()) return;

            // Only forwards to the manager; no state changes here until the manager acts on it.
            UIPopupManager.GetInstance().ShowPopupMenu(this);
        }


        public void Open(float fTime)
        {
            // Dropping a pending delayed Open first means only the latest request stays scheduled;
            // a zero or negative time opens immediately.
            CancelInvoke("Open");

            if (fTime <= 0f)
            {
                Open();
            }
            else
            {
                Invoke("Open", fTime);
            }
        }

        /// <summary>
        /// Close this instance. If you're trying to disable the popup from the scene instead, use gameObject.SetActive(false)
        /// </summary>
        public override bool Close()
        {

            // Without a manager there is nothing to close through, so the call reports false.
            if (UIPopupManager.HasInstance())
            {
                return UIPopupManager.GetInstance().ClosePopup(this);
            }

            return false;
        }

        public void Close(float fTime)
		{
            // Like Open(float), this replaces any pending delayed Close; unlike it, the time goes
            // to Invoke even when zero or negative.
            CancelInvoke("Close");
            Invoke("Close", fTime);
        }

        public void BringToFront()
        {
            UIPopupManager.GetInstance().BringToFront(this);
        }

        /// <summary>
        /// Refuses while animating, and for a modal popup while a shadow is still assigned;
        /// otherwise marks the popup open and animating, clears its queue entry because it is now
        /// showing, and starts OnWake.
        /// </summary>
        internal virtual bool Show()
        {
            bool bShown = false;

            if (m_bIsAnimating)
            {
                bShown = false;
            }
            else if (IsModal() && m_pShadow != null)
            {
                bShown = false;
            }
            else
            {
                m_bIsAnimating = true;
                m_bIsOpen = true;
                m_pQueueItem = null;
                CancelRemoveSchedule();
                OnWake();
                bShown = true;
            }

            return bShown;
        }

        /// <summary>
        /// Only acts on an open popup: stops any running scale tween on this object first, then
        /// marks the popup closed and animating and runs OnClose, which picks the animated or
        /// instant hide.
        /// </summary>
        internal bool Hide()
        {
            if (!IsOpen()) return false;

            CancelCurrentAnimation();
            m_bIsOpen = false;
            m_bIsAnimating = true;
            StartRemoveSchedule();
            OnClose();
            return true;
        }

        public bool IsQueued()
        {
            // Show and OnDestroy clear the entry, so a shown or destroyed popup reports not
            // queued.
            return m_pQueueItem != null;
        }

        protected virtual void DoShowAnimation()
        {
            // With an Animation component the popup is reset to full size and opacity and the
            // coroutine waits for the clip; this path does not start a clip itself, and if none is
            // playing OnShow runs right away.
            Animation pAnimation = GetComponent<Animation>();
            if (pAnimation != null)
            {
                transform.localScale = Vector3.one;
                GetPanel().alpha = 1f;
                StartCoroutine(WaitFinishOpenAnimation(pAnimation));
            }
            else
            {
                ClearAnimator();
                // Otherwise the panel fades from 0 to 1 while the object scales from
                // GetInitialSize to one; only the scale tween calls OnShow when it finishes.
                ClbFade.DoAlpha(GetPanel(), EZAnimation.ANIM_MODE.FromTo, 0, 1,new EZAnimation.Interpolator(EZAnimation.linear),GetHideAnimDur(), 0,  null, null);
                m_pMainAnimator = AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.FromTo, GetInitialSize(), Vector3.one, GetShowAnimInterpolator(), GetShowAnimDur(), 0,  null, OnShow);
            }
        }

        /// <summary>
        /// Fades the panel to 0 and scales toward GetInitialSize; OnHide runs when the scale tween
        /// ends.
        /// </summary>
        protected virtual void DoHideAnimation()
        {
   			ClearAnimator();
   			
			ClbFade.DoAlpha(GetPanel(), EZAnimation.ANIM_MODE.To, 0, new EZAnimation.Interpolator(EZAnimation.linear), GetHideAnimDur(), 0, null, null);
   			m_pMainAnimator = AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.To, GetInitialSize(), GetHideAnimInterpolator(), GetHideAnimDur(), 0, null, OnHide);
        }

        /// <summary>
        /// Releases the input lock first so it is freed even if the popup was destroyed meanwhile;
        /// Unity's overloaded null check on this and gameObject then skips the state change for a
        /// destroyed object.
        /// </summary>
        protected virtual void OnShow(EZAnimation anim)
        {
            if (UIRenrenorCamera.HasInstance())
            {
                UIRenrenorCamera.GetInstance().UnlockInput("UIPopupManager.PopupAnimation",false);
            }
                
            if (this != null && gameObject != null)
            {

                m_bIsAnimating = false;
                AfterWake();
            }
            
            ClearAnimator();

        }

        /// <summary>
        /// Also reached directly with a null tween from OnClose for an instant close.
        /// </summary>
        protected virtual void OnHide(EZAnimation anim)
        {
			ClearAnimator();
            
            if (UIRenrenorCamera.HasInstance())
            {
                UIRenrenorCamera.GetInstance().UnlockInput("UIPopupManager.PopupAnimation",false);
            }
                
            if (this != null && gameObject != null)
            {

                m_bIsAnimating = false;

                if (IsModal() && GetShadow() != null)
                {
                    float fDuration;
                    // An invisible shadow fades in zero time, so OnShadowFadeOut follows without a
                    // visible delay; at the default 0.8 alpha the fade takes 0.1 seconds.
                    if (GetShadow().alpha == 0f)
                    {
                        fDuration = 0f;
                    }
                    else
                    {
                        fDuration = SHADOW_FADE_OUT_DURATION;
                    }

                    // OnShadowFadeOut, not this method, then puts the popup to sleep.
                    ClbFade.Do(GetShadow(), EZAnimation.ANIM_MODE.To, new Color(0f, 0f, 0f, 0f), EZAnimation.linear, fDuration, 0f,  null, OnShadowFadeOut, false);
                }
                else
                {
                    // Non-modal popups, or modal ones without a shadow, go to sleep at once and
                    // the manager is told.
                    OnSleep();
                    UIPopupManager.GetInstance().OnPopupSleep();
                }
            }
        }
        /// <summary>
        /// Puts the popup to sleep first, then recovers the faded sprite from the tween subject,
        /// treated as an array of IColorable whose first element is taken; any other subject skips
        /// the clean-up.
        /// </summary>
        protected virtual void OnShadowFadeOut(EZAnimation anim)
        {
            OnSleep();
            if (UIPopupManager.HasInstance())
            {
                UIPopupManager.GetInstance().OnPopupSleep();
            }

            IColorable caster = null;

            if (anim.GetSubject() is IColorable[])
            {
                caster = ((IColorable[])anim.GetSubject())[0];
            }


            if (caster is UISprite)
            {
                UISprite pShadow = (UISprite)caster;
                if (pShadow != null)
                {
                    if (UIPopupManager.HasInstance())
                    {
                        if (UIPopupManager.GetInstance().GetBackgroundsPool() != null)
                        {
                            // The sprite goes back to the manager's background pool when there is
                            // one and is destroyed otherwise; with no manager it is left as it is.
                            UIPopupManager.GetInstance().GetBackgroundsPool().Despawn(pShadow.gameObject);
                        }
                        else
                        {
                            Destroy(pShadow.gameObject);
                        }
                    }

                    // Check if our m_pShadow has become the same as the one we're despawning
                    if (m_pShadow == pShadow)
                    {
                        m_pShadow = null;
                    }
                }
            }

            ClearAnimator();
        }
#endregion

#region Internal
        void StartRemoveSchedule()
        {

        }

        internal void CancelRemoveSchedule()
        {

        }

        void OnRemoveSchedule()
        {
            CancelRemoveSchedule();
            UIPopupManager.RemovePopup(this,false);
        }
 #endregion

        #region Overrides
        /// <summary>
        /// Activates the content before starting the show animation, since tweens and coroutines
        /// need an active object; the shadow listener is added only when m_bShadowReceiveInput is
        /// set.
        /// </summary>
        protected override void OnWake()
        {
            base.OnWake();

            SetContentActive(true);
            if (m_bShadowReceiveInput)
            {
                AddShadowDelegate();
            }

            DoShowAnimation();
        }

        protected override void AfterWake()
        {
            base.AfterWake();
        }

        /// <summary>
        /// Chooses between the hide tween and an immediate OnHide(null), then clears the instant
        /// flag so the next close animates again; a modal popup with a shadow also loses its shadow
        /// click listener here.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();

            if (m_bInstantClose) {
                OnHide(null);
            } else {
                DoHideAnimation();
            }

            m_bInstantClose = false;

            if (IsModal() && GetShadow() != null)
            {
                RemoveShadowDelegate();
            }
        }

        /// <summary>
        /// Deactivates the content after the base sleep step, undoing SetContentActive(true) from
        /// OnWake.
        /// </summary>
        protected override void OnSleep()
        {
            base.OnSleep();

            SetContentActive(false);
        }
#endregion
        protected virtual void OnClickCloseButton()
        {
            Close();
        }

        

        #region Button Functions

        /// <summary>
        /// The default toggles the whole game object, which also stops its Update and coroutines.
        /// </summary>
        protected virtual void SetContentActive(bool bActive)
        {
            gameObject.SetActive(bActive);
        }

#endregion

        /// <summary>
        /// Reuses a listener already on the shadow and assigns onClick rather than adding to it, so
        /// repeated calls leave one handler.
        /// </summary>
        internal void AddShadowDelegate()
        {

            if (GetShadow() != null)
            {
                // create a event listener that is stored in this class, so you can delete it later
                m_pShadowEventListener = NGUITools.AddMissingComponent<UIEventListener>(GetShadow().gameObject);

                if (m_pShadowEventListener != null)
                {
                    m_pShadowEventListener.onClick = OnClickShadow;
                }
            }
        }

        internal void RemoveShadowDelegate()
        {
            if (m_pShadowEventListener != null)
            {
                // Removes the whole listener component from the shadow, including any handlers set
                // by others.
                Destroy(m_pShadowEventListener);
            }
        }

        /// <summary>
        /// Does nothing here; shadow clicks reach it only when m_bShadowReceiveInput is set.
        /// </summary>
        protected virtual void OnClickShadow(GameObject go)
        {

        }

        #region Animation Dur and curve

        protected virtual float GetShowAnimDur()
        {
            return SHOW_ANIM_DURATION;
        }

        protected virtual float GetHideAnimDur()
        {
            return HIDE_ANIM_DURATION;
        }

		/// <summary>
		/// The show scale eases out on a quartic curve, so most of the shrink happens early.
		/// </summary>
		protected virtual EZAnimation.Interpolator GetShowAnimInterpolator()
        {
            return new EZAnimation.Interpolator(EZAnimation.quarticOut);
        }

		/// <summary>
		/// The hide scale uses EZAnimation's back-in curve.
		/// </summary>
		protected virtual EZAnimation.Interpolator GetHideAnimInterpolator()
        {
            return new EZAnimation.Interpolator(EZAnimation.backIn);
        }

        #endregion

        #region Animation Helpers
        protected virtual void CancelCurrentAnimation()
        {
            // Stops the tween only if it is animating this very game object, then always cancels
            // and forgets the handle.
            if (IsAnimating() && m_pMainAnimator != null && m_pMainAnimator.GetSubject() == (object)gameObject)
            {
                m_pMainAnimator.Stop();
            }

            ClearAnimator();
        }

        protected void ClearAnimator()
        {
            if (m_pMainAnimator != null)
            {
                m_pMainAnimator._cancel();
            }

            m_pMainAnimator = null;
        }

        /// <summary>
        /// Checks once per frame; OnShow receives null because no tween is involved.
        /// </summary>
        protected IEnumerator WaitFinishOpenAnimation(Animation pAnimation)
        {
            while (pAnimation.isPlaying)
            {
                yield return null;
            }
            OnShow(null);
        }

		#endregion

        public UISprite GetShadow()
        {
            return m_pShadow;
        }

		#region Close Button Functions
        /// <summary>
        /// Changes the active state only when it differs from the requested one.
        /// </summary>
        public void SetCloseButtonVisible(bool bVisible)
        {
            if (m_buttonClose != null)
            {
                if (m_buttonClose.gameObject.activeSelf != bVisible)
                {
                    m_buttonClose.gameObject.SetActive(bVisible);
                }
            }
        }

        public UIButton GetCloseButton()
        {
            return m_buttonClose;
        }

        #endregion

		public override bool IsOpen()
        {
            return m_bIsOpen;
        }

		public override bool IsAnimating()
        {
            return m_bIsAnimating;
        }

        public bool IsModal()
        {
            return m_bModal;
        }

        /// <summary>
        /// Determines whether this instance is back input enabled. It is used to determine whether a popup is qualified to accept a backInput event or not
        /// </summary>
        /// <returns><c>true</c> if this instance is back input enabled; otherwise, <c>false</c>.</returns>
        protected override bool IsBackInputEnabled()
        {
            // Back input is accepted only when the camera exists and is unlocked, the popup is
            // open and settled, and it is the manager's current popup, so only that popup reacts
            // to Escape.
            bool back = false;

            if (UIRenrenorCamera.HasInstance() && !UIRenrenorCamera.GetInstance().IsInputLocked() && //UIRenrenorCamera Exists and Unlocked
                IsOpen() && !IsAnimating() && //We're open and stationary
                UIPopupManager.GetInstance().GetCurrentPopup() == this) //we're the current popup
            {
                back = true;
            }

            return back;
        }

        /// <summary>
        /// Raises the input back event.
        /// </summary>
        protected override void OnInputBack()
        {
            base.OnInputBack();
            // The default back action is the same as pressing the close button.
            OnClickCloseButton();
        }
 
		#region Queue System
        /// <summary>
        /// Hands the popup, an optional callback and a priority to the manager's queue.
        /// </summary>
        public virtual void Queue(UIPopupManager.DelegateCommand delegateOnCall = null, int iPriority = 0)
        {
            UIPopupManager.GetInstance().QueuePopup(this, delegateOnCall, iPriority);
        }

        public void Queue(int iPriority)
        {
            Queue((UIPopupManager.DelegateCommand)null, iPriority);
        }

        public virtual void Unqueue()
        {
            // Passes the stored entry, which is null if the popup is not queued.
            UIPopupManager.GetInstance().UnqueuePopup(m_pQueueItem);
        }

        #endregion

		#region ScrollView
        protected void AdjustScrollViewDepth(UIScrollView pScrollView, int iOffset = 1)
        {
            if (pScrollView != null)
            {
                StartCoroutine(_AdjustScrollViewDepth(pScrollView, iOffset));
            }
        }

        /// <summary>
        /// Waits one frame, then places the scroll view's panel just above this popup's panel; with
        /// a popup depth of 10 and the default offset 1, the scroll view gets depth 11.
        /// </summary>
        IEnumerator _AdjustScrollViewDepth(UIScrollView pScrollView, int iOffset = 1)
        {
            yield return null;
            if (pScrollView != null && pScrollView.panel != null && GetPanel() != null)
            {
                int iNewDepth = GetPanel().depth + iOffset;
                pScrollView.panel.depth = iNewDepth;
            }
        }
        #endregion

        /// <summary>
        /// In case you need to hide and show the panel immediately, use this.
        /// </summary>
		public void CloseInstant()
		{
            // Set before Close so OnClose finds it when the hide begins.
            m_bInstantClose = true;
            Close();
		}

    }
}
