/*
 * Keeps the one player account for the game. It builds or restores a PlayerData record from an
 * encrypted ObscuredPrefs entry and wires an EnergyManager over a PlayerEnergy model. It exposes
 * progress, currency, star, powerup, energy, daily reward and VIP queries, most of which forward
 * to PlayerData. The first read of Instance runs the constructor, which subscribes to trigger
 * events, loads or creates the save, and only then hooks energy changes so later changes are
 * written back and saved. Some settings bypass PlayerData and go straight to ObscuredPrefs under
 * their own keys, and only some of those writes call ObscuredPrefs.Save.
 */
using System;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using Solmevio.AdSystem.Config;
using Solmevio.GameHelper;
using Solmevio.JSON;
using Solmevio.Patterns;
using Solmevio.Trigger;
using Solmevio.Utils;
using Solmevio.Utils.Extensions;
using Pooks;
using UnityEngine;
using RenrenorPlugin.Wrappers;
using RenrenorPlugin.Wrappers.DataCollector;

/// <summary>
/// Serialization for IRenrenorHashObject (ToJson, FromJson, ToHashtable, FromHashtable) is
/// delegated to the held PlayerData.
/// </summary>
public class PlayerStatus : IRenrenorHashObject, IPlayerAccount
{
    /// <summary>
    /// Instance creates it lazily on first access, with no locking.
    /// </summary>
    private static PlayerStatus instance;

    #region Constants

    private const string PLAYER_SAVE_KEY = "PLAYER_SAVE";
    private const string PLAYER_SAVE_KEY_HASH = "PLAYER_SAVE_HASH";
    private const string NUMBER_OF_UNDO_BOOSTS_KEY = "NUMBER_OF_UNDO_BOOSTS_KEY";
    private const string PLAYER_ACCESS_TOKEN = "PLAYER_ACCESS_TOKEN";
    private const string CONNECTED_ON_FACEBOOK = "CONNECTED_ON_FACEBOOK";
    private const string GD_CHEAT = "GD_CHEAT";
    private const string SFX_STATUS = "SFX_STATUS";
    private const string AUTO_BUY_STATUS = "AUTO_BUY_STATUS";
    private const string BGM_STATUS = "BGM_STATUS";
    private const string DISPLAYED_IAP_ALERT = "DISPLAYED_IAP_ALERT";
    private const string CURRENT_LANGUAGE = "CURRENT_LANGUAGE";
    private const string LOCAL_SAVE_TIME = "LOCAL_SAVE_TIME";
    private const string REFUSE_TO_AUTH = "REFUSE_TO_AUTH";
    private const string FIRST_SESSION = "FIRST_SESSION";
    private const string CONGRATULATIONS = "CONGRATULATIONS";

    public const string CRYSTAL_PENDING_REWARDS_KEY = "CrystalPendingRewards";

    #endregion

    /// <summary>
    /// Raised by OnPlayerCurrencyChanged with the balance after the change and the signed amount of
    /// the change.
    /// </summary>
    public event Action<int, int> OnPlayerBalanceChanged;

    private PlayerData m_pData;
    private PlayerEnergy m_pEnergyData;
    private EnergyManager m_pEnergyManager;

    /// <summary>
    /// Indicates if the player accepted or refused the first Facebook auth round
    /// </summary>
    private bool m_bHasRefusedToAuthSocial;

    /// <summary>
    /// The order matters here. The energy model and manager must exist before LoadSave, because
    /// LoadSave calls UpdateEnergyManager, which sets energy on the manager. OnPlayerEnergyChanged
    /// is attached only after loading, so the initial SetEnergy during construction never reaches
    /// it.
    /// </summary>
    public PlayerStatus()
    {
        RenrenorTriggerManager.AddEvent("OKTLIB_ON_SAVE_RESTORED", OnSaveRestored);
        RenrenorTriggerManager.AddEvent(PooksGameEvents.OnTutorialCompleted, OnTutorialCompleted);
        RenrenorTriggerManager.AddEvent(PooksGameEvents.OnGameBoardInit, OnGameBoardInit);
        RenrenorTriggerManager.AddEvent("ON_OFFER_WALL_REWARD_ACQUIRED", OnOfferwallRewardAcquired);

        // Starts at zero energy with the current server time. UpdateEnergyManager replaces both
        // once the save is loaded.
        m_pEnergyData =
            new PlayerEnergy(0, RenrenorTimerUtility.GetServerTimeDate(),
                SingletonClass<GameManager>.GetInstance().PlayerDefs);
        m_pEnergyManager = new EnergyManager(m_pEnergyData);

        m_pData = new PlayerData();

        // If ObscuredPrefs detects that stored values were altered, the in-memory player data is
        // reset.
        ObscuredPrefs.onAlterationDetected = m_pData.Reset;

        if (HasLocalSave())
            LoadSave();
        else
        {
            //add name and fb id to the player
            RenrenorDeviceInfo pDeviceInfo = RenrenorDataCollector.GetDeviceInfo();
            // With no save yet, the player is created from the data collector's device id, or from
            // Unity's SystemInfo.deviceUniqueIdentifier when no device info is returned. The same
            // value is passed for both arguments.
            if (pDeviceInfo != null)
            {
                m_pData.CreatePlayer(pDeviceInfo.DeviceId, pDeviceInfo.DeviceId);
            }
            else
            {
                m_pData.CreatePlayer(SystemInfo.deviceUniqueIdentifier,SystemInfo.deviceUniqueIdentifier);
            }
            // Saving and then loading back sends the new record through the same FromJson and
            // UpdateEnergyManager path that an existing save takes.
            Save();
            LoadSave();
        }

        m_pEnergyManager.OnEnergyChanged += OnPlayerEnergyChanged;

        PvpData pData = Data.GetPvpData();
        // PvP data is null-checked, so session plays are only initialized when it exists.
        if(pData != null)
            pData.InitSessionPlays();
    }

    // point entry
    public static PlayerStatus Instance
    {
        get
        {
            if (instance == null)
                instance = new PlayerStatus();
            return instance;
        }
    }

    #region Player Data

    public PlayerData Data
    {
        get { return m_pData; }
    }

    public int GameProgress
    {
        get { return Data.GameProgress; }
    }

    public int LastPlayedLevel
    {
        get { return Data.LastPlayedLevel; }
    }

    public int GetLastPlayedLevel()
    {
        return Data.LastPlayedLevel;
    }
    #endregion Player Data

    /// <summary>
    /// Applies an offerwall reward when the first event parameter is a RewardInfo whose Name
    /// parses, ignoring case, to a DailyRewardType. Only CRYSTAL does anything: it adds Value to
    /// the currency, saves, and reports an OnResourceObtained analytics event with the source
    /// "Offerwall". Other types and unparsable names are ignored.
    /// </summary>
    private void OnOfferwallRewardAcquired(RenrenorTriggerEvent pEvent)
    {
        if (pEvent.HasParam<RewardInfo>(0)) {
            RewardInfo pReward = pEvent.GetParam<RewardInfo>(0);
            DailyRewardType eType;
            if (EnumerationExtensions.TryParseEnum(pReward.Name, out eType, true)) {
                switch (eType) {
                    case DailyRewardType.CRYSTAL: {
                            this.AddCurrency((ObscuredInt)pReward.Value);
                            this.Save();
                            PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnResourceObtained, "Crystal", pReward.Value, "Offerwall");
                            break;
                        }

                    default: {
                            break;
                        }
                }

            }
        }
    }

    /// <summary>
    /// Reapplies the energy values currently held in PlayerData to the energy manager and refreshes
    /// LastLogin.
    /// </summary>
    private void OnSaveRestored(RenrenorTriggerEvent obj)
    {
        UpdateEnergyManager();
    }

    /// <summary>
    /// Unregisters this object's trigger handlers when the object is collected.
    /// </summary>
    ~PlayerStatus()
    {
        RenrenorTriggerManager.RemoveEvent(this);
    }

    public PlayerStatsData GetStatsData()
    {
        return Data.PlayerStats;
    }

    public bool HasLocalSave()
    {
        return ObscuredPrefs.HasKey(PLAYER_SAVE_KEY);
    }

    /// <summary>
    /// Overwrites PlayerData from the stored JSON, then syncs the energy state from it.
    /// </summary>
    public void LoadSave()
    {
        string savedString = ObscuredPrefs.GetString(PLAYER_SAVE_KEY);

        Data.FromJson(savedString);

        UpdateEnergyManager();
    }

    /// <summary>
    /// Copies stored energy into the manager and sets the last energy gain date from the stored
    /// refill ticks. A refill value of 0 or less means no refill was recorded, so the current
    /// server time is stored as the latest refill and also used as the gain date.
    /// </summary>
    private void UpdateEnergyManager()
    {
        Data.LastLogin = RenrenorTimerUtility.GetServerTimeDate().Ticks;

        long latestRefill = Data.GetLatestRefill();
        // Clamped to 0..MaxEnergy, so a stored 7 with a max of 5 becomes 5, and a stored -1
        // becomes 0.
        m_pEnergyManager.SetEnergy(Mathf.Clamp(Data.GetEnergy(), 0, m_pEnergyData.MaxEnergy));
        if (latestRefill <= 0) {
            SetLatestRefill(RenrenorTimerUtility.GetServerTimeDate());
        }
        m_pEnergyData.LastEnergyGainDate = latestRefill <= 0
            ? RenrenorTimerUtility.GetServerTimeDate()
            : new DateTime(latestRefill);
    }

    /// <summary>
    /// Serializes all of PlayerData, stores it under PLAYER_SAVE_KEY and flushes ObscuredPrefs. The
    /// JSON is returned to the caller.
    /// </summary>
    public string Save()
    {
        string sPlayer = Data.ToJson();

        ObscuredPrefs.SetString(PLAYER_SAVE_KEY, sPlayer);
        ObscuredPrefs.Save();

        return sPlayer;
    }

    /// <summary>
    /// Only ever raises progress. Saving 3 while GameProgress is 5 keeps 5, and saving 7 sets 7.
    /// Like most setters here it does not call Save.
    /// </summary>
    public void SaveProgress(int levelIndex)
    {
        if (levelIndex > GameProgress)
        {
            Data.GameProgress = levelIndex;
        }
    }

    public void SaveLastLevel(int levelIndex)
    {
        Data.LastPlayedLevel = levelIndex;
    }

    public void SaveUnblockedBook(int book)
    {
        Data.SaveUnblockedBook(book);
    }

    public bool IsBookUnblocked(int book)
    {
        // Book ids above 1000 count as unlocked without consulting PlayerData.
        if (book > 1000) return true;
        return Data.IsBookUnblocked(book);
    }

    public void SaveUnblockedLevel(int chapterID)
    {
        Data.SaveUnblockedLevel(chapterID);
    }

    public bool IsLevelUnblocked(int chapterID)
    {
        return Data.IsLevelUnblocked(chapterID);
    }

    /// <summary>
    /// Returns the next book to offer, or 0. The candidate is the current book + 1, capped at the
    /// book count. It qualifies only if it is still locked, its stored price is no more than the
    /// star count, and the last chapter of the current book has a score above zero.
    /// </summary>
    public int GetBookToUnlock()
    {
        int _CurrentBook = GetCurrentBook();
        int _TotalBookCnt = LoadManager.Instance.GetNumberOfBooks();
        int _AvaliableBookToUnlock = Mathf.Min(_CurrentBook + 1, _TotalBookCnt);

        // The price is compared with GetNumberOfStars, not the coin balance. A price that was
        // never set reads as 0.
        bool _IsEnoughCrystalToShowPopup = GetBookPrice(_AvaliableBookToUnlock) <= GetNumberOfStars();

        if (!Instance.IsBookUnblocked(_AvaliableBookToUnlock) && _IsEnoughCrystalToShowPopup)
        {
            int _MaxChapter = 0;

            // Chapter ids run on across books, so this sums chapter counts up to the current book.
            // Example: current book 2, with books of 10 and 12 chapters: the sum goes 10 then 22
            // and stops, so chapter 22 must be scored.
            for (int _Chapter = 0; _Chapter < _TotalBookCnt; ++_Chapter)
            {
                _MaxChapter += LoadManager.Instance.GetNumberOfChapters((_Chapter + 1).ToString());
                if (_CurrentBook == _Chapter + 1)
                    break;
            }

            if (GetScorePerLevel(_MaxChapter) > 0)
            {
                return _AvaliableBookToUnlock;
            }
        }

        return 0;
    }

    public void SetCurrentBook(int bookID)
    {
        Data.CurrentBook = bookID;
    }

    public int GetCurrentBook()
    {
        return Data.CurrentBook;
    }

    /// <summary>
    /// Changes the book's points by the difference from the chapter's previous score, so replaying
    /// a chapter is not counted twice. A previous 300 and a new 250 changes book points by -50.
    /// Book points must be updated before the chapter score is overwritten, because the delta needs
    /// the old score.
    /// </summary>
    public void SaveScorePerLevel(int iChapterId, int iChapterScore)
    {
        int bookId = LoadManager.Instance.GetBookId(iChapterId);

        int iPrevScore = Data.GetScorePerLevel(iChapterId);
        int _DeltaScore = (iChapterScore - iPrevScore);
        int _BookPoints = Instance.GetBookPoints(bookId);
        SetBookPoints(bookId, _BookPoints + _DeltaScore);

        Data.SaveScorePerLevel(iChapterId, iChapterScore);
        Data.SetCurrentMission(iChapterId);
    }

    public int GetScorePerLevel(int chapterID)
    {
        return Data.GetScorePerLevel(chapterID);
    }

    public void AddBookPoints(int iBookId, int iPoints)
    {
        Data.PlayerStats.AddBookPoints(iBookId, iPoints);
    }

    public void SetBookPoints(int iBookId, int iPoints)
    {
        Data.PlayerStats.SetBookPoints(iBookId, iPoints);
    }

    /// <summary>
    /// Book prices are separate ObscuredPrefs ints keyed by the id plus " Price", for example "3
    /// Price". They are kept outside PlayerData and are not flushed here.
    /// </summary>
    public void SetBookPrice(int iBookId, int iPrice)
    {
        string key = iBookId + " Price";

        ObscuredPrefs.SetInt(key, iPrice);
    }

    public int GetBookPrice(int iBookId)
    {
        string key = iBookId + " Price";
        return ObscuredPrefs.GetInt(key, 0);
    }

    public int GetBookPoints(int iBookId)
    {
        return Data.PlayerStats.GetBookPoints(iBookId);
    }

    #region RankingPlayer

    /// <summary>
    /// Builds a new PlayerData holding only identity fields and this chapter's score, for ranking
    /// lists.
    /// </summary>
    public PlayerData ToRankingPlayer(int iChapterId)
    {
        PlayerData _Player = new PlayerData();
        _Player.Name = this.Data.Name;
        _Player.SetId(this.Data.GetId());
        _Player.SetImageUrl(this.Data.GetImageUrl());
        _Player.SetScore(this.GetScorePerLevel(iChapterId));
        _Player.SetFacebookId(this.Data.GetFacebookId());

        return _Player;
    }

    /// <summary>
    /// Same as ToBookRankingPlayer's chapter counterpart, but the score is the book's accumulated
    /// points.
    /// </summary>
    public PlayerData ToBookRankingPlayer(int iBookId)
    {
        PlayerData _Player = new PlayerData();
        _Player.Name = this.Data.Name;
        _Player.SetId(this.Data.GetId());
        _Player.SetImageUrl(this.Data.GetImageUrl());
        _Player.SetScore(this.Data.PlayerStats.GetBookPoints(iBookId));
        _Player.SetFacebookId(this.Data.GetFacebookId());

        return _Player;
    }

    #endregion

    #region Currency

    public void AddOnCurrencyChangeListener(Action<int, int> listener) 
    {
        this.OnPlayerBalanceChanged += listener;
    }
    
    public void RemoveOnCurrencyChangeListener(Action<int, int> listener) 
    {
        this.OnPlayerBalanceChanged -= listener;
    }

    public int GetPlayerCurrency()
    {
        return Data.GetCoin();
    }

    public bool HasEnoughCurrency(int iValue)
    {
        return GetPlayerCurrency() >= iValue;
    }

    public void AddCurrency(int amount)
    {
        Data.AddCoin(amount);
        this.OnPlayerCurrencyChanged(Data.GetCoin(), amount);
    }

    /// <summary>
    /// Listeners receive -amount as the change. allowNegative is passed to PlayerData; if the
    /// balance ends below zero, OnPlayerCurrencyChanged does not save.
    /// </summary>
    public void SubtractCurrency(int amount, bool allowNegative = false)
    {
        Data.SubstractCoin(amount, allowNegative);
        this.OnPlayerCurrencyChanged(Data.GetCoin(), -amount);
    }

    /// <summary>
    /// Both listener arguments are the new balance, so the change reported is the full amount
    /// rather than a difference.
    /// </summary>
    public void SetPlayerCurrency(int amount)
    {
        Data.SetCoin(amount);
        this.OnPlayerCurrencyChanged(amount, amount);
    }

    /// <summary>
    /// Notifies balance listeners first, then saves the whole PlayerData only when the balance is
    /// zero or more. A negative balance stays unsaved until some other Save call.
    /// </summary>
    private void OnPlayerCurrencyChanged(int iCurrent, int iChanged)
    {
        if (this.OnPlayerBalanceChanged != null)
        {
            this.OnPlayerBalanceChanged(iCurrent, iChanged);
        }

        if (iCurrent >= 0)
        {
            this.Save();
        }
    }
    #endregion Currency

    #region Points (Coins)

    /// <summary>
    /// Stars are the unit that GetBookToUnlock compares book prices against.
    /// </summary>
    public int GetNumberOfStars()
    {
    
        return Data.GetStarCount();
    }

    public void AddStars(int worldId, int chapterId, int amount)
    {
        Data.AddStars(worldId, chapterId, amount);
    }

    public void SetStars(int amount)
    {
        Data.SetStars(amount);
    }

    public void ClearStarCount()
    {
        Data.SetStars(0);
    }
    
    #endregion Points (Coins)

    #region Player Settings Save and Load

    //Save function of Player Access Token
    public void SavePlayerAccessToken(string accessToken)
    {
        // Stored directly in ObscuredPrefs and flushed at once, separate from the PlayerData save.
        ObscuredPrefs.SetString(PLAYER_ACCESS_TOKEN, accessToken);
        ObscuredPrefs.Save();
    }

    //Load function of Player Access Token
    public string LoadPlayerAcessToken()
    {
        return ObscuredPrefs.GetString(PLAYER_ACCESS_TOKEN, string.Empty);
    }

    //Save function of SFX status
    public void SaveSFXStatus(int status)
    {
        ObscuredPrefs.SetInt(SFX_STATUS, status);
        ObscuredPrefs.Save();
    }

    //Save function of Background Music status
    public void SaveBGMStatus(int status)
    {
        ObscuredPrefs.SetInt(BGM_STATUS, status);
        ObscuredPrefs.Save();
    }

    public void SaveAutoBuyStatus(int status)
    {
        ObscuredPrefs.SetInt(AUTO_BUY_STATUS, status);
        ObscuredPrefs.Save();
    }

    /// <summary>
    /// Saves connected on facebook at the device
    /// </summary>
    public void SaveConnectedToFacebook()
    {
        ObscuredPrefs.SetInt(CONNECTED_ON_FACEBOOK, 1);
        ObscuredPrefs.Save();
    }

    /// <summary>
    /// Gets true if the device is connected on Facebook, otherwise false.
    /// </summary>
    /// <returns></returns>
    public bool IsConnectedToFacebook()
    {
        return ObscuredPrefs.GetInt(CONNECTED_ON_FACEBOOK, 0) == 1;
    }
    
    //Loads BGM status
    public int GetBGMStatus()
    {
        // Returns 1 when nothing has been saved; the same default applies to SFX and auto-buy.
        return ObscuredPrefs.GetInt(BGM_STATUS, 1);
    }

    //Loads SFX status
    public int GetSFXStatus()
    {
        return ObscuredPrefs.GetInt(SFX_STATUS, 1);
    }

    public int GetAutoBuyStatus()
    {
        return ObscuredPrefs.GetInt(AUTO_BUY_STATUS, 1);
    }

    public bool IsAutoBuyPowerup()
    {
        // Any stored value of 1 or more returns true, and the default is 1, so this is true until
        // 0 is saved.
        return GetAutoBuyStatus() >= 1;
    }

    public int GetLanguage()
    {
        // -1 means no language has been stored.
        return ObscuredPrefs.GetInt(CURRENT_LANGUAGE, -1);
    }

    public string GetLanguageAsString()
    {
        // Reads Unity's system language name, not the CURRENT_LANGUAGE value set through
        // SetLanguage.
        return Application.systemLanguage.ToString();
    }

    public void SetLanguage(int language)
    {
        ObscuredPrefs.SetInt(CURRENT_LANGUAGE, language);
        ObscuredPrefs.Save();
    }

    #region Tutorials

    public void CompleteTutorial(string sTutorialName)
    {
        Data.GetTutorialData().CompleteTutorial(sTutorialName);
    }

    public bool IsTutorialCompleted(string sTutorialName)
    {
        return Data.GetTutorialData().IsTutorialCompleted(sTutorialName);
    }
    #endregion Tutorials

    public void SetCongratulations(bool bCongrats)
    {
        // ObscuredPrefs.Save is not called here, unlike the sound and language setters; the same
        // holds for the first-session and refusal flags below.
        ObscuredPrefs.SetInt(CONGRATULATIONS, bCongrats ? 1 : 0);
    }

    public bool IsCongratulations()
    {
        return ObscuredPrefs.GetInt(CONGRATULATIONS, 0) == 1;
    }

    public void SetFirstSession(bool bFirstSession)
    {
        ObscuredPrefs.SetInt(FIRST_SESSION, bFirstSession ? 1 : 0);
    }

    public bool IsFirstSession()
    {
        // Returns true until SetFirstSession(false) has been stored.
        return ObscuredPrefs.GetInt(FIRST_SESSION, 1) == 1;
    }

    public void SetRefusedToAuthSocial(bool bHasPrompt)
    {
        ObscuredPrefs.SetInt(REFUSE_TO_AUTH, bHasPrompt ? 1 : 0);
    }

    public bool HasRefusedToAuthSocial()
    {
        return ObscuredPrefs.GetInt(REFUSE_TO_AUTH, 0) == 1;
    }

    #endregion Player Settings

    #region Inventory

    #region Powerup

    public void SetPowerup(string powerupType, int quantity)
    {
        //в слочае если powerup ещё не был создан отправим 0 что бы не сетать мин уровень
        // достаточно и 0 т.к. мы можем добавить и ноль и увидеть что ещё пауер апа нет
        int iLevel = GetPowerupLevel(powerupType);
        SetPowerup(powerupType, quantity, iLevel);
    }

    public void SetPowerup(string powerupType, int quantity, int iLevel)
    {
        Data.SetInventory(ITEM_TYPE.PowerUp.ToString(), powerupType, quantity, iLevel);
    }

    /// <summary>
    /// Добавляет указанное кол-во к количеству паверапов
    /// Остается без измененений уровень паверапа
    /// </summary>
    /// <param name="powerupType">Тип проверапа</param>
    /// <param name="iAddQuantity">Кол-во для увеличения паверапа</param>
    public void AddPowerup(string powerupType, int iAddQuantity)
    {
        // Both getters create a missing entry first. Adding 3 to an unknown powerup stores 3 at
        // level 1, and adding -5 to a quantity of 2 stores 0.
        int iCurrentQuantity = GetPowerupQuantity(powerupType);
        int iCurrentLevel = GetPowerupLevel(powerupType);

        //чтоб не получить отрицательное кол-во паверапов
        int iNewQuantity = Mathf.Max(0, iAddQuantity + iCurrentQuantity);
        //пересоздаём лвл и добаавляем паверап
        Data.SetInventory(ITEM_TYPE.PowerUp.ToString(), powerupType, iNewQuantity, iCurrentLevel);
    }

    /// <summary>
    /// Reading has a side effect: a missing entry is created with quantity 0 and level 1 before 0
    /// is returned.
    /// </summary>
    public int GetPowerupQuantity(string powerupType)
    {
        InventoryData powerup = Data.GetInventory(powerupType);
        if (powerup == null)
        {
            SetPowerup(powerupType, 0, 1);
            return 0;
        }
        return powerup.Quantity;
    }

    public int GetPowerupLevel(string powerupType)
    {
        InventoryData powerup = Data.GetInventory(powerupType);
        if (powerup == null)
        {
            SetPowerup(powerupType, 0, 1);
            return 1;
        }
        return powerup.Level;
    }
    #endregion Powerup
    
    /// <summary>
    /// Define if the player will use an specific powerup
    /// </summary>
    /// <param name="powerupType"></param>
    /// <param name="available"></param>
    public void SetPowerupAvailable(string powerupType, bool available)
    {
        // Availability is stored in the tutorial data, not in the inventory entry.
        Data.GetTutorialData().SetPowerupAvailable(powerupType, available);
    }

    /// <summary>
    /// Get true if the player has availability to use this powerup (on 
    /// free mode), otherwise false.
    /// </summary>
    /// <param name="powerupType"></param>
    /// <returns></returns>
    public bool GetPowerupAvailable(string powerupType)
    {
        return Data.GetTutorialData().GetPowerupAvailable(powerupType);
    }

    /// <summary>
    /// Finds the highest chapter id with a score above zero, scanning down from the chapter count,
    /// or uses 1 if none is scored. For each PvP powerup whose unlock stage is at or below that
    /// chapter, it keeps the quantity and sets the level to the unlock stage. With chapter 12 and
    /// stages 5 and 20, the first powerup gets level 5 and the second is not touched.
    /// </summary>
    public void UnlockAllPowerupsBasedOnCurrentLevel()
    {
        int iTotalChapterCount = LoadManager.Instance.GetNumberOfChapters();
        int iChapterId = 1; // minimal unlock ID

        // найдем последний сыгранный уровень
        for (int i = iTotalChapterCount; i >= 1; --i)
        {
            if (GetScorePerLevel(i) > 0)
            {
                iChapterId = i;
                break;
            }
        }

        PowerupPvpData[] dataPack = GamedataReaderUtility.GetPowerupPvpDataAll();

        for (int i = 0; i < dataPack.Length; ++i)
        {
            int unlockStage = dataPack[i].GetUnlockStage();
            if (iChapterId >= unlockStage)
            {
                string type = dataPack[i].GetPowerupType().ToString();
                int quantity = this.GetPowerupQuantity(type);
                this.SetPowerup(type, quantity, unlockStage);
            }
        }
    }
    #endregion Inventory

    #region Energy

    public void RefillEnergy()
    {
        // Fills to MaxEnergy only when the manager allows more energy. IsEnergyFull is the inverse
        // of the same check.
        if (m_pEnergyManager.CanAddEnergy())
        {
            m_pEnergyManager.SetEnergy(m_pEnergyData.MaxEnergy);
        }
    }

    public void AddEnergy(int iQuantity = 1)
    {
        if (m_pEnergyManager.CanAddEnergy())
        {
            m_pEnergyManager.AddEnergy(iQuantity);
        }
    }

    public void ConsumeEnergy(int iQuantity = 1)
    {
        m_pEnergyManager.ConsumeEnergy(iQuantity);
    }

    public bool HasEnoughEnergy(int iQuantity, bool bCheckEnergyRefill = false)
    {
        // Applies time-based refill first, so energy regained since the last check is counted.
        if (bCheckEnergyRefill)
        {
            m_pEnergyManager.CheckEnergyRefill();
        }

        return m_pEnergyManager.HasEnoughEnergy(iQuantity);
    }

    public bool HasEnergy()
    {
        return m_pEnergyData.HasEnergy();
    }

    /*
     *  Retorna la energia actual sin la que añade el tiempo
     */
    public int GetEnergy()
    {
        return m_pEnergyData.Energy;
    }

    public bool IsEnergyFull()
    {
        return !m_pEnergyManager.CanAddEnergy();
    }

    public void AddOnEnergyChangeListener(Action<int, int, DateTime> listener) 
    {
        m_pEnergyManager.OnEnergyChanged += listener;
    }

    // energy restaration differnce when the app is closed
    public void CheckEnergyRefill()
    {
        m_pEnergyManager.CheckEnergyRefill();
    }

    public DateTime GetLastEnergyRefillDate()
    {
        // Falls back to the current server time when the energy model is null.
        if (m_pEnergyData != null)
        {
            return m_pEnergyData.LastEnergyGainDate;
        }
        else
        {
            return RenrenorTimerUtility.GetServerTimeDate();
        }
    }

    /// <summary>
    /// Seconds until the next single energy point: the cooldown minus the seconds since the last
    /// gain, floored at 0. With a 300 s cooldown and the last gain 120 s ago, it returns 180.
    /// </summary>
    public float GetRemainingTimeEnergyFill()
    {
        var currentDate = RenrenorTimerUtility.GetServerTimeDate();
        var latestUpdate = this.GetLastEnergyRefillDate();

        var deltaTime = currentDate - latestUpdate;
        float timeFromLatestEnergystate = (float)deltaTime.TotalSeconds;

        return Mathf.Max(0.0f, m_pEnergyData.EnergyCooldown - timeFromLatestEnergystate);
    }

    /// <summary>
    /// Seconds until energy is full: each missing point beyond the one in progress adds a full
    /// cooldown. With max 5, energy 2, a 300 s cooldown and 180 s left, it returns 2*300+180 = 780.
    /// </summary>
    public float GetTotalRemainingTimeEnergyFill()
    {
        int iEnergyFalta = m_pEnergyData.MaxEnergy - m_pEnergyData.Energy;

        if (iEnergyFalta > 1)
        {
            // iEnergyFalta -1 es la energia que falta agrupar a la energia actual
            return (iEnergyFalta - 1) * m_pEnergyData.EnergyCooldown + this.GetRemainingTimeEnergyFill();
        }
        else
        {
            // cuando solo falta una energia el charge de el tiempo total es el mismo que le tiempo restate
            return this.GetRemainingTimeEnergyFill();
        }
    }

    /// <summary>
    /// Mirrors every manager energy change into PlayerData and saves. The refill date moves only
    /// when energy went up, so consuming energy keeps the old timestamp the cooldown runs from.
    /// </summary>
    private void OnPlayerEnergyChanged(int oldEnergy, int newEnergy, DateTime latestRefill)
    {
        Data.SetEnergy(newEnergy);

        if (newEnergy > oldEnergy) {//energy refill
            //Update latest energy refull date
            Data.SetLatestRefill(latestRefill.Ticks);
        }
        Save();
    }

    /// <summary>
    /// Stored as ticks. UpdateEnergyManager treats a value of 0 or less as no refill recorded.
    /// </summary>
    public void SetLatestRefill(DateTime date)
    {
        Data.SetLatestRefill(date.Ticks);
    }

    #endregion

    #region Account And Facebook

    // nickname in FB
    public void SetName(string sName)
    {
        Data.Name = sName;
    }

    // photo in FB
    public void SetImageUrl(string sImage)
    {
        Data.SetImageUrl(sImage);
    }

    public bool IsLoggedToFB()
    {
        return Data.IsLoggedToFB();
    }

    public string GetId()
    {
        return Data.GetId();
    }
    #endregion Account and Facebook

    #region Serialization

    public string ToJson()
    {
        return m_pData.ToJson();
    }

    public void FromJson(string sJson)
    {
        m_pData.FromJson(sJson);
    }

    public void FromHashtable(Hashtable pHash)
    {
        m_pData.FromHashtable(pHash);
    }

    public Hashtable ToHashtable()
    {
        return m_pData.ToHashtable();
    }

    /// <summary>
    /// The player hash is encoded with MiniJSON, while ToJson relies on PlayerData's own
    /// serializer.
    /// </summary>
    public string ToPlayerJson()
    {
        Hashtable pPlayerHash = m_pData.PlayerToHash();
        return MiniJSON.JsonEncode(pPlayerHash);
    }

    public string PlayerIdentityToJson()
    {
        Hashtable pPlayerHash = m_pData.PlayerIdentityToHashtable();
        return MiniJSON.JsonEncode(pPlayerHash);
    }

    #endregion Serialization
    
    #region Daily Reward

    public void SetLatestRequestLife(DateTime pDate)
    {
        Data.SetLatestRequestLife(pDate);
    }

    public long GetLatestRequestLife()
    {
        return Data.GetLatestRequestLife();
    }

    public DateTime GetLatestRequestLifeDate()
    {
        return Data.GetLatestRequestLifeDate();
    }

    public long GetLatestReward()
    {
        return Data.GetLatestReward();

    }

	public DateTime GetLatestRewardDate()
	{
		return Data.GetLatestRewardDate();
	}

    public void SetLatestReward(DateTime pDate)
    {
        Data.SetLatestReward(pDate);
    }

    public int GetDailyRewardCount()
    {
        return Data.GetDailyRewardCount();
    }

    public void ResetDailyRewardCount()
    {
        // Resets the count to 1, not 0.
        Data.SetDailyRewardCount(1);
    }

    public void AddDailyRewardCount(int iDailyRewardCount)
    {
        // Adds to the stored count, so a negative argument lowers it.
        Data.SetDailyRewardCount(this.GetDailyRewardCount() + iDailyRewardCount);
    }
    #endregion Daily Reward

    #region VIP

    public bool IsVip()
    {
        return Data.IsVIP();
    }

    public bool IsUnlimitedLivesActive()
    {
        // True for VIP, or while the subscription expiry is later than the server time.
        return Data.IsVIP() || 
               this.Data.GetSubscriptionExpireDate() > RenrenorTimerUtility.GetServerTimeDate();
    }

    public double UnlimitedLifeDaysRemaining()
    {
        // Becomes negative after expiry: an expiry 2 days ago gives -2.
        return (this.Data.GetSubscriptionExpireDate() - RenrenorTimerUtility.GetServerTimeDate()).TotalDays;
    }
    #endregion VIP

    #region ConverToVip

    public bool IsConverted()
    {
        return Data.IsConverted();
    }

    public void SetConverted(bool bConverted)
    {
        Data.SetConverted(bConverted);
    }

    #endregion

    public void SaveCheat(int value)
    {
        ObscuredPrefs.SetInt(GD_CHEAT, value);
        ObscuredPrefs.Save();
    }

    public int LoadCheat()
    {
        return ObscuredPrefs.GetInt(GD_CHEAT, 0);
    }

    #region Local Save

    public void SetSaveTime()
    {
        var timeTicks = RenrenorTimerUtility.GetServerTimeDate().Ticks;
        // Stored as a ticks string rather than an int, since ticks exceed int range.
        ObscuredPrefs.SetString(LOCAL_SAVE_TIME, timeTicks.ToString());
    }

    public long GetSaveTime()
    {
        // Returns -1 when no save time has been stored.
        return long.Parse(ObscuredPrefs.GetString(LOCAL_SAVE_TIME, "-1"));
    }

    #endregion

    /// <summary>
    /// Marks the tutorial named by the first event parameter as completed through Profile, then
    /// saves. A null or empty name is ignored.
    /// </summary>
    protected void OnTutorialCompleted(RenrenorTriggerEvent pEvent)
    {
        string sTutorialName = pEvent.GetParam<string>(0);
        if (!string.IsNullOrEmpty(sTutorialName))
        {
            bool successTuto = true;
            bool savePlayer = true;
            if (successTuto)
            {
                Profile.SetTutorialCompleted(sTutorialName);

                if (savePlayer)
                {
                    Save();
                }
            }
        }
    }

    /// <summary>
    /// In network mode, a game is counted in the PvP data, and skipped if there is none; otherwise
    /// it goes to the regular games-played count.
    /// </summary>
    protected void OnGameBoardInit(RenrenorTriggerEvent pEvent)
    {
        if (PooksUtility.IsNetworkMode())
        {
            if (this.Data.GetPvpData() != null)
            {
                this.Data.GetPvpData().AddGamePlayed();
            }
        }
        else
        {
            this.Data.AddGamesPlayed();
        }
    }
}
