/*
 * Keeps the player's save in step with the game server and turns rewards and gifts into changes on
 * the shared PlayerStatus instance. Init subscribes handlers to trigger events. Finished or failed
 * chapters and app pauses push a save. Opening the main menu or picking a game mode starts an
 * account check; a good reply loads the server save and then asks for pending gifts and migration
 * actions. Facebook replies refresh name, picture and friend count and can restore a save, while a
 * keyed locker can hold back saves and ObscuredPrefs keys mark gifts consumed on this device. The
 * remaining classes are table models mapping named fields onto RenrenorModelBase storage.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using Solmevio.JSON;
using Solmevio.Patterns;
using Solmevio.Social;
using Solmevio.Trigger;
using Solmevio.Utils;
using Solmevio.Web;

public class PlayerDataManager : SingletonClass<PlayerDataManager>, IoC.IInitialize
{
	static private IPlayerAccount m_pData;
	/// <summary>
	/// Reads go straight to PlayerStatus.Instance, so every method below that passes Data to the
	/// server sends that same shared status object.
	/// </summary>
	static public IPlayerAccount Data
	{
		get{ return PlayerStatus.Instance; }
		set{ m_pData = value; }

	}
	static public IPlayerAccount GetData(){	return PlayerStatus.Instance;	}
	//---------------------------
	//---------------------------
	private bool						m_bInitialized;
    /// <summary>
    /// True after Init and cleared by CancelSyncAccount or by a verify reply that passed and held
    /// valid JSON. While it is false, StartSyncAccount sends nothing and IsSyncDone reports true.
    /// </summary>
    private bool               m_bSyncAccountWithServer;
    /// <summary>
    /// Set just before the verify request goes out and cleared as soon as its reply arrives,
    /// whether or not the reply passed, so it tracks only the request in flight.
    /// </summary>
    private bool               m_bSyncAccountWithServerPending;
    /// <summary>
    /// Built on first use by GetSaveLocker; while it reports locked, CanSendSaveToServer refuses
    /// and saves triggered by pauses or chapter events are skipped.
    /// </summary>
    protected RenrenorLocker m_pSaveLocker;
	/// <summary>
	/// Calling Init here registers the event handlers as soon as the singleton is constructed.
	/// </summary>
	public PlayerDataManager()
	{ 	
		Init();
	}

    public void OnInject()
    {
        
    }
	
	/// <summary>
	/// On finalization the initialized flag is cleared and this object's handlers are removed from
	/// RenrenorTriggerManager.
	/// </summary>
	~PlayerDataManager()
	{
		DeInit();
	}
	
	public void Init()
	{
        // Guard so a second Init call does not register every handler a second time and so fire
        // each save twice per event.
        if (m_bInitialized)
        {
            return;
        }
        m_bInitialized = true;
        m_bSyncAccountWithServer = true;

        // These two library events are looked up by string name; the first schedules a friends
        // sync and the second saves when the app is paused.
        RenrenorTriggerManager.AddEvent("OKTLIB_ON_FB_INIT", OnFbInitialized);
        RenrenorTriggerManager.AddEvent("OKTLIB_ON_APP_PAUSED", OnApplicationPause);

		// A completed or a failed chapter both push a save through SyncAccount, which still
		// honours the save locker.
		PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.OnChapterCompleted, SyncAccount);
		PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.OnChapterFailed, SyncAccount);
		// Main-menu opening and game-mode selection both lead to StartSyncAccount, so the account
		// check is retried there until one succeeds.
		RenrenorTriggerManager.AddEvent(PooksGameEvents.OnMainMenuOpen, OnMainMenuOpen);
		PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnGameModeSelected, OnGameModeSelected);

	}
	
	private void DeInit()
	{
		m_bInitialized = false;
		RenrenorTriggerManager.RemoveEvent(this);
	}
	
	
	public InventoryManager GetInventory()
	{
		return null;
		
	}
	
	/// <summary>
	/// Returns true only when the web service is ready and the save locker is not held; a held
	/// locker also writes a log line so skipped saves show up.
	/// </summary>
	public bool CanSendSaveToServer()
	{
		if(GameWebService.GetInstance().IsReady() == false)
		{
			return false;
		}
        if (GetSaveLocker().IsLocked()==true)
        {
			UnityEngine.Debug.Log("Cant save yet. sometehing is locking the save");
			return false;
        }
        return true;
	}
	
	/// <summary>
	/// Serializes the shared status with Save and sends that JSON as the player's progress. It does
	/// not check the locker itself; callers that must respect it call CanSendSaveToServer first.
	/// </summary>
	public void SaveAndSynchWithServer()
	{
		string sJson = PlayerStatus.Instance.Save();
        GameWebService.GetInstance().CallSavePlayerProgress(sJson);
	}
	
	private void OnApplicationPause(RenrenorTriggerEvent obj)
	{
        // An event with no bool first parameter is ignored rather than read, which would otherwise
        // fail.
        if (obj.HasParam<bool>(0) == false) return;

        bool bApplicationPaused = obj.GetParam<bool>(0);
		// Only the pause direction (true) saves; resuming the app sends nothing.
		if(bApplicationPaused == false)
		{
			return;
		}
		if(CanSendSaveToServer() == true)
		{
			SaveAndSynchWithServer();
		}
	}

	private void SyncMetadata()
	{
		// The Facebook module may be absent or logged out; in either case no profile request is
		// made.
		if(RenrenorDirect.Facebook!=null && RenrenorDirect.Facebook.IsLogged())
		{
			RenrenorDirect.Facebook.GetPlayerFbInfo(OnGetPlayerFbInfo, "me");
		}
	}

	/// <summary>
	/// A result of 1 is treated as success: name and picture URL are copied into the status and a
	/// save is sent at once. Any other result leaves the status untouched.
	/// </summary>
	private void OnGetPlayerFbInfo(int iResult, FBUserData pData)
	{
		if(iResult == 1)
		{
			PlayerStatus.Instance.SetName(pData.name);
			PlayerStatus.Instance.SetImageUrl(pData.url);
			SaveAndSynchWithServer();
		}
	}
	
	private void OnMainMenuOpen(RenrenorTriggerEvent pEvent)
	{
        StartSyncAccount();
	}

    private void OnGameModeSelected(RenrenorTriggerEvent pEvent)
    {
        StartSyncAccount();
    }

    /// <summary>
    /// Both guards must pass. Example: once a verify reply has succeeded the flag is false, so
    /// later menu openings send no request; if the web service is not ready the call is dropped
    /// rather than queued.
    /// </summary>
    public void StartSyncAccount()
    {
        if (m_bSyncAccountWithServer == false)
        {
            return;
        }
        if (GameWebService.GetInstance().IsReady() == false)
        {
            return;
        }
        // Marked pending before the call, so IsSyncPending is already true while the request is
        // outstanding.
        m_bSyncAccountWithServerPending = true;
        GameWebService.GetInstance().CallProcessVerifyAccountSynchronization(Data, OnVerifyAccountSynchronization);
    }
    
    /// <summary>
    /// Only stops future StartSyncAccount calls; a request already sent still has its reply handled
    /// by OnVerifyAccountSynchronization, which can load a save.
    /// </summary>
    public void CancelSyncAccount()
    {
        m_bSyncAccountWithServer = false;
    }

	/// <summary>
	/// Handler for the chapter completed and failed events; it sends a save only when
	/// CanSendSaveToServer allows it.
	/// </summary>
	void SyncAccount(RenrenorTriggerEvent obj)
	{
        if (CanSendSaveToServer() == false)
		{
			return;			
		}
        SaveAndSynchWithServer();
	}

	public void OnVerifyAccountSynchronization(RenrenorWebRequestData pRequest, RenrenorWebRequestResponse pResponse)
	{
        // Cleared first, so a failed or malformed reply also ends the pending state.
        m_bSyncAccountWithServerPending = false;
        if (pResponse.Passed())
        {
            JsonObjectHelper pJson = GameWebService.GetJsonObjectResponse(pResponse);
            if (pJson != null && pJson.IsInitialized())
            {
                // The sync flag drops only on a passed reply with initialized JSON; any failure
                // leaves it true so the next menu opening or mode selection tries again.
                m_bSyncAccountWithServer = false;
                Hashtable hstbl = pJson.GetHastable("result");
                // The server's "result" table overwrites the local status before Save runs; the
                // JSON that Save returns is not sent back here.
                PlayerStatus.Instance.FromHashtable(hstbl);

                PlayerStatus.Instance.Save();
                // Gifts and migration actions are requested only after the server save has been
                // loaded, so rewards and unlocks are applied on top of the loaded data rather than
                // being overwritten by it.
                GameWebService.GetInstance().CallRequestPendingGifts(OnRequestPendingGifts);
                GameWebService.GetInstance().CallProcessCheckForMigrationActions(OnCheckForMigrationActions);   
            }
        }
	}

	public void SyncAccountWithServer()
	{
		// Sends the shared status to the server's Facebook verification; the reply decides whether
		// a server save replaces the local one.
		GameWebService.GetInstance().CallProcessVerifyPlayerSyncFacebook(Data, OnSyncAccountWithServer);
	}


    public void OnSyncAccountWithServer(RenrenorWebRequestData pRequest, RenrenorWebRequestResponse pResponse)
    {
        // Reported to listeners through the restored event; it becomes true only for a mandatory
        // restore of an existing account.
        bool bAskedForLogin = false;
        if (pResponse.Passed())
        {
            JsonObjectHelper pJson = GameWebService.GetJsonObjectResult(pResponse);
            // The server save is applied only when the reply flags it as mandatory; "existing"
            // additionally sets the login flag.
            if (pJson != null && pJson.IsInitialized() && pJson.GetBool("mandatory"))
            {
                if (pJson.GetBool("existing"))
                {
                    bAskedForLogin = true;
                }

                Hashtable hstbl = pJson.GetHastable("player_save");
                PlayerStatus.Instance.FromHashtable(hstbl);
                PlayerStatus.Instance.Save();
                // Listeners hear about the restore only after the loaded status has been saved.
                RenrenorTriggerManager.TriggerEvent("OKTLIB_ON_SAVE_RESTORED");
            }
            // Friends and profile data are refreshed on every passed reply, whether or not a save
            // was restored.
            SyncFBFriends();
            SyncMetadata();
        }
        else if (RenrenorDirect.Facebook !=null)
        {
             // A failed reply forces a Facebook logout with the argument true when the module
             // exists.
             RenrenorDirect.Facebook.ForceLogoutExt(true);
        }
        // Fired in every case, so listeners always get an answer; after a failed reply the flag is
        // false.
        RenrenorTriggerManager.TriggerEvent("OKTLIB_ON_FB_RESTORED", bAskedForLogin);
        
    }

    /// <summary>
    /// The only condition checked is web-service readiness.
    /// </summary>
    public bool MayGetFriends()
    {
        bool bIsServerReady = GameWebService.GetInstance().IsReady();
        return bIsServerReady;
    }

    public void UpdateGetFriendsDate()
    {
        DateTime dtCurrent = RenrenorTimerUtility.GetServerTimeDate();
    }

	/// <summary>
	/// A passed reply calls UpdateGetFriendsDate; failures are ignored with no retry.
	/// </summary>
	private void OnProcessFacebookFriendsResponse(RenrenorWebRequestData pRequest, RenrenorWebRequestResponse pResponse)
	{
		if (pResponse.Passed())
		{
			UpdateGetFriendsDate();	
		}		
	}

    private void OnRequestFbFriends(FBUserData[] vUserData)
    {
		// The friend count stored in stats is the length of the list returned by Facebook, set
		// before the list is forwarded to the server.
		PlayerStatus.Instance.GetStatsData().SetFriends(vUserData.Length);
				
        GameWebService.GetInstance().CallProcessFacebookFriends(vUserData, OnProcessFacebookFriendsResponse);
    }

    public void SyncFBFriends()
    {
        // All three must hold: the web service is ready, the Facebook module exists and it is
        // logged in.
        if (MayGetFriends() && RenrenorDirect.Facebook != null && RenrenorDirect.Facebook.IsLogged())
        {
            RenrenorDirect.Facebook.GetFriendsModule().GetFriends(OnRequestFbFriends,true);
        }
    }

    
    private void OnFbInitialized(RenrenorTriggerEvent obj)
    {
        // Runs SyncFBFriends through the scheduler under the name "SyncFBFriends" with a delay
        // value of 2.0 instead of calling it straight away.
        Solmevio.Utils.Scheduler.ManagedExecute("SyncFBFriends", SyncFBFriends, 2.0f);
    }
    
	/// <summary>
	/// Applies a reward to the shared status and returns whether its type was handled. Crystal,
	/// energy, PowerUp and EnergyRefill are handled; any other type returns false and raises no
	/// event.
	/// </summary>
	public bool GiveReward(ITEM_TYPE eRewardType, string sReward, int iQuantity)
	{
		bool bRewardRecognized =false;
		if(eRewardType == ITEM_TYPE.pooks_crystal)
		{
			bRewardRecognized = true;
			PlayerStatus.Instance.AddCurrency(iQuantity);
		}
		else if(eRewardType == ITEM_TYPE.pooks_energy)
		{
			bRewardRecognized = true;
			// The permanent names set VIP and save. If the player is already VIP an error is
			// logged, nothing changes, and the reward still counts as recognized.
			if(sReward == "UnlimitedLifes" || sReward=="life.unlimited")
            {

                if (PlayerStatus.Instance.IsVip())
                {
                    UnityEngine.Debug.LogError("Player is already vip!");
                }
                else
                {
                    PlayerStatus.Instance.Data.SetVIP(true);
                    PlayerStatus.Instance.Save();
                }

            }else if (sReward == "UnlimitedLifesTrial" ||sReward == "life.refill1" || sReward == "life.refill2" )
            {
                if (PlayerStatus.Instance.Data.IsVIP())
                {
                    UnityEngine.Debug.LogError("Player is already vip!");
                }
                else
                {
                    PlayerData pPlayerData = PlayerStatus.Instance.Data;
                    // An expired subscription is restarted from the current server time so the
                    // extension is counted from now. Example: expired yesterday plus 3600 ends one
                    // hour from now; with 30 minutes left, 3600 moves the end to 90 minutes from
                    // now.
                    if (pPlayerData.GetSubscriptionExpireTime() <= RenrenorTimerUtility.GetServerTime())
                    {
                        pPlayerData.SetSubscriptionExpireDate(RenrenorTimerUtility.GetServerTimeDate());
                    }
                    DateTime dtSubscriptionExpireDate = pPlayerData.GetSubscriptionExpireDate();
                    dtSubscriptionExpireDate = dtSubscriptionExpireDate.AddSeconds(iQuantity);
                    pPlayerData.SetSubscriptionExpireDate(dtSubscriptionExpireDate);
          
                    PlayerStatus.Instance.Save();
                }
            }
			else
			{
				// Any other energy reward name adds iQuantity plain energy.
				bRewardRecognized = true;
				PlayerStatus.Instance.AddEnergy(iQuantity);
			}
            // Runs after every energy reward, whichever branch applied, so the menu reflects the
            // new lives state.
            Menu.Instance.CheckForUnlimitedLives();
		}
		else if(eRewardType == ITEM_TYPE.PowerUp)
		{
			PlayerStatus.Instance.AddPowerup(sReward, iQuantity);
			bRewardRecognized = true;
		}
		else if (eRewardType == ITEM_TYPE.EnergyRefill){
			PlayerStatus.Instance.RefillEnergy();
			bRewardRecognized = true;
		}
		if(bRewardRecognized == true)
		{
			// Raised only for recognized rewards, carrying type, name and quantity in that order.
			RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnRewardReceived.ToString(), eRewardType, sReward, iQuantity);
		}
		return bRewardRecognized;

	}

    public bool GiveReward(IRewardItem pRewardItem)
    {
        // Unpacks the item's type, name and quantity into the main overload.
        return GiveReward(pRewardItem.GetRewardType(), pRewardItem.GetRewardName(), pRewardItem.GetRewardQuantity());
    }

    public void ConsumeGift(long iId)
    {
        // The key joins "QG", the player id, "c" and the gift id; player 42 and gift 7 give
        // "QG42c7". It is stored before the server call, so the gift counts as consumed locally
        // even if that call fails.
        string sKey = "QG" + Data.GetId() + "c" + iId;
        ObscuredPrefs.SetString(sKey, RenrenorTimerUtility.GetServerTimeDate().Ticks.ToString());
        // Passes a null callback, so the outcome of this server call is not checked.
        GameWebService.GetInstance().CallProcessConsumeGift(iId, null);
    }

    public bool IsGiftConsumed(long iId)
    {
        string sKey = "QG" + Data.GetId() + "c" + iId;
        // Only the key's presence matters; the stored ticks value is not read.
        return ObscuredPrefs.HasKey(sKey);
    }
        
	/// <summary>
	/// Null or empty input does nothing at all. Each gift already marked locally is reported to the
	/// server again instead of being granted. Otherwise an unconsumed gift is applied at once if
	/// silent, or announced through OnGiftReceived if not.
	/// </summary>
	public void GiveGift(params GiftData[] vGiftData)
	{
        bool bConverted = false;
        if (vGiftData != null && vGiftData.Length > 0)
        {
            for (int iIndex = 0; iIndex < vGiftData.Length; iIndex++)
            {
                //check wether gift with this ID is already consumed locally
                if (IsGiftConsumed(vGiftData[iIndex].GetGiftId()) == true)
                {
                    //we already consumed this gift	
                    GameWebService.GetInstance().CallProcessConsumeGift(vGiftData[iIndex].GetGiftId(), null);
                }
                else if (vGiftData[iIndex].IsConsumed() == false)
                {
                    // A silent gift is granted, marked consumed on the gift object and recorded
                    // with a local key, so a later copy of the same id is only reported to the
                    // server.
                    if (vGiftData[iIndex].IsSilent())
                    {
                        PlayerDataManager.GetInstance().GiveReward(vGiftData[iIndex]);
                        vGiftData[iIndex].Consume();
                        ConsumeGift(vGiftData[iIndex].GetGiftId());
                    }
                    else
                    {
                        // A non-silent gift gets no local key here; its reward is left to whatever
                        // handles the gift-received event.
                        RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnGiftReceived.ToString(), vGiftData[iIndex]);
                    }
                    // Set for every gift not already consumed, silent or not, and it turns into
                    // SetConverted(true) after the loop.
                    bConverted = true;
                }
            }
            if (bConverted == true)
            {
                PlayerStatus.Instance.SetConverted(true);
            }
            // Saves whenever the array was non-empty, even when every gift was skipped.
            PlayerStatus.Instance.Save();
        }
	}
    
        

    /// <summary>
    /// Each result entry must carry "action" and "id"; the id is parsed with Int64.Parse, which
    /// throws on a non-numeric value. Only "legacy-to-pvp-migration" is acted on; other actions are
    /// skipped and their status is not reported.
    /// </summary>
    private void OnCheckForMigrationActions(RenrenorWebRequestData pRequest, RenrenorWebRequestResponse pResponse)
    {
        if (pResponse.Passed())
        {
            JsonObjectHelper pJson = GameWebService.GetJsonObjectResponse(pResponse);
            if (pJson != null)
            {
                bool bConverted = false;
                ArrayList pResultArray = pJson.ToArray("result");
                foreach (Hashtable obj in pResultArray)
                {
                    string sAction = obj["action"].ToString();
                    long iId = System.Int64.Parse(obj["id"].ToString());
                    switch (sAction)
                    {
                        case "legacy-to-pvp-migration":
                            // The migration unlocks powerups according to the current level, then
                            // tells the server this action id is done.
                            PlayerStatus.Instance.UnlockAllPowerupsBasedOnCurrentLevel();
                            bConverted = true;
                            GameWebService.GetInstance().CallProcessUpdateMigrationStatus(iId, true);
                            break;
                    }
                }
                if (bConverted == true)
                {
                    // A single save after the loop, and only if at least one action was applied.
                    SaveAndSynchWithServer();
                }
            }
        }
    }

    /// <summary>
    /// Each entry of the reply's "result" becomes a GiftData and goes through GiveGift one at a
    /// time, so each entry triggers its own Save.
    /// </summary>
    void OnRequestPendingGifts(RenrenorWebRequestData pRequest, RenrenorWebRequestResponse pResponse)
    {
        if (pResponse.Passed())
        {
            JsonObjectHelper pJson = GameWebService.GetJsonObjectResponse(pResponse);

            if (pJson != null)
            {
                List<GiftData> pGiftsReceivedFromFriends = new List<GiftData>();
                List<GiftData> pGiftsReceivedFromWorld = new List<GiftData>();

                ArrayList pResultArray = pJson.ToArray("result");
                foreach (Hashtable obj in pResultArray)
                {
                    GiftData gift = new GiftData(obj);
                    GiveGift(gift);
                    // Only non-silent gifts are listed for the popup; origin 3 goes to the friends
                    // list and every other origin to the world list.
                    if (gift.IsSilent() == false)
                    {
                        if (gift.GetOrigin() == 3)
                        {
                            pGiftsReceivedFromFriends.Add(gift);
                        }
                        else
                        {
                            pGiftsReceivedFromWorld.Add(gift);
                        }
                    }
                }
                // While the tutorial runs no popup appears, though the gifts have already been
                // granted or announced above.
                if (Tutorial.IsRunning() == false)
                {
                    // The popup is shown only when at least one of the two lists has an entry.
                    if (pGiftsReceivedFromFriends.Count > 0 || pGiftsReceivedFromWorld.Count > 0)
                    {
                        GiftsReceivedPopup pPopup = Solmevio.NGUI.UIPopupManager.GetPopup<GiftsReceivedPopup>();
                        pPopup.Show(pGiftsReceivedFromFriends, pGiftsReceivedFromWorld, false);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Lazily creates the locker so every lock, unlock and check uses the same instance.
    /// </summary>
    protected RenrenorLocker GetSaveLocker()
    {
        if (m_pSaveLocker == null)
        {
            m_pSaveLocker = new RenrenorLocker();
        }
        return m_pSaveLocker;
    }

    /// <summary>
    /// Passes the key through to the locker. Callers pass the matching key to UnlockSave, and
    /// CanSendSaveToServer refuses while IsLocked reports true.
    /// </summary>
    public void LockSave(string sKey)
    {
        GetSaveLocker().Lock(sKey);
    }

    public void UnlockSave(string sKey)
    {
        GetSaveLocker().Unlock(sKey);
    }

    
    /// <summary>
    /// IsSyncPending covers the time between sending the verify request and receiving its reply.
    /// IsSyncDone turns true after a successful verify or after CancelSyncAccount.
    /// </summary>
    public bool IsSyncPending(){	return m_bSyncAccountWithServerPending;    }
    public bool IsSyncDone() { return (m_bSyncAccountWithServer == false); }
    

}

//Table for achievementsave
public class Achievementsave : RenrenorModelBase
{
    //constructor for class Achievementsave
    public Achievementsave()
    {
        // Each model sets its primary key, table name and field list in the constructor. Its
        // properties read through GetLong, GetInt or GetString and write through SetData, which
        // always receives the value's text.
        m_sPrimaryKey = "id"; //Set by default for list field
        m_sTableName = "achievementsave";
        m_vFields = new string[] {
            "id",
            "player_id",
            "achievement_id",
            "progress",
            "completed",
            "hash",
            "changed",
            "sid"};
    }
    /// <summary>
    /// Numbers are stored as text: setting 15 passes "15" to SetData, and GetLong reads it back.
    /// </summary>
    public long id
    {
        get
        {
            return GetLong("id");
        }
        set
        {
            SetData("id", value.ToString());
        }
    }
    public long player_id
    {
        get
        {
            return GetLong("player_id");
        }
        set
        {
            SetData("player_id", value.ToString());
        }
    }
    public long achievement_id
    {
        get
        {
            return GetLong("achievement_id");
        }
        set
        {
            SetData("achievement_id", value.ToString());
        }
    }
    /// <summary>
    /// Progress and completed are held as ints in the same text-backed store.
    /// </summary>
    public int progress
    {
        get
        {
            return GetInt("progress");
        }
        set
        {
            SetData("progress", value.ToString());
        }
    }
    public int completed
    {
        get
        {
            return GetInt("completed");
        }
        set
        {
            SetData("completed", value.ToString());
        }
    }
    public string hash
    {
        get
        {
            return GetString("hash");
        }
        set
        {
            SetData("hash", value.ToString());
        }
    }
    public int changed
    {
        get
        {
            return GetInt("changed");
        }
        set
        {
            SetData("changed", value.ToString());
        }
    }
    public string sid
    {
        get
        {
            return GetString("sid");
        }
        set
        {
            SetData("sid", value.ToString());
        }
    }
}//end of Achievementsave
//Table for answer
public class Answer : RenrenorModelBase
{
    //constructor for class Answer
    public Answer()
    {
        // Same pattern for a three-field table keyed by id, with a question id and the answer
        // text.
        m_sPrimaryKey = "id"; //Set by default for list field
        m_sTableName = "answer";
        m_vFields = new string[] {
            "id",
            "question_id",
            "answer"};
    }
    public long id
    {
        get
        {
            return GetLong("id");
        }
        set
        {
            SetData("id", value.ToString());
        }
    }
    public long question_id
    {
        get
        {
            return GetLong("question_id");
        }
        set
        {
            SetData("question_id", value.ToString());
        }
    }
    public string answer
    {
        get
        {
            return GetString("answer");
        }
        set
        {
            SetData("answer", value.ToString());
        }
    }
}//end of Answer
//Table for challenge
public class Challenge : RenrenorModelBase
{
    //constructor for class Challenge
    public Challenge()
    {
        // Sixteen fields. Answers, questions, scores and the scoreboard are kept as raw JSON
        // strings and are not parsed by this class.
        m_sPrimaryKey = "id"; //Set by default for list field
        m_sTableName = "challenge";
        m_vFields = new string[] {
            "id",
            "theme_id",
            "date",
            "expiration",
            "player1_id",
            "player2_id",
            "player1_answers_json",
            "player2_answers_json",
            "thread_id",
            "questions_json",
            "winner_id",
            "stage",
            "scores_json",
            "last_challenge",
            "next_challenge",
            "scoreboard_json"};
    }
    public long id
    {
        get
        {
            return GetLong("id");
        }
        set
        {
            SetData("id", value.ToString());
        }
    }
    public long theme_id
    {
        get
        {
            return GetLong("theme_id");
        }
        set
        {
            SetData("theme_id", value.ToString());
        }
    }
    /// <summary>
    /// The date and expiration are kept as strings; this class never parses them.
    /// </summary>
    public string date
    {
        get
        {
            return GetString("date");
        }
        set
        {
            SetData("date", value.ToString());
        }
    }
    public string expiration
    {
        get
        {
            return GetString("expiration");
        }
        set
        {
            SetData("expiration", value.ToString());
        }
    }
    public long player1_id
    {
        get
        {
            return GetLong("player1_id");
        }
        set
        {
            SetData("player1_id", value.ToString());
        }
    }
    public long player2_id
    {
        get
        {
            return GetLong("player2_id");
        }
        set
        {
            SetData("player2_id", value.ToString());
        }
    }
    public string player1_answers_json
    {
        get
        {
            return GetString("player1_answers_json");
        }
        set
        {
            SetData("player1_answers_json", value.ToString());
        }
    }
    public string player2_answers_json
    {
        get
        {
            return GetString("player2_answers_json");
        }
        set
        {
            SetData("player2_answers_json", value.ToString());
        }
    }
    public long thread_id
    {
        get
        {
            return GetLong("thread_id");
        }
        set
        {
            SetData("thread_id", value.ToString());
        }
    }
    public string questions_json
    {
        get
        {
            return GetString("questions_json");
        }
        set
        {
            SetData("questions_json", value.ToString());
        }
    }
    public long winner_id
    {
        get
        {
            return GetLong("winner_id");
        }
        set
        {
            SetData("winner_id", value.ToString());
        }
    }
    public string stage
    {
        get
        {
            return GetString("stage");
        }
        set
        {
            SetData("stage", value.ToString());
        }
    }
    public string scores_json
    {
        get
        {
            return GetString("scores_json");
        }
        set
        {
            SetData("scores_json", value.ToString());
        }
    }
    public long last_challenge
    {
        get
        {
            return GetLong("last_challenge");
        }
        set
        {
            SetData("last_challenge", value.ToString());
        }
    }
    public long next_challenge
    {
        get
        {
            return GetLong("next_challenge");
        }
        set
        {
            SetData("next_challenge", value.ToString());
        }
    }
    public string scoreboard_json
    {
        get
        {
            return GetString("scoreboard_json");
        }
        set
        {
            SetData("scoreboard_json", value.ToString());
        }
    }
    public override void LoadDefaultData()
    {
        base.LoadDefaultData();
        last_challenge = 0L;
        next_challenge = 0L;
        // After the base defaults, the previous and next challenge ids become 0 and the winner
        // becomes -1.
        winner_id = -1L;
    }

    /// <summary>
    /// Copies eleven fields from the JSON. A missing numeric key becomes -1, so an absent
    /// last_challenge ends up -1 rather than the default 0. The date, expiration, thread id, winner
    /// and scoreboard keep whatever values they held before.
    /// </summary>
    public void FromJson(string sJson)
    {
        JsonObjectHelper oHelper = new JsonObjectHelper(sJson);
        id = oHelper.GetLong("id", -1);
        player1_id = oHelper.GetLong("player1_id", -1);
        player2_id = oHelper.GetLong("player2_id", -1);
        player1_answers_json = oHelper.GetString("player1_answers_json");
        player2_answers_json = oHelper.GetString("player2_answers_json");
        scores_json = oHelper.GetString("scores_json");
        questions_json = oHelper.GetString("questions_json");
        stage = oHelper.GetString("stage");
        theme_id = oHelper.GetLong("theme_id",-1);
        last_challenge = oHelper.GetLong("last_challenge", -1);
        next_challenge = oHelper.GetLong("next_challenge", -1);
    }
}//end of Challenge
//Table for collection
public class Collection : RenrenorModelBase
{
    //constructor for class Collection
    public Collection()
    {
        // Besides id and name, namelok and descriptionlok are stored as ints.
        m_sPrimaryKey = "id"; //Set by default for list field
        m_sTableName = "collection";
        m_vFields = new string[] {
            "id",
            "name",
            "namelok",
            "descriptionlok"};
    }
    public long id
    {
        get
        {
            return GetLong("id");
        }
        set
        {
            SetData("id", value.ToString());
        }
    }
    public string name
    {
        get
        {
            return GetString("name");
        }
        set
        {
            SetData("name", value.ToString());
        }
    }
    public int namelok
    {
        get
        {
            return GetInt("namelok");
        }
        set
        {
            SetData("namelok", value.ToString());
        }
    }
    public int descriptionlok
    {
        get
        {
            return GetInt("descriptionlok");
        }
        set
        {
            SetData("descriptionlok", value.ToString());
        }
    }
}//end of Collection
//Table for collectionitem
public class Collectionitem : RenrenorModelBase
{
    //constructor for class Collectionitem
    public Collectionitem()
    {
        // Rows link an item name to a collection through collection_id.
        m_sPrimaryKey = "id"; //Set by default for list field
        m_sTableName = "collectionitem";
        m_vFields = new string[] {
            "id",
            "collection_id",
            "name"};
    }
    public long id
    {
        get
        {
            return GetLong("id");
        }
        set
        {
            SetData("id", value.ToString());
        }
    }
    public long collection_id
    {
        get
        {
            return GetLong("collection_id");
        }
        set
        {
            SetData("collection_id", value.ToString());
        }
    }
    public string name
    {
        get
        {
            return GetString("name");
        }
        set
        {
            SetData("name", value.ToString());
        }
    }
}//end of Collectionitem
//Table for collectionreward
public class Collectionreward : RenrenorModelBase
{
    //constructor for class Collectionreward
    public Collectionreward()
    {
        // Each row pairs a collection with a reward name and an int quantity.
        m_sPrimaryKey = "id"; //Set by default for list field
        m_sTableName = "collectionreward";
        m_vFields = new string[] {
            "id",
            "collection_id",
            "reward",
            "quantity"};
    }
    public long id
    {
        get
        {
            return GetLong("id");
        }
        set
        {
            SetData("id", value.ToString());
        }
    }
    public long collection_id
    {
        get
        {
            return GetLong("collection_id");
        }
        set
        {
            SetData("collection_id", value.ToString());
        }
    }
    public string reward
    {
        get
        {
            return GetString("reward");
        }
        set
        {
            SetData("reward", value.ToString());
        }
    }
    public int quantity
    {
        get
        {
            return GetInt("quantity");
        }
        set
        {
            SetData("quantity", value.ToString());
        }
    }
}//end of Collectionreward
//Table for collectionsave
public class Collectionsave : RenrenorModelBase
{
    //constructor for class Collectionsave
    public Collectionsave()
    {
        // Rows tie a player to a collection, with hash and changed fields as in the other save
        // tables.
        m_sPrimaryKey = "id"; //Set by default for list field
        m_sTableName = "collectionsave";
        m_vFields = new string[] {
            "id",
            "player_id",
            "collection_id",
            "hash",
            "changed"};
    }
    public long id
    {
        get
        {
            return GetLong("id");
        }
        set
        {
            SetData("id", value.ToString());
        }
    }
    public long player_id
    {
        get
        {
            return GetLong("player_id");
        }
        set
        {
            SetData("player_id", value.ToString());
        }
    }
    public long collection_id
    {
        get
        {
            return GetLong("collection_id");
        }
        set
        {
            SetData("collection_id", value.ToString());
        }
    }
    public string hash
    {
        get
        {
            return GetString("hash");
        }
        set
        {
            SetData("hash", value.ToString());
        }
    }
    public int changed
    {
        get
        {
            return GetInt("changed");
        }
        set
        {
            SetData("changed", value.ToString());
        }
    }
}//end of Collectionsave
//Table for friends
public class Friends : RenrenorModelBase
{
    //constructor for class Friends
    public Friends()
    {
        // Each row links a player id to a friend id.
        m_sPrimaryKey = "id"; //Set by default for list field
        m_sTableName = "friends";
        m_vFields = new string[] {
            "id",
            "player_id",
            "friend_id"};
    }
    public long id
    {
        get
        {
            return GetLong("id");
        }
        set
        {
            SetData("id", value.ToString());
        }
    }
    public long player_id
    {
        get
        {
            return GetLong("player_id");
        }
        set
        {
            SetData("player_id", value.ToString());
        }
    }
    public long friend_id
    {
        get
        {
            return GetLong("friend_id");
        }
        set
        {
            SetData("friend_id", value.ToString());
        }
    }
}//end of Friends
//Table for inventory
public class Inventory : RenrenorModelBase
{
    //constructor for class Inventory
    public Inventory()
    {
        m_sPrimaryKey = "id"; //Set by default for list field
        m_sTableName = "inventory";
        // Like the other save tables it carries hash, changed and sid; sid is built in
        // PrepareforInsert.
        m_vFields = new string[] {
            "id",
            "player_id",
            "item",
            "item_type",
            "quantity",
            "hash",
            "changed",
            "sid"};
    }
    public long id
    {
        get
        {
            return GetLong("id");
        }
        set
        {
            SetData("id", value.ToString());
        }
    }
    public long player_id
    {
        get
        {
            return GetLong("player_id");
        }
        set
        {
            SetData("player_id", value.ToString());
        }
    }
    public string item
    {
        get
        {
            return GetString("item");
        }
        set
        {
            SetData("item", value.ToString());
        }
    }
    public string item_type
    {
        get
        {
            return GetString("item_type");
        }
        set
        {
            SetData("item_type", value.ToString());
        }
    }
    public int quantity
    {
        get
        {
            return GetInt("quantity");
        }
        set
        {
            SetData("quantity", value.ToString());
        }
    }
    public string hash
    {
        get
        {
            return GetString("hash");
        }
        set
        {
            SetData("hash", value.ToString());
        }
    }
    public int changed
    {
        get
        {
            return GetInt("changed");
        }
        set
        {
            SetData("changed", value.ToString());
        }
    }
    public string sid
    {
        get
        {
            return GetString("sid");
        }
        set
        {
            SetData("sid", value.ToString());
        }
    }
    public override void LoadDefaultData()
    {
        base.LoadDefaultData();
        // Defaults give empty strings for item, type and sid and zero for quantity and changed.
        item = string.Empty;
        item_type = string.Empty;
        quantity = 0;
        changed = 0;
        sid = string.Empty;
    }

    public override void PrepareforInsert()
    {
        base.PrepareforInsert();
        // sid joins player id and item name with no separator: player 12 with item "bomb" gives
        // "12bomb".
        sid = player_id + string.Empty + item;
    }
}//end of Inventory
//Table for knownquestion
public class Knownquestion : RenrenorModelBase
{
    //constructor for class Knownquestion
    public Knownquestion()
    {
        // Rows record a question id for a player together with its theme id.
        m_sPrimaryKey = "id"; //Set by default for list field
        m_sTableName = "knownquestion";
        m_vFields = new string[] {
            "id",
            "player_id",
            "question_id",
            "theme_id"};
    }
    public long id
    {
        get
        {
            return GetLong("id");
        }
        set
        {
            SetData("id", value.ToString());
        }
    }
    public long player_id
    {
        get
        {
            return GetLong("player_id");
        }
        set
        {
            SetData("player_id", value.ToString());
        }
    }
    public long question_id
    {
        get
        {
            return GetLong("question_id");
        }
        set
        {
            SetData("question_id", value.ToString());
        }
    }
    public long theme_id
    {
        get
        {
            return GetLong("theme_id");
        }
        set
        {
            SetData("theme_id", value.ToString());
        }
    }
}//end of Knownquestion
//Table for message
public class Message : RenrenorModelBase
{
    //constructor for class Message
    public Message()
    {
        // Category and state are ints, the date is a string, and fk_id is a second numeric id
        // stored beside sender and player.
        m_sPrimaryKey = "id"; //Set by default for list field
        m_sTableName = "message";
        m_vFields = new string[] {
            "id",
            "sender_id",
            "player_id",
            "category",
            "state",
            "date",
            "fk_id",
            "title",
            "message"};
    }
    public long id
    {
        get
        {
            return GetLong("id");
        }
        set
        {
            SetData("id", value.ToString());
        }
    }
    public long sender_id
    {
        get
        {
            return GetLong("sender_id");
        }
        set
        {
            SetData("sender_id", value.ToString());
        }
    }
    public long player_id
    {
        get
        {
            return GetLong("player_id");
        }
        set
        {
            SetData("player_id", value.ToString());
        }
    }
    public int category
    {
        get
        {
            return GetInt("category");
        }
        set
        {
            SetData("category", value.ToString());
        }
    }
    public int state
    {
        get
        {
            return GetInt("state");
        }
        set
        {
            SetData("state", value.ToString());
        }
    }
    public string date
    {
        get
        {
            return GetString("date");
        }
        set
        {
            SetData("date", value.ToString());
        }
    }
    public long fk_id
    {
        get
        {
            return GetLong("fk_id");
        }
        set
        {
            SetData("fk_id", value.ToString());
        }
    }
    public string title
    {
        get
        {
            return GetString("title");
        }
        set
        {
            SetData("title", value.ToString());
        }
    }
    public string message
    {
        get
        {
            return GetString("message");
        }
        set
        {
            SetData("message", value.ToString());
        }
    }
}//end of Message
//Table for mission
public class Mission : RenrenorModelBase
{
    //constructor for class Mission
    public Mission()
    {
        // Enabled and priority are ints; the reward and its type are strings, and the quantity is
        // an int.
        m_sPrimaryKey = "id"; //Set by default for list field
        m_sTableName = "mission";
        m_vFields = new string[] {
            "id",
            "world_id",
            "reward_type",
            "quantity",
            "mission_type",
            "priority",
            "enabled",
            "reward",
            "mission_index",
            "theme_id"};
    }
    public long id
    {
        get
        {
            return GetLong("id");
        }
        set
        {
            SetData("id", value.ToString());
        }
    }
    public long world_id
    {
        get
        {
            return GetLong("world_id");
        }
        set
        {
            SetData("world_id", value.ToString());
        }
    }
    public string reward_type
    {
        get
        {
            return GetString("reward_type");
        }
        set
        {
            SetData("reward_type", value.ToString());
        }
    }
    public int quantity
    {
        get
        {
            return GetInt("quantity");
        }
        set
        {
            SetData("quantity", value.ToString());
        }
    }
    public string mission_type
    {
        get
        {
            return GetString("mission_type");
        }
        set
        {
            SetData("mission_type", value.ToString());
        }
    }
    public int priority
    {
        get
        {
            return GetInt("priority");
        }
        set
        {
            SetData("priority", value.ToString());
        }
    }
    public int enabled
    {
        get
        {
            return GetInt("enabled");
        }
        set
        {
            SetData("enabled", value.ToString());
        }
    }
    public string reward
    {
        get
        {
            return GetString("reward");
        }
        set
        {
            SetData("reward", value.ToString());
        }
    }
    public int mission_index
    {
        get
        {
            return GetInt("mission_index");
        }
        set
        {
            SetData("mission_index", value.ToString());
        }
    }
    public long theme_id
    {
        get
        {
            return GetLong("theme_id");
        }
        set
        {
            SetData("theme_id", value.ToString());
        }
    }
}//end of Mission
//Table for missionsave
public class Missionsave : RenrenorModelBase
{
    //constructor for class Missionsave
    public Missionsave()
    {
        // Stars and score are ints; sid is built from the player and mission ids when a row is
        // prepared for insert.
        m_sPrimaryKey = "id"; //Set by default for list field
        m_sTableName = "missionsave";
        m_vFields = new string[] {
            "id",
            "player_id",
            "mission_id",
            "stars",
            "score",
            "hash",
            "changed",
            "sid"};
    }
    public long id
    {
        get
        {
            return GetLong("id");
        }
        set
        {
            SetData("id", value.ToString());
        }
    }
    public long player_id
    {
        get
        {
            return GetLong("player_id");
        }
        set
        {
            SetData("player_id", value.ToString());
        }
    }
    public long mission_id
    {
        get
        {
            return GetLong("mission_id");
        }
        set
        {
            SetData("mission_id", value.ToString());
        }
    }
    public int stars
    {
        get
        {
            return GetInt("stars");
        }
        set
        {
            SetData("stars", value.ToString());
        }
    }
    public int score
    {
        get
        {
            return GetInt("score");
        }
        set
        {
            SetData("score", value.ToString());
        }
    }
    public string hash
    {
        get
        {
            return GetString("hash");
        }
        set
        {
            SetData("hash", value.ToString());
        }
    }
    public int changed
    {
        get
        {
            return GetInt("changed");
        }
        set
        {
            SetData("changed", value.ToString());
        }
    }
    public string sid
    {
        get
        {
            return GetString("sid");
        }
        set
        {
            SetData("sid", value.ToString());
        }
    }


    public override void LoadDefaultData()
    {
        base.LoadDefaultData();
        stars = 0;
        // Unlike Inventory, changed defaults to 1 here while stars and score start at 0.
        changed = 1;
        sid = string.Empty;
        score = 0;
    }

    public override void PrepareforInsert()
    {
        base.PrepareforInsert();
        // sid joins player id and mission id as text with no separator: player 12 and mission 34
        // give "1234".
        sid = player_id + string.Empty + mission_id;
    }

}//end of Missionsave
//Table for missiontheme
public class Missiontheme : RenrenorModelBase
{
    //constructor for class Missiontheme
    public Missiontheme()
    {
        // Each row links a theme id to a mission id.
        m_sPrimaryKey = "id"; //Set by default for list field
        m_sTableName = "missiontheme";
        m_vFields = new string[] {
            "id",
            "theme_id",
            "mission_id"};
    }
    public long id
    {
        get
        {
            return GetLong("id");
        }
        set
        {
            SetData("id", value.ToString());
        }
    }
    public long theme_id
    {
        get
        {
            return GetLong("theme_id");
        }
        set
        {
            SetData("theme_id", value.ToString());
        }
    }
    public long mission_id
    {
        get
        {
            return GetLong("mission_id");
        }
        set
        {
            SetData("mission_id", value.ToString());
        }
    }
}//end of Missiontheme
