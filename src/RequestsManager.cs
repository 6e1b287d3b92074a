/*
 * Keeps two capped, per-sender sets of Facebook app requests: objects other players sent to this
 * player, and asks from players wanting objects. After game data is downloaded and settings are
 * read, the sets are restored from PlayerPrefsX once the user is logged in, then requests are
 * fetched on a timer; each sent or asked request is deleted on Facebook and, only if that deletion
 * succeeds, stored. Every change is mirrored to the public lists, saved and announced with
 * OnFacebookRequestsUpdate. Public methods consume received objects, send objects back to askers,
 * ask for objects and invite.
 */
using Solmevio.Patterns;
using Solmevio.Social;
using Solmevio.Types;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RequestsManager : Singleton<RequestsManager>
{
	/// <summary>
	/// PlayerPrefsX keys holding each set as a string array of request JSON.
	/// </summary>
	private const string OBJECTS_RECEIVED_PLAYER_PREFS_KEY = "FacebookLivesReceived";
	private const string OBJECTS_TO_SEND_PLAYER_PREFS_KEY = "FacebookLivesToSend";
	private GameSettingsData m_pGameSettingsData;
	/// <summary>
	/// Both dictionaries are keyed by the sender's Facebook id, so each sender has at most one
	/// entry per set.
	/// </summary>
	private Dictionary<string, FBRequest> m_dObjectsReceived = new Dictionary<string, FBRequest>();
	private Dictionary<string, FBRequest> m_dObjectsToSend = new Dictionary<string, FBRequest>();
	private bool m_bCheckRequestsEnable;
	/// <summary>
	/// Seconds between polls; replaced by the RequestUpdateInterval setting, default 0, before
	/// polling starts.
	/// </summary>
	private float m_fUpdateInterval = 2000f;
	private int m_iMaxObjectsReceived = 5;
	private int m_iMaxObjectsToSend = 5;
	/// <summary>
	/// Seconds of unscaled time to wait for one delete callback before giving up on that request.
	/// </summary>
	private float m_fMaxTimeToWaitForRequest = 30f;
	private List<object> m_lAskFilters;
	private List<object> m_lInviteFilters;
	public List<FBRequest> ObjectsReceived
	{
		get;
		private set;
	}
	public List<FBRequest> ObjectsToSend
	{
		get;
		private set;
	}
	public RenrenorFacebookObjectModule ObjectModule
	{
		get
		{
			return RenrenorDirect.Facebook.GetObjectModule();
		}
	}
	public RenrenorFacebookInviteModule InviteModule
	{
		get
		{
			return RenrenorDirect.Facebook.GetInviteModule();
		}
	}
	public RenrenorFacebookRequestModule RequestModule
	{
		get
		{
			return RenrenorDirect.Facebook.GetRequestModule();
		}
	}
	protected virtual void OnEnable()
	{
		// Every enable starts from empty collections and runs the whole start-up sequence again.
		this.m_dObjectsReceived = new Dictionary<string, FBRequest>();
		this.m_dObjectsToSend = new Dictionary<string, FBRequest>();
		this.ObjectsReceived = new List<FBRequest>();
		this.ObjectsToSend = new List<FBRequest>();
		base.StartCoroutine(this.InitCoroutine());
	}
	protected virtual void OnDisable()
	{
		base.StopAllCoroutines();
	}
	private IEnumerator InitCoroutine()
	{
		// Waits a frame at a time until GameDataDownloader reports completion before reading
		// settings.
		while (!GameDataDownloader.GetInstance().IsDownloadComplete())
		{
			yield return null;
		}
		GameManager pGameManager = GameManager.GetInstance();
		if (pGameManager != null && this.InitSettings(pGameManager))
		{
			base.StartCoroutine(this.LoadRequestsFromMemory());
		}
	}
	private bool InitSettings(GameManager pGameManager)
	{
		this.m_pGameSettingsData = pGameManager.GameDefs;
		if (this.m_pGameSettingsData != null)
		{
			string sAskFilter = this.m_pGameSettingsData.GetString("FilterAppUsers", string.Empty);
			string sInviteFilter = this.m_pGameSettingsData.GetString("FilterAppNonUsers", string.Empty);
			this.m_lAskFilters = new List<object>
			{
				sAskFilter
			};
			this.m_lInviteFilters = new List<object>
			{
				sInviteFilter
			};
			// A missing setting yields 0, which makes each poll wait only about a frame.
			this.m_fUpdateInterval = this.m_pGameSettingsData.GetFloat("RequestUpdateInterval", 0f);
			return true;
		}
		return false;
	}
	private Dictionary<string, FBRequest> GetRequestsFromSave(string sKey, int iMaxRequests)
	{
		Dictionary<string, FBRequest> dRequests = new Dictionary<string, FBRequest>(iMaxRequests);
		string[] vSaved = PlayerPrefsX.GetStringArray(sKey, string.Empty, iMaxRequests);
		for (int i = 0; i < vSaved.Length; i++)
		{
			string sJson = vSaved[i];
			// Empty strings, which UpdateRequestsInMemory writes for null requests, are skipped
			// here.
			if (!string.IsNullOrEmpty(sJson))
			{
				FBRequest pRequest = new FBRequest();
				pRequest.FromJson(sJson);
				dRequests.Add(pRequest.From.fbId, pRequest);
			}
		}
		return dRequests;
	}
	protected virtual IEnumerator LoadRequestsFromMemory()
	{
		bool bRequestsLoaded = false;
		// Retries every frame until the Facebook user is logged in; disabling the component ends
		// the wait without loading.
		while (base.enabled && !bRequestsLoaded)
		{
			if (RenrenorDirect.Facebook != null && RenrenorDirect.Facebook.IsLogged())
			{
				this.m_dObjectsReceived = this.GetRequestsFromSave(OBJECTS_RECEIVED_PLAYER_PREFS_KEY, this.m_iMaxObjectsReceived);
				this.m_dObjectsToSend = this.GetRequestsFromSave(OBJECTS_TO_SEND_PLAYER_PREFS_KEY, this.m_iMaxObjectsToSend);
				this.ObjectsReceived.Clear();
				this.ObjectsReceived.AddRange(this.m_dObjectsReceived.Values);
				this.ObjectsToSend.Clear();
				this.ObjectsToSend.AddRange(this.m_dObjectsToSend.Values);
				bRequestsLoaded = true;
				PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnFacebookRequestsUpdate, new object[0]);
			}
			yield return null;
		}
		if (bRequestsLoaded)
		{
			// Polling starts only after a successful load, and this coroutine waits on it until
			// the component is disabled.
			yield return base.StartCoroutine(this.CheckRequestsFromFacebookCoroutine());
		}
	}
	protected virtual IEnumerator CheckRequestsFromFacebookCoroutine()
	{
		this.m_bCheckRequestsEnable = true;
		while (base.enabled)
		{
			if (this.m_bCheckRequestsEnable && RenrenorDirect.Facebook != null && RenrenorDirect.Facebook.IsLogged())
			{
				this.GetRequestsFromFacebook();
			}
			yield return new WaitForSeconds(this.m_fUpdateInterval);
		}
	}
	private void GetRequestsFromFacebook()
	{
		// The flag stays false until UpdateRequests finishes, so polls that fall in between skip
		// the fetch and no two fetches overlap.
		this.m_bCheckRequestsEnable = false;
		this.RequestModule.GetAppRequests(delegate(FBRequest[] lRequests)
		{
			base.StartCoroutine(this.UpdateRequests(lRequests));
		});
	}
	private IEnumerator UpdateRequests(FBRequest[] lFbRequests)
	{
		bool bRequestsUpdated = false;
		if (lFbRequests != null)
		{
			// Room is rechecked before each request, so the pass stops as soon as both sets are
			// full.
			for (int i = 0; i < lFbRequests.Length && this.CanAddRequests(); i++)
			{
				FBRequest fbRequest = lFbRequests[i];
				if (fbRequest != null)
				{
					string sSenderFbId = fbRequest.From.fbId;
					RenrenorFBRequestType requestType = fbRequest.GetRequestType();
					if (requestType == RenrenorFBRequestType.SEND_OBJECT || requestType == RenrenorFBRequestType.ASK_FOR_OBJECT)
					{
						// The delete callback may arrive on a later frame; the nullable stays null
						// until it does.
						bool? bRequestWasDeleted = default(bool?);
						this.RequestModule.DeleteRequest(fbRequest.Id, delegate(string sRequestIdToDelete, bool bSuccess)
						{
							bRequestWasDeleted = bSuccess;
						});
						float fTime = 0f;
						// MoveTowards adds the frame's unscaled time but never passes the
						// 30-second limit; e.g. at 60 frames per second this waits up to about
						// 1800 frames.
						while (fTime < this.m_fMaxTimeToWaitForRequest && !bRequestWasDeleted.HasValue)
						{
							fTime = Mathf.MoveTowards(fTime, this.m_fMaxTimeToWaitForRequest, Time.unscaledDeltaTime);
							yield return null;
						}
						// A request whose delete failed or timed out is not stored in this pass.
						if (bRequestWasDeleted.HasValue && bRequestWasDeleted.Value)
						{
							if (requestType == RenrenorFBRequestType.SEND_OBJECT)
							{
								// A sent object goes to the received set, an ask goes to the
								// to-send set; either is ignored when its set is full or already
								// has an entry from that sender.
								if (this.m_dObjectsReceived.Count < this.m_iMaxObjectsReceived && !this.m_dObjectsReceived.ContainsKey(sSenderFbId))
								{
									this.m_dObjectsReceived.Add(fbRequest.From.fbId, fbRequest);
									bRequestsUpdated = true;
								}
							}
							else
							{
								if (this.m_dObjectsToSend.Count < this.m_iMaxObjectsToSend && !this.m_dObjectsToSend.ContainsKey(sSenderFbId))
								{
									this.m_dObjectsToSend.Add(fbRequest.From.fbId, fbRequest);
									bRequestsUpdated = true;
								}
							}
						}
					}
				}
			}
			if (bRequestsUpdated)
			{
				this.UpdateRequestsInMemory();
			}
		}
		// Set back in every case, including a null result, so polling resumes.
		this.m_bCheckRequestsEnable = true;
		yield break;
	}
	protected bool CanAddRequests()
	{
		// With both caps at 5, this is true while either set holds fewer than 5 entries.
		return (this.m_dObjectsReceived != null && this.m_dObjectsToSend.Count < this.m_iMaxObjectsReceived) || (this.m_dObjectsToSend != null && this.m_dObjectsReceived.Count < this.m_iMaxObjectsToSend);
	}
	/// <summary>
	/// Rebuilds both public lists, writes each set as JSON strings (empty for null entries) under
	/// its key, then raises OnFacebookRequestsUpdate.
	/// </summary>
	private void UpdateRequestsInMemory()
	{
		this.ObjectsReceived.Clear();
		this.ObjectsReceived.AddRange(this.m_dObjectsReceived.Values);
		this.ObjectsToSend.Clear();
		this.ObjectsToSend.AddRange(this.m_dObjectsToSend.Values);
		string[] vReceived = new string[this.m_dObjectsReceived.Count];
		int iIndex = 0;
		foreach (FBRequest pRequest in this.m_dObjectsReceived.Values)
		{
			if (pRequest != null)
			{
				vReceived[iIndex] = pRequest.ToJson();
			}
			else
			{
				vReceived[iIndex] = string.Empty;
			}
			iIndex++;
		}
		PlayerPrefsX.SetStringArray(OBJECTS_RECEIVED_PLAYER_PREFS_KEY, vReceived);
		string[] vToSend = new string[this.m_dObjectsToSend.Count];
		iIndex = 0;
		foreach (FBRequest pRequest in this.m_dObjectsToSend.Values)
		{
			if (pRequest != null)
			{
				vToSend[iIndex] = pRequest.ToJson();
			}
			else
			{
				vToSend[iIndex] = string.Empty;
			}
			iIndex++;
		}
		PlayerPrefsX.SetStringArray(OBJECTS_TO_SEND_PLAYER_PREFS_KEY, vToSend);
		PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnFacebookRequestsUpdate, new object[0]);
	}
	private void DeleteRequests(FBRequest[] requests)
	{
		if (requests != null)
		{
			for (int i = 0; i < requests.Length; i++)
			{
				string id = requests[i].Id;
				// Deletes without a callback, so results are not observed.
				this.RequestModule.DeleteRequest(id, null);
			}
		}
	}
	private void DeleteRequests(FBRequest[] requests, Action<bool> OnDeleteRequests)
	{
		if (requests != null)
		{
			// Counts callbacks down from the array length; the result is reported once, after the
			// last callback, and is true only when every deletion succeeded. An empty array never
			// invokes OnDeleteRequests.
			int requestsDeleted = 0;
			int toDelete = requests.Length;
			for (int i = 0; i < requests.Length; i++)
			{
				string id = requests[i].Id;
				this.RequestModule.DeleteRequest(id, delegate(string sRequestIdToDelete, bool success)
				{
					if (success)
					{
						requestsDeleted++;
					}
					toDelete--;
					if (toDelete <= 0)
					{
						if (requestsDeleted == requests.Length)
						{
							if (OnDeleteRequests != null)
							{
								OnDeleteRequests(true);
							}
						}
						else
						{
							if (OnDeleteRequests != null)
							{
								OnDeleteRequests(false);
							}
						}
					}
				});
			}
		}
		else
		{
			if (OnDeleteRequests != null)
			{
				OnDeleteRequests(false);
			}
		}
	}
	public void ReceiveObjects(Action<int> OnObjectsReceived)
	{
		if (this.m_dObjectsReceived != null)
		{
			// Example: with 3 stored senders the callback gets 3 and both the set and its saved
			// copy become empty.
			int count = this.m_dObjectsReceived.Count;
			this.m_dObjectsReceived.Clear();
			this.UpdateRequestsInMemory();
			if (OnObjectsReceived != null)
			{
				OnObjectsReceived(count);
			}
		}
	}
	public void SendObjects(string sMessage, int iMaxObjects, Action<bool?> OnObjectsSent)
	{
		if (this.m_pGameSettingsData == null)
		{
			if (OnObjectsSent != null)
			{
				OnObjectsSent(false);
			}
			return;
		}
		// Example: with 5 pending asks and iMaxObjects 3, the first 3 senders in dictionary order
		// are sent to, yet success clears all 5.
		int iCount = Mathf.Min(iMaxObjects, this.m_dObjectsToSend.Count);
		string[] vSendTo = new string[iCount];
		int iIndex = 0;
		foreach (FBRequest pRequest in this.m_dObjectsToSend.Values)
		{
			if (iIndex >= iCount)
			{
				break;
			}
			vSendTo[iIndex] = pRequest.From.fbId;
			iIndex++;
		}
		string sObjectId = this.m_pGameSettingsData.GetString("LifeObjectId", string.Empty);
		// The callback is tri-state: true for a non-"ERROR" result with recipients, false for
		// "ERROR", null when the result is empty or no ids came back.
		this.ObjectModule.SendObject(sMessage, sObjectId, vSendTo, delegate(string sResult, string[] vFbIds)
		{
			if (!string.IsNullOrEmpty(sResult) && vFbIds != null && vFbIds.Length > 0)
			{
				if (sResult != "ERROR")
				{
					this.m_dObjectsToSend.Clear();
					this.UpdateRequestsInMemory();
					if (OnObjectsSent != null)
					{
						OnObjectsSent(true);
					}
				}
				else
				{
					if (OnObjectsSent != null)
					{
						OnObjectsSent(false);
					}
				}
			}
			else
			{
				if (OnObjectsSent != null)
				{
					OnObjectsSent(null);
				}
			}
		});
	}
	public void AskForObjects(string sMessage, Action<bool?> OnObjectsAsked)
	{
		// Without settings the call fails at once with false, before any Facebook call.
		if (this.m_pGameSettingsData == null)
		{
			if (OnObjectsAsked != null)
			{
				OnObjectsAsked(false);
			}
			return;
		}
		string sObjectId = this.m_pGameSettingsData.GetString("LifeObjectId", string.Empty);
		// Asks use the FilterAppUsers filter, while Invite below uses FilterAppNonUsers; both send
		// the LifeObjectId setting and report results in the same tri-state way as SendObjects.
		this.ObjectModule.AskForObject(sMessage, sObjectId, this.m_lAskFilters, delegate(string sResult, string[] vFbIds)
		{
			if (!string.IsNullOrEmpty(sResult) && vFbIds != null && vFbIds.Length > 0)
			{
				if (sResult != "ERROR")
				{
					if (OnObjectsAsked != null)
					{
						OnObjectsAsked(true);
					}
				}
				else
				{
					if (OnObjectsAsked != null)
					{
						OnObjectsAsked(false);
					}
				}
			}
			else
			{
				if (OnObjectsAsked != null)
				{
					OnObjectsAsked(null);
				}
			}
		});
	}
	public void Invite(string sMessage, Action<bool?> OnInviteSent)
	{
		if (this.m_pGameSettingsData == null)
		{
			if (OnInviteSent != null)
			{
				OnInviteSent(false);
			}
			return;
		}
		string sObjectId = this.m_pGameSettingsData.GetString("LifeObjectId", string.Empty);
		this.InviteModule.Invite(sMessage, sObjectId, this.m_lInviteFilters, delegate(string sResult, string[] vFbIds)
		{
			if (!string.IsNullOrEmpty(sResult) && vFbIds != null && vFbIds.Length > 0)
			{
				if (sResult != "ERROR")
				{
					if (OnInviteSent != null)
					{
						OnInviteSent(true);
					}
				}
				else
				{
					if (OnInviteSent != null)
					{
						OnInviteSent(false);
					}
				}
			}
			else
			{
				if (OnInviteSent != null)
				{
					OnInviteSent(null);
				}
			}
		});
	}
}
