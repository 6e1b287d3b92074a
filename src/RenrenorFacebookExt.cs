/*
 * Wraps the Facebook login and logout calls with a shared connecting popup, a server check,
 * analytics events and a one-shot restore listener. LoginExt resets the static callback state,
 * stops with a popup if GameWebService is not ready, shows the loading popup and asks for three
 * permissions. On a logged-in result it subscribes OnFacebookRestored to the restore event, starts
 * the account sync and stores the callbacks. OnFacebookRestored later closes the loading popup,
 * shows a success popup aimed at the stored callback, fires login events, unsubscribes itself and
 * calls the stored delegate. Each LoginExt, LogoutExt and ForceLogoutExt call clears the state
 * first, so only one login's callbacks are held at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Solmevio.Social;
using Solmevio.Trigger;
using Solmevio.Patterns;

public static class RenrenorFacebookExt {

	/// <summary>
	/// These fields carry one login's callbacks from the Login result to OnFacebookRestored and are
	/// filled only when Login reports a logged-in state.
	/// </summary>
	private static GameObject m_pLoggedInCallbackTarget;
	private static string m_sLoggedInCallback;
	private static GameObject m_pLoginFailCallbackTarget;
	private static string m_sLoginFailCallback;
	private static Action<bool> m_pDelOnLogin;

	private static string m_sScreenName;

	/// <summary>
	/// The single connecting popup shared by every caller of EnableLoading.
	/// </summary>
	private static PopUp m_pConnectingPopUp;

	/// <summary>
	/// This overload stores only the screen name and the delegate, so the success popup in
	/// OnFacebookRestored gets a null target and an empty callback name.
	/// </summary>
	public static void LoginExt(this RenrenorFacebook renrenorFacebook, string sScreenName, Action<bool> delOnLogin = null) {
		ResetStaticValues();

		if(!IsServerReady()) {
			EnableLoading(false);
			PopUpManager.Instance.ShowMessagePopup(StringTable.GetText("FAILED"), StringTable.GetText("SOLMEVIO_SERVER_UNAVAILABLE"), StringTable.GetText("confirm"));
			return;
		}

		EnableLoading(true);

		List<string> renrenorFacebookPermissions = new List<string>() {
			"public_profile", 
			"email", 
			"user_friends"
		};

		// The result code and comment are not read; the outcome is judged by IsLogged once the
		// callback runs.
		renrenorFacebook.Login(renrenorFacebookPermissions, (iResult, sComment) => {
			if (!renrenorFacebook.IsLogged()) {
				EnableLoading(false);
				PopUpManager.Instance.ShowMessagePopup(StringTable.GetText("FAILED"), StringTable.GetText("FACEBOOK_NOT_CONNECTED"), StringTable.GetText("confirm"));
			} else {
				#region Detect facebook restore
				// The listener is added before SyncAccountWithServer is called, and
				// OnFacebookRestored removes it after its first run.
				RenrenorTriggerManager.AddEvent("OKTLIB_ON_FB_RESTORED", OnFacebookRestored);
				#endregion
				SingletonClass<PlayerDataManager>.GetInstance().SyncAccountWithServer();
				m_sScreenName = sScreenName;
				m_pDelOnLogin = delOnLogin;
			}
		});
	}

	public static void LoginExt(this RenrenorFacebook renrenorFacebook, string sScreenName, GameObject loggedInCallbackTarget, string loggedInCallback, GameObject loginFailCallbackTarget, string loginFailCallback, Action<bool> delOnLogin = null) {
		ResetStaticValues();

		if(!IsServerReady()) {
			EnableLoading(false);
			PopUpManager.Instance.ShowMessagePopup(StringTable.GetText("FAILED"), StringTable.GetText("SOLMEVIO_SERVER_UNAVAILABLE"), StringTable.GetText("confirm"));
			return;
		}

		EnableLoading(true);

		List<string> renrenorFacebookPermissions = new List<string>() {
			"public_profile", 
			"email", 
			"user_friends"
		};

		renrenorFacebook.Login(renrenorFacebookPermissions, (iResult, sComment) => {
			if (!renrenorFacebook.IsLogged()) {
				EnableLoading(false);
				// On failure the popup receives the failure target and method name, the only place
				// they are used on this path.
				PopUpManager.Instance.ShowMessagePopup(StringTable.GetText("FAILED"), StringTable.GetText("FACEBOOK_NOT_CONNECTED"), StringTable.GetText("confirm"), loginFailCallbackTarget, loginFailCallback);
			} else {

                #region Detect facebook restore
                RenrenorTriggerManager.AddEvent("OKTLIB_ON_FB_RESTORED", OnFacebookRestored);
                #endregion

                SingletonClass<PlayerDataManager>.GetInstance().SyncAccountWithServer();
                // The failure pair is stored as well, though OnFacebookRestored reads only the
                // logged-in pair.
                m_pLoggedInCallbackTarget = loggedInCallbackTarget;
				m_pLoginFailCallbackTarget = loginFailCallbackTarget;
				m_sLoggedInCallback = loggedInCallback;
				m_sLoginFailCallback = loginFailCallback;
				m_sScreenName = sScreenName;
			}
		});
	}

	private static void OnFacebookRestored(RenrenorTriggerEvent pEvent) {
		EnableLoading(false);
		if (RenrenorDirect.Facebook != null && RenrenorDirect.Facebook.IsLogged()) {
			// Without a bool first parameter no success popup is shown, but the login events below
			// still fire. A value of false gives the FACEBOOK_CONNECTED text and true gives
			// FACEBOOK_RELOAD; both popups target the stored logged-in callback.
			if (pEvent.HasParam<bool>(0)) {
				bool hasRestoredFromServer = pEvent.GetParam<bool>(0);
				if (!hasRestoredFromServer) {
					string sTitle = StringTable.GetText("SUCCESS");
					string sInfo = StringTable.GetText("FACEBOOK_CONNECTED");
					PopUpManager.Instance.ShowMessagePopup(sTitle, sInfo, StringTable.GetText("confirm"), m_pLoggedInCallbackTarget, m_sLoggedInCallback);
				} else {
					string sTitle = StringTable.GetText("SUCCESS");
					string sInfo = StringTable.GetText("FACEBOOK_RELOAD");
					PopUpManager.Instance.ShowMessagePopup(sTitle, sInfo, StringTable.GetText("confirm"), m_pLoggedInCallbackTarget, m_sLoggedInCallback);
				}
			}
			if (!string.IsNullOrEmpty(m_sScreenName)) {
				PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnFacebookLogin, m_sScreenName);
			}
			PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnFacebookLogin, 1);
		}

		#region Detect facebook restore
		// Removing the listener after each run keeps a finished login from handling a later
		// restore event.
		RenrenorTriggerManager.RemoveEvent("OKTLIB_ON_FB_RESTORED", OnFacebookRestored);
		#endregion

		// The delegate receives the login state at the time of the event, whichever branch above
		// ran.
		if (m_pDelOnLogin != null) {
			m_pDelOnLogin(RenrenorDirect.Facebook.IsLogged());
		}
	}

	public static void LogoutExt(this RenrenorFacebook renrenorFacebook, string sScreenName) {
		ResetStaticValues();
		// An empty or null screen name skips both the logout and its analytics event, leaving only
		// the state reset and the unsubscription.
		if (!string.IsNullOrEmpty(sScreenName)) {
			renrenorFacebook.Logout();
			PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnFacebookLogout, sScreenName);
		}

		#region Detect facebook restore
		RenrenorTriggerManager.RemoveEvent("OKTLIB_ON_FB_RESTORED", OnFacebookRestored);
		#endregion
	}

	public static void ForceLogoutExt(this RenrenorFacebook renrenorFacebook, bool bShowPopup = false) {
		ResetStaticValues();

		// Unlike LogoutExt, this logs out unconditionally and sends no analytics event.
		renrenorFacebook.Logout();
		if(bShowPopup) {
			PopUpManager.Instance.ShowMessagePopup(StringTable.GetText("FAILED"), StringTable.GetText("SERVER_UNAVAILABLE"), StringTable.GetText("confirm"));
		}

		#region Detect facebook restore
		RenrenorTriggerManager.RemoveEvent("OKTLIB_ON_FB_RESTORED", OnFacebookRestored);
		#endregion
	}

	public static void EnableLoading(bool bEnable) {
		if (bEnable) {
			// Repeated true calls reuse the held popup instead of opening another; false closes
			// the popup if one is held.
			if (m_pConnectingPopUp == null) {
				m_pConnectingPopUp = PopUpManager.Instance.ShowMessagePopup (StringTable.GetText("HOLD_ON"), StringTable.GetText("CONNECTING"), string.Empty);
				m_pConnectingPopUp.CloseOnUnfocus = false;
			}
		} else {
			if (m_pConnectingPopUp != null) {
				m_pConnectingPopUp.ClosePopup(false);
			}
		}
	}
	
	/// <summary>
	/// Names are reset to empty strings rather than null, and the IsNullOrEmpty check in
	/// OnFacebookRestored treats both the same.
	/// </summary>
	private static void ResetStaticValues() {
		m_pLoggedInCallbackTarget = null;
		m_sLoggedInCallback = string.Empty;
		m_pLoginFailCallbackTarget = null;
		m_sLoginFailCallback = string.Empty;
		m_pDelOnLogin = null;
		m_sScreenName = string.Empty;
	}

	private static bool IsServerReady() {
		return (GameWebService.GetInstance().IsReady());
	}
}
