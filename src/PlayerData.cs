using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

using Solmevio.Patterns;
using Solmevio.JSON;
using Solmevio.Trigger;
using Solmevio.Utils;
using Solmevio.Persistency;

using CodeStage.AntiCheat.ObscuredTypes;

using Facebook.Unity;
using GameAnalyticsSDK;

using RenrenorPlugin.Wrappers.DataCollector;

using Solmevio.Social;


using Pooks;

/// <summary>
/// CompareTo orders players by descending m_iScore, so sorting a list of players puts the highest
/// score first, and a null other compares as equal.
/// </summary>
[System.Diagnostics.DebuggerDisplay("Name = {m_sName}, Id = {m_iId}")]
public class PlayerData : IRenrenorHashObject, IJsonObject, IRenrenorHashedData, IComparable<PlayerData>
{
	#region KeyMap
	/// <summary>
	/// WORLDS_KEY, MISSIONS_KEY, INVENTORY_KEY and ACHIEVEMENTS_KEY name arrays inside the
	/// progression section, where each element is the JSON string of one item; PLAYER_KEY and
	/// PROGRESSION_KEY are the two top-level sections written by ToHashtable and read by
	/// FromJsonObject.
	/// </summary>
	private const string WORLDS_KEY = "worlds";
	private const string MISSIONS_KEY = "missions";

	private const string INVENTORY_KEY = "inventory";
	private const string PROGRESSION_KEY = "progression";
	private const string ACHIEVEMENTS_KEY = "achievements";

	private const string PLAYER_KEY = "player";
	/// <summary>
	/// Stored in the player section as an int and read back into LastPlayedLevel with -1 when the
	/// key is missing.
	/// </summary>
	private const string LASTPLAYEDCHAPTER_KEY = "last_mission_played";

	/// <summary>
	/// The expiration key carries m_iSubscriptionExpiration as a tick string; the permanent key
	/// carries 1 for VIP and 0 otherwise, and on load only the value 1 turns VIP on.
	/// </summary>
	private const string UNLIMITEDLIFES_EXPIRATION_KEY = "unlimited_lifes_trial";
	private const string UNLIMITEDLIFES_FOREVER_KEY = "unlimited_lifes_permanent";
	#endregion

	#region Fields
	//ID do jogador (PLAYER COLLECTION)
	private string m_sId;
    //Booleano que verifica se o player do save é o mesmo do login. Vai indicar se posso ou não salvar
    private bool m_bIsPlayer;
    //Booleano que verifica se o player foi ou não loaded do json
    private bool m_bLoaded;
    //UID do usuário (PLAYER COLLECTION)
    private string m_sUid;
    //Versão instalada do app
    private string m_sInstallVersion;
    //ID do FB (PLAYER COLLECTION)
    private string m_sFacebookId;
    //URL da imagem do jogador (PLAYER COLLECTION)
    private string m_sImageUrl;
    //Nome do usuário (PLAYER COLLECTION)
    private string m_sName;
    //Linguagem do usuário (PLAYER COLLECTION)
    private string m_sLanguage;
    //Versão atual do app (PLAYER COLLECTION)
    private string m_sCurrentVersion;
    //Estágio de dificuldade que o jogador está jogando, default eh zero (PLAYER COLLECTION)
    private int m_iUnlockStage;
    //Total de estrelas ganhas até o momento (PLAYER COLLECTION)
    private ObscuredInt m_iStarCount;
    //Total de jogos já jogados (PLAYER COLLECTION)
    private ObscuredInt m_iGamesPlayed;
    //Mundo atual que o jogador está no momento (PLAYER COLLECTION)
    private ObscuredInt m_iCurrentWorld;
    //Livro atual que o jogador está dependendo do nível que ele está (PLAYER COLLECTION)
    private ObscuredInt m_iCurrentMission;
    //Última vez que o jogador logou
    private ObscuredLong m_iLastLogin;
	//Ultima vez que o jogador dou refil de energia
	protected ObscuredLong m_iLatestRefill;
	//Ultima vez que o jogador recebeu recompensa
	protected ObscuredLong m_iLatestReward;
	//Número de recompensas diárias atualmente acumuladas
	protected ObscuredInt m_iDailyRewardCount;
	//Quantidade de energia que o jogador possui
	private ObscuredInt m_iEnergy;
    //Quantidade de moeda que o jogador possui
    private ObscuredInt m_iCoin;
	//Quantidade de workbooks que o jogador possui
	private ObscuredInt m_iNumberOfBooks;
    //Progressão dos livros
    private Dictionary<int, WorldData> m_lBooks;
    //Progressão dos níveis
    private Dictionary<int, MissionData> m_lLevels;
    //Todo o inventário de blocos e ingredientes que o jogador possui
    private Dictionary<string, InventoryData> m_lInventory;
    //Todas as achievements do jogador
    private Dictionary<int, AchievementData> m_dAchievements;
    //Tutorial do jogo
    private TutorialData m_pTutorialData;
    //Player Statistics
    private PlayerStatsData m_pPlayerStats;
    /// <summary>
    /// Written as the bool's ToString under "converted" and read back with GetBool.
    /// </summary>
    private ObscuredBool m_bConverted;

	//Quanto mais alta, melhor. No modo história, eh a somatoria de estrelas. No random, eh o dano causado
	private int m_iScore;
	//Se eu solicitei data bag do servidor
	private int m_iSynched;
	//Titulo do jogador: ESQUILO BEBER
	private string m_sTitle;
	//General
	private string m_sDeviceId;
	private string m_sDeviceModel;
	private string m_sDeviceOS;
    private FBUserData m_pFacebookData;
	private string m_sJson;
    private string m_skiwiId;

    /// <summary>
    /// Set and read only through LastLogout; PlayerToHash does not write it.
    /// </summary>
    private ObscuredLong m_iLastLogout;
    /// <summary>
    /// Assigned on load only when "first_login" is present, so a save without it keeps the current
    /// value; GetAccountAge treats it as a Unix time.
    /// </summary>
    private ObscuredInt m_iFirstLogin;

	//controle de tempo totalde trial
    protected ObscuredLong m_iTrialTimespan;
	//Se o jogador est em modo VIP
	protected ObscuredBool m_bIsVip;
	//Nivel do jogador
	private int m_iLevel;
	//Posio do jogador em comparao com os demais do pas ou mundo. Retorno: 233 significa que ele da posio 233
	private int m_iRank;

	//Temporary fix: PIJAMA PARTY
	public string _temporary_sUrl;

	//Experiência do jogador
	protected int m_iExperience;
	//Duração do trial VIP, em segundos
	protected float m_fDefsVipTrialDuration;
	//Data de expiração da assinatura, em ticks
	private ObscuredLong m_iSubscriptionExpiration;

    #endregion

	#region StatusOverride

	private ObscuredInt m_iCurrentMedal = 0;

	/// <summary>
	/// Recomputed by ProgressionFromJsonObject as the highest mission id with stars that is not an
	/// event chapter.
	/// </summary>
	private ObscuredInt m_iGameProgress = 0;

	private ObscuredInt m_iLastPlayedLevel = 0;

	/// <summary>
	/// Ticks of the latest life request; SetLatestRequestLife mirrors it into ObscuredPrefs under
	/// m_sLatestRequestLifeKey, and loading falls back to that copy when the JSON has no
	/// "latest_request_life".
	/// </summary>
	protected ObscuredLong m_iLatestRequestLife = 0;

	private string m_sLatestRequestLifeKey = "LatestRequestLife";

	/// <summary>
	/// Reads and writes m_iCurrentWorld, which is saved under "current_world".
	/// </summary>
	public int CurrentBook
	{
		get
		{
			return m_iCurrentWorld;
		}
		set
		{
			m_iCurrentWorld = value;
		}
	}

    public int GameProgress
    {
        get
        {
            return m_iGameProgress;
        }
        set
        {
            m_iGameProgress = value;
        }
    }

	public int LastPlayedLevel
	{
		get
		{
			return m_iLastPlayedLevel;
		}
		set
		{
			m_iLastPlayedLevel = value;
		}
	}

	#endregion

	#region Logic
    //__________________________________________________________________________
    //----- Public Methods -------------------------------------------------------
    //__________________________________________________________________________
    public PlayerData() : this(false)
    {
    }

    /// <summary>
    /// Passing true skips Reset, which leaves the dictionaries and the tutorial, stats and PvP
    /// objects null.
    /// </summary>
    public PlayerData(bool bWithoutReset)
	{
		if(bWithoutReset == false)
		{
			Reset();
		}
	}

    /// <summary>
    /// Reset runs first and sets both ids to the device identifier; the assignments below then
    /// replace them, so the default empty sUid ends up as an empty uid rather than the device
    /// identifier.
    /// </summary>
    public void CreatePlayer(string sId, string sUid = "")
    {
        Reset();
        //O jogador ainda não possui os dados salvos no servidor
        //Simplesmente atribuo o id e o uid
        m_sId = sId;
        m_sUid = sUid;
    }

	public void Reset()
	{
        // Id and uid start as the device identifier until CreatePlayer, SetId or a load replaces
        // them.
        m_sId = SystemInfo.deviceUniqueIdentifier;
		m_sUid = SystemInfo.deviceUniqueIdentifier;
		m_sTitle = "new";
		m_iSynched = 0;
		m_iUnlockStage = 0;
		m_iCurrentWorld = 0;
		m_iCurrentMission = 0;
		m_iGameProgress = 0;
		m_iLastPlayedLevel = 0;
        m_iLatestRefill = 0;
		m_iLatestRequestLife = 0;
		m_iStarCount = 0;
		m_sFacebookId = string.Empty;
        // The daily reward count starts at 1, the same lower bound PlayerFromJsonObject clamps
        // loaded values to.
        m_iDailyRewardCount = 1;
        m_iSubscriptionExpiration = 0;

        m_bIsVip = false;

		// Starting energy and currency come from the player defs when a GameManager with GameDefs
		// exists; otherwise 5 energy and GameConstants.INITIAL_CURRENCY are used.
		GameManager gameManager = SingletonClass<GameManager>.GetInstance() as GameManager;
		if(gameManager != null && gameManager.GameDefs != null)
		{
			m_iEnergy = gameManager.PlayerDefs.GetInt("MaxEnergyAllowed", 5);
			m_iCoin = gameManager.PlayerDefs.GetInt("InitialCurrency", GameConstants.INITIAL_CURRENCY);
		}
        else
		{
			m_iEnergy = 5;
			m_iCoin = GameConstants.INITIAL_CURRENCY;
		}

		// The dictionaries are created only on the first Reset; later calls clear the same
		// instances in place.
		if( m_lBooks == null )
		{
			m_lBooks = new Dictionary<int, WorldData> ();
		}
		m_lBooks.Clear();
	
		if( m_lLevels == null )
		{
			m_lLevels = new Dictionary<int, MissionData>();
		}
		m_lLevels.Clear();
	
		if( m_lInventory == null )
		{
			m_lInventory = new Dictionary<string, InventoryData>();
		}
		m_lInventory.Clear();

		// Tutorial and stats get new objects on every Reset; PlayerFromJsonObject parses into
		// them, so they must exist before any load.
		m_pTutorialData = new TutorialData();
		m_pPlayerStats = new PlayerStatsData();

        // Replaces the PvP loadout with a new PvpData, which Networking_PlayerFromJsonObject and
        // the powerup methods then use.
        Networking_Reset();

		if( m_dAchievements == null )
		{
			m_dAchievements = new Dictionary<int, AchievementData>();
		}
		m_dAchievements.Clear();
        
        //Reset all achievements too
        RenrenorTriggerManager.RemoveEvent(this);

        RenrenorAchievementsManager renrenorAchievManager = RenrenorAchievementsManager.Instance;
        // When the manager is already initialized, the achievements are copied out of its
        // dictionary into an array at once; otherwise the same array arrives later as the
        // parameters of the initialized event.
        if(renrenorAchievManager != null && renrenorAchievManager.Initialized == true)
        {
            IRenrenorAchievement[] lAchieves = new IRenrenorAchievement[renrenorAchievManager.Achievements.Count];
            renrenorAchievManager.Achievements.Values.CopyTo(lAchieves, 0);
            this.OnAchievementsInit(lAchieves);
        }
        else
        {
            RenrenorTriggerManager.AddEvent("OKTLIB_ON_ACHIEVEMENTS_INITIALIZED", pEvent =>
                {
                    // An exception while handling the initialized event is logged and swallowed,
                    // which leaves m_dAchievements empty until another Reset or a progression load
                    // fills it.
                    try 
                    {
                        IRenrenorAchievement[] lAchievements = pEvent.GetParams() as IRenrenorAchievement[];
                        this.OnAchievementsInit(lAchievements);
                    }
                    catch (Exception e)
                    {
                        Debug.Log("[PlayerData]: Achievements could not be synchronized because of the following exception: " + e.Message);
                    }
                });
        }
    }

    /// <summary>
    /// Seeds m_dAchievements with one fresh AchievementData per achievement, keyed by Sort, but
    /// only while the dictionary is empty, so data already loaded from progression is kept. Two
    /// achievements with the same Sort make Dictionary.Add throw. A null array does nothing at all;
    /// otherwise the unlock listener is added and progress is pushed to Game Center now, or after
    /// the authenticated event if Game Center is not yet signed in.
    /// </summary>
    private void OnAchievementsInit(IRenrenorAchievement[] lAchievements)
    {
        if(lAchievements != null && m_dAchievements.Count <= 0)
        {
			for(int i = 0; i < lAchievements.Length; ++i)
			{
				int iSort = lAchievements[i].Sort;
				m_dAchievements.Add(iSort, new AchievementData(iSort));
			}
        }
        if(lAchievements != null)
        {
            RenrenorTriggerManager.AddEvent("OKTLIB_ON_ACHIEVEMENT_UNLOCKED", this.OnAchievementUnlocked);

            RenrenorSocialGameCenter pGameCenter = SingletonComponent<RenrenorSocialGameCenter>.GetInstance();
            if(pGameCenter != null && pGameCenter.IsAuthenticated() == true)
            {
                Scheduler.Execute(this.SyncAchievements());
            }
            else
            {
                RenrenorTriggerManager.AddEvent("OKTLIB_ON_GAME_CENTER_AUTHENTICATED", pRenrenorTriggerEvent =>
                    {
                        Scheduler.Execute(this.SyncAchievements());
                    });
            }
        }
    }

    /// <summary>
    /// Acts only when parameter 0 is an IRenrenorAchievement and parameter 1 is a float; any other
    /// event shape is ignored and nothing is saved.
    /// </summary>
    private void OnAchievementUnlocked(RenrenorTriggerEvent pEvent)
    {
        if(pEvent.HasParam<IRenrenorAchievement>(0) == true && pEvent.HasParam<float>(1) == true)
        {
            IRenrenorAchievement pAchievement = pEvent.GetParam<IRenrenorAchievement>(0);
            float fNextProgress = pEvent.GetParam<float>(1);
            this.SaveAchievementUnlocked(pAchievement.Sort, fNextProgress);
        }
    }
    
    /// <summary>
    /// Coroutine run by Scheduler.Execute that pushes every stored achievement with progress above
    /// zero that the manager knows by Sort, waiting 10 seconds after each push. Adding or replacing
    /// entries in m_dAchievements while it waits makes the foreach throw on its next step.
    /// </summary>
    private IEnumerator SyncAchievements()
    {
        RenrenorSocialGameCenter pGameCenter = SingletonComponent<RenrenorSocialGameCenter>.GetInstance();
		if(pGameCenter != null && m_dAchievements != null)
		{
			foreach( KeyValuePair<int, AchievementData> pairs in m_dAchievements )
			{
				AchievementData pAchievementData = pairs.Value;

                IRenrenorAchievement pAchievement;
                if(RenrenorAchievementsManager.Instance.Achievements.TryGetValue(pAchievementData.Sort, out pAchievement) == true && pAchievementData.Progress > 0f)
                {
                    // InverseLerp maps progress from the range 0 to 100 onto 0 to 1, so a progress
                    // of 50 is logged as 0.5.
                    Debug.Log("[RenrenorAchievement]: Achievement [" + pAchievement.NameId + "] synched! Progress is [" + Mathf.InverseLerp(0, 100, pAchievementData.Progress) + "%] at the moment.");
                    pGameCenter.PushAchievement(pAchievement.NameId, pAchievementData.Progress);

                    yield return new WaitForSeconds(10f);
                }
			}
		}
    }

    //__________________________________________________________________________
    //----- Getters and Setters --------------------------------------------------
    //__________________________________________________________________________
    public string GetId()
    {
        return m_sId;
    }

    public void SetId(string iValue)
    {
        m_sId = iValue;
    }
    
    public bool IsLoaded()
    {
        return m_bLoaded;
    }

    public void Unload()
    {
        m_bLoaded = false;
    }

    //__________________________________________________________________________
    //----- Saving Methods -------------------------------------------------------
    //__________________________________________________________________________

    public void SetCoin(int iCoin)
    {
        m_iCoin = iCoin;
    }

    public void AddCoin(int iCoin)
    {
        m_iCoin += iCoin;
    }

    /// <summary>
    /// With bAllowNegative false the result is clamped at zero: 3 coins minus 5 gives 0, while with
    /// true it gives -2.
    /// </summary>
    public void SubstractCoin(int iCoin, bool bAllowNegative)
    {
        if (bAllowNegative)
        {
            m_iCoin -= iCoin;
        }
        else
        {
            m_iCoin = Mathf.Clamp(m_iCoin - iCoin, 0, Int32.MaxValue);
        }
    }

    public int GetCoin()
    {
        return m_iCoin;
    }

    //__________________________________________________________________________
    //----- Star Methods ---------------------------------------------------------
    //__________________________________________________________________________
    public int GetStarCount()
    {
        return m_iStarCount;
    }

    public void SetStars(int iValue)
    {
        m_iStarCount = iValue;
    }

    /// <summary>
    /// Event chapters, as LoadManager reports them, leave the total star count unchanged, but their
    /// stars are still added to the world and the mission, and both are created on demand if
    /// missing.
    /// </summary>
    public void AddStars(int iWorldId, int iChapterId, int iNewStars)
    {
        if (!Singleton<LoadManager>.Instance.IsChapterEvent(iChapterId))
        {
            m_iStarCount += iNewStars;
        }

        WorldData book = GetWorld(iWorldId);
        book.AddStars(iNewStars);

        MissionData chapter = GetLevel(iChapterId);
		chapter.AddStars(iNewStars);
    }

    //__________________________________________________________________________
    //----- Stats Methods --------------------------------------------------------
    //__________________________________________________________________________
    public void AddGamesPlayed()
    {
        m_iGamesPlayed++;
    }

    public int GetGamesPlayed()
    {
        return m_iGamesPlayed;
    }

    //
    // Energy
    //__________________________________________________________________________
    // 

    public void SetEnergy(int iValue)
    {
        m_iEnergy = iValue;
    }

    public int GetEnergy()
    {
        return m_iEnergy;
    }

    //
    // Achievements
    //__________________________________________________________________________
    //

    public void SaveAchievementUnlocked(int iId, float fProgress)
    {
        // Overwrites the stored progress for the achievement keyed iId and pushes it to Game
        // Center at once when Game Center exists, the manager knows the Sort and the progress is
        // above zero; an unknown id or a null dictionary is only logged.
        if(m_dAchievements != null)
        {
			if(m_dAchievements.ContainsKey(iId) == true)
			{
				AchievementData pAchieventData = m_dAchievements[iId];
				pAchieventData.Progress = fProgress;

                RenrenorSocialGameCenter pGameCenter = SingletonComponent<RenrenorSocialGameCenter>.GetInstance();
                IRenrenorAchievement pAchievement;
                if(pGameCenter != null && RenrenorAchievementsManager.Instance.Achievements.TryGetValue(pAchieventData.Sort, out pAchievement) == true && pAchieventData.Progress > 0f)
                {
                    Debug.Log("[RenrenorAchievement]: Achievement [" + pAchievement.NameId + "] synched! Progress is [" + Mathf.InverseLerp(0, 100, pAchieventData.Progress) + "%] at the moment.");
                    pGameCenter.PushAchievement(pAchievement.NameId, pAchieventData.Progress);
                }
			}
			else
			{
				UnityEngine.Debug.LogError("[PlayerData]: Achievement Name ID is incorrect!");
			}
        }
        else
        {
            UnityEngine.Debug.LogError("[PlayerData]: Achievement list is null!");
        }
    }

    /// <summary>
    /// Unknown ids and a null dictionary are logged and reported as not unlocked.
    /// </summary>
    public bool IsAchievementUnlocked(int iId)
    {
        if(m_dAchievements != null)
        {
			if(m_dAchievements.ContainsKey(iId) == true)
			{
				return m_dAchievements[iId].Unlocked;
			}
			else
			{
				UnityEngine.Debug.LogError("[PlayerData]: Achievement Name ID is incorrect!");
			}
        }
        else
        {
            UnityEngine.Debug.LogError("[PlayerData]: Achievement list is null!");
        }

        return false;
    }

    //
    // Medals
    //__________________________________________________________________________
    // 
    public void SetCurrentMission(int iValue)
    {
        m_iCurrentMission = iValue;
    }
    public long GetCurrentMission()
    {
        return m_iCurrentMission;
    }

    //
    // App version
    //__________________________________________________________________________
    // 
    public string GetCurrentVersion()
    {
        return m_sCurrentVersion;
    }

    //
    // Extra Methods
    //__________________________________________________________________________
    // 

//Posso salvar se o Player for o usuário logado
    public void SetIsPlayer(bool bIsPlayer)
    {
        m_bIsPlayer = bIsPlayer;
    }
    public string GetName()
    {
        return m_sName;
    }

	/// <summary>
	/// A player with a name gets it back unchanged. A nameless player gets either a short
	/// you-or-enemy label, chosen by PooksUtility.IsPlayer, when bAbbreviateGuests is set, or a
	/// guest name built from m_sId and the sum of its digits put into the "&lt;id&gt;" placeholder
	/// of GAME_GUEST_NAME.
	/// </summary>
	public string GetDisplayName(bool bAbbreviateGuests = false)
	{
		string sName = GetName();
		if(string.IsNullOrEmpty(sName) == true)
		{
			//We have a player without a name; it's most likely a guest, so we generated a name based on
			//his UID
			if(bAbbreviateGuests == true)
			{
				if(PooksUtility.IsPlayer(this) == true)
				{
					sName = StringTable.GetText("GAME_GUEST_NAME_YOU");
				}
				else
				{
					sName = StringTable.GetText("GAME_GUEST_NAME_ENEMY");
				}
			}
			else
			{
				int iSum = 0;
				string sUid = m_sId;
				bool bBotId = false;

				if(IsBot() == true)
				{
					sUid = sUid.Replace("-", string.Empty);
					bBotId = true;
				}

				// Each digit of the id adds its value; other characters, such as the letters of a
				// device identifier, add nothing. For bots, the dashes are removed first.
				for(int i = 0, l = sUid.Length; i < l; ++i)
				{
					iSum += char.IsDigit(sUid[i]) ? (int)char.GetNumericValue(sUid[i]) : 0;
				}

				// Bots put the sum after the id and others put it before: the bot id "-12-3"
				// becomes "123" plus sum 6, giving "1236", while the id "a1b2" has sum 3 and
				// becomes "3a1b2".
				string sShortUid;
				if(bBotId == true)
				{
					sShortUid = sUid + iSum;
				}
				else
				{
					sShortUid = iSum + sUid;   
				}

				sName = StringTable.GetText("GAME_GUEST_NAME").Replace("<id>", sShortUid.ToString());
			}
		}

		return sName;
	}

	/// <summary>
	/// Ids beginning with a dash mark bots; a null id is not a bot.
	/// </summary>
	public bool IsBot()
	{
		bool bResult = false;
		if(m_sId != null && m_sId.StartsWith("-"))
		{
			bResult = true;
		}
		return bResult;
	}

    public string GetImageUrl()
    {
        return m_sImageUrl;
    }
    public void SetImageUrl(string sUrl)
    {
        m_sImageUrl = sUrl;
    }
    public void SetUnlockStageId(int iBookId)
    {
        m_iUnlockStage = iBookId;
    }
    public int GetUnlockStageId()
    {
        return m_iUnlockStage;
    }
	/// <summary>
	/// When no id is stored and the Facebook wrapper is available and logged in, the current user
	/// id is fetched and stored, so this getter can change m_sFacebookId.
	/// </summary>
	public string GetFacebookId(){
        if (string.IsNullOrEmpty(m_sFacebookId) && RenrenorDirect.Facebook != null && RenrenorDirect.Facebook.IsAvailable() && RenrenorDirect.Facebook.IsLogged())
        {
            string fbId = RenrenorDirect.Facebook.GetCurrentUserId();
            SetFacebookId(fbId);
		}	
		return m_sFacebookId;
	}
    public void SetFacebookId(string sFacebookId)
    {
        m_sFacebookId = sFacebookId;
    }

	public bool IsLoggedToFB()
	{
        // A missing or empty id and "~" mean not logged in. GetFacebookId may first pull the id from
        // the Facebook SDK and store it.
        if (!string.IsNullOrEmpty(GetFacebookId()) && GetFacebookId() != "~")
        {
			return true;
		}
		return false;
	}

    /// <summary>
    /// Negative scores are stored as 0.
    /// </summary>
    public void SetScore(int iScore)
    {
        m_iScore = Mathf.Max(0, iScore);
    }
    public int GetScore()
    {
        return m_iScore;
    }

    public long LastLogin
    {
        get
        {
            return m_iLastLogin;
        }
        set
        {
            m_iLastLogin = value;
        }
    }


    //
    // Inserir Objeto de Progressão (Inventário) corrente
    //__________________________________________________________________________
    // 
    public InventoryData GetInventory(string sId)
    {
        // Returns null for an unknown id instead of creating an entry.
        if (m_lInventory.ContainsKey(sId))
        {
            return m_lInventory[sId];
        }
        return null;
    }
	
    /// <summary>
    /// An existing entry keeps its original type and gets only the new quantity and level; sType is
    /// used only when a new entry is created.
    /// </summary>
    public void SetInventory(string sType, string sId, int iQuantity, int iLevel)
    {
        InventoryData inventory = GetInventory(sId);
        if (m_lInventory.ContainsKey(sId))
        {
            m_lInventory[sId].Quantity = iQuantity;
            m_lInventory[sId].Level = iLevel;
        }
        else
        {
            inventory = new InventoryData(sId, sType, iQuantity, iLevel);
            m_lInventory.Add(sId, inventory);
        }
    }

    //
    // Get Tutorial
    //__________________________________________________________________________
    // 
	public TutorialData GetTutorialData(){
        return m_pTutorialData;
    }

    //
    // Get Stats
    //__________________________________________________________________________
    //
    
    public PlayerStatsData PlayerStats
    {
        get { return m_pPlayerStats; }
    }

    //
    // World
    //__________________________________________________________________________
    //
    
    // Se ainda nao existir o book, inicializa ele agora
    private WorldData GetWorld(int iBook)
    {
        // Because missing worlds are added here, any lookup through it also adds an entry that
        // ProgressionToHash will then save.
        WorldData book;
        if (!m_lBooks.ContainsKey(iBook))
        {
            book = new WorldData(iBook);
            m_lBooks.Add(iBook, book);
        }
        else
        {
            book = m_lBooks[iBook];
        }
        return book;
    }

    //
    // Mission/Chapter
    //__________________________________________________________________________
    //
    
    // Se ainda nao existir o level, inicializa ele agora
    private MissionData GetLevel(int iLevel)
    {
        // Missing missions are added here too, so GetScorePerLevel on an unknown chapter adds an
        // empty MissionData that gets saved; IsLevelUnblocked checks the key first and adds
        // nothing.
        MissionData chapter;
        if (!m_lLevels.ContainsKey(iLevel))
        {
            chapter = new MissionData(iLevel);
            m_lLevels.Add(iLevel, chapter);
        }
        else
        {
            chapter = m_lLevels[iLevel];
        }
        return chapter;
    }
    
    //Salva chapter liberado
	public void SaveUnblockedLevel(int chapterID)
	{
		// Unlock is called only when the mission is not already unlocked.
		MissionData chapter = GetLevel(chapterID);
		if(!chapter.IsUnlocked()){
            chapter.Unlock();
		}
	}
    //Verifica se chapter esta desbloqueado
	public bool IsLevelUnblocked(int chapterID)
	{
		if(!m_lLevels.ContainsKey(chapterID))
		{
			return false;
		}
		return m_lLevels[chapterID].IsUnlocked();
	}
    //Salva pontuação do chapter
    public void SaveScorePerLevel(int iChapterId, int iScore)
    {
        MissionData chapter = GetLevel(iChapterId);
        chapter.SetScore(iScore);
    }
	public int GetScorePerLevel(int chapterID)
	{
		MissionData chapter = GetLevel(chapterID);
		return chapter.GetScore();
	}
    //Salva book liberado
	public void SaveUnblockedBook(int book)
	{
		// Builds the world on demand like GetWorld, then calls Unlock whether or not the world was
		// already unlocked.
		WorldData world;
        if (!m_lBooks.ContainsKey(book))
        {
            world = new WorldData(book);
            m_lBooks.Add(book, world);
        }
        else
        {
            world = m_lBooks[book];
        }
		world.Unlock();
	}
    //Verifica se book esta desbloqueado
	public bool IsBookUnblocked(int book)
	{
		if(!m_lBooks.ContainsKey(book))
		{
			return false;
		}
		return m_lBooks[book].IsUnlocked();
	}

    //Extract player json from progress
    public void PlayerFromJsonObject(JsonObjectHelper pPlayerJson)
    {
        if (pPlayerJson.IsInitialized())
        {
            m_sId = pPlayerJson.GetString("id");
            m_sName = pPlayerJson.GetString("name");
            m_sImageUrl = pPlayerJson.GetString("image_url");
            m_sUid = pPlayerJson.GetString("uid");

            // Tutorial and stats are stored as nested JSON strings and parsed into the objects
            // Reset created.
            m_pTutorialData.FromJson(pPlayerJson.GetString("tuto_json"));
            m_pPlayerStats.FromJson(pPlayerJson.GetString("stats_json"));

            // PvP data is read from its own nested string; a parse failure resets it instead of
            // stopping the rest of the load.
            Networking_PlayerFromJsonObject(pPlayerJson);

            m_iCoin = Mathf.Clamp(pPlayerJson.GetInt("coins", -1), 0, Int32.MaxValue);
            m_iCurrentWorld = Mathf.Clamp(pPlayerJson.GetInt("current_world", -1), 0, Int32.MaxValue);
            m_iCurrentMission = Mathf.Clamp(pPlayerJson.GetInt("current_mission", -1), 0, Int32.MaxValue);
            m_iStarCount = Mathf.Clamp(pPlayerJson.GetInt("star_count", -1), 0, Int32.MaxValue);
            m_iGamesPlayed = Mathf.Clamp(pPlayerJson.GetInt("games_played", -1), 0, Int32.MaxValue);
            m_sTitle = pPlayerJson.GetString("title");
            m_iSynched = pPlayerJson.GetInt("synched", -1);
            m_iEnergy = Mathf.Clamp(pPlayerJson.GetInt("energy", -1), 0, Int32.MaxValue);
            m_iLatestRefill = pPlayerJson.GetLong("last_refill", -1);
			// Negative or missing reward timestamps become 0, which GetLatestRewardDate turns into
			// DateTime.MinValue.
			m_iLatestReward = System.Math.Max(pPlayerJson.GetLong("last_reward", -1), 0);
            m_iDailyRewardCount = Mathf.Clamp(pPlayerJson.GetInt("daily_reward_count", -1), 1, Int32.MaxValue);

            if (pPlayerJson.ContainsKey("first_login"))
            {
                m_iFirstLogin = pPlayerJson.GetInt("first_login");
            }

            // The JSON value wins when present; otherwise the copy kept in ObscuredPrefs by
            // SetLatestRequestLife is used, and 0 when that is missing too.
            if (pPlayerJson.ContainsKey("latest_request_life"))
            {
                m_iLatestRequestLife = pPlayerJson.GetLong("latest_request_life", -1);
            }
            else
            {
                m_iLatestRequestLife = ObscuredPrefs.GetLong(m_sLatestRequestLifeKey, 0);
            }

            m_sFacebookId = pPlayerJson.GetString("fb_id", null);

            m_bConverted = pPlayerJson.GetBool("converted");

            m_iUnlockStage = Mathf.Clamp(pPlayerJson.GetInt("unlock_stage_id", -1), 0, Int32.MaxValue);
            // last login
            m_iLastLogin = pPlayerJson.GetLong("last_login", -1);

			// The language comes from the device, not from the saved "language" value.
			m_sLanguage = Application.systemLanguage.ToString();
			
            m_sCurrentVersion = pPlayerJson.GetString("current_version");
			
			LastPlayedLevel = pPlayerJson.GetInt(LASTPLAYEDCHAPTER_KEY, -1);
			
			//VIP PARTY
			m_bIsVip = pPlayerJson.GetInt(UNLIMITEDLIFES_FOREVER_KEY, -1) == 1;
			m_iSubscriptionExpiration = pPlayerJson.GetLong(UNLIMITEDLIFES_EXPIRATION_KEY, -1);
        }
    }

    //Take progressiondata from player and turn it to Hashtable for the player
    public Hashtable PlayerToHash()
	{
        Hashtable player = new Hashtable();

        player.Add("id", m_sId);
        player.Add("name", m_sName);
        player.Add("image_url", m_sImageUrl);
        player.Add("uid", m_sUid);

        player.Add("tuto_json", m_pTutorialData.ToJson());
        player.Add("stats_json", m_pPlayerStats.ToJson());

        Networking_PlayerToHash(player);

		// The version written is a fixed literal, not m_sCurrentVersion, which only ever holds the
		// value loaded from JSON.
		player.Add("current_version", "23.2.0.1");
        player.Add("platform", Application.platform.ToString());

		// The data collector's device id is used when it returns device info; otherwise the Unity
		// device identifier is used.
		RenrenorDeviceInfo pDeviceInfo = RenrenorDataCollector.GetDeviceInfo();
		if(pDeviceInfo != null)
		{
			player.Add("device_uid", pDeviceInfo.DeviceId);
		}
		else
		{
			player.Add("device_uid", SystemInfo.deviceUniqueIdentifier);
		}

        player.Add("device_model", SystemInfo.deviceModel);
        player.Add("device_name", SystemInfo.deviceName);
        player.Add("device_os", SystemInfo.operatingSystem);
        player.Add("coins", m_iCoin.ToString());
        player.Add("current_world", m_iCurrentWorld.ToString());
        player.Add("current_mission", m_iCurrentMission.ToString());
        player.Add("star_count", m_iStarCount.ToString());
        player.Add("games_played", m_iGamesPlayed.ToString());
        player.Add("title", m_sTitle);
        player.Add("synched", m_iSynched.ToString());
        player.Add("energy", m_iEnergy.ToString());
        player.Add("last_refill", m_iLatestRefill.ToString());
        player.Add("unlock_stage_id", m_iUnlockStage.ToString());
        player.Add("converted", m_bConverted.ToString());
		
		player.Add(LASTPLAYEDCHAPTER_KEY, LastPlayedLevel);
		player.Add(UNLIMITEDLIFES_EXPIRATION_KEY, m_iSubscriptionExpiration.ToString());
		player.Add(UNLIMITEDLIFES_FOREVER_KEY, m_bIsVip ? 1 : 0);

        // A last login of 0 or less, such as the -1 left by a load without "last_login", is
        // replaced by the current server time in ticks before saving.
        if (m_iLastLogin <= 0)
        {
            m_iLastLogin = RenrenorTimerUtility.GetServerTimeDate().Ticks;
        }

        player.Add("last_login", m_iLastLogin.ToString());

        player.Add("last_reward", m_iLatestReward.ToString());
        player.Add("daily_reward_count", m_iDailyRewardCount.ToString());
        player.Add("latest_request_life", m_iLatestRequestLife.ToString());
        player.Add("language", Application.systemLanguage.ToString());
        player.Add("fb_id", GetFacebookId());

        player.Add("is_from_cyvoria", false.ToString());

        return player;
	}

    /// <summary>
    /// Builds a smaller identity-only hashtable with no currencies, progress or timestamps. Unlike
    /// PlayerToHash, it always uses the Unity device identifier and takes the Facebook id straight
    /// from the SDK, or empty when not logged in, without touching m_sFacebookId.
    /// </summary>
    public Hashtable PlayerIdentityToHashtable()
    {
        Hashtable player = new Hashtable();

        player.Add("id", m_sId);
        player.Add("name", m_sName);
        
        player.Add("uid", m_sUid);

        player.Add("current_version", "23.2.0.1");
        player.Add("platform", Application.platform.ToString());

        player.Add("device_uid", SystemInfo.deviceUniqueIdentifier);
        
        player.Add("device_model", SystemInfo.deviceModel);
        player.Add("device_name", SystemInfo.deviceName);
        player.Add("device_os", SystemInfo.operatingSystem);
       
        player.Add("title", m_sTitle);
        player.Add("synched", m_iSynched.ToString());
       
        player.Add("language", Application.systemLanguage.ToString());
        
        if(RenrenorDirect.Facebook != null && RenrenorDirect.Facebook.IsAvailable() && RenrenorDirect.Facebook.IsLogged())
        {
            player.Add("fb_id", RenrenorDirect.Facebook.GetCurrentUserId());
        }
        else
        {
            player.Add("fb_id", string.Empty);
        }

        return player;
    }

    //Extract progressdata from json for the progression
    public void ProgressionFromJsonObject(JsonObjectHelper pProgressJson)
    {
        if (pProgressJson.IsInitialized())
        {
            if (pProgressJson.ContainsKey(WORLDS_KEY))
            {
                foreach (string sBook in pProgressJson.ToArray(WORLDS_KEY))
                {
                    WorldData book = new WorldData(sBook);
                    m_lBooks[book.GetId()] = book;
                }
            }

            if (pProgressJson.ContainsKey(MISSIONS_KEY))
            {
                //Pego o level que ele está atualmente. Comparo com o current chapter, o maior ele seta. Assim sei o nivel que ele está atualmente
                m_iGameProgress = 0;
                foreach (string sLevel in pProgressJson.ToArray(MISSIONS_KEY))
                {
                    MissionData chapter = new MissionData(sLevel);
                    //Atualiza o chapter no level manager
                    m_lLevels[chapter.GetMissionId()] = chapter;

                    // set last level progress
                    if (chapter.GetStars() > 0)
                    {
                        if (chapter.GetMissionId() > m_iGameProgress)
                        {
                            bool bIsChapterEvent = Singleton<LoadManager>.Instance.IsChapterEvent(chapter.GetMissionId());
                            if (!bIsChapterEvent)
                            {
                                m_iGameProgress = chapter.GetMissionId();
                            }
                        }
                    }
                }
            }

            if (pProgressJson.ContainsKey(INVENTORY_KEY))
            {
                //Add objetos
                foreach (string sInventory in pProgressJson.ToArray(INVENTORY_KEY))
                {
                    InventoryData inventory = new InventoryData(sInventory);
                    m_lInventory[inventory.Name] = inventory;
                }
            }

            if (pProgressJson.ContainsKey(ACHIEVEMENTS_KEY))
            {
                foreach (string sAchievement in pProgressJson.ToArray(ACHIEVEMENTS_KEY))
                {
                    AchievementData achievement = new AchievementData(sAchievement);
                    m_dAchievements[achievement.Sort] = achievement;
                }
            }
        }
    }

    /// <summary>
    /// Each world, mission, inventory item and achievement is turned into its own JSON string, and
    /// each group becomes a string array under its key in dictionary order.
    /// </summary>
    public Hashtable ProgressionToHash()
	{
		List<string> books = new List<string>();
        foreach (WorldData book in m_lBooks.Values)
        {
            books.Add(book.ToJson());
        }

        List<string> chapters = new List<string>();
        foreach (MissionData chapter in m_lLevels.Values)
        {
            chapters.Add(chapter.ToJson());
        }

        List<string> objects = new List<string>();
        foreach (InventoryData inventory in m_lInventory.Values)
        {
            objects.Add(inventory.ToJson());
        }

		List<string> achievements = new List<string>();
		foreach( AchievementData achievement in m_dAchievements.Values )
		{
			achievements.Add( achievement.ToJson() );
		}

        Hashtable progression = new Hashtable();
        progression.Add( WORLDS_KEY , books.ToArray() );
		progression.Add( MISSIONS_KEY , chapters.ToArray() );
        progression.Add( INVENTORY_KEY, objects.ToArray() );
		progression.Add( ACHIEVEMENTS_KEY, achievements.ToArray() );

        return progression;
	}

	public string ProgressionToJson()
	{
		return MiniJSON.JsonEncode( ProgressionToHash() );
	}

	#region IRenrenorHashedData

	/// <summary>
	/// MD5 of the id, the uid, coins, stars, current mission and world, energy, the progression
	/// JSON and the life-request ticks joined together; a change to any of them changes the hash,
	/// while name, score, VIP and timestamps other than the life request do not. Because the
	/// progression JSON follows dictionary order, the same data in a different insertion order can
	/// give a different hash.
	/// </summary>
	public string GetHash()
	{
		return RenrenorCryptoUtility.ToMD5(m_sId + m_sUid + m_iCoin + m_iStarCount + m_iCurrentMission + m_iCurrentWorld + m_iEnergy + ProgressionToJson() + m_iLatestRequestLife);
	}

	#endregion
   
    public void FromJsonObject(JsonObjectHelper pJson)
    {
        if (pJson.IsInitialized())
        {
            // The player section is read before the progression section, and each is wrapped in
            // its own helper from the matching top-level key.
            PlayerFromJsonObject(new JsonObjectHelper(pJson.GetHastable(PLAYER_KEY)));
            ProgressionFromJsonObject(new JsonObjectHelper(pJson.GetHastable(PROGRESSION_KEY)));
        }
	}

    public void FromJson(string sJson)
	{
        JsonObjectHelper gameData = new JsonObjectHelper(sJson);
        this.FromJsonObject(gameData);
	}

    public string ToJson()
	{
        return MiniJSON.JsonEncode(ToHashtable());
	}

    #region IRenrenorHashObject
    /// <summary>
    /// A null hashtable is ignored and leaves the current data as it is.
    /// </summary>
    public void FromHashtable(Hashtable pHash)
	{
        if (pHash != null)
        {
            FromJsonObject(new JsonObjectHelper(pHash));
        }
	}

    public Hashtable ToHashtable()
    {
        Hashtable hashData = new Hashtable();
        hashData[PLAYER_KEY] = PlayerToHash();
        hashData[PROGRESSION_KEY] = ProgressionToHash();

        return hashData;
	}
    #endregion

	public void InitDefs()
	{
		//Do Nothing
	}

	public string GetDeviceUid()
	{
		return m_sDeviceId;
	}

	//Sincronizado com o servidor?
	public void SetSynched(int iSync){
		m_iSynched = iSync;
	}

    /// <summary>
    /// Only the value 1 counts as synched; 0 after Reset and -1 from a load without "synched" both
    /// count as not synched.
    /// </summary>
    public bool IsSynched()
    {
		return m_iSynched == 1;
	}

    public string Json
    {
        get
        {
            return m_sJson;
        }
        set
        {
            m_sJson = value;
        }
    }

    public string Name
    {
        get
        {
            return m_sName;
        }
        set
        {
            m_sName = value;
        }
    }

    public int Energy
    {
        get
        {
            return m_iEnergy;
        }
        set
        {
            m_iEnergy = value;
        }
    }

    public long LastLogout
    {
        get
        {
            return m_iLastLogout;
        }
        set
        {
            m_iLastLogout = value;
        }
    }

	public long LastReward
	{
		get
		{
			return 0;
		}
		set
		{
		}
	}

	public long NextReward
	{
		get
		{
			return 0;
		}
		set
		{
		}
	}

	public int GetLevel()
	{
		return m_iLevel;
	}

	public void SetLevel(int iLevel)
	{
		m_iLevel = iLevel;
	}

	public void SetExperience(int iExperience)
	{
		m_iExperience = iExperience;
	}

	public int GetExperience()
	{
		return m_iExperience;
	}

	public int GetRank()
	{
		return m_iRank;
	}

	public void SetRank(int iRank)
	{
		m_iRank = iRank;
	}

	public Texture2D GetImage()
	{
		return null;
	}
    
    //Timestamp ticks de quando aconteceu um refill de energia
    public DateTime GetLatestRefillDate()
    {
        long savedDatetime = GetLatestRefill();
        if(savedDatetime <= 0)
        {
            DateTime latestRefill = RenrenorTimerUtility.GetServerTimeDate();
			SetLatestRefill(latestRefill);
			return latestRefill;
        }
        return new DateTime(savedDatetime);
    }
    
	public long GetLatestRefill()
	{
		return m_iLatestRefill;
    }

	public void SetLatestRefill(long iDate)
	{
		m_iLatestRefill = iDate;
    }

	public void SetLatestRefill(DateTime stDate)
	{
        // ToUniversalTime treats an Unspecified date as local time, so only a Utc date is stored
        // unchanged.
        m_iLatestRefill = stDate.ToUniversalTime().Ticks;
	}

	/// <summary>
	/// Also written to ObscuredPrefs so PlayerFromJsonObject can fall back to it when a save lacks
	/// the field.
	/// </summary>
	public void SetLatestRequestLife(long lTicks)
	{
		m_iLatestRequestLife = lTicks;
        ObscuredPrefs.SetLong(m_sLatestRequestLifeKey, m_iLatestRequestLife);
	}

	public void SetLatestRequestLife(DateTime pDate)
	{
        // Stores the ticks as given, with no UTC conversion, unlike SetLatestRefill(DateTime).
        this.SetLatestRequestLife(pDate.Ticks);
	}

    /// <summary>
    /// A stored 0 gives DateTime.MinValue.
    /// </summary>
    public DateTime GetLatestRequestLifeDate()
	{
        long lSavedDatetime = this.GetLatestRequestLife();

        return new DateTime(lSavedDatetime);
	}
    
	public long GetLatestRequestLife()
	{
        return this.m_iLatestRequestLife;
	}

    public DateTime GetLatestRewardDate()
    {
        long savedDatetime = GetLatestReward();
        return new DateTime(savedDatetime);
    }

	public long GetLatestReward()
	{
		return m_iLatestReward;
    }

	public void SetLatestReward(long iDate)
	{
        m_iLatestReward = iDate;
    }

    /// <summary>
    /// Like the life-request setter, the ticks are stored without UTC conversion.
    /// </summary>
    public void SetLatestReward(DateTime stDate)
    {
        SetLatestReward(stDate.Ticks);
	}

	public int GetDailyRewardCount()
	{
		return m_iDailyRewardCount;
	}

	public void SetDailyRewardCount(int iDailyRewardCount)
	{
		m_iDailyRewardCount = iDailyRewardCount;
	}

    public void SetFacebookData(FBUserData pData)
	{
        m_pFacebookData = pData;
        m_sImageUrl = pData.url;
        m_sName = pData.name;
        m_sFacebookId = pData.fbId;
    }

    public FBUserData GetFacebookData()
    {
        return m_pFacebookData;
    }

    public void SetConverted(bool bConverted)
    {
        m_bConverted = bConverted;
    }

    public bool IsConverted()
    {
        return m_bConverted;
    }

    public void SetSubscriptionExpireDate(DateTime pDate)
    {
        m_iSubscriptionExpiration = pDate.Ticks;
    }

	/// <summary>
	/// DateTime.Parse uses the current culture and throws FormatException for text it can't parse,
	/// leaving the expiration unchanged.
	/// </summary>
	public void SetSubscriptionExpireDate(string sDate)
	{
		DateTime pDate = DateTime.Parse(sDate);
		m_iSubscriptionExpiration = pDate.Ticks;
	}

    public void SetSubscriptionExpireDate(long iDate)
    {
        m_iSubscriptionExpiration = iDate;
    }

    public long GetSubscriptionExpireTime()
    {
        return m_iSubscriptionExpiration;
    }

    /// <summary>
    /// Anything not above 0, including the -1 from a load without the key, gives default(DateTime),
    /// which is DateTime.MinValue.
    /// </summary>
    public DateTime GetSubscriptionExpireDate()
    {
        if (m_iSubscriptionExpiration > 0)
        {
            return new DateTime(m_iSubscriptionExpiration);
        }

        // EMPTY
        return new DateTime();
    }

    public void SetVIP(bool bIsVip)
    {
        m_bIsVip = bIsVip;
    }
    
    public bool IsVIP()
    {
        return m_bIsVip;
    }

    /// <summary>
    /// Compares the server time with the expiration date; with no stored expiration that date is
    /// DateTime.MinValue, so the result is true.
    /// </summary>
    public bool IsVIPExpired()
    {
        DateTime pExpireDate = GetSubscriptionExpireDate();
        DateTime pNow = RenrenorTimerUtility.GetServerTimeDate();

        return pNow > pExpireDate;
    }
    
    #region Trial stuff

    /// <summary>
    /// Players are the same when both ids are equal as strings; a null other is never the same.
    /// </summary>
    public bool IsSamePlayer(PlayerData pOther)
    {
        bool bResult = false;
        if (pOther != null && this.GetId() == pOther.GetId())
        {
            bResult = true;
        }
        return bResult;
    }

    /// <summary>
    /// Play time counts only while GetSubscription reports Trial, so VIP and normal players
    /// accumulate nothing.
    /// </summary>
    public void AddPlayTime(long iTick)
    {
        PLAYER_SUBSCRIPTION ePlayerType = GetSubscription();

        if (ePlayerType == PLAYER_SUBSCRIPTION.Trial)
        {
            AddTrialTimespan(iTick);
        }
    }

    /// <summary>
    /// m_iTrialTimespan encodes the trial state: 0 means never started, a positive value means
    /// running, holding the ticks played, and -1 means ended. Starting sets it to 1, which makes
    /// GetSubscription report Trial; it is allowed only from 0.
    /// </summary>
    public bool ActiveTrial()
    {
        if (m_iTrialTimespan == 0)
        {
            m_iTrialTimespan = 1;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Any nonzero state, including a trial that is already ended, becomes -1 and returns true; a
    /// never-started trial returns false and stays 0.
    /// </summary>
    public bool EndTrial()
    {
        if (m_iTrialTimespan != 0)
        {
            m_iTrialTimespan = -1;
            return true;
        }
        return false;
    }

    public long GetTrialTimespan()
    {
        return m_iTrialTimespan;
    }

    /// <summary>
    /// Values of zero or less are ignored, so the counter never goes down.
    /// </summary>
    public void AddTrialTimespan(long iTick)
    {
        if (iTick > 0)
        {
            m_iTrialTimespan += iTick;
        }
    }

    /// <summary>
    /// VIP takes precedence; otherwise a never-started or ended trial, 0 or -1, is Normal and any
    /// positive timespan is Trial.
    /// </summary>
    public PLAYER_SUBSCRIPTION GetSubscription()
    {
        if (IsVIP())
        {
            return PLAYER_SUBSCRIPTION.Vip;
        }
        else if (m_iTrialTimespan <= 0)
        {
            return PLAYER_SUBSCRIPTION.Normal;
        }
        else
        {
            return PLAYER_SUBSCRIPTION.Trial;
        }
    }

    //Retorna o tempo restante do trial
    public long GetRemainingTimeTrial()
    {
        if (m_iTrialTimespan > 0)
        {
			TimeSpan pTimeSpan = TimeSpan.FromSeconds(m_fDefsVipTrialDuration);
			if( m_iTrialTimespan < pTimeSpan.Ticks)
			{
				return pTimeSpan.Ticks - m_iTrialTimespan;
			}
			return 0;
        }
        return 0;
    }

    /// <summary>
    /// Only a non-VIP player whose trial counter is exactly 0, never started, may start a trial.
    /// </summary>
    public bool MayTryTrial()
    {
        if (IsVIP())
        {
            return false;
        }

        if (m_iTrialTimespan > 0 ||
            m_iTrialTimespan < 0)
        {
            return false;
        }

        return true;
    }
    #endregion

    /// <summary>
    /// A negative or too large index is replaced by a random one within the name array. The same
    /// index picks the name and the photo, and the photo array is longer, so the index is in range
    /// for both. Level, score and rank are random; Random.Range on ints excludes the upper bound,
    /// so level is 1 to 49, score 20 to 599 and rank 50 to 1499.
    /// </summary>
    public void SetFake(int iRandom=-1)
    {
        string[] lNames = { "Lia Torres", "Caio Nunes", "Rita Prado", "Tomas Vieira", "Iris Campos", "Otavio Reis", "Nina Barros", "Pedro Alves", "Sofia Duarte", "Renato Pires", "Vera Lopes", "Joel Farias", "Marta Teles", "Ciro Mota", "Lara Souto", "Davi Rocha", "Elza Porto" };
        string[] lUrlPhotos = {"http://photos.example/profile_01.jpg",
                               "http://photos.example/profile_02.jpg",
                               "http://photos.example/profile_03.jpg",
                               "http://photos.example/profile_04.jpg",
                               "http://photos.example/profile_05.jpg",
                               "http://photos.example/profile_06.jpg",
                               "http://photos.example/profile_07.jpg",
                               "http://photos.example/profile_08.jpg",
                               "http://photos.example/profile_09.jpg",
                               "http://photos.example/profile_10.jpg",
                               "http://photos.example/profile_11.jpg",
                               "http://photos.example/profile_12.jpg",
                               "http://webui.social.playphone.com/images/user_undef.png",
                               "http://webui.social.playphone.com/images/user_undef.png",
                               "http://webui.social.playphone.com/images/user_undef.png",
                               "http://webui.social.playphone.com/images/user_undef.png",
                               "http://webui.social.playphone.com/images/user_undef.png",
                               "http://webui.social.playphone.com/images/user_undef.png"};

        if(iRandom<0 ||
            iRandom >=lNames.Length)
        {
			iRandom = UnityEngine.Random.Range( 0, lNames.Length );
		}

        m_sName = lNames[iRandom];
        m_iLevel = UnityEngine.Random.Range( 1, 50 );
        m_iScore = UnityEngine.Random.Range( 20, 600 );
        m_iRank = UnityEngine.Random.Range( 50, 1500 );
        m_sImageUrl = lUrlPhotos[iRandom];
    }
    
    //Temporary fix: PIJAMA PARTY
    public void SetFakePhoto(int iRandom = -1, bool bForce = false)
    {
        // Returns early when any image URL is set, unless bForce is true; a null URL is not equal
        // to string.Empty, so it does not return early either.
        if( m_sImageUrl != string.Empty && !bForce)
        {
            return;
        }

		string[] lUrlPhotos = {"http://photos.example/profile_01.jpg",
			"http://photos.example/profile_02.jpg",
			"http://photos.example/profile_03.jpg",
			"http://photos.example/profile_04.jpg",
			"http://photos.example/profile_05.jpg",
			"http://photos.example/profile_06.jpg",
			"http://photos.example/profile_07.jpg",
			"http://photos.example/profile_08.jpg",
			"http://photos.example/profile_09.jpg",
			"http://photos.example/profile_10.jpg",
			"http://photos.example/profile_11.jpg",
			"http://photos.example/profile_12.jpg",
			"http://webui.social.playphone.com/images/user_undef.png",
			"http://webui.social.playphone.com/images/user_undef.png",
			"http://webui.social.playphone.com/images/user_undef.png",
			"http://webui.social.playphone.com/images/user_undef.png",
			"http://webui.social.playphone.com/images/user_undef.png",
			"http://webui.social.playphone.com/images/user_undef.png"};
		
		if(iRandom<0 ||
		   iRandom >=lUrlPhotos.Length)
		{
			iRandom = UnityEngine.Random.Range( 0, lUrlPhotos.Length );
		}
		
		// The chosen URL goes both into _temporary_sUrl and into the image URL used by GetImageUrl
		// and PlayerToHash.
		_temporary_sUrl = lUrlPhotos[iRandom];
		m_sImageUrl = _temporary_sUrl;
    }

    //Retorna a idade da conta
    public TimeSpan GetAccountAge()
    {
        // m_iFirstLogin is converted as a Unix time, and the age is measured against server time,
        // not the device clock.
        DateTime pFirstAccess = RenrenorGeneralUtility.GetUnixDate(m_iFirstLogin);
        DateTime pNow = RenrenorTimerUtility.GetServerTimeDate();

        TimeSpan pAge = pNow - pFirstAccess;

        return pAge;
    }

    public int CompareTo(PlayerData other)
    {
        if (other != null)
        {
            // Arguments are swapped on purpose to give a descending order: a player with score 500
            // sorts before one with 200.
            return other.m_iScore.CompareTo(m_iScore);
        }
        return 0;
    }
    #endregion

    /// <summary>
    /// Created by Networking_Reset during Reset, and null before the first Reset.
    /// </summary>
    PvpData m_pPvpData;

	public PvpData GetPvpData()
	{
        return m_pPvpData;
	}

    #region PlayerData Specialization
    private void Networking_Reset()
    {
        m_pPvpData = new PvpData();
    }

    private void Networking_PlayerFromJsonObject(JsonObjectHelper pPlayerJson)
    {
        try
        {
            // A missing "pvp_json" is passed on as null; if parsing throws, the data is parsed
            // again from an empty string and the error is logged.
            m_pPvpData.FromJson(pPlayerJson.GetString("pvp_json", null));
        }
        catch (Exception)
        {
            m_pPvpData.FromJson(string.Empty);
            Debug.LogError("Couldn't parse pvp_json. Resetting data");
        }
    }

    private void Networking_PlayerToHash(Hashtable pHash)
    {
        pHash.Add("pvp_json", m_pPvpData.ToJson());
    }

	protected void _EquipPvpPowerup(PowerupType ePowerup, bool bSellable)
	{
		// The index Equip returns is sent with the powerup in the OnPowerupEquip event.
		int iCurrIndex = m_pPvpData.Equip(ePowerup, bSellable);
		RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnPowerupEquip, ePowerup, iCurrIndex);
	}

    /// <summary>
    /// Equips only when the powerup is not None, the first empty slot index is below the configured
    /// PvP maximum, and the powerup is not already equipped. A powerup the player owns is equipped
    /// with the sellable flag false, and one with zero quantity with it true; in both cases the
    /// result is true.
    /// </summary>
    public bool EquipPvpPowerup(PowerupType ePowerup)
    {
        if( ePowerup == PowerupType.None )
            return false;

        bool bRetValue = false;

		int iFirstIndex = m_pPvpData.GetFirstEmptyIndex();
		int iMaxPowerUps = GameManager.GetInstance().GameDefs.GetPvpMaxPowerups();

		if( iFirstIndex<iMaxPowerUps )
		{
			if( !m_pPvpData.IsEquippedPowerup(ePowerup) )
			{
				int iQuantity = PlayerStatus.Instance.GetPowerupQuantity(ePowerup.ToString());
				if( iQuantity > 0 )
				{
					_EquipPvpPowerup(ePowerup, false);
					bRetValue = true;
				}
				else
				{
					_EquipPvpPowerup(ePowerup, true);
					bRetValue = true;
				}
			}
		}

        return bRetValue;
    }

    public void UnequipPvpPowerup(PowerupType ePowerup)
    {
        // The unequip event fires only when Unequip returns a non-negative index, which is how it
        // reports that the powerup was equipped.
        int index = m_pPvpData.Unequip(ePowerup);

        if (index >= 0)
        {
            RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnPowerupUnequip, ePowerup);
        }
    }

    /// <summary>
    /// Adds up the prices of all revertable powerups, and those without PvP data add nothing; with
    /// two priced 30 and 50 the player needs 80. When the currency check passes, the loadout is
    /// committed and PlayerStatus is saved; otherwise false is returned and nothing is committed.
    /// With nothing revertable the result is true.
    /// </summary>
    public bool CommitPvpPowerups()
    {
        bool bRetValue = true;
        PowerupType[] lRevertable = m_pPvpData.GetRevertableAll();

        if (lRevertable.Length > 0)
        {
            //Verifica se tem dinheiro para torrar em um artefato
            int iCoin = 0;
            for (int i = 0; i < lRevertable.Length; ++i)
            {
                PowerupType ePowerup = lRevertable[i];
                PowerupPvpData pPowerupPvpData = GamedataReaderUtility.GetPowerupPvpData(ePowerup);
                

                if(pPowerupPvpData != null)
                {
                    iCoin += pPowerupPvpData.GetPrice();
                }
            }

            if (PlayerStatus.Instance.HasEnoughCurrency(iCoin))
            {
                m_pPvpData.Commit();
                PlayerStatus.Instance.Save();
                bRetValue = true;
            }
            else
            {
                bRetValue = false;
            }
        }

        return bRetValue;
    }

    public bool IsPowerupEquiped(PowerupType ePowerupType)
    {
        return m_pPvpData.IsEquippedPowerup(ePowerupType);
    }
    #endregion
}
