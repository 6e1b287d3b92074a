using UnityEngine;

using Object = UnityEngine.Object;

namespace Pooks
{
	/// <summary>
	/// Espera a que el jugador realize la acción necesaria para activar un powerup y después la desactiva.
	/// </summary>
	public class PowerupTutorialStep : TutorialStep
	{
		[SerializeField]
		private PowerupType m_ePowerupType;

		[SerializeField]
		private GameObject m_bFocus;
		
		private bool m_bComplete;
		
		private Powerup m_pPowerup;
		
		private int m_iPreviousQuantity;

		/// <summary>
		/// Wait for the powerup activation
		/// If false, so the step wait 'til the powerup task starts
		/// </summary>
		[SerializeField]
		private bool m_bAwaitActivation = true;

		public override void OnEnable ()
		{
			base.OnEnable ();
			
			m_bComplete = false;
			
			PowerupsManager.Instance.PowerupToUnlock = m_ePowerupType;
			
			m_pPowerup = PowerupsManager.Instance.GetPowerup(m_ePowerupType);
			
			if (m_pPowerup != null)
			{
				m_pPowerup.enabled = true;

				// Muestro el focus.
				Vector3 vecSelectedPos = m_pPowerup.transform.position;
				vecSelectedPos.z = m_bFocus.transform.position.z; // no modificar el z del focus.
				m_bFocus.transform.position = vecSelectedPos;

				PowerupsManager.Instance.EnableInput(m_ePowerupType, true);
				m_iPreviousQuantity = m_pPowerup.Quantity.Value;
				// Adds BulkQuantity+1 so the player can use the powerup during the step; the old
				// amount is saved first.
				m_pPowerup.Quantity.Value += (m_pPowerup.BulkQuantity+1);

				// Completes on EndActivatePowerup, or on BeginActivatePowerup when activation is
				// not awaited.
				if (m_bAwaitActivation) {
					PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.EndActivatePowerup, OnComplete);
				} else {
					PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.BeginActivatePowerup, OnComplete);	
				}
			}

			else
			{
				PowerupsManager.Instance.PowerupToUnlock = null;
				Debug.LogError("Powerup not found!");
			}
			
			// The mascot moves off screen even when the powerup is missing.
			Singleton<MageMascot>.Instance.MoveTo(MageMascot.MascotPositionEnum.OutOfScreenR, 0.5f, iTween.EaseType.easeOutCubic);
		}


		private void OnComplete(Solmevio.Trigger.RenrenorTriggerEvent renrenorTriggerEvent)
		{
			m_bComplete = true;
			Solmevio.Trigger.RenrenorTriggerManager.RemoveEvent(this);
		}

		public override bool IsComplete()
		{
			return m_bComplete;
		}


		public override void OnDisable ()
		{
			base.OnDisable ();
			
			// The quantity is restored only if the step did not complete, so a used powerup keeps
			// the rest of the grant.
			if (m_pPowerup != null && !m_bComplete)
			{
				m_pPowerup.Quantity.Value = m_iPreviousQuantity;
			}
			
			PowerupsManager.Instance.EnableInput(m_ePowerupType, false);
		}
	}
}
