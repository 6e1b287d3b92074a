/*
 * Gates ads and triggers them from game events once the game data is ready. OnEnable starts
 * WaitForDownload, which polls every frame until the data download is complete and the game
 * settings exist. Initialize then configures the ad system from the downloaded config. Only if the
 * ad system ends up initialized does it register handlers that preload, show and hide
 * interstitials, reward ads and banners on stage, shop, options, chapter, network and panel
 * events. Each preload and show goes through CanShowEvent, with a tag taken from the player's
 * conversion state. The ad system reference is static, and the last initialized instance is
 * exposed through Ads.
 */
using UnityEngine;
using System.Collections;
using Solmevio.AdSystem;
using System;
using Pooks;
using System.Collections.Generic;
using Solmevio.Patterns;
using Solmevio.AdSystem.Config;
using Solmevio.NGUI;
using Solmevio.SegmentSystem;
using Solmevio.Trigger;
using Solmevio.Utils;

/// <summary>
/// Ad system for basic purpose.
/// </summary>
public class RenrenorAdSystemInvoker : MonoBehaviour
{
    private const string DEBUG_TITLE = "[RenrenorAdSystemInvoker]: ";
    /// <summary>
    /// Raised with the string FINISHED after a reward ad completes, so other listeners can react by
    /// this event name.
    /// </summary>
    public const string ON_REWARD_AD_RESULT = "ON_REWARD_AD_RESULT";
    /// <summary>
    /// Called only from WaitForDownload, once the download and GameDefs are ready. The static
    /// instance is set even when no ad system component is found. The preload, show and
    /// availability calls then just log a warning or report false or UNAVAILABLE.
    /// </summary>
    void Initialize()
    {
        m_pGameDefs = SingletonClass<GameManager>.GetInstance().GameDefs;
        m_pAdSystem = GetComponent<RenrenorAdSystem>(); //Could be on the same game object or on a separated one
        m_pInstance = this;
        if (m_pAdSystem != null)
        {
            // The config is read and applied only while the ad system is not yet initialized. Any
            // exception is logged as a warning, and the IsInitialized check below decides whether
            // handlers get registered.
            if (!m_pAdSystem.IsInitialized)
            try
            {
                string sFileContent = GameDataDownloader.GetInstance().GetFile(GameDataDownloader.FILES.AdSystemConfig);
                AdSystemConfig pConfig = new AdSystemConfig(sFileContent);
                m_pAdSystem.Initialize(pConfig);
            }
            catch (Exception e)
            {
                Debug.LogWarning(DEBUG_TITLE + "An exception occurred during Ad System initialization: " + e.Message);
            }

            //Ad System is ready
            if (m_pAdSystem != null && m_pAdSystem.IsInitialized)
            {
                // Interstitials are preloaded when the objective popup closes or a stage is
                // exited, and reward ads when the shop opens or closes.
                PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.OnObjectivePopupClosed, (pEvent) => { PreloadAd(); }, RenrenorTriggerEvent.MODE.ALWAYS);

                PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.ExitStage, (pEvent) => { PreloadAd(); }, RenrenorTriggerEvent.MODE.ALWAYS);
                PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.ShopOpen, (pEvent) => { PreloadAd("Reward"); }, RenrenorTriggerEvent.MODE.ALWAYS);
                PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.ShopClosed, (pEvent) => { PreloadAd("Reward"); }, RenrenorTriggerEvent.MODE.ALWAYS);
                RenrenorTriggerManager.AddEvent(NGUI_EVENT.ON_WAKE, OnPanelOnWake);

                // Banners are preloaded when options, the shop or the objective popup close, under
                // the same CanShowEvent gate as other preloads.
                PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.OptionsClosed, (pEvent) => { PreloadBanner(); }, RenrenorTriggerEvent.MODE.ALWAYS);
                PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.ShopClosed, (pEvent) => { PreloadBanner(); }, RenrenorTriggerEvent.MODE.ALWAYS);
                PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.OnObjectivePopupClosed, (pEvent) => { PreloadBanner(); }, RenrenorTriggerEvent.MODE.ALWAYS);


                // Restarting or exiting a stage shows an interstitial through OnExitStage. Exiting
                // also preloads one and hides the banner, through separate registrations.
                PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.RestartStage, OnExitStage);
                PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.ExitStage, OnExitStage);

                // Banners show while options or the shop are open and after a chapter ends either
                // way. They are hidden on close, restart and exit.
                PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.OptionsOpened, DefaultEventShowBanner);
                PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.ShopOpen, DefaultEventShowBanner);
                PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.OnChapterCompleted, DefaultEventShowBanner);
                PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.OnChapterFailed, DefaultEventShowBanner);
                PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.OptionsClosed, DefaultEventHideBanner);
                PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.ShopClosed, DefaultEventHideBanner);

                PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.RestartStage, DefaultEventHideBanner);
                PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.ExitStage, DefaultEventHideBanner);

                // These two, like ON_WAKE above, are registered on the base trigger manager, the
                // same one OnDisable passes this component to.
                RenrenorTriggerManager.AddEvent(PooksGameEvents.Network_OnStateChanged, Network_OnStateChanged);
                RenrenorTriggerManager.AddEvent(PooksGameEvents.OnFinishLoadingUIFindMatch, OnFinishLoadingUIFindMatch);


            }
        }
    }

    /// <summary>
    /// Defaults to the interstitial event. Like the other preload and show helpers, it tags players
    /// who are not converted with not-converted and does nothing unless CanShowEvent passes.
    /// </summary>
    private void PreloadAd(string sEventName = "Interstitial")
    {
        if (m_pAdSystem != null)
        {
            string sTag = string.Empty;
            if (!PlayerStatus.Instance.IsConverted())
            {
                sTag = "not-converted";
            }

            if (CanShowEvent(sEventName, sTag))
            {
                m_pAdSystem.PreloadAd(sEventName);
            }
        }
        else
        {
            Debug.LogWarning(DEBUG_TITLE + "Ad System is null!");
        }
    }

    /// <summary>
    /// Skipped entirely in network mode. After the ad, any result other than FINISHED preloads the
    /// same event again. Every result is reported as an interstitial analytics event along with the
    /// event name.
    /// </summary>
    private void ShowAd(string sEventName = "Interstitial")
    {
        if (m_pAdSystem != null)
        {
            if (PooksUtility.IsNetworkMode())
            {
                return;
            }

            string sTag = string.Empty;
            if (!PlayerStatus.Instance.IsConverted())
            {
                sTag = "not-converted";
            }

            if (CanShowEvent(sEventName, sTag))
            {
                m_pAdSystem.ShowAd(sEventName, (eAdResult) =>
                {
                    if (eAdResult != RenrenorAdSystem.AdResult.FINISHED)
                    {
                        PreloadAd(sEventName);
                    }

                    PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnInterstitialAdResult, sEventName, eAdResult);
                });
            }
        }
        else
        {
            Debug.LogWarning(DEBUG_TITLE + "Ad System is null!");
        }
    }

    /// <summary>
    /// Returns what the ad system reports for starting the ad. When the ad system is missing or the
    /// event is gated, the callback runs at once with UNAVAILABLE and null reward info and false is
    /// returned. When the ad ends, the re-preload or ON_REWARD_AD_RESULT comes first, then the
    /// caller's callback, then analytics.
    /// </summary>
    public bool ShowRewardAd(string sEventName, Action<RenrenorAdSystem.AdResult, RewardInfo> OnAdFinished)
    {

        if (m_pAdSystem != null)
        {


            string sTag = string.Empty;
            if (!PlayerStatus.Instance.IsConverted())
            {
                sTag = "not-converted";
            }


            if (CanShowEvent(sEventName, sTag))
            {
                bool bShown = m_pAdSystem.ShowRewardAd(sEventName, (eAdResult, pRewardInfo) =>
                {
                    if (eAdResult != RenrenorAdSystem.AdResult.FINISHED)
                    {
                        PreloadAd(sEventName);
                    }
                    else
                    {
                        // Listeners get the text FINISHED, which comes from the enum's ToString.
                        RenrenorTriggerManager.TriggerEvent(ON_REWARD_AD_RESULT, RenrenorAdSystem.AdResult.FINISHED.ToString());
                    }

                    if (OnAdFinished != null)
                    {
                        OnAdFinished(eAdResult, pRewardInfo);
                    }

                    //do any analytics here!
                    PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnRewardAdResult, sEventName, eAdResult);
                });

                return bShown;

            }
            else
            {
                if (OnAdFinished != null)
                {
                    OnAdFinished(RenrenorAdSystem.AdResult.UNAVAILABLE, null);
                }

                return false;
            }


        }
        else
        {
            Debug.LogWarning(DEBUG_TITLE + "Ad System is null!");
            if (OnAdFinished != null)
            {
                OnAdFinished(RenrenorAdSystem.AdResult.UNAVAILABLE, null);
            }
        }

        return false;
    }

    /// <summary>
    /// False when there is no ad system or the event is gated; otherwise the ad system's inventory
    /// check decides.
    /// </summary>
    public bool AreAdsAvailable(string sEventName)
    {
        if (m_pAdSystem != null)
        {
            string sTag = string.Empty;
            if (!PlayerStatus.Instance.IsConverted())
            {
                sTag = "not-converted";
            }


            if (CanShowEvent(sEventName, sTag))
            {
                return m_pAdSystem.AreAdsAvailable(sEventName);
            }
        }

        return false;
    }

    private void PreloadBanner(string sEventName = "Banner")
    {
        if (m_pAdSystem != null)
        {
            string sTag = string.Empty;
            if (!PlayerStatus.Instance.IsConverted())
            {
                sTag = "not-converted";
            }

            if (CanShowEvent(sEventName, sTag))
            {
                m_pAdSystem.PreloadBanner(sEventName);
            }
        }
        else
        {
            Debug.LogWarning(DEBUG_TITLE + "Ad System is null!");
        }
    }

    /// <summary>
    /// If the ad system reports that the banner was not shown, it is preloaded again for the next
    /// attempt.
    /// </summary>
    private void ShowBanner(string sEventName = "Banner")
    {
        if (m_pAdSystem != null)
        {
            string sTag = string.Empty;
            if (!PlayerStatus.Instance.IsConverted())
            {
                sTag = "not-converted";
            }

            if (CanShowEvent(sEventName, sTag))
            {
                m_pAdSystem.ShowBanner(sEventName, (bBannerShown) =>
                {
                    if (!bBannerShown)
                    {
                        PreloadBanner(sEventName);
                    }
                });
            }
        }
        else
        {
            Debug.LogWarning(DEBUG_TITLE + "Ad System is null!");
        }
    }

    /// <summary>
    /// Unlike showing, hiding is not gated by CanShowEvent, so it happens whatever the player's
    /// state or stage progress.
    /// </summary>
    private void HideBanner()
    {

        if (m_pAdSystem != null)
        {
            m_pAdSystem.HideBanner();
        }
        else
        {
            Debug.LogWarning(DEBUG_TITLE + "Ad System is null!");
        }
    }

    /// <summary>
    /// Same stage-unlock gate as the tagged overload, but with no segment check and no tag.
    /// </summary>
    public bool CanShowEvent(string sEventName)
    {


        bool bCanShow = m_pAdSystem.CanShowEvent(sEventName);
        if (sEventName == "Interstitial" || sEventName == "Banner")
        {
            int iLevelToUnlock = m_pGameDefs.GetInt("MinimumStageToShowAds", 6);
            return bCanShow && PlayerStatus.Instance.GetScorePerLevel(iLevelToUnlock) > 0;
        }
        return bCanShow;
    }

    /// <summary>
    /// Three gates, in order. At least one of the event's segments must be a tag the player has, so
    /// an event with no segments fails. The ad system must then allow the event for the given tag.
    /// Interstitials and banners also need a positive score on the unlock level.
    /// </summary>
    public bool CanShowEvent(string sEventName, string sTag)
    {

        bool bCanShow = false;
        string[] vAdSegments = m_pAdSystem.GetSegmentsFromEvent(sEventName);
        foreach (var sAdSegment in vAdSegments)
        {
            if (Segmenting.HasTag(sAdSegment))
            {
                bCanShow = true;
                break;
            }
        }

        if (!bCanShow)
        {
            return false;
        }

        bCanShow = m_pAdSystem.CanShowEvent(sEventName, new string[] { sTag });

        if (sEventName == "Interstitial" || sEventName == "Banner")
        {
            // The unlock level comes from game settings and defaults to 6. With the default, a
            // player with no score on level 6 gets no interstitials or banners, while reward ads
            // skip this check.
            int iLevelToUnlock = m_pGameDefs.GetInt("MinimumStageToShowAds", 6);
            return bCanShow && PlayerStatus.Instance.GetScorePerLevel(iLevelToUnlock) > 0;
        }

        return bCanShow;
    }

    #region callbacks
    protected void OnExitStage(RenrenorTriggerEvent pEvent)
    {
        ShowAd();
    }

    protected void DefaultEventShowBanner(RenrenorTriggerEvent pEvent)
    {
        ShowBanner();
    }

    protected void DefaultEventHideBanner(RenrenorTriggerEvent pEvent)
    {
        HideBanner();
    }


    /// <summary>
    /// Preloads a reward ad only when the woken panel event carries a UIFindMatch as its first
    /// parameter.
    /// </summary>
    protected void OnPanelOnWake(RenrenorTriggerEvent pEvent)
    {
        if (pEvent.HasParam<UIFindMatch>(0))
        {
            PreloadAd("Reward");
        }
    }


    /// <summary>
    /// The banner is shown while the game list is being fetched and hidden once connected; other
    /// states leave it as it is.
    /// </summary>
    protected void Network_OnStateChanged(RenrenorTriggerEvent pEvent)
    {
        Pooks.Networking.NETWORK_STATE eState = pEvent.GetParam<Pooks.Networking.NETWORK_STATE>(0);
        switch (eState)
        {
            case Pooks.Networking.NETWORK_STATE.FetchingGameList:
                ShowBanner();
                break;
            case Pooks.Networking.NETWORK_STATE.Connected:
                HideBanner();
                break;
        }
    }

    /// <summary>
    /// Starts the free-powerup offer once the match-finding UI has loaded.
    /// </summary>
    protected void OnFinishLoadingUIFindMatch(RenrenorTriggerEvent pEvent)
    {
        StartCoroutine(CoroutineFreePowerup());
    }
    #endregion
    #region ads

    /// <summary>
    /// Initialization is deferred to a coroutine because the ad config is read from downloaded game
    /// data.
    /// </summary>
    protected virtual void OnEnable()
    {
        StartCoroutine(WaitForDownload());
    }

    protected virtual void OnDisable()
    {
        RenrenorTriggerManager.RemoveEvent(this);
    }

    /// <summary>
    /// Polls once per frame. Each loop also checks enabled, so a disabled component stops waiting
    /// and never reaches Initialize. Re-enabling starts a new wait, which leads to Initialize
    /// again.
    /// </summary>
    private IEnumerator WaitForDownload()
    {
        while (enabled && !GameDataDownloader.GetInstance().IsDownloadComplete())
        {
            yield return null;
        }

        while (enabled && SingletonClass<GameManager>.GetInstance().GameDefs == null)
        {
            yield return null;
        }

        if (enabled)
        {
            Initialize();
        }
    }

    private static RenrenorAdSystemInvoker m_pInstance;

    /// <summary>
    /// Null until an instance runs Initialize; each later Initialize overwrites it.
    /// </summary>
    public static RenrenorAdSystemInvoker Ads { get { return m_pInstance; } }

    /// <summary>
    /// True only outside the tutorial, and only when the ad system reports inventory for the event
    /// and the tagged gate passes.
    /// </summary>
    public bool CanShowAdReally(string sEventName)
    {
        bool bResult = false;
        if (!Tutorial.IsRunning())
        {
            string sTag = string.Empty;
            bool bAdsAvailable = AreAdsAvailable(sEventName);

            if (bAdsAvailable)
            {
                if (!PlayerStatus.Instance.IsConverted())
                {
                    sTag = "not-converted";
                }

                if (CanShowEvent(sEventName, sTag))
                {
                    bResult = true;
                }
            }
        }
        return bResult;
    }

    /// <summary>
    /// FINISHED returns true and shows no popup. ABORTED shows the aborted message, and every other
    /// result, including UNAVAILABLE, shows the unavailable message; both failure paths return
    /// false.
    /// </summary>
    public static bool IsAdSuccessedAndShowFeedback(RenrenorAdSystem.AdResult eAdResult)
    {
        bool bItSuccessed = false;

        if (eAdResult == RenrenorAdSystem.AdResult.FINISHED)
        {
            bItSuccessed = true;
        }
        else if (eAdResult == RenrenorAdSystem.AdResult.ABORTED)
        {
            PopUpManager.Instance.ShowMessagePopup(StringTable.GetText("PURCHASE_FAILED_TITLE"),
             StringTable.GetText("REWARD_AD_ABORTED"), StringTable.GetText("confirm"));
        }
        else
        {
            PopUpManager.Instance.ShowMessagePopup(StringTable.GetText("PURCHASE_FAILED_TITLE"),
             StringTable.GetText("REWARD_AD_UNAVAILABLE"), StringTable.GetText("confirm"));
        }

        return bItSuccessed;
    }

    /// <summary>
    /// Waits one frame first. The offer covers only equipped powerups the player has run out of,
    /// counting zero or less as out. For example, equipped [None, A with 0, B with 2] gives
    /// candidates [A]; one candidate is picked at random.
    /// </summary>
    protected IEnumerator CoroutineFreePowerup()
    {
        yield return null;

        string sEventName = "Reward";
        if (CanShowAdReally(sEventName))
        {
            PvpData pPvpData = PlayerStatus.Instance.Data.GetPvpData();
            PowerupType[] vPowerups = pPvpData.GetEquippedPowerupAll();
            List<PowerupType> lCandidates = new List<PowerupType>();
            for (int i = 0; i < vPowerups.Length; ++i)
            {
                PowerupType ePowerup = vPowerups[i];
                string sPowerup = ePowerup.ToString();
                if (ePowerup != PowerupType.None)
                {
                    int iAmount = PlayerStatus.Instance.GetPowerupQuantity(sPowerup);
                    if (iAmount <= 0)
                    {

                        lCandidates.Add(ePowerup);
                    }
                }
            }

            if (lCandidates.Count > 0)
            {
                PowerupType ePowerupToOffer = lCandidates.GetRandomValue();
                PowerupPvpData pData = GamedataReaderUtility.GetPowerupPvpData(ePowerupToOffer);
                // If there is no pvp data for the picked powerup, no offer is shown.
                if (pData != null)
                {
                    string sPowerupName = StringTable.GetText(pData.GetTextIdName());
                    int iGiveAmount = pData.GetBuyAmount();

                    // On FINISHED, the buy amount from the powerup data goes to SetPowerup, an
                    // equip event fires, and a success popup names the powerup. Other results get
                    // only the failure popup.
                    Action<RenrenorAdSystem.AdResult, RewardInfo> pOnAdFinished = (eAdResult, arg2) =>
                    {
                        bool bShowed = IsAdSuccessedAndShowFeedback(eAdResult);
                        if (bShowed)
                        {
                            PlayerStatus.Instance.SetPowerup(ePowerupToOffer.ToString(), iGiveAmount);
                            RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnPowerupEquip, ePowerupToOffer);

                            string sMessage = StringTable.GetText("REWARD_MESSAGE").Replace("<reward_description>", sPowerupName);
                            PopUpManager.Instance.ShowMessagePopup(StringTable.GetText("PURCHASE_SUCCESSFUL_TITLE"),
                             sMessage, StringTable.GetText("confirm"));
                        }
                    };


                    string sConfirmAd = StringTable.GetText("AD_SUPER_POWER_OFFER")
                        .Replace("<PowerupName>", sPowerupName)
                        .Replace("<Amount>", RenrenorGeneralUtility.ThousandFormat(iGiveAmount));

                    // Cancel does nothing; the watch button starts the reward ad with the callback
                    // above.
                    PopUpManager.Instance.ShowMessagePopUp(StringTable.GetText("confirm"), sConfirmAd,
                        StringTable.GetText("CANCEL"), StringTable.GetText("WATCH_AD_2"),
                        () => { }, () =>
                        {
                            ShowRewardAd(sEventName, pOnAdFinished);
                        });
                }
            }
        }

    }


    #endregion



    /// <summary>
    /// Static, so it is shared by every instance and replaced by each Initialize through
    /// GetComponent.
    /// </summary>
    static RenrenorAdSystem m_pAdSystem = null;

    /// <summary>
    /// Set in Initialize and read by both CanShowEvent overloads to get the unlock level.
    /// </summary>
    GameSettingsData m_pGameDefs = null;

}
