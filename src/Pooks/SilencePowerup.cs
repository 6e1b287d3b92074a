/*
 * Runs a timed silence effect. Turning it on sets PowerupsManager's silence flag and places one
 * overlay over each enabled powerup; turning it off hides those overlays. Overlays are created
 * from the prefab only when more are needed and are reused afterwards. The custom duration routine
 * hides the lifetime bar, starts the lifetime if none is running, and writes the remaining seconds
 * into every overlay each frame until none remain.
 */
using System.Collections;

using UnityEngine;
using Solmevio;
using Solmevio.Trigger;
using Solmevio.Utils;


namespace Pooks
{
	public class SilencePowerup : PowerupWithLifetime 
    {
	    [SerializeField]
        SilencedPowerupFX m_pSilencedOverlayPrefab;


        /// <summary>
        /// Grows to the largest number of enabled powerups seen so far; entries past the current
        /// count are left inactive.
        /// </summary>
        BetterList<SilencedPowerupFX> m_lSilencedOverlayObjects;


        protected override void EnablePowerupMode(bool bValue)
        {
            EnableSilenceMode(bValue);
        }

        protected override void StartCustomDurationTimerRoutine()
        {
            StartCoroutine(UpdateDurationTimer());
        }

        public void EnableSilenceMode(bool bValue)
        {
            PowerupsManager.Instance.bSilencePowerupEnabled = bValue;

            if (m_lSilencedOverlayObjects == null)
            {
                m_lSilencedOverlayObjects = new BetterList<SilencedPowerupFX>();
            }
            
            int iCount = 0;
            var enabledPowerups = PowerupsManager.Instance.GetEnabledPowerups();
            foreach (Powerup powerup in enabledPowerups) 
            {
                if (powerup.enabled)
                {
                    // A new overlay is made only when the pool is one short, e.g. with two pooled
                    // and a third enabled powerup, one more is instantiated.
                    if (iCount + 1 > m_lSilencedOverlayObjects.size)
                    {
                        GameObject fx = Instantiate(m_pSilencedOverlayPrefab.gameObject, transform) as GameObject;
                        SilencedPowerupFX fxScript = fx.GetComponent<SilencedPowerupFX>();
                        m_lSilencedOverlayObjects.Add(fxScript);
                    }
                    m_lSilencedOverlayObjects[iCount].transform.position = powerup.transform.position;
                    // Unused overlays from a larger earlier count are deactivated after this loop.
                    m_lSilencedOverlayObjects[iCount].gameObject.SetActive(bValue);
                    ++iCount;
                }
            }

            for (int i = iCount; i < m_lSilencedOverlayObjects.size; ++i)
            {
                m_lSilencedOverlayObjects[i].gameObject.SetActive(false);
            }

            if (bValue) 
            {
                // The cooldown-finish listener is registered on every enable.
                RenrenorTriggerManager.AddEvent(PooksGameEvents.OnPowerupCooldownFinish, OnPowerupCooldownFinish);
            }
        }
        
        private void OnSilenceFinish()
        {
            EnableSilenceMode(false);
        }

        private IEnumerator UpdateDurationTimer()
        {
            HideLifeTimeProgressBar(true);

            Canceled = false;
            if (GetLifeTimeCooldown(false) == null)
            {
                StartLifeTime();
            }
            // Starts from the configured lifetime, then takes the timer's remaining time on each
            // frame that a timer exists.
            float fRemaining = powerupPvpData.GetLifeTime();

            while (fRemaining > 0f)
            {
                // While this component is disabled, UpdateLifeTime is called from this loop once
                // per frame.
                if (!enabled)
                {
                    UpdateLifeTime();
                }

                RenrenorCooldownBase timer = GetLifeTimeCooldown(true);
                if (timer != null)
                {
                    fRemaining = timer.GetRemaining();
                }

                foreach (var silencedOverlay in m_lSilencedOverlayObjects)
                {
                    // The "0" format rounds to whole seconds, e.g. 2.6 shows as 3.
                    silencedOverlay.pDurationText.text = fRemaining.ToString("0");
                }

                yield return 0;
            }
           
            HideLifeTimeProgressBar(false);
        }
    }
}
