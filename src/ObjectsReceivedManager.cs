/*
 * Shows the friends whose sent lives are waiting to be collected, with one portrait slot per
 * friend up to the number of slots, and claims those lives as energy when the button is pressed.
 * GetRequests reads RequestsManager.Instance.ObjectsReceived into a field, then fills the count,
 * the status text and the portraits and shows the button. ClearRequests resets them when the list
 * is empty. ReceiveLivesFromFriends goes through the Facebook login coroutine when logged out and
 * refuses when energy is already full. Otherwise it keeps a lock screen up while RequestsManager
 * claims the lives. The panel also moves to a follow transform each time it is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Solmevio.Social;
using Solmevio.Trigger;

public class ObjectsReceivedManager : MonoBehaviour {
	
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

    [SerializeField]
    private Transform m_pFollowTransform;

    private List<FBRequest> m_pObjectsReceived = new List<FBRequest>();
	
	protected virtual void Awake() {
		GetRequests();
		PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.OnFacebookRequestsUpdate, pEvent => { GetRequests(); }, 0);
	}

	protected void OnDestroy() {
		RenrenorTriggerManager.RemoveEvent(this);
	}

    /// <summary>
    /// Runs on every enable, not only the first, so the panel takes the follow transform's current
    /// position; with no transform assigned it stays where it is.
    /// </summary>
    protected virtual void OnEnable() {
        if (m_pFollowTransform != null) {
            transform.position = m_pFollowTransform.position;
        }
    }

	public void ClearRequests() {
		// Clear acts on the list object the field holds, which after GetRequests is the one
		// RequestsManager.Instance.ObjectsReceived returned; the field is then replaced.
		if (m_pObjectsReceived != null) {
			m_pObjectsReceived.Clear();
		}
		m_pObjectsReceived = new List<FBRequest>();
		// The button's active state is not touched here, so an empty list leaves the button as it
		// was.
		m_pNumRequestsTextMesh.text = "0";
        m_pStatusTextMesh.text = StringTable.GetText("NO_LIVES_RECEIVED");
        for (int i = 0; i < m_pPortraits.Length; i++) {
			m_pPortraits[i].gameObject.SetActive(false);
			m_pPortraits[i].sprite = m_pDefaultPortrait;
		}
	}
	
	public void GetRequests() {
		m_pObjectsReceived = RequestsManager.Instance.ObjectsReceived;
		if (m_pObjectsReceived != null && m_pObjectsReceived.Count > 0) {
			// Caps the count at the number of portraits: 3 received with 5 portraits shows 3,
			// downloads 3 portraits and hides slots 3 and 4 with the default sprite.
			int iNum = Mathf.Clamp(m_pObjectsReceived.Count, 0, m_pPortraits.Length);
			m_pNumRequestsTextMesh.text = iNum.ToString();
			// Exactly one life picks the singular text; both texts get the capped count in place
			// of <num_lives>.
			if (iNum > 1) {
                m_pStatusTextMesh.text = StringTable.GetText("LIVES_RECEIVED").Replace("<num_lives>", iNum.ToString());
			} else {
                m_pStatusTextMesh.text = StringTable.GetText("LIVES_RECEIVED_ONE").Replace("<num_lives>", iNum.ToString());
			}
			for (int i = 0; i < iNum; i++) {
				m_pPortraits[i].gameObject.SetActive(true);
				StartCoroutine(DownloadSprite(m_pObjectsReceived[i].From.url, m_pPortraits[i]));
			}
			for (int i = iNum; i < m_pPortraits.Length; i++) {
				m_pPortraits[i].gameObject.SetActive(false);
				m_pPortraits[i].sprite = m_pDefaultPortrait;
			}
            // Only the button's active state is set here; its Target and Message keep their
            // current values.
            m_pButton.gameObject.SetActive(true);
		} else {
			ClearRequests();
		}
	}
	
	private IEnumerator DownloadSprite(string imgUrl, SpriteRenderer target) {
		WWW request = new WWW(imgUrl);
		yield return request;
		// A failed download or missing texture leaves the slot's current sprite unchanged.
		if (string.IsNullOrEmpty(request.error) && request.texture != null) {
			Texture2D tex = request.texture;
			Rect rect = new Rect(0f, 0f, tex.width, tex.height);
			Vector2 pivot = new Vector2(0.5f, 0.5f);
			// Keeps the world size of the default portrait: a 200 px texture against a 100 px
			// default gives twice the default's pixels per unit.
			float pixelsPerUnit = tex.width * m_pDefaultPortrait.pixelsPerUnit / m_pDefaultPortrait.rect.width;
			target.sprite = Sprite.Create(tex, rect, pivot, pixelsPerUnit);
		}
	}
	
	/// <summary>
	/// Enabling points the button at this object with ReceiveLivesFromFriends as its message;
	/// disabling clears both and hides the button.
	/// </summary>
	private void EnableButton(bool enable) {
		if (enable) {
			m_pButton.Target = gameObject;
			m_pButton.Message = "ReceiveLivesFromFriends";
			m_pButton.gameObject.SetActive(true);
		} else {
			m_pButton.Target = null;
			m_pButton.Message = string.Empty;
			m_pButton.gameObject.SetActive(false);
		}
	}
    
    private void ReceiveLivesFromFriends() {
        // When logged out it starts the login with its own name as the logged-in callback and
        // returns, so the energy check and the claim run only once logged in.
        if (!RenrenorDirect.Facebook.IsLogged()) {
			string sScreenName = gameObject.name;
			StartCoroutine(ConnectToFacebookCoroutine(sScreenName, gameObject, "ReceiveLivesFromFriends", gameObject, "LoginFail"));
            return;
        } else if (PlayerStatus.Instance.IsEnergyFull()) {
            PopUpManager.Instance.ShowMessagePopup(StringTable.GetText("PURCHASE_FAILED_TITLE"),
                StringTable.GetText("FULL_ENERGY"),
                StringTable.GetText("confirm"));
            return;
        }
        m_pLockScreen.gameObject.SetActive(true);
        // The callback receives the number of lives claimed. Any positive count is added to
        // energy, saved and reported with the Energy, amount and Facebook values before the
        // success popup; zero or less shows the failure popup. The lock screen is hidden on both
        // paths, and the received list is not cleared here.
        RequestsManager.Instance.ReceiveObjects(delegate(int iLivesAcquired) {
			if (iLivesAcquired > 0) {
                // Add energy to player
                PlayerStatus.Instance.AddEnergy(iLivesAcquired);
                PlayerStatus.Instance.Save();

                //Track energy
                PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnResourceObtained, new object[] { "Energy", iLivesAcquired, "Facebook" });

                PopUpManager.Instance.ShowMessagePopup(StringTable.GetText("PURCHASE_SUCCESSFUL_TITLE"),
                    StringTable.GetText("REQUEST_SUCCESSFUL"),
                    StringTable.GetText("confirm"));
            } else {
                PopUpManager.Instance.ShowMessagePopup(StringTable.GetText("PURCHASE_FAILED_TITLE"),
                    StringTable.GetText("REQUEST_UNSUCCESSFUL"),
                    StringTable.GetText("confirm"));
            }
            m_pLockScreen.gameObject.SetActive(false);
        });
    }

    protected IEnumerator ConnectToFacebookCoroutine(string sScreenName, GameObject loggedInCallbackTarget, string loggedInCallback, GameObject loginFailCallbackTarget, string loginFailCallback) {
        // Shows the "CONNECTING..." popup
        RenrenorFacebookExt.EnableLoading(true);

        // Waits for the connection check to finish before handing off to LoginExt, which hides the
        // loading popup itself if the server is not ready.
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
