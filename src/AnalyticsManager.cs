/// <summary>
/// Manager que deriva la funcionalidad de analytics propia del proyecto al sistema de oktservice.
///  Escuchando los mensajes correspondientes y traduciendolos en eventos de analytics.
/// </summary>

using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Solmevio.Patterns;
using Solmevio.Trigger;

/// <summary>
/// Analytics manager.
/// </summary>
public class AnalyticsManager : SingletonComponent<AnalyticsManager>
{
    /// <summary> Esto evita que se manden caidas accidentales del juego </summary>
    private const string ENERGY_CONSUME_EVENT = "EneryConsumption";

    /// <summary>
    /// Record of one analytics event held back from sending. m_sName serves only as the key that
    /// DoAction matches on; only m_eEventType and m_vParams are passed to the analytics system when
    /// the event is pushed.
    /// </summary>
    protected class AnalyticsData
    {
        public string m_sName;
        public RenrenorAnalyticsEventType m_eEventType;
        public object[] m_vParams;

        public AnalyticsData(string sName, RenrenorAnalyticsEventType eEventType, object[] vParams)
        {
            m_sName = sName;
            m_eEventType = eEventType;
            m_vParams = vParams;
        }
    }

    /// <summary>
    /// Set to true at the end of Awake, after every AddEvent call has run; nothing in this class
    /// sets it back to false.
    /// </summary>
    public bool Initialized { get; set; }

    /// <summary>
    /// Subscribes every handler below to its trigger, some through PooksRenrenorTriggerManager and
    /// some through RenrenorTriggerManager, and the manager used must be the one that fires that
    /// event. Some handlers are shared: the SFX, language and music changes all go to
    /// OnSettingsChange, both chapter outcomes go to OnChapterResult, and four stage-ending events
    /// go to OnEnergyConsumedConfirm.
    /// </summary>
    public virtual void Awake()
    {
        base.Awake();

        // Facebook
        PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnFacebookLogin, OnFacebookLogin);
        PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnFacebookLogout, OnFacebookLogout);

        // Home
        PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnAppOpen, OnAppOpen);
        PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnGameModeSelected, OnGameModeSelected);
        PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnOptionsOpened, OnOptionsOpened);
        PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnCreditsOpened, OnCreditsOpened);
        // The three settings triggers pass their own string as the full event name, so the caller
        // decides the exact name that is sent.
        PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnSFXChange, OnSettingsChange);
        PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnLanguageChange, OnSettingsChange);
        PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnMusicChange, OnSettingsChange);
        PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnCrystalStoreOpened, OnCrystalStoreOpened);
        PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnEnergyStoreOpened, OnEnergyStoreOpened);
        PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnAskedFriendsForLives, OnAskedFriendsForLives);
        PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnInviteFriends, OnInviteFriends);
        PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnSendLivesToFriends, OnSendLivesToFriends);

        // Game
        PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnChapterStarted, OnChapterStarted);
        // Both outcomes reach the same handler; the bool at parameter index 2 picks Complete or
        // Fail.
        PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnChapterFail, OnChapterResult);
        PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnChapterCompleted, OnChapterResult);

        PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.OnIAPStoreSelectorOpen, OnIAPStoreSelectorOpen);
        PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.OnPurchaseGiveUp, OnPurchaseGiveUp);

        // An energy spend is stored rather than sent, and the four registrations below decide
        // later whether it goes out or is dropped.
        PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnEnergyConsumed, OnEnergyConsumed);
        // ExitStage, RestartStage and OnChapterFailed send the stored energy event, while
        // OnChapterCompleted discards it. OnEnergyConsumedConfirm tells them apart by the incoming
        // event name.
        PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.ExitStage, OnEnergyConsumedConfirm);
        PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.RestartStage, OnEnergyConsumedConfirm);
        PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.OnChapterFailed, OnEnergyConsumedConfirm);
        PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.OnChapterCompleted, OnEnergyConsumedConfirm);
        PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnNoMoreEnergy, OnNoMoreEnergy);
        PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnPowerupUsed, OnPowerupUsed);
        PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnResourceObtained, OnResourceObtained);
        PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnCrystalsUsed, OnCrystalsUsed);

        // The powerup events use RenrenorTriggerManager, while OnPowerupBought fires its
        // crystal-spend event back through PooksRenrenorTriggerManager.
        RenrenorTriggerManager.AddEvent(PooksGameEvents.OnPowerupBought, OnPowerupBought);
        RenrenorTriggerManager.AddEvent(PooksGameEvents.OnGamePowerupConsumed, OnGamePowerupConsumed);

        // Purchases
        PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnPurchaseStart, OnPurchaseStart);
        PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnPurchaseComplete, OnPurchaseComplete);
        PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.OnPurchasePack, OnPurchasePack);
        PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnPurchaseFail, OnPurchaseFail);
        PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnPurchaseCancel, OnPurchaseCancel);
        //---------------------- Purchases-------------------

        // Tutorial
        RenrenorTriggerManager.AddEvent(PooksGameEvents.OnTutorialCompleted, OnTutorialCompleted);
        RenrenorTriggerManager.AddEvent(PooksGameEvents.OnTutorialStepFinish, OnTutorialStep);

        // Network
        RenrenorTriggerManager.AddEvent(PooksGameEvents.Network_OnPlayerProfileLoaded, Network_OnPlayerProfileLoaded);
        RenrenorTriggerManager.AddEvent(PooksGameEvents.Network_OnStateChanged, Network_OnStateChanged);

        // Player Segments
        RenrenorTriggerManager.AddEvent(PooksGameEvents.OnMainMenuOpen, OnMainMenuOpen);

        // Assigned last, so it only becomes true once all the registrations above have run without
        // throwing.
        Initialized = true;
    }

    /// <summary>
    /// Disabling the component runs the same teardown as an explicit OnRemove call, including the
    /// flush of pending energy events.
    /// </summary>
    protected virtual void OnDisable()
    {
        OnRemove();
    }

    /// <summary>
    /// Detaches this instance from RenrenorTriggerManager, then pushes every stored event keyed
    /// ENERGY_CONSUME_EVENT. An energy spend still pending when the manager goes away is therefore
    /// reported rather than lost. Pushed entries leave the store, so a second call has nothing left
    /// to send for that key.
    /// </summary>
    public void OnRemove()
    {
        Debug.Log("OnRemove Analytic");
        RenrenorTriggerManager.RemoveEvent(this);

        // Esto evita que se manden caidas accidentales del juego
        PushEvent(ENERGY_CONSUME_EVENT);
    }

    #region PooksGameAnalytics
    /// <summary>
    /// Sends "SocialFlow:FacebookLogin:" plus the place, so place "Home" gives
    /// "SocialFlow:FacebookLogin:Home". A null or empty place logs a warning, but an event with no
    /// string at index 0 is dropped without any warning.
    /// </summary>
    private void OnFacebookLogin(RenrenorTriggerEvent pEvent)
    {
        if (pEvent.HasParam<string>(0))
        {
            string sPlace = pEvent.GetParam<string>(0);
            if (!string.IsNullOrEmpty(sPlace))
            {
                string sEventName = "SocialFlow:FacebookLogin:" + sPlace;
                RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Standard, sEventName);
            }
            else
            {
                PrintAnalyticsWarning(pEvent);
            }
        }
    }

    /// <summary>
    /// Same handling as OnFacebookLogin, with "SocialFlow:FacebookLogout:" as the prefix and the
    /// same split between a warning and a silent drop.
    /// </summary>
    private void OnFacebookLogout(RenrenorTriggerEvent pEvent)
    {
        if (pEvent.HasParam<string>(0))
        {
            string sPlace = pEvent.GetParam<string>(0);
            if (!string.IsNullOrEmpty(sPlace))
            {
                string sEventName = "SocialFlow:FacebookLogout:" + sPlace;
                RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Standard, sEventName);
            }
            else
            {
                PrintAnalyticsWarning(pEvent);
            }
        }
    }

    /// <summary>
    /// Ignores the event parameters and always sends the same fixed name.
    /// </summary>
    private void OnAppOpen(RenrenorTriggerEvent pEvent)
    {
        RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Standard, "StartFlow:Organic:AppOpen");
    }

    /// <summary>
    /// Appends the place string directly to a fixed prefix. With no string at index 0, only a
    /// warning is logged.
    /// </summary>
    private void OnOptionsOpened(RenrenorTriggerEvent pEvent)
    {
        if (pEvent.HasParam<string>(0))
        {
            string sPlace = pEvent.GetParam<string>(0);

            string sEventName = "UIClicks:Settings" + sPlace;
            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Standard, sEventName);
        }
        else
        {
            PrintAnalyticsWarning(pEvent);
        }
    }

    /// <summary>
    /// Takes no parameters and sends a fixed name on every call.
    /// </summary>
    private void OnCreditsOpened(RenrenorTriggerEvent pEvent)
    {
        RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Standard, "UIClicks:Settings:Credits");
    }

    /// <summary>
    /// The string at index 0 becomes the entire event name, unchanged; no prefix is added here.
    /// </summary>
    private void OnSettingsChange(RenrenorTriggerEvent pEvent)
    {
        if (pEvent.HasParam<string>(0))
        {
            string sSetting = pEvent.GetParam<string>(0);
            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Standard, sSetting);
        }
        else
        {
            PrintAnalyticsWarning(pEvent);
        }
    }

    /// <summary>
    /// Sends "GameFlow:Home:" plus the mode only while Screens reports the INTRO screen. From any
    /// other screen a well-formed event is dropped silently; only a missing string at index 0 logs
    /// a warning.
    /// </summary>
    private void OnGameModeSelected(RenrenorTriggerEvent pEvent)
    {
        if (pEvent.HasParam<string>(0))
        {
            if (Screens.Instance.ActualScreen == Screens.ScreensEnum.INTRO)
            {
                string sSetting = pEvent.GetParam<string>(0);
                string sEventName = "GameFlow:Home:" + sSetting;
                RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Standard, sEventName);
            }
        }
        else
        {
            PrintAnalyticsWarning(pEvent);
        }
    }

    /// <summary>
    /// Place "Map" gives "UIClicks:CrystalStore:Map". An empty place is still sent, so the name
    /// then ends with the colon.
    /// </summary>
    private void OnCrystalStoreOpened(RenrenorTriggerEvent pEvent)
    {
        if (pEvent.HasParam<string>(0))
        {
            string sPlace = pEvent.GetParam<string>(0);
            string sEventName = "UIClicks:CrystalStore:" + sPlace;
            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Standard, sEventName);
        }
        else
        {
            PrintAnalyticsWarning(pEvent);
        }
    }

    /// <summary>
    /// Same pattern as the crystal store: place "Map" gives "UIClicks:EnergyStore:Map", and a
    /// missing string only logs a warning.
    /// </summary>
    private void OnEnergyStoreOpened(RenrenorTriggerEvent pEvent)
    {
        if (pEvent.HasParam<string>(0))
        {
            string sPlace = pEvent.GetParam<string>(0);
            string sEventName = "UIClicks:EnergyStore:" + sPlace;
            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Standard, sEventName);
        }
        else
        {
            PrintAnalyticsWarning(pEvent);
        }
    }

    /// <summary>
    /// Place "Map" gives "SocialFlow:AskEnergy:Map"; an empty place is sent as is.
    /// </summary>
    private void OnAskedFriendsForLives(RenrenorTriggerEvent pEvent)
    {
        if (pEvent.HasParam<string>(0))
        {
            string sPlace = pEvent.GetParam<string>(0);
            string sEventName = "SocialFlow:AskEnergy:" + sPlace;
            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Standard, sEventName);
        }
        else
        {
            PrintAnalyticsWarning(pEvent);
        }
    }

    /// <summary>
    /// Place "Map" gives "SocialFlow:FriendInvite:Map"; a missing string at index 0 only logs a
    /// warning.
    /// </summary>
    private void OnInviteFriends(RenrenorTriggerEvent pEvent)
    {
        if (pEvent.HasParam<string>(0))
        {
            string sPlace = pEvent.GetParam<string>(0);
            string sEventName = "SocialFlow:FriendInvite:" + sPlace;
            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Standard, sEventName);
        }
        else
        {
            PrintAnalyticsWarning(pEvent);
        }
    }

    /// <summary>
    /// Place "Map" gives "SocialFlow:SendEnergy:Map"; an empty place is sent as is.
    /// </summary>
    private void OnSendLivesToFriends(RenrenorTriggerEvent pEvent)
    {
        if (pEvent.HasParam<string>(0))
        {
            string sPlace = pEvent.GetParam<string>(0);
            string sEventName = "SocialFlow:SendEnergy:" + sPlace;
            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Standard, sEventName);
        }
        else
        {
            PrintAnalyticsWarning(pEvent);
        }
    }

    /// <summary>
    /// Builds a positional Progression array: status Start, the constant "Chapter", the world name,
    /// "Chapter " plus the level, and a fixed score of 1. World "Forest" at level 3 gives {Start,
    /// "Chapter", "Forest", "Chapter 3", 1}. A string at index 0 and an int at index 1 are both
    /// required, otherwise only a warning is logged.
    /// </summary>
    private void OnChapterStarted(RenrenorTriggerEvent pEvent)
    {
        if (pEvent.HasParam<string>(0)
            && pEvent.HasParam<int>(1))
        {
            string sWorldName = pEvent.GetParam<string>(0);
            int iWorldLevel = pEvent.GetParam<int>(1);

            // Progression type
            GameAnalyticsSDK.GAProgressionStatus eProgression = GameAnalyticsSDK.GAProgressionStatus.Start;

            // Configurable parameters
            string sMarkerFirstLevel = "Chapter";
            string sChapterName = "Chapter " + iWorldLevel;
            int iScore = 1;

            object[] vParams = {
                eProgression,
                sMarkerFirstLevel,
                sWorldName,
                sChapterName,
                iScore
            };

            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Progression, vParams);
        }
        else
        {
            PrintAnalyticsWarning(pEvent);
        }
    }

    /// <summary>
    /// Needs four parameters: world name, level, win flag and score. It uses the same array layout
    /// as OnChapterStarted but with a real score. ("Forest", 3, false, 120) gives {Fail, "Chapter",
    /// "Forest", "Chapter 3", 120}.
    /// </summary>
    private void OnChapterResult(RenrenorTriggerEvent pEvent)
    {
        if (pEvent.HasParam<string>(0)
            && pEvent.HasParam<int>(1)
            && pEvent.HasParam<bool>(2)
            && pEvent.HasParam<int>(3))
        {
            string sWorldName = pEvent.GetParam<string>(0);
            int iWorldLevel = pEvent.GetParam<int>(1);

            // Progression type
            bool bWin = pEvent.GetParam<bool>(2);

            int iScore = pEvent.GetParam<int>(3);
            GameAnalyticsSDK.GAProgressionStatus eProgression;
            if (bWin)
            {
                eProgression = GameAnalyticsSDK.GAProgressionStatus.Complete;
            }
            else
            {
                eProgression = GameAnalyticsSDK.GAProgressionStatus.Fail;
            }

            // Configurable parameters
            string sMarkerFirstLevel = "Chapter";
            string sChapterName = "Chapter " + iWorldLevel;

            object[] vParams = {
                eProgression,
                sMarkerFirstLevel,
                sWorldName,
                sChapterName,
                iScore
            };

            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Progression, vParams);
        }
        else
        {
            PrintAnalyticsWarning(pEvent);
        }
    }

    /// <summary>
    /// Builds a Sink of "Energy" in category "StartChapter", with the int amount widened to float.
    /// CommitEvent stores it under ENERGY_CONSUME_EVENT instead of sending it, so amount 1 at "Map"
    /// leaves {Sink, "Energy", 1f, "StartChapter", "Map"} pending until OnEnergyConsumedConfirm or
    /// OnRemove acts.
    /// </summary>
    private void OnEnergyConsumed(RenrenorTriggerEvent pEvent)
    {
        if (pEvent.HasParam<int>(0)
            && pEvent.HasParam<string>(1))
        {
            float fAmount = pEvent.GetParam<int>(0);
            string sPlace = pEvent.GetParam<string>(1);

            // Configurable parameters
            GameAnalyticsSDK.GAResourceFlowType eFlow = GameAnalyticsSDK.GAResourceFlowType.Sink;
            string sResourceType = "Energy";
            string sCategory = "StartChapter";
            object[] vParams = {
                eFlow,
                sResourceType,
                fAmount,
                sCategory,
                sPlace
            };

            //Esto evita que se manden caidas accidentales del juego
            CommitEvent(ENERGY_CONSUME_EVENT, RenrenorAnalyticsEventType.Resource, vParams);
        }
        else
        {
            PrintAnalyticsWarning(pEvent);
        }
    }

    /// <summary>
    /// Only an event whose name equals PooksGameEvents.OnChapterCompleted.ToString() discards the
    /// pending energy entries; every other name sends them. Either way, all stored entries under
    /// that key are handled together, and with none stored nothing happens.
    /// </summary>
    protected void OnEnergyConsumedConfirm(RenrenorTriggerEvent pEvent)
    {
        string sEventName = pEvent.GetEventName();
        string sKey = ENERGY_CONSUME_EVENT;
        if (sEventName == PooksGameEvents.OnChapterCompleted.ToString())
        {
            // Si esta bien no pendriamos en cola el evento
            RevertEvent(sKey);
        }
        else
        {
            //Esto evita que se manden caidas accidentales del juego
            PushEvent(sKey);
        }
    }

    /// <summary>
    /// Place "Map" gives "ResourceFlow:WithoutEnergy:Map"; a missing string at index 0 only logs a
    /// warning.
    /// </summary>
    private void OnNoMoreEnergy(RenrenorTriggerEvent pEvent)
    {
        if (pEvent.HasParam<string>(0))
        {
            string sPlace = pEvent.GetParam<string>(0);

            string sEventName = "ResourceFlow:WithoutEnergy:" + sPlace;
            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Standard, sEventName);
        }
        else
        {
            PrintAnalyticsWarning(pEvent);
        }
    }

    /// <summary>
    /// Expects the item name, a float amount and the place, in that order. ("Bomb", 1f, "Level")
    /// gives {Sink, "Bomb", 1f, "Chapter", "Level"}.
    /// </summary>
    private void OnPowerupUsed(RenrenorTriggerEvent pEvent)
    {
        if (pEvent.HasParam<string>(0)
            && pEvent.HasParam<float>(1)
            && pEvent.HasParam<string>(2))
        {
            // Configurable parameters
            string sItem = pEvent.GetParam<string>(0);
            float fValue = pEvent.GetParam<float>(1);
            string sPlace = pEvent.GetParam<string>(2);
            GameAnalyticsSDK.GAResourceFlowType eFlow = GameAnalyticsSDK.GAResourceFlowType.Sink;
            string sCategory = "Chapter";
            object[] vParams = {
                eFlow,
                sItem,
                fValue,
                sCategory,
                sPlace
            };

            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Resource, vParams);
        }
        else
        {
            PrintAnalyticsWarning(pEvent);
        }
    }

    /// <summary>
    /// The mirror of OnPowerupUsed as a Source in category "Reward", with an int amount widened to
    /// float. ("Coin", 5, "Map") gives {Source, "Coin", 5f, "Reward", "Map"}.
    /// </summary>
    private void OnResourceObtained(RenrenorTriggerEvent pEvent)
    {
        if (pEvent.HasParam<string>(0)
            && pEvent.HasParam<int>(1)
            && pEvent.HasParam<string>(2))
        {
            // Configurable parameters
            string sItem = pEvent.GetParam<string>(0);
            float fValue = pEvent.GetParam<int>(1);
            string sPlace = pEvent.GetParam<string>(2);
            GameAnalyticsSDK.GAResourceFlowType eFlow = GameAnalyticsSDK.GAResourceFlowType.Source;
            string sCategory = "Reward";
            object[] vParams = {
                eFlow,
                sItem,
                fValue,
                sCategory,
                sPlace
            };

            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Resource, vParams);
        }
        else
        {
            PrintAnalyticsWarning(pEvent);
        }
    }

    /// <summary>
    /// Unlike the other resource handlers, it fills the fourth and fifth slots from parameters 1
    /// and 2 instead of a fixed category. The call from OnPowerupBought (50f, "AutoRenew", "Bomb")
    /// gives {Sink, "Crystal", 50f, "AutoRenew", "Bomb"}.
    /// </summary>
    private void OnCrystalsUsed(RenrenorTriggerEvent pEvent)
    {
        if (pEvent.HasParam<float>(0)
            && pEvent.HasParam<string>(1)
            && pEvent.HasParam<string>(2))
        {
            // Configurable parameters
            float fValue = pEvent.GetParam<float>(0);
            string sPlace = pEvent.GetParam<string>(1);
            string sEntry = pEvent.GetParam<string>(2);

            GameAnalyticsSDK.GAResourceFlowType eFlow = GameAnalyticsSDK.GAResourceFlowType.Sink;
            object[] vParams = { eFlow, "Crystal", fValue, sPlace, sEntry };
            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Resource, vParams);
        }
        else
        {
            PrintAnalyticsWarning(pEvent);
        }
    }

    /// <summary>
    /// Reports a purchase as two flows: crystals spent, fired as OnCrystalsUsed, and the powerup
    /// gained as a Source. Price and buy amount stay 0 when the data at index 1 is null, and the
    /// entry stays "Unknown" when the data at index 2 is null. With price 50, amount 3 and an
    /// AutoRenew tag, it fires (50, "AutoRenew", name) and sends {Source, name, 3, "Purchase",
    /// "AutoRenew"}. With no powerup type at index 0 nothing is sent and nothing is logged.
    /// </summary>
    protected void OnPowerupBought(RenrenorTriggerEvent pEvent)
    {
        if (pEvent.HasParam<Pooks.PowerupType>(0))
        {
            Pooks.PowerupType ePowerup = pEvent.GetParam<Pooks.PowerupType>(0);
            Pooks.PowerupPvpData pPowerupPvpData = pEvent.GetParam<Pooks.PowerupPvpData>(1);
            Pooks.PvpData pPvpData = pEvent.GetParam<Pooks.PvpData>(2);

            string sEntry = "Unknown";
            string sItem = ePowerup.ToString();

            float fValue = 0.0f;
            float fAmount = 0.0f;
            if (pPowerupPvpData != null)
            {
                fValue = pPowerupPvpData.GetPrice();
                fAmount = pPowerupPvpData.GetBuyAmount();
            }
            if (pPvpData != null)
            {
                if (pPvpData.HasTag(ePowerup, "AutoRenew"))
                {
                    sEntry = PooksGameAnalyticsImplementation.ResourceType.AutoRenew.ToString();
                }
                else
                {
                    sEntry = PooksGameAnalyticsImplementation.ResourceType.DirectPurchase.ToString();
                }
            }

            // The arguments match the (float, string, string) check in OnCrystalsUsed, which is
            // registered for this event in Awake.
            PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnCrystalsUsed, fValue
                    , sEntry
                    , sItem);

            // The flow and its fields are passed as separate arguments in the same positional
            // order that the other handlers put into vParams.
            GameAnalyticsSDK.GAResourceFlowType eFlow = GameAnalyticsSDK.GAResourceFlowType.Source;
            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Resource
                , eFlow
                , sItem
                , fAmount
                , PooksGameAnalyticsImplementation.ResourceType.Purchase.ToString()
                , sEntry);
        }
    }

    /// <summary>
    /// The int count at index 1 is widened to float, and the powerup name fills both the item slot
    /// and the last slot. Two Bombs consumed gives {Sink, "Bomb", 2f, "PvP", "Bomb"}. With no
    /// powerup type at index 0 nothing is sent and no warning is logged.
    /// </summary>
    protected void OnGamePowerupConsumed(RenrenorTriggerEvent pEvent)
    {
        if (pEvent.HasParam<Pooks.PowerupType>(0))
        {
            Pooks.PowerupType ePowerup = pEvent.GetParam<Pooks.PowerupType>(0);
            string sPowerup = ePowerup.ToString();

            float fValue = pEvent.GetParam<int>(1);

            GameAnalyticsSDK.GAResourceFlowType eFlow = GameAnalyticsSDK.GAResourceFlowType.Sink;
            object[] vParams = {
                eFlow,
                sPowerup,
                fValue,
                PooksGameAnalyticsImplementation.ResourceType.PvP.ToString(),
                sPowerup
            };
            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Resource, vParams);
        }
    }

    /// <summary>
    /// Name "Intro" gives "TutorialCompletionOverview:Intro". It is sent every time the event
    /// fires, with no once-only check, unlike OnTutorialStep.
    /// </summary>
    protected void OnTutorialCompleted(RenrenorTriggerEvent pEvent)
    {
        if (pEvent.HasParam<string>(0))
        {
            string sTutorialName = pEvent.GetParam<string>(0);
            string sEventName = "TutorialCompletionOverview:<TutorialName>".Replace("<TutorialName>", sTutorialName);
            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Standard, sEventName);
        }
    }

    /// <summary>
    /// Sends each step at most once for as long as the PlayerPrefs record holds its key, "Tutorial
    /// Conclusion " plus the step. PooksUtility splits the step into a name and an index for the
    /// event name, so a name "Intro" with index "2" gives "TutorialCompletion:Intro:2".
    /// </summary>
    protected void OnTutorialStep(RenrenorTriggerEvent pEvent)
    {
        if (pEvent.HasParam<string>(0))
        {
            string sTutorialStep = pEvent.GetParam<string>(0);
            string sPlayerPrefFilter = "Tutorial Conclusion " + sTutorialStep;
            bool bDo = true;
            if (IsRegistered(sPlayerPrefFilter))
            {
                bDo = false;
            }

            if (bDo)
            {
                string sTutorialName;
                string sTutorialIndex;
                PooksUtility.GetTutorialParamsForAnalytics(sTutorialStep, out sTutorialName, out sTutorialIndex);
                string sEventName = "TutorialCompletion:<TutorialName>:<TutorialStep>".Replace("<TutorialName>", sTutorialName).Replace("<TutorialStep>", sTutorialIndex);
                RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Standard, sEventName);
                // Recorded only after RegisterEvent returns, so the step is not marked as sent if
                // anything before this line throws.
                SetRegistered(sPlayerPrefFilter);
            }
        }
    }

    /// <summary>
    /// Stores the event under sName and returns whether it was stored. A stored event goes out only
    /// when PushEvent is called with the same name, and RevertEvent drops it. The else branch sends
    /// the parameters at once as a Standard event.
    /// </summary>
    public bool CommitEvent(string sName, RenrenorAnalyticsEventType eType, params object[] vParams)
    {
        bool bSuccess = false;
        Store_CommitEvent(ref bSuccess, sName, eType, vParams);
        if (bSuccess)
        {
            // El evento ha quedado pendiente en los componentes de cola
        }
        else
        {
            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Standard, vParams);
        }
        return bSuccess;
    }

    /// <summary>
    /// Sends and removes every stored event whose name matches; a null name matches every entry.
    /// </summary>
    public void PushEvent(string sName)
    {
        Store_PushEvent(sName);
    }

    /// <summary>
    /// Removes matching stored events without sending them; a null name clears the whole store.
    /// </summary>
    public void RevertEvent(string sName)
    {
        Store_RevertEvent(sName);
    }



    /// <summary>
    /// Cache of keys already sent once, mirrored in PlayerPrefs as a comma-joined string. It stays
    /// null until the first GetAlreadyRegistered call.
    /// </summary>
    protected HashSet<string> m_pAlreadyRegistered;

    /// <summary>
    /// Loads on first use only. With no saved key, the null default gives an empty set; otherwise
    /// the saved string is split on commas. Values must not contain commas, because one saved "A,B"
    /// reloads as the two entries "A" and "B".
    /// </summary>
    public HashSet<string> GetAlreadyRegistered()
    {
        if (m_pAlreadyRegistered == null)
        {
            HashSet<string> hReturn;
            string sData = PlayerPrefs.GetString("AnalyticsManager.m_pAlreadyRegistered", null);
            if (sData == null)
            {
                hReturn = new HashSet<string>();
            }
            else
            {
                string[] vData = sData.Split(',');
                hReturn = new HashSet<string>(vData);
            }
            m_pAlreadyRegistered = hReturn;
        }
        return m_pAlreadyRegistered;
    }

    /// <summary>
    /// Answers from the in-memory set, which triggers the load from PlayerPrefs on the first call.
    /// </summary>
    public bool IsRegistered(string sValue)
    {
        return GetAlreadyRegistered().Contains(sValue);
    }

    /// <summary>
    /// Adds the value, then rewrites the whole saved string on every call, even when the value was
    /// already present. {"X","Y"} plus "Z" saves all three joined by commas, in whatever order the
    /// HashSet enumerates them.
    /// </summary>
    public void SetRegistered(string sValue)
    {
        // Updating the data structure
        GetAlreadyRegistered().Add(sValue);

        // Updating the saved value
        string[] vBuffer = new string[GetAlreadyRegistered().Count];
        GetAlreadyRegistered().CopyTo(vBuffer);
        string sData = string.Join(",", vBuffer);
        PlayerPrefs.SetString("AnalyticsManager.m_pAlreadyRegistered", sData);
    }

    /// <summary>
    /// Deletes only the persisted copy. The next SetRegistered call writes the whole in-memory set
    /// back.
    /// </summary>
    public void ClearRegistered()
    {
        // Updating the saved value
        PlayerPrefs.DeleteKey("AnalyticsManager.m_pAlreadyRegistered");
    }





    #region Network


    /// <summary>
    /// Acts only on the server instance, and only when the bool at index 0 is true. It then reads
    /// PlayerData at index 1 and sends the Bot or RealPlayer name depending on IsBot.
    /// </summary>
    protected void Network_OnPlayerProfileLoaded(RenrenorTriggerEvent pEvent)
    {
        if (Solmevio.Networking.RenrenorLobbyController.GetInstance().IsServer())
        {
            bool bLocalData = pEvent.GetParam<bool>(0);
            if (bLocalData)
            {
                PlayerData pPlayerData = pEvent.GetParam<PlayerData>(1);
                string sAnalyticsEventId;
                if (pPlayerData.IsBot())
                {
                    sAnalyticsEventId = "PvPMatch:Bot";
                }
                else
                {
                    sAnalyticsEventId = "PvPMatch:RealPlayer";
                }
                RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Standard, sAnalyticsEventId);
            }
        }
    }

    /// <summary>
    /// Reads the network state at index 0. Only LeavingGame produces an event; every other state is
    /// ignored.
    /// </summary>
    protected void Network_OnStateChanged(RenrenorTriggerEvent pEvent)
    {
        Pooks.Networking.NETWORK_STATE eState = pEvent.GetParam<Pooks.Networking.NETWORK_STATE>(0);
        switch (eState)
        {
            case Pooks.Networking.NETWORK_STATE.LeavingGame:
                // Cuando cancele el matchmaking
                RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Standard, "PvpMatchMakingCancelled");
                break;
        }
    }

    #endregion Network

    /// <summary>
    /// Joins all parameters with ", " and writes "null" for null entries, so {"Home", null, 3} logs
    /// "Home, null, 3". A null or empty array logs the no-parameters message instead.
    /// </summary>
    private void PrintAnalyticsWarning(RenrenorTriggerEvent pEvent)
    {
        object[] vParams = pEvent.GetParams();
        if (vParams != null && vParams.Length > 0)
        {
            string sValues = (vParams[0] != null ? vParams[0].ToString() : "null");
            for (int i = 1; i < vParams.Length; ++i)
            {
                sValues += ", " + (vParams[i] != null ? vParams[i].ToString() : "null");
            }
            Debug.LogWarning("[AnalyticsManager] " + pEvent.GetEventName() + " was fired incorrectly. Check its parameters: " + sValues);
        }
        else
        {
            Debug.LogWarning("[AnalyticsManager] " + pEvent.GetEventName() + " was fired incorrectly. It has no parameters!");
        }
    }
    #endregion PooksGameAnalytics

    /// <summary>
    /// Sends two events in order, the generic click and then "Purchase:Try:" plus the place. Place
    /// "Shop" gives "UIClicks:IAPStoreSelector" followed by "Purchase:Try:Shop".
    /// </summary>
    private void OnIAPStoreSelectorOpen(RenrenorTriggerEvent pEvent)
    {
        if (pEvent.HasParam<string>(0))
        {
            string sPlace = pEvent.GetParam<string>(0);
            string sEventName = "Purchase:Try:" + sPlace;
            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Standard, "UIClicks:IAPStoreSelector");
            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Standard, sEventName);
        }
        else
        {
            PrintAnalyticsWarning(pEvent);
        }
    }

    /// <summary>
    /// Place "Shop" with entry "Pack1" gives "Purchase:Giveup:Shop:Pack1"; both strings are
    /// required, otherwise only a warning is logged.
    /// </summary>
    private void OnPurchaseGiveUp(RenrenorTriggerEvent pEvent)
    {
        if (pEvent.HasParam<string>(0)
            && pEvent.HasParam<string>(1))
        {
            string sPlace = pEvent.GetParam<string>(0);
            string sEntry = pEvent.GetParam<string>(1);
            string sEventName = "Purchase:Giveup:" + sPlace + ":" + sEntry;
            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Standard, sEventName);
        }
        else
        {
            PrintAnalyticsWarning(pEvent);
        }
    }

    /// <summary>
    /// Store "Play" and product "Gems" give "Purchase:CheckoutStarted:Play:Gems".
    /// </summary>
    private void OnPurchaseStart(RenrenorTriggerEvent pEvent)
    {
        // Purchase:CheckoutStarted:Store:X:Product:X
        if (pEvent.HasParam<string>(0) && pEvent.HasParam<string>(1))
        {
            string sStore = pEvent.GetParam<string>(0);
            string sProduct = pEvent.GetParam<string>(1);
            string sEventName = "Purchase:CheckoutStarted:" + sStore + ":" + sProduct;
            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Standard, sEventName);
        }
        else
        {
            PrintAnalyticsWarning(pEvent);
        }
    }

    /// <summary>
    /// Registered in Awake for PooksGameEvents.OnPurchasePack, and it is the handler that sends the
    /// checkout-completed name. Store "Play" and product "Gems" give
    /// "Purchase:CheckoutCompleted:Play:Gems".
    /// </summary>
    private void OnPurchasePack(RenrenorTriggerEvent pEvent)
    {
        // Purchase:CheckoutCompleted:X:Y
        if (pEvent.HasParam<string>(0) && pEvent.HasParam<string>(1))
        {
            string sStore = pEvent.GetParam<string>(0);
            string sProduct = pEvent.GetParam<string>(1);
            string sEventName = "Purchase:CheckoutCompleted:" + sStore + ":" + sProduct;
            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Standard, sEventName);
        }
        else
        {
            PrintAnalyticsWarning(pEvent);
        }
    }

    private void OnPurchaseComplete(RenrenorTriggerEvent pEvent)
    {
    }

    /// <summary>
    /// Same layout as the other checkout handlers: "Play" and "Gems" give
    /// "Purchase:CheckoutFailed:Play:Gems".
    /// </summary>
    private void OnPurchaseFail(RenrenorTriggerEvent pEvent)
    {
        // Purchase:CheckoutFailed:X:Y
        if (pEvent.HasParam<string>(0) && pEvent.HasParam<string>(1))
        {
            string sStore = pEvent.GetParam<string>(0);
            string sProduct = pEvent.GetParam<string>(1);
            string sEventName = "Purchase:CheckoutFailed:" + sStore + ":" + sProduct;
            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Standard, sEventName);
        }
        else
        {
            PrintAnalyticsWarning(pEvent);
        }
    }

    /// <summary>
    /// "Play" and "Gems" give "Purchase:CheckoutCancelled:Play:Gems"; a missing string at index 0
    /// or 1 only logs a warning.
    /// </summary>
    private void OnPurchaseCancel(RenrenorTriggerEvent pEvent)
    {
        // Purchase:CheckoutCancelled:X:Y
        if (pEvent.HasParam<string>(0) && pEvent.HasParam<string>(1))
        {
            string sStore = pEvent.GetParam<string>(0);
            string sProduct = pEvent.GetParam<string>(1);
            string sEventName = "Purchase:CheckoutCancelled:" + sStore + ":" + sProduct;
            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Standard, sEventName);
        }
        else
        {
            PrintAnalyticsWarning(pEvent);
        }
    }

    /// <summary>
    /// Sends "PlayerSegmentOverview:" plus each segment tag that is not yet in the registered set,
    /// then records that tag. Each tag is therefore reported once per saved record, however often
    /// the menu opens; tag "Payer" gives "PlayerSegmentOverview:Payer".
    /// </summary>
    private void OnMainMenuOpen(RenrenorTriggerEvent pEvent)
    {
        string[] vTags = SingletonClass<Solmevio.SegmentSystem.Segmenting>.Instance.GetTags();
        foreach (string sTags in vTags)
        {
            // Player tag
            string sEventName = "Player" + sTags;
            sEventName = "PlayerSegmentOverview:" + sTags;

            if (!IsRegistered(sEventName))
            {
                RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Standard, sEventName);
                SetRegistered(sEventName);
            }
        }
    }


    #region Store
    /// <summary>
    /// Pending events from CommitEvent, kept in insertion order and created lazily with room for
    /// two.
    /// </summary>
    protected List<AnalyticsData> m_lStored;

    protected List<AnalyticsData> GetStoredList()
    {
        if (m_lStored == null)
        {
            m_lStored = new List<AnalyticsData>(2);
        }
        return m_lStored;
    }

    /// <summary>
    /// Always appends a new entry and reports success. An earlier entry with the same name stays,
    /// so two energy spends before a confirm leave two entries that are pushed or reverted
    /// together.
    /// </summary>
    private void Store_CommitEvent(ref bool bSuccess, string sName, RenrenorAnalyticsEventType eType, params object[] vParams)
    {
        AnalyticsData pData = new AnalyticsData(sName, eType, vParams);
        GetStoredList().Add(pData);
        bSuccess = true;
    }

    private void Store_PushEvent(string sName)
    {
        DoAction(sName, true);
    }

    private void Store_RevertEvent(string sName)
    {
        DoAction(sName, false);
    }

    /// <summary>
    /// Walks the list backwards so that RemoveAt(i) never shifts an entry that has not been visited
    /// yet. Pushed events therefore go out newest first: stored [A1, A2] pushed sends A2 and then
    /// A1, and the list is left empty. Entries with non-matching names stay in place.
    /// </summary>
    private void DoAction(string sName, bool bPush)
    {
        List<AnalyticsData> vList = GetStoredList();

        for (int i = vList.Count - 1; i >= 0; --i)
        {
            AnalyticsData pData = vList[i];
            bool bDo = false;
            if (sName == null)
            {
                bDo = true;
            }
            else if (pData.m_sName == sName)
            {
                bDo = true;
            }
            if (bDo)
            {
                if (bPush)
                {
                    RenrenorDirect.AnalyticsManager.RegisterEvent(pData.m_eEventType, pData.m_vParams);
                }
                vList.RemoveAt(i);
            }
        }
    }
	#endregion Store
}
