using UnityEngine;
using System.Collections.Generic;
using System;
using Solmevio.Trigger;
using Solmevio.NGUI;
using Solmevio.Utils;
using Solmevio.Networking;

namespace Pooks
{
	/// <summary>
	/// Shows which powerup was used or activated by switching a state object to the powerup's name,
	/// then clears it once a cooldown runs out.
	/// </summary>
	public class UIPowerupFeedback : AutoReferenceMonoBehaviour
	{
		#region Content

		/// <summary>
		/// When to call the target
		/// </summary>
		public enum TRIGGER_TYPE
		{
			None,
			/// <summary>
			/// When the powerup button has been used
			/// </summary>
			OnUse,
			/// <summary>
			/// When the powerup activates
			/// </summary>
			OnActive,
		}

		#endregion
		#region Parameters

		/// <summary>
		/// Editor-only switch: while ticked, every inspector change creates any missing child
		/// objects named after the powerups.
		/// </summary>
		[Header("Editor Helper")]
		[SerializeField]
		protected bool m_bUpdateMissingPowerups;

		[Header("Target")]
		[SerializeField]
		protected UIRenrenorStateObject m_statePowerupActivated;

		/// <summary>
		/// When to call the target
		/// </summary>
		[SerializeField]
		[Tooltip("OnUse: means the moment tapped the powerup button. OnActive: the powerup effectively has been activated.")]
		protected TRIGGER_TYPE m_eTrigger;

		/// <summary>
		/// Chooses the side: with OnUse, true listens for the finished use animation and false for
		/// the powerup-used event.
		/// </summary>
		[SerializeField]
		[Tooltip("When true, the trigger is when the target is you. E.g.: OnUse with m_bPlayer true, trigger when YOU used the powerup")]
		protected bool m_bPlayer;

		// When we select a powerup, we keep its state for at least this time
		protected GameTimeCooldown m_pTimerDisablePowerupView;

		#endregion
		#region Core

		//--------------------------------------------------------------
		protected void OnValidate()
		{
			// Runs during editor validation, so children get created in the edited scene as well
			// as at play time.
			if (m_bUpdateMissingPowerups)
			{
				UpdateMissingPowerups();
			}

			// Only stores the trigger type in the editor, because SetTriggerType returns early
			// when not playing.
			SetTriggerType(m_eTrigger);

			// Update name on editor
			if (m_eTrigger != TRIGGER_TYPE.None)
			{
				string szName = "UIPowerupFeedback." + m_eTrigger.ToString();
				if (m_bPlayer)
					szName += " (Player)";
				else
					szName += " (Enemy)";

				// Renames the GameObject, for example "UIPowerupFeedback.OnUse (Enemy)", so each
				// instance can be told apart in the hierarchy.
				name = szName;
			}
		} // method: OnValidate

		//--------------------------------------------------------------
		protected void Awake()
		{
			if (m_statePowerupActivated != null)
			{
				// Starts with no powerup shown.
				m_statePowerupActivated.SetState(null);
			}

			if (m_pTimerDisablePowerupView == null)
			{
				// The view is cleared after this cooldown has passed since the last
				// SetPowerupActivated.
				m_pTimerDisablePowerupView = new GameTimeCooldown(5);
			}
		} // method: Awake

		//--------------------------------------------------------------
		protected void Start()
		{
			Init();
		} // method: Start

		//--------------------------------------------------------------
		protected void Update()
		{
			// Clears the state every frame once the cooldown is over; only a later trigger resets
			// the timer and shows a powerup again.
			if (m_pTimerDisablePowerupView != null && !m_pTimerDisablePowerupView.IsInCooldown())
			{
				if (m_statePowerupActivated != null)
				{
					m_statePowerupActivated.SetState(null);
				}
			}
		}

		//--------------------------------------------------------------
		protected void OnDestroy()
		{
			// Removes every handler registered by this object, matching the RemoveEvent call in
			// SetTriggerType.
			RenrenorTriggerManager.RemoveEvent(this);
		} // method: OnDestroy

		#endregion

		//--------------------------------------------------------------
		protected void Init()
		{
			SetTriggerType(m_eTrigger);
		}

		//--------------------------------------------------------------
		public void SetTriggerType(TRIGGER_TYPE eTriggerType)
		{
			m_eTrigger = eTriggerType;

			if (!Application.isPlaying)
			{
				return;
			}

			// Removes earlier handlers first, so calling this again leaves only one registration
			// for the new type.
			RenrenorTriggerManager.RemoveEvent(this);

			if (eTriggerType == TRIGGER_TYPE.OnUse)
			{
				// When the player took the powerup
				if (m_bPlayer)
				{
					RenrenorTriggerManager.AddEvent(PooksGameEvents.OnGamePowerupFinishUseAnimation, OnTriggerPowerup);
				}
				// When the player gave the powerup to the enemy
				else
				{
					RenrenorTriggerManager.AddEvent(PooksGameEvents.OnGamePowerupUsed, OnTriggerPowerup);
				}
			}
			else if (eTriggerType == TRIGGER_TYPE.OnActive)
			{
				// When the power-up has been activated, but only for player
				if (m_bPlayer)
				{
					RenrenorTriggerManager.AddEvent(PooksGameEvents.OnGamePowerupActived, OnTriggerPowerup);
				}
				else
				{
					// OnActive with m_bPlayer false registers nothing, so this instance never
					// reacts.
					Debug.LogError("OnActive at Enemy not supported yet!");
				}
			}
		}

		//--------------------------------------------------------------
		protected void UpdateMissingPowerups()
		{
			// Children are created under the state object when one is set, otherwise under this
			// object.
			Transform pParent = transform;
			if (m_statePowerupActivated != null)
			{
				pParent = m_statePowerupActivated.transform;
			}

			// Getting which power-ups are missing
			PowerupPvpData[] vData = GamedataReaderUtility.GetPowerupPvpDataAll();
			if (vData != null)
			{
				List<PowerupType> vPowerups = new List<PowerupType>();
				foreach (PowerupPvpData pData in vData)
				{
					vPowerups.Add(pData.GetPowerupType());
				}

				int iCount = pParent.childCount;
				for (int i = 0; i < iCount; i++)
				{
					Transform pChild = pParent.GetChild(i);
					string szName = pChild.name;

					// Only children whose name is exactly a PowerupType member count as present;
					// anything else is ignored.
					if (Enum.IsDefined(typeof(PowerupType), szName))
					{
						PowerupType ePowerupType = (PowerupType)Enum.Parse(typeof(PowerupType), szName);
						// List.Remove takes out one entry, so a type listed twice in the data
						// still gets one child created.
						vPowerups.Remove(ePowerupType);
					}
				}

				// At the end, these are left missing
				int iMissing = vPowerups.Count;
				for (int i = 0; i < iMissing; i++)
				{
					PowerupType ePowerupType = vPowerups[i];
					// No child is created for None.
					if (ePowerupType != PowerupType.None)
					{
						GameObject goMissing = new GameObject(ePowerupType.ToString());
						goMissing.transform.SetParent(pParent, false);
						Debug.Log("Created missing powerup: " + ePowerupType, goMissing);
					}
				}
			}
		}

		//--------------------------------------------------------------
		protected void OnTriggerPowerup(RenrenorTriggerEvent pEvent)
		{
			// Filtering target, if needed
			bool bTrigger = false;

			// Filtering by target
			if (pEvent.HasParam<bool>(1))
			{
				// Parameter 1 says whether the enemy was the target; when it is absent every
				// listener fires whatever its side.
				bool bEnemy = pEvent.GetParam<bool>(1);
				if (m_bPlayer)
				{
					// When the player took the powerup, it means we are not the target (i.e. the enemy)
					if (!bEnemy)
					{
						bTrigger = true;
					}
				}
				else
				{
					// When the player gave the powerup to the enemy, this feedback should be triggered
					if (bEnemy)
					{
						bTrigger = true;
					}
				}
			}
			// If no parameter, we always trigger
			else
			{
				bTrigger = true;
			}

			// Get the powerup
			if (bTrigger)
			{
				// Parameter 0 must be a PowerupType whenever the filter passes.
				PowerupType ePowerup = pEvent.GetParam<PowerupType>(0);
				SetPowerupActivated(ePowerup);
			}
		}

		//--------------------------------------------------------------
		protected void OnBeginActivatePowerupPlayer(RenrenorTriggerEvent pEvent)
		{
			Powerup pPowerup = pEvent.GetParam<Powerup>(0);
			SetPowerupActivated(pPowerup.Type);
		}

		//--------------------------------------------------------------
		protected void SetPowerupActivated(PowerupType ePowerupType)
		{
			if (m_statePowerupActivated != null)
			{
				// The state key is the enum name, so the state object needs states named like the
				// children UpdateMissingPowerups creates.
				m_statePowerupActivated.SetState(ePowerupType.ToString());
				if (m_pTimerDisablePowerupView != null)
					m_pTimerDisablePowerupView.Reset();
			}
		} // method: SetPowerupActivated
	}
}
