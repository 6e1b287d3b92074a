/*
 * Gives powerups that stay in effect until canceled. Activation turns on the subclass's powerup
 * mode, then the coroutine waits frame by frame until Canceled is set. Cancellation, whether from
 * disabling the object or from elsewhere, turns the mode and effect object off.
 */
using UnityEngine;
using System.Collections;
using Pooks;

namespace Pooks
{
    public abstract class PowerupWithLifetime : Powerup
    {
        [SerializeField]
        private GameObject m_pFX = null;

        protected GameBoard m_pGameboard;

        protected bool m_bIsPowerupActive = false;
        public bool bIsPowerupActive { get { return m_bIsPowerupActive; } }

        public override void OnEnable()
        {
            base.OnEnable();

            m_pGameboard = GameBoard.Instance;
            // Input stays enabled while this kind of powerup is active.
            m_bDisableInputOnActivation = false;
        }

        public override void CancelPowerup()
        {
            // Canceled guards the cleanup so repeated calls do nothing.
            if (!Canceled)
            {
                m_bIsPowerupActive = false;
                Canceled = true;

                m_pFX.SetActive(false);

                if (m_pGameboard != null)
                {
                    EnablePowerupMode(false);
                }
            }
        }

        public override void OnDisable()
        {
            base.OnDisable();
            CancelPowerup();
        }

        protected override IEnumerator OnPowerupActivation()
        {
            EnablePowerupMode(true);
            m_bIsPowerupActive = true;

            // A self-cast shows the effect object; other targets rely on the subclass timer hook
            // instead.
            if (m_pPvpData.GetCastTarget() == PowerupCastTarget.Self)
            {
                m_pFX.SetActive(true);
            }
            else
            {
                StartCustomDurationTimerRoutine();
            }

            // Yields one frame at a time, so something else must set Canceled to end the loop.
            while (!Canceled)
            {
                yield return 0;
            }

            OnEffectEnded(false);
            CancelPowerup();
        }

        protected virtual void StartCustomDurationTimerRoutine()
        { }

        protected virtual void OnEffectEnded(bool bWasCanceled)
        { }

        protected abstract void EnablePowerupMode(bool bValue);
    }
}
