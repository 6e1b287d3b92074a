/*
 * Tracks app sessions for analytics and registers push notifications once game settings load.
 * Start launches two coroutines: one polls each frame until GameManager settings exist and then
 * registers a push token; the other waits for AnalyticsManager to initialize, fires the app-opened
 * events and records the first open time. On each resume from pause, the cooldown is read from
 * settings if not yet done, and UpdateTime fires another OnAppOpen only when enough minutes have
 * passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Solmevio.Patterns;
using Solmevio.Trigger;

public class SessionManager : MonoBehaviour
{
	/// <summary>
	/// False until TriggerAnalyticsEvent records the first open time; resumes before then leave
	/// LastTimeAppWasOpen untouched.
	/// </summary>
	private bool m_bInitialized;
	private bool m_bCooldownSet;
	
	/// <summary>
	/// Default used by UpdateTime until SetCooldown replaces it with the MinSessionTime setting.
	/// </summary>
	[SerializeField]
	private float m_fCooldownInMinutes = 30;
	[SerializeField]
	private float m_fCheckConnectionSeconds = 60; // seconds

	protected DateTime LastTimeAppWasOpen { get; private set; }

	protected virtual void Start()
	{
		InitFrameRate();

		RenrenorTriggerManager.AddEvent("OKTLIB_ON_FB_IMPL_SET", OnFbImplementationSet);

		StartCoroutine(StartPushNotification());

		StartCoroutine(TriggerAnalyticsEvent());
	}

	protected void OnDestroy()
	{
		RenrenorTriggerManager.RemoveEvent(this);
	}

	private void OnFbImplementationSet(RenrenorTriggerEvent pEvent)
	{
		RenrenorTriggerManager.RemoveEvent("OKTLIB_ON_FB_IMPL_SET", OnFbImplementationSet);
	}

	private IEnumerator StartPushNotification()
	{
        GameManager pGameManager = SingletonClass<GameManager>.GetInstance();

		while (pGameManager == null || pGameManager.GameDefs == null)
		{
			yield return null;
		}

        GameSettingsData pSettingsData = pGameManager.GameDefs;
		string sPNAddress = pSettingsData.GetString("PNAddress", string.Empty);

		Singleton<RenrenorRemotePushNotification>.Instance.RegisterToken(20, PlayerStatus.Instance.GetId(), PlayerStatus.Instance.GetLanguageAsString(), sPNAddress, (bHasError, sError) =>
		{
			if (bHasError)
			{
				Debug.LogError("[SessionManager]: " + sError);
			}
		});
	}

	protected virtual void OnApplicationPause(bool pauseStatus)
	{
		RenrenorTriggerManager.TriggerEvent("OKTLIB_ON_APP_PAUSED", pauseStatus);
		if (!pauseStatus)
		{
			if (!m_bCooldownSet)
			{
				SetCooldown();
			}

			UpdateTime();
		}
	}

	protected void SetCooldown()
	{
        GameManager pGameManager = SingletonClass<GameManager>.GetInstance();

        if (pGameManager != null)
        {
            GameSettingsData pGameSettingsData = pGameManager.GameDefs;

            if (pGameSettingsData != null)
            {
                // A missing MinSessionTime gives 0, so any positive gap counts as a new session;
                // if GameDefs is not ready, the flag stays false and the next resume retries.
                m_fCooldownInMinutes = pGameSettingsData.GetFloat("MinSessionTime", 0.0f);
                m_bCooldownSet = true;
            }
        }
	}

	protected void UpdateTime()
	{
		if (m_bInitialized)
		{
			DateTime dtNow = RenrenorTimerUtility.GetServerTimeDate();
			// Measured from the previous resume or first open, not from the pause, so time spent
			// active counts too.
			TimeSpan dfTimeWasOpen = dtNow - LastTimeAppWasOpen;
			float fMinutesWasOpen = Convert.ToSingle(dfTimeWasOpen.TotalMinutes);
			
			// With the 30-minute default, a 45-minute gap fires OnAppOpen while a 20-minute gap
			// does not.
			if (fMinutesWasOpen > m_fCooldownInMinutes)
			{
				PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnAppOpen);
			}

			LastTimeAppWasOpen = dtNow;
		}
	}

	private IEnumerator TriggerAnalyticsEvent()
	{
		while (AnalyticsManager.GetInstance() == null
			|| !AnalyticsManager.GetInstance().Initialized)
		{
			yield return null;
		}

		RenrenorTriggerManager.TriggerEvent("OKTLIB_ON_APP_OPENED");
		PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnAppOpen);

		LastTimeAppWasOpen = RenrenorTimerUtility.GetServerTimeDate();
		m_bInitialized = true;
	}

	// Application Framerate

	protected void InitFrameRate()
	{
		int? iApplicationFrameRate = null;

		if (iApplicationFrameRate != null)
		{
			Application.targetFrameRate = iApplicationFrameRate.Value;
		}
	}

}
