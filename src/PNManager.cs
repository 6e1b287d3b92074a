using UnityEngine;
using System.Collections;

/// <summary>
/// This class collects the push notification token and syncs it to the server.
/// At the end, calls the OnFinish method of the delegate passed as parameter
/// </summary>
public class PNManager : MonoBehaviour {
    public delegate void OnFinishCallback(bool bHasError, string sError);

    // This value is defined after we query for Google's servers for the registration ID
    string m_sGCMRegistrationID = null;

    private OnFinishCallback m_pOnFinishCallback;
	private static PNManager m_pInstance;

    private int m_iMaxTriesToCollectToken = 4;
	private float m_fIntervalBetweenTries = 2.5f;

	protected void Awake(){
		// Only the first instance survives. Later copies destroy their whole GameObject.
		if(m_pInstance != null && m_pInstance != this){
			Destroy(this.gameObject);
			return;
		}
		m_pInstance = this;
		DontDestroyOnLoad(this.gameObject);

        //to handle data from notification when game is not in background
        //without this, OnMessageReceived will not be called and Intent.getExtras will not have the extra values
        Prime31.GoogleCloudMessaging.checkForNotifications();
	}

    public static void RegisterForRemoteNotifications(int iGameId, string sPlayerGameID, string sLanguage, string sPNAddress, string sGcmSenderId, OnFinishCallback pOnFinishCallback)
    {
        // Before Awake runs, the call returns without registering and the callback is never
        // invoked.
        if(m_pInstance == null) {
            Debug.LogWarning("[PNManager]: PNManager has not awaken yet! Wait a little longer to call this method");
            return;
        }

        // A second call before the first run finishes replaces this callback, so only the newest
        // caller is notified.
        m_pInstance.m_pOnFinishCallback = pOnFinishCallback;
        
        Prime31.GoogleCloudMessagingManager.registrationSucceededEvent += (string sGCMRegistrationId) => {
            m_pInstance.m_sGCMRegistrationID = sGCMRegistrationId;
        };
        
        Prime31.GoogleCloudMessagingManager.registrationFailedEvent += (string sError) => {
            Debug.LogError("[PNManager]: GCM had an error: " + sError);
        };
        
        Prime31.GoogleCloudMessaging.register(sGcmSenderId);

		// All the timing logic and token collection is handled by CheckPushNotificationAccept
		m_pInstance.StartCoroutine(m_pInstance.CheckPushNotificationAccept(iGameId, sPlayerGameID, sLanguage, sPNAddress));
    }
    
    private IEnumerator CheckPushNotificationAccept(int iGameId, string sPlayerId, string sLanguage, string sPNAddress) {
        int iPlatformId = (int) UnityEngine.Application.platform;
        bool bRegistered = false;
        
        //this is implemented to get token in a more consistent way, since it is inside
        //another thread by Prime31 they dont call server-to-server code. Then Unity
        //calls it but it isn't always there yet. so we need to call until it resolves
        for (int iCounter = 0; iCounter < m_iMaxTriesToCollectToken; iCounter++) {
            if(!string.IsNullOrEmpty(m_sGCMRegistrationID)) {
                string sRegistrationToken = m_sGCMRegistrationID;

                // sPNAddress gets no separator added, so it must end with one. The platform is the
                // integer value of the RuntimePlatform enum.
                string sURL = sPNAddress + iGameId + "/" + iPlatformId + "/" + sRegistrationToken + "/" + sPlayerId + "/" + sLanguage;
                Debug.Log("URL: "+sURL);
                
                WWW pGet = new WWW(sURL);
                yield return pGet;
            
                // Set even when the request fails, so the "couldn't get the token" error below is
                // not reported as a second result.
                bRegistered = true;
            
                if(pGet.error == null)
                    OnCompleteWithSuccess();
                else{
                    OnCompleteWithError(pGet.error);
                }
                
                break;
            }else{
                // The token is not available yet, wait until it appears
                yield return new WaitForSeconds(m_fIntervalBetweenTries);
            }
        }
        
        //handling iOS problems in which token is not available even after the counter
        if (!bRegistered)
            OnCompleteWithError("couldn't get the token");
        
        // Clearing the callback means it is invoked at most once per run, and a later run never
        // reaches an earlier caller.
        OnFinish();
	}

    private void OnFinish() {
        m_pOnFinishCallback = null;
    }
    
    private void OnCompleteWithSuccess() {
        if(m_pOnFinishCallback != null) {
            m_pOnFinishCallback(false, string.Empty);
        }
    }
    
    private void OnCompleteWithError(string sError) {
        if(m_pOnFinishCallback != null) {
            m_pOnFinishCallback(true, sError);
        }
    }

	protected void OnApplicationPause(bool bPaused){
		// Runs only on resume, not when the game is paused.
		if(!bPaused){
			//empty the notification bar ignoring the action
			CancelAllLocalNotifications();
		}
	}

	/// <summary>
	/// Cancels all local notifications.
	/// </summary>
	public static void CancelAllLocalNotifications(){
		NotificationServices.CancelAllLocalNotifications();
	}

    public static void SchedulePN(int iId, long iDuration, string sTitle, string sText){
        NotificationServices.ScheduleNotification(iId, iDuration, sTitle, sText, true, true, true);
    }
}
