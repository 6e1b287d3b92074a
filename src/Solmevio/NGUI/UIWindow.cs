/*
 * Runs a window's open and close cycle with UIWindowManager: Open and Close set the open and
 * animating flags, lock camera input under the key "UIWindowManager.WindowAnimation", register
 * with or step back in the manager, and call OnWake or OnClose. The animation then has to call
 * OnFinishAnim, which clears the animating flag, unlocks input and runs AfterWake or OnSleep.
 * Escape steps the manager back only while no popup is open.
 */
using Solmevio.Trigger;
using UnityEngine;

namespace Solmevio.NGUI {
    public abstract class UIWindow : UIRenrenorPanel {
        /// <summary>
        /// Open and Close check this flag, so repeated calls do nothing.
        /// </summary>
        private bool m_bIsOpen;
        private bool m_bIsAnimating;

        #region Messages
        protected virtual void OnDestroy() {
            Close();
        }

        protected virtual void Update() {
            // Android Back Button Callback
            if (Input.GetKeyDown(KeyCode.Escape) && IsBackInputEnabled()) {
                RenrenorTriggerManager.TriggerEvent(NGUI_EVENT.OnInputBack, this);
                OnInputBack();
            }
        }
        #endregion

        #region Internal
        protected override void OnWake() {
            base.OnWake();

            // OnWake activates the window, but OnSleep here does not deactivate it.
            SetContentActive(true);
        }

        protected override void AfterWake() {
            base.AfterWake();
        }

        protected override void OnClose() {
            base.OnClose();
        }

        protected override void OnSleep() {
            base.OnSleep();
        }

        protected virtual void SetContentActive(bool bActive) {
            gameObject.SetActive(bActive);
        }
        #endregion

        #region Public
        public override bool IsOpen() {
            return m_bIsOpen;
        }

        public override bool IsAnimating() {
            return m_bIsAnimating;
        }

        public sealed override void Open() {
            if (IsOpen()) return;

            m_bIsOpen = true;
            m_bIsAnimating = true;
            SetLockInput(true);
            UIWindowManager.Show(this);
            OnWake();
        }

        /// <summary>
        /// Only the window on top makes the manager go back; closing any other one just runs
        /// OnClose.
        /// </summary>
        public sealed override bool Close() {
            if (IsOpen()) {
                m_bIsOpen = false;
                m_bIsAnimating = true;
                SetLockInput(true);
                if (UIWindowManager.GetCurrentWindow() == this) {
                    UIWindowManager.GoBack();
                }
                OnClose();
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Must be called once the open or close animation ends, otherwise input stays locked;
        /// extra calls do nothing because the animating flag guards them.
        /// </summary>
        public void OnFinishAnim() {
            if (m_bIsAnimating) {
                m_bIsAnimating = false;
                SetLockInput(false);
                if (IsOpen()) {
                    AfterWake();
                } else {
                    OnSleep();
                }
            }
        }

        /// <summary>
        /// Determines whether this instance is back input enabled. It is used to determine whether a window is qualified to accept a backInput event or not
        /// </summary>
        /// <returns><c>true</c> if this instance is back input enabled; otherwise, <c>false</c>.</returns>
        protected override bool IsBackInputEnabled() {
            bool back = false;

            if (UIRenrenorCamera.HasInstance() && !UIRenrenorCamera.GetInstance().IsInputLocked() && //UIRenrenorCamera Exists and Unlocked
                IsOpen() && !IsAnimating() && //We're open and stationary
                UIPopupManager.GetInstance().IsFreePopup()) {// NO popup open
                back = true;
            }

            return back;
        }

        /// <summary>
        /// Raises the input back event.
        /// </summary>
        protected override void OnInputBack() {
            base.OnInputBack();
            // Back on a window steps the manager back instead of closing this window directly.
            UIWindowManager.GoBack();
        }
        #endregion

        /// <summary>
        /// Does nothing without a camera instance; lock and unlock use the same key so they pair
        /// up.
        /// </summary>
        private void SetLockInput(bool bLock) {
            var inst = UIRenrenorCamera.GetInstance();
            if (inst != null) {
                if (bLock) {
                    inst.LockInput("UIWindowManager.WindowAnimation");
                } else {
                    inst.UnlockInput("UIWindowManager.WindowAnimation", true);
                }
            }
        }
    }
}
