/*
 * Shows the friends whose lives requests are waiting to be sent, with one portrait slot per
 * request up to the number of slots, and sends those requests when the button is pressed.
 * GetRequests reads RequestsManager.Instance.ObjectsToSend into a field, writes the count and
 * status text, and starts one portrait download per shown request. It then wires the button to
 * SendLivesToFriends through EnableButton. SendLivesToFriends first runs the Facebook login
 * coroutine if the player is logged out, then keeps a lock screen up while RequestsManager sends.
 * ClearRequests resets the text, the portraits and the field after a finished send or when nothing
 * is pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Solmevio.Social;
using Solmevio.Trigger;

public class ObjectsAskedManager : MonoBehaviour {

	[SerializeField]
	private tk2dTextMesh m_pNumRequestsTextMesh;

	[SerializeField]
	private tk2dTextMesh m_pStatusTextMesh;

	[SerializeField]
	private SpriteRenderer[] m_pPortraits;

	[SerializeField]
	private Sprite m_pDefaultPortrait;

	[SerializeField]
	private Button m_pButton;

    [SerializeField]
    private GameObject m_pLockScreen;
	
	private List<FBRequest> m_lObjectsToSend = new List<FBRequest>();
	
	/// <summary>
	/// Fills the panel at once and refreshes it whenever the requests list changes; the listener is
	/// removed when the panel is destroyed.
	/// </summary>
	protected virtual void Awake() {
		GetRequests();
		PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.OnFacebookRequestsUpdate, pEvent => { GetRequests(); }, 0);
	}

	protected void OnDestroy() {
		RenrenorTriggerManager.RemoveEvent(this);
	}
	
	public void ClearRequests() {
		// Clear acts on the list object the field holds, which after GetRequests is the one
		// RequestsManager.Instance.ObjectsToSend returned; the field then gets a fresh empty list.
		if (m_lObjectsToSend != null) {
			m_lObjectsToSend.Clear();
		}
		m_lObjectsToSend = new List<FBRequest>();
		m_pNumRequestsTextMesh.text = "0";
		m_pStatusTextMesh.text = StringTable.GetText("NO_LIVES_ASK");
		for (int i = 0; i < m_pPortraits.Length; i++) {
			m_pPortraits[i].gameObject.SetActive(false);
			m_pPortraits[i].sprite = m_pDefaultPortrait;
		}
	}

	public void GetRequests() {
		m_lObjectsToSend = RequestsManager.Instance.ObjectsToSend;
		if (m_lObjectsToSend != null && m_lObjectsToSend.Count > 0) {
			// Caps the shown count at the number of portraits: 7 pending requests with 5 portraits
			// show 5, fill all 5 slots and leave no slot to reset.
			int iNum = Mathf.Clamp(m_lObjectsToSend.Count, 0, m_pPortraits.Length);
			m_pNumRequestsTextMesh.text = iNum.ToString();
			// A count of exactly 1 picks the singular text; either text has its <num_lives> token
			// replaced with the capped count.
			if (iNum > 1) {
				m_pStatusTextMesh.text = StringTable.GetText("LIVES_ASKED").Replace("<num_lives>", iNum.ToString());
			} else {
				m_pStatusTextMesh.text = StringTable.GetText("LIVES_ASKED_ONE").Replace("<num_lives>", iNum.ToString());
			}
			for (int i = 0; i < iNum; i++) {
				m_pPortraits[i].gameObject.SetActive(true);
				StartCoroutine(DownloadSprite(m_lObjectsToSend[i].From.url, m_pPortraits[i]));
			}
			for (int i = iNum; i < m_pPortraits.Length; i++) {
				m_pPortraits[i].gameObject.SetActive(false);
				m_pPortraits[i].sprite = m_pDefaultPortrait;
			}
			EnableButton(true);
		} else {
			ClearRequests();
			EnableButton(false);
		}
	}
	
	private IEnumerator DownloadSprite(string imgUrl, SpriteRenderer target) {
		WWW request = new WWW(imgUrl);
		yield return request;
		// A download with an error text or no texture leaves the target's current sprite in place.
		if (string.IsNullOrEmpty(request.error) && request.texture != null) {
			Texture2D tex = request.texture;
			Rect rect = new Rect(0f, 0f, tex.width, tex.height);
			Vector2 pivot = new Vector2(0.5f, 0.5f);
			// Scales the sprite to the default portrait's width: a 200 px texture against a 100 px
			// default gives twice the default's pixels per unit, the same world size.
			float pixelsPerUnit = tex.width * m_pDefaultPortrait.pixelsPerUnit / m_pDefaultPortrait.rect.width;
			target.sprite = Sprite.Create(tex, rect, pivot, pixelsPerUnit);
		}
	}
	
	/// <summary>
	/// Turning the button on points it at this object with SendLivesToFriends as its message;
	/// turning it off clears both and hides it.
	/// </summary>
	private void EnableButton(bool bEnable) {
		if (bEnable) {
			m_pButton.Target = gameObject;
			m_pButton.Message = "SendLivesToFriends";
			m_pButton.gameObject.SetActive(true);
		} else {
			m_pButton.Target = null;
			m_pButton.Message = string.Empty;
			m_pButton.gameObject.SetActive(false);
		}
	}
    
    private void SendLivesToFriends() {
        // Login is forced only when a Facebook instance exists and is logged out, so a null
        // instance goes straight to sending. This method passes its own name as the logged-in
        // callback and LoginFail as the failure callback.
        if (RenrenorDirect.Facebook != null && !RenrenorDirect.Facebook.IsLogged()) {
			string sScreenName = gameObject.name;
			StartCoroutine(ConnectToFacebookCoroutine(sScreenName, gameObject, "SendLivesToFriends", gameObject, "LoginFail"));
        } else {
            m_pLockScreen.gameObject.SetActive(true);
            // The lock screen stays up until the callback runs, and every path through the
            // callback hides it.
            RequestsManager.Instance.SendObjects(StringTable.GetText("ASK_LIVE_MESSAGE"),  m_pPortraits.Length, delegate(bool? bSuccess) {
                // A null result shows no popup and keeps the pending list; true or false each show
                // a popup and then clear the list.
                if (bSuccess != null) {
                    if (bSuccess == true) {
                        // The analytics event carries the current screen's name in title case.
                        string sScreen = Screens.Instance.ActualScreen.ToString().toTitleCase();
                        RenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnSendLivesToFriends.ToString(), sScreen);
						
						PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnSendLivesToFriends, 1);

                        PopUpManager.Instance.ShowMessagePopup(StringTable.GetText("PURCHASE_SUCCESSFUL_TITLE"),
                            StringTable.GetText("REQUEST_SUCCESSFUL"),
                            StringTable.GetText("confirm"));
                    } else {
                        PopUpManager.Instance.ShowMessagePopup(StringTable.GetText("PURCHASE_FAILED_TITLE"),
                            StringTable.GetText("REQUEST_UNSUCCESSFUL"),
                            StringTable.GetText("confirm"));
                    }
                    ClearRequests();
                }
                m_pLockScreen.gameObject.SetActive(false);
            });
        }
    }
	
    protected IEnumerator ConnectToFacebookCoroutine(string sScreenName, GameObject loggedInCallbackTarget, string loggedInCallback, GameObject loginFailCallbackTarget, string loginFailCallback) {
		// Shows the "CONNECTING..." popup
        RenrenorFacebookExt.EnableLoading(true);
		
		// Waits for the connection check coroutine to finish before starting the login. LoginExt
		// then hides the loading popup and reports an error if the server is not ready.
		yield return StartCoroutine(GameWebService.GetInstance().CheckConnectionCoroutine(false, false));
        RenrenorFacebookExt.LoginExt(RenrenorDirect.Facebook, sScreenName, 
            loggedInCallbackTarget, loggedInCallback, 
            loginFailCallbackTarget, loginFailCallback);
    }

    /// <summary>
    /// Named as the login failure callback, it only hides the lock screen.
    /// </summary>
    private void LoginFail() {
        m_pLockScreen.gameObject.SetActive(false);
    }

}
