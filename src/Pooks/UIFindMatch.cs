/*
 * Drives the pre-match popup where the player picks PvP powerups. AfterWake starts AsyncInit,
 * which loops over a game-settings check, account sync and a server ping, pausing on a retry panel
 * until OnClickRetry. It then builds both grids, loads the player's PvP data and subscribes to
 * equip and unequip events. SetPvpData keeps the slot views in step with the equipped powerups and
 * holds back from the currency the price of equipped powerups without stock, tracked in
 * m_iTotalPrice. OnClickBattle turns that hold into purchases, commits the PvP data and runs the
 * find-match callback; on negative currency it snapshots the slots and opens the buy popup
 * instead.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Solmevio.NGUI;
using Solmevio.Trigger;
using Solmevio.Patterns;
using Solmevio.Utils;
using Pooks.Networking;
using Solmevio.Web;

namespace Pooks
{
public class UIFindMatch : GameBasePopup
{
    #region Data Members
    [SerializeField]
    [Header("UIFindMatch")]
    protected UIPanel m_pForeground;

    /// <summary>
    /// Stays on from OnWake until OnFinishLoading runs at the end of the foreground fade.
    /// </summary>
    [Tooltip("What to show while loading list of powerups")]
    [SerializeField]
    protected UIRenrenorToggledObjects m_toggleLoading;
    /// <summary>
    /// Shown when an AsyncInit pass fails; AsyncInit then waits until OnClickRetry before trying
    /// again.
    /// </summary>
    [SerializeField]
    protected UIRenrenorToggledObjects m_toggleRetry;

    [SerializeField]
    [Header("Choosen Powers")]
    protected UIViewPvpPowerup  m_pSampleChoosen;
    [SerializeField]
    protected UIRenrenorGrid m_gridChoosen;

    [SerializeField]
    [Header("Powers List")]
    protected UIScrollView m_scrollOptions;
    /// <summary>
    /// Template cloned by InitUIViewOptions for each powerup type other than None.
    /// </summary>
    [SerializeField]
    protected UIViewPvpPowerup m_pSampleOptions;
    [SerializeField]
    protected UIRenrenorGrid m_gridOptions;
    

    // CACHE
    // Useful to check data in 1 place
    protected UIViewPvpPowerup[]    m_vChoosenPowerups = null;
    /// <summary>
    /// Player whose equip and unequip calls the click handlers and SetPvpData make; set back to
    /// null by OnClose.
    /// </summary>
    protected PlayerData            m_pPlayerData = null;
    /// <summary>
    /// The PvP data shown in the slots; Refresh feeds it back into SetPvpData and OnClickBattle
    /// commits it.
    /// </summary>
    protected PvpData               m_pPlayerPvpData = null;

    // CALLBACK
    protected Action m_delFindmatch = null;

    // OTHER
    protected bool m_bWaitingRetry = false;
    /// <summary>
    /// Set while AsyncInit waits on the settings download; when set, both grids are cleared after
    /// the loop.
    /// </summary>
    protected bool m_bHasNewData = false;

    /// <summary>
    /// Slot contents saved by OnClickBattle before opening the buy popup; AsyncInit equips them
    /// again on the next wake, and OnClose drops them.
    /// </summary>
    protected PowerupPvpData[] m_vPowerupsToEquip = null;
    
    /// <summary>
    /// Currency currently held back for equipped powerups without stock; SetPvpData adds it back
    /// before recomputing, so each recompute replaces the previous hold instead of stacking on it.
    /// </summary>
    protected int m_iTotalPrice = 0;
    /// <summary>
    /// False until the opening fade ends; while it is false and autobuy is on, SetPvpData tags kept
    /// powerups with AutoRenew.
    /// </summary>
    protected bool m_bFinishedLoading = false;

    /// <summary>
    /// Set when the shop is opened from the currency button and cleared by the close button.
    /// </summary>
    private bool bWaitingCloseShop = false;
    /// <summary>
    /// Reset to false by AsyncInit and set by Refresh; while false and autobuy is off, SetPvpData
    /// unequips powerups without stock instead of charging for them.
    /// </summary>
    private bool bAlreadyInitialized = false;
    #endregion

    #region Methods

    /// <summary>
    /// Reports whether the popup is waiting on the shop: either the shop was opened from the
    /// currency button or a slot snapshot from OnClickBattle is still pending.
    /// </summary>
    public bool WaitingCloseShop() {
        Debug.LogError("waiting sho close: " + bWaitingCloseShop + "\n mpowerupstoequip !+ null: " + (m_vPowerupsToEquip != null));
        return bWaitingCloseShop || m_vPowerupsToEquip != null;

    }

    /// <summary>
    /// Puts the popup in its loading state: loading toggle on, opaque foreground, content container
    /// hidden, retry panel off. AsyncInit reverses this when it finishes.
    /// </summary>
    protected override void OnWake()
    {
        base.OnWake();

        m_bFinishedLoading = false;

        MageMascot pMageMascot = Singleton<MageMascot>.Instance;
        pMageMascot.SetRenderingOrder(-2);

        if(m_toggleLoading != null)
        {
            m_toggleLoading.SetToggle(true);
        }

        if(m_pForeground != null)
        {
            m_pForeground.cachedGameObject.SetActive(true);
            m_pForeground.SetColorAlpha(1);
        }
        if (m_tContainer != null) {
            m_tContainer.gameObject.SetActive(false);;
        }
        if(m_toggleRetry != null)
        {
            m_toggleRetry.SetToggle(false);
        }
    }

    /// <summary>
    /// Runs after OnWake, so the loading state is already in place before AsyncInit starts checking
    /// the server.
    /// </summary>
    protected override void AfterWake()
    {
        base.AfterWake();

        StartCoroutine(AsyncInit());
    }

    protected override void OnClose()
    {
        base.OnClose();

        // Closing abandons a pending snapshot, so the next wake does not re-equip it.
        m_vPowerupsToEquip = null;

        // Passing null refunds m_iTotalPrice to the currency through SetPvpData(null).
        SetPlayerData(null);

        if(Singleton<MageMascot>.Instance != null)
        {
            Singleton<MageMascot>.Instance.MoveTo(MageMascot.MascotPositionEnum.MainMenu, 1.0f, iTween.EaseType.easeOutBack);
        }
    }
    protected override void OnSleep()
    {
        base.OnSleep();

        // Removes the equip and unequip handlers that AsyncInit registered for this popup.
        RenrenorTriggerManager.RemoveEvent(this);
    }

    protected override void DoHideAnimation()
    {
        base.DoHideAnimation();
    }
    protected override void OnInputBack()
    {
        base.OnInputBack();
    }

    /// <summary>
    /// Stores the player and forwards its PvP data, or null, to SetPvpData.
    /// </summary>
    public void SetPlayerData(PlayerData pPlayerData)
    {
        m_pPlayerData = pPlayerData;
        
        if(pPlayerData != null)
        {
            SetPvpData(pPlayerData.GetPvpData());
        }
        else
        {
            SetPvpData(null);
        }
    }
    /// <summary>
    /// Syncs the slot views with pData and settles the held price. A null pData refunds the hold.
    /// Otherwise each slot whose equipped powerup has zero stock is either kept and charged or
    /// unequipped, and each slot view gets the matching powerup data, or null for an empty slot.
    /// The slot loop runs only once m_vChoosenPowerups exists.
    /// </summary>
    public void SetPvpData(PvpData pData)
    {
        m_pPlayerPvpData = pData;
        if(pData != null)
        {
            bool bAutobuy = PlayerStatus.Instance.IsAutoBuyPowerup();
            // Balance as if the previous hold were refunded; for example, currency 100 with 30
            // held gives 130.
            int iCurrency = PlayerStatus.Instance.GetPlayerCurrency() + m_iTotalPrice;
            
            // Like the slot loop, this reads m_vChoosenPowerups for the slot count.
            m_iTotalPrice = GetEquipedPowerupsPrice(pData);
            if (m_vChoosenPowerups != null)
            {
                // Computed once from the pre-loop total, so every slot gets the same affordability
                // answer even after an unequip lowers the cost.
                bool bAbleToBuy = (m_iTotalPrice <= iCurrency);
                bool bUnequippedLockedPowerup = false;
                for (int i = 0; i < m_vChoosenPowerups.Length; ++i)
                {
                    PowerupType ePowerup = pData.GetEquippedPowerup(i);
                    bool bSet = false;
                    if(ePowerup != PowerupType.None)
                    {
                        int iNumberOfPowers = PlayerStatus.Instance.GetPowerupQuantity( ePowerup.ToString() );
                        // Only exactly zero stock enters this branch; a negative quantity takes
                        // the plain path and is shown as it is.
                        if (iNumberOfPowers == 0)
                        {
                            // Zero-stock powerups are kept only with autobuy on or after Refresh
                            // has run; otherwise they are unequipped.
                            if (bAutobuy || bAlreadyInitialized)
                            {
                                bool bShouldTag = false;
                                bool bShouldEquip = false;
                                // AutoRenew is added only for autobuy during the opening load,
                                // that is autobuy on with m_bFinishedLoading still false.
                                if(bAutobuy && !m_bFinishedLoading)
                                {
                                    bShouldTag = false;
                                }
                                else
                                {
                                    bShouldTag = true;
                                }
                                // Affordable: unlocked powerups are kept and locked ones dropped.
                                // Unaffordable: the powerup is kept anyway, which can leave the
                                // currency negative after the hold, and OnClickBattle then opens
                                // the buy popup.
                                if(bAbleToBuy)
                                {
                                    if(PooksUtility.IsPowerupUnlocked(ePowerup))
                                    {
                                        bShouldEquip = true;
                                    }
                                    else
                                    {
                                        pData.Unequip(ePowerup);
                                        ePowerup = PowerupType.None;
                                        bUnequippedLockedPowerup = true;
                                    }
                                }
                                else
                                {
                                    //  This is unable to buy
                                    bShouldEquip = true;
                                }

                                if(bShouldEquip)
                                {
                                    m_pPlayerData.EquipPvpPowerup(ePowerup);
                                    if (!bShouldTag)
                                    {
                                        m_pPlayerData.GetPvpData().AddTag(ePowerup, "AutoRenew");
                                    }
                                }
                            }
                            else
                            {
                                // Without autobuy on the first pass, unowned powerups are removed
                                // rather than charged.
                                pData.Unequip(ePowerup);
                                ePowerup = PowerupType.None;
                                bUnequippedLockedPowerup = true;
                            }
                            bSet = true;
                        }
                        else
                        {
                            bSet = true;
                        }
                    }
                    else
                    {
                        bSet = true;
                    }

                    if (bSet)
                    {
                        PowerupPvpData pData2 = null;
                        // A slot emptied above (ePowerup now None) shows no data.
                        if(ePowerup != PowerupType.None)
                        {
                            pData2 = GamedataReaderUtility.GetPowerupPvpData(ePowerup);
                        }
                        else
                        {
                            pData2 = null;
                        }
                        m_vChoosenPowerups[i].SetPowerupPvpData(pData2);
                    }

                }
                // Recomputed because unequips may have lowered the cost; for example, a balance of
                // 130 with a new hold of 50 leaves the currency at 80.
                m_iTotalPrice = GetEquipedPowerupsPrice(pData);
                PlayerStatus.Instance.SetPlayerCurrency(iCurrency - m_iTotalPrice);
                // The options grid is redrawn after a dropped powerup only on the first pass.
                if(bUnequippedLockedPowerup && !bAlreadyInitialized)
                {
                    RefreshGrid();
                }
            }
        }
        else
        {
            // No data: the whole hold goes back to the currency and is cleared.
            PlayerStatus.Instance.AddCurrency( m_iTotalPrice );
            m_iTotalPrice = 0;
        }
    }

    /// <summary>
    /// Fade-end callback that hides the loading toggle, raises OnFinishLoadingUIFindMatch and marks
    /// loading done; AsyncInit calls it directly with null when there is no foreground.
    /// </summary>
    protected void OnFinishLoading(EZAnimation anim)
    {
        if (m_toggleLoading != null)
        {
            m_toggleLoading.SetToggle(false);
        }

        RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnFinishLoadingUIFindMatch);


        m_bFinishedLoading = true;
    }

    /// <summary>
    /// Sums GetPrice for each slot whose powerup has no stock (quantity zero or below) and is
    /// unlocked; owned or locked powerups add nothing. For example, two unowned unlocked powerups
    /// priced 20 and 30 give 50.
    /// </summary>
    private int GetEquipedPowerupsPrice(PvpData pData)
    {
        int iTotalPrice = 0;
        for (int i = 0; i < m_vChoosenPowerups.Length; ++i)
        {
            PowerupType ePowerup = pData.GetEquippedPowerup(i);
            int iNumberOfPowers = PlayerStatus.Instance.GetPowerupQuantity(ePowerup.ToString());
            if (iNumberOfPowers <= 0 && PooksUtility.IsPowerupUnlocked(ePowerup))
            {
                PowerupPvpData pPowPvpData = GamedataReaderUtility.GetPowerupPvpData(ePowerup);

                int iPriceForAmount = pPowPvpData.GetPrice();
                iTotalPrice += iPriceForAmount;
            }
        }
        return iTotalPrice;
    }

    /// <summary>
    /// Callback call when a powerup has been clicked in the LIST of selected powerups
    /// </summary>
    public void OnClickChoosen(UIViewPvpPowerup pViewPowerup)
    {
        if (pViewPowerup == null)
        {
            return;
        }        
        
        if(m_pPlayerData != null)
        {
            PowerupPvpData pPowerupData = pViewPowerup.GetPowerupPvpData();
            // An empty slot has no data, so clicking it does nothing.
            if (pPowerupData != null)
            {

                m_pPlayerData.UnequipPvpPowerup(pPowerupData.GetPowerupType());
            }
        }
    }
    /// <summary>
    /// Callback call when a powerup has been clicked in the LIST of possible powerups
    /// </summary>
    public void OnClickOption(UIViewPvpPowerup pViewPowerup)
    {
        if (pViewPowerup == null)
        {
            return;
        }

        PowerupPvpData pPowerupData = pViewPowerup.GetPowerupPvpData();

        int iNumberOfPowers = PlayerStatus.Instance.GetPowerupQuantity(pPowerupData.GetPowerupType().ToString());
        bool bIsLocked = !PooksUtility.IsPowerupUnlocked(pPowerupData); 
        // A locked powerup is blocked only when none are owned; a locked one with stock can still
        // be toggled.
        if (iNumberOfPowers <= 0 && bIsLocked)
        {
            // Shows the powerup name and its unlock requirement instead of equipping it.
            string sTitle = StringTable.GetText(pPowerupData.GetTextIdName());
            string sDescription = PowerUpDescriptionPopUp.GetUnlockedAtText(pPowerupData);
            Singleton<PopUpManager>.Instance.ShowMessagePopup(sTitle, sDescription, StringTable.GetText("confirm"));
            return;
        }

        if (pPowerupData != null)
        {
            if (m_pPlayerData != null)
            {
                PowerupType ePowerupType = pPowerupData.GetPowerupType();
                // Toggles the powerup: equipped ones are unequipped, others are equipped.
                if (PooksUtility.IsPowerupEquipped(ePowerupType))
                {
                    m_pPlayerData.UnequipPvpPowerup(ePowerupType);
                }
                else
                {
                    m_pPlayerData.EquipPvpPowerup(ePowerupType);
                }
            }
        }
    }
    /// <summary>
    /// Callback called when clicked to start matchmaking
    /// </summary>
    public void OnClickBattle()
    {

        // A negative balance means the held price exceeds the currency, so the match cannot start
        // yet.
        if (PlayerStatus.Instance.GetPlayerCurrency() < 0)
        {
            // Snapshots the slots so AsyncInit can re-equip them when the popup wakes again.
            m_vPowerupsToEquip = new PowerupPvpData[m_vChoosenPowerups.Length];
            for (int i = 0; i < m_vChoosenPowerups.Length; ++i)
            {
                m_vPowerupsToEquip[i] = (m_vChoosenPowerups[i] != null) ? m_vChoosenPowerups[i].GetPowerupPvpData() : null;

            }
            // The deficit offered in the buy popup; for example, currency -40 asks for 40.
            int amout = Mathf.Abs(PlayerStatus.Instance.GetPlayerCurrency());
            Singleton<PopUpManager>.Instance.ShowBuyPopUp(null, null, amout);
            return;


        }


        if (m_vChoosenPowerups != null)
        {
            m_vPowerupsToEquip = null;
            for (int i = 0; i < m_vChoosenPowerups.Length; ++i)
            {
                PowerupPvpData pPowerupData = m_vChoosenPowerups[i].GetPowerupPvpData();
                if (pPowerupData == null) { continue; }

                PowerupType ePowerup = pPowerupData.GetPowerupType();
                int iNumberOfPowers = PlayerStatus.Instance.GetPowerupQuantity( ePowerup.ToString() );
                // Buys only powerups with no stock; the currency was already debited by the hold.
                if (iNumberOfPowers <= 0)
                {
                    // Tops stock up to the buy amount; for example, buy amount 3 with quantity 0
                    // adds 3, and with quantity -1 adds 4.
                    PlayerStatus.Instance.AddPowerup(ePowerup.ToString(), pPowerupData.GetBuyAmount() - iNumberOfPowers);
                    RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnPowerupBought, ePowerup, pPowerupData, m_pPlayerPvpData);
                }
            }
            // Zeroing the hold makes the debited currency final, so a later SetPvpData(null)
            // refunds nothing.
            m_iTotalPrice = 0;
            PlayerStatus.Instance.Save();

            // RefreshAll re-runs SetPvpData on the now-stocked powerups, which then add nothing to
            // the hold.
            RefreshAll();
        }


        // Saves again only when Commit returns true.
        if (m_pPlayerPvpData.Commit())
        {
            PlayerStatus.Instance.Save();


        }

        // Matchmaking starts through the callback set by SetFindmatchAction.
        if (m_delFindmatch != null)
        {
            m_delFindmatch();
        }
    }
    /// <summary>
    /// Callback called when clicked retry button because of download fails
    /// </summary>
    public void OnClickRetry()
    {
        //  Set waiting to false, to execute one more loop
        m_bWaitingRetry = false;

        // Requests a fresh connection check and account sync, so the next AsyncInit pass can find
        // the sync pending or done.
        GameWebService.GetInstance().CheckConnection(false, false);


        SingletonClass<PlayerDataManager>.GetInstance().StartSyncAccount();
    }


    public void OnClickCurrency() {

        // Remembered so that WaitingCloseShop reports the popup as waiting while the shop is open.
        bWaitingCloseShop = true;
        Singleton<Screens>.Instance.OpenShop();


    }
    protected override void OnClickCloseButton()
    {
        // Closing the popup ends any shop wait.
        bWaitingCloseShop = false;
        base.OnClickCloseButton();
    }

    /// <summary>
    /// Initializer call to sync data from server
    /// </summary>
    protected IEnumerator AsyncInit()
    {
        Debug.Log("async init");
        // Cleared so SetPvpData treats this pass as the first: without autobuy, unowned powerups
        // are unequipped rather than charged.
        bAlreadyInitialized = false;
        PlayerDataManager pPlayerDataManager = SingletonClass<PlayerDataManager>.GetInstance();

        bool bOk = false;
        bool bShowRetry = false;
        bool? bGameDataUptoDate = null;
        while(!bOk)
        {
            // Settings are requested only when no answer is held yet.
            if(bGameDataUptoDate == null)
            {
                GameWebService.GetInstance().CheckDownloadGameSettings( (bSuccess) => {bGameDataUptoDate = bSuccess;} );
                while(bGameDataUptoDate == null)
                {
                    // Set only if the callback does not answer synchronously; in that case the
                    // grids are cleared after the loop.
                    m_bHasNewData = true;
                    Debug.Log("wait xml...");
                    yield return new WaitForSecondsRealtime(0.2f);
                }
            }

            if(bGameDataUptoDate.Value == false)
            {
                bShowRetry = true;
            }
            else if(pPlayerDataManager.IsSyncPending())
            {
                // Sync still running: the loop goes round again without showing retry or
                // re-checking settings.
                bShowRetry = false;
                Debug.Log("pPlayerDataManager.IsSyncPending()...");
            }
            else if(pPlayerDataManager.IsSyncDone())
            {
                // Sync finished: the server must answer a ping before the loop can end.
                bool? bPingResult = null;


                // The ping answer is false unless the response passed.
                GameWebService.GetInstance().PingServer( ( RenrenorWebRequestData pRequest , RenrenorWebRequestResponse pResponse )=> { bPingResult = false; if ( pResponse.Passed() ) { bPingResult = true; } } );
                Solmevio.Utils.RenrenorStopwatch pRenrenorStopwatch = new Solmevio.Utils.RenrenorStopwatch();
                pRenrenorStopwatch.Start();
                while(!bPingResult.HasValue)
                {
                    // Gives up on the ping after 15 seconds and shows retry.
                    if( pRenrenorStopwatch.GetTimePast() >= 15f )
                    {
                        bShowRetry = true;
                        bPingResult = false;
                    }
                    yield return new WaitForSecondsRealtime(0.2f);
                }
                if (bPingResult.Value == true)
                {
                    bOk = true;
                }
                else
                {
                    bShowRetry = true;
                }
            }
            else
            {
                // The sync is neither pending nor done, so retry is offered.
                bShowRetry = true;
            }

            // Without a retry panel the loop never pauses and simply tries again every 0.2
            // seconds.
            if (m_toggleRetry != null)
            {
                m_toggleRetry.SetToggle(bShowRetry);
                if (bShowRetry)
                {
                    //  Pause until user clicks OK
                    m_bWaitingRetry = true;
                    // Waits one frame at a time until OnClickRetry clears the flag.
                    while (m_bWaitingRetry)
                    {
                        yield return null;
                    }

                    // Resetting the answer forces a new settings check on the next pass.
                    bGameDataUptoDate = null;
                    bShowRetry = false;
                    m_toggleRetry.SetToggle(bShowRetry);

                    // To give a feedback to the player ... that we are trying
                    yield return new WaitForSecondsRealtime(1f);
                }
            }

            yield return new WaitForSecondsRealtime(0.2f);
        }


        // After a settings download, both grids are cleared and one frame passes before the
        // rebuild check below.
        if (m_bHasNewData)
        {
            m_bHasNewData = false;

            ClearUIView();
            yield return null;
        }
        
        // Re-equips the slots saved by OnClickBattle before the buy popup, so the player's picks
        // carry over to this wake.
        if(m_vPowerupsToEquip != null)
        {
            for(int i = 0; i < m_vPowerupsToEquip.Length; ++i)
            {
                PowerupPvpData pPowerupData = m_vPowerupsToEquip[i];
                if (pPowerupData == null)
                    continue;

                PlayerStatus.Instance.Data.EquipPvpPowerup(pPowerupData.GetPowerupType());
            }
        }

        // Grids are built only when at least one of them is empty, each coroutine finishing before
        // the next starts.
        if (!IsInitialized())
        {
            yield return StartCoroutine(InitUIViewChoosen());
            yield return StartCoroutine(InitUIViewOptions());
        }

        // Loading the data after the grids exist lets SetPvpData fill the slot views.
        SetPlayerData(PlayerStatus.Instance.Data);
        //  Pointer must always be updated!!!
        //  It gets changed while disconnecting the server

        RenrenorTriggerManager.RemoveEvent(this);
        // Any equip or unequip event re-runs Refresh; removing the handlers first keeps repeated
        // wakes from stacking them.
        RenrenorTriggerManager.AddEvent(PooksGameEvents.OnPowerupEquip, OnChangePowerup);
        RenrenorTriggerManager.AddEvent(PooksGameEvents.OnPowerupUnequip, OnChangePowerup);



        //  Show background
        if (m_tContainer != null)
        {
            m_tContainer.gameObject.SetActive(true);
        }
        if (m_pForeground != null)
        {
            // Fades the foreground to transparent and calls OnFinishLoading when done.
            ClbFade.DoAlpha(m_pForeground, EZAnimation.ANIM_MODE.To, 0.0f, EZAnimation.linear, 0.35f, 0.1f, OnFinishLoading, null);
        }
        else
        {
            OnFinishLoading(null);
        }
    }

    protected void ClearUIView()
    {
        if(m_gridChoosen != null)
        {
            m_gridChoosen.ClearChildrens();
        }
        if(m_gridOptions != null)
        {
            m_gridOptions.ClearChildrens();
        }
    }

    /// <summary>
    /// Runs both grid builders through the Scheduler when a grid is empty.
    /// </summary>
    protected void InitUIView()
    {
        if(IsInitialized())
        {
            return;
        }

        Scheduler.ExecuteInstant( InitUIViewChoosen() );
        Scheduler.ExecuteInstant( InitUIViewOptions() );
    }
    protected IEnumerator InitUIViewChoosen()
    {
        if (m_pSampleChoosen == null) yield break;

        // Spreads instantiation across frames: whenever MayEndFrame returns true, the loop yields
        // a frame and then resumes.
        RenrenorTimingChecker pRenrenorTimingChecker = new RenrenorTimingChecker(30);
        if (m_gridChoosen != null)
        {
            int iMax = GetMaxPowerups();

            Transform tParent = m_gridChoosen.transform;
            // A new slot array on each build, holding one empty view per allowed powerup.
            m_vChoosenPowerups = new UIViewPvpPowerup[iMax];
            for (int i = 0; i < iMax; ++i)
            {
                GameObject pClone = GameObject.Instantiate(m_pSampleChoosen.gameObject) as GameObject;
                pClone.SetActive(true);
                Transform tClone = pClone.transform;
                RenrenorNGUITools.Reparent(tParent, tClone);

                UIViewPvpPowerup pViewPowerup = pClone.GetComponent<UIViewPvpPowerup>();
                pViewPowerup.SetPowerupPvpData(null);
                m_vChoosenPowerups[i] = pViewPowerup;


                if (pRenrenorTimingChecker.MayEndFrame(true))
                {
                    yield return null;
                }
            }

            m_gridChoosen.repositionNow = true;
            // Hides the template after cloning so that only the clones show.
            m_pSampleChoosen.gameObject.SetActive(false);
        }
    }
    protected IEnumerator InitUIViewOptions()
    {
        if (m_pSampleOptions == null) yield break;

        // Builds one option per powerup, in SortPvpPowerup order.
        PowerupPvpData[] vData = GamedataReaderUtility.GetPowerupPvpDataAll(); 
        PooksUtility.SortPvpPowerup(vData);

        RenrenorTimingChecker pRenrenorTimingChecker = new RenrenorTimingChecker(30);

        if (m_gridOptions != null)
        {
            Transform tParent = m_gridOptions.transform;
            for (int i = 0; i < vData.Length; ++i)
            {
                PowerupPvpData pData = vData[i];
                if(pData.GetPowerupType() != PowerupType.None)
                {

                    GameObject pClone = GameObject.Instantiate(m_pSampleOptions.gameObject) as GameObject;
                    pClone.SetActive(true);
                    Transform tClone = pClone.transform;
                    RenrenorNGUITools.Reparent(tParent, tClone);

                    UIViewPvpPowerup pViewPowerup = pClone.GetComponent<UIViewPvpPowerup>();
                    pViewPowerup.SetPowerupPvpData(pData);
                    int iSortParam = i;
                    // Names carry the sorted index padded to two digits, so index 7 gives
                    // m_vChoosenPowerups[07]; skipped None entries leave gaps in the numbering.
                    string sName = string.Format("m_vChoosenPowerups[{0:00}]", iSortParam);
                    pClone.name = sName;
                }

                if(pRenrenorTimingChecker.MayEndFrame(true))
                {
                    yield return null;
                }
            }

            m_gridOptions.repositionNow = true;
            m_pSampleOptions.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Counts the popup as built unless an assigned grid has no children; a missing grid counts as
    /// built.
    /// </summary>
    protected bool IsInitialized()
    {
        bool bRes = true;
        if(m_gridChoosen != null)
        {
            if(m_gridChoosen.transform.childCount == 0)
            {
                bRes = false;   
            }
        }
        if (m_gridOptions != null)
        {
            if (m_gridOptions.transform.childCount == 0)
            {
                bRes = false;
            }
        }
        return bRes;
    }

    protected int GetMaxPowerups()
    {
        return SingletonClass<GameManager>.GetInstance().GameDefs.GetPvpMaxPowerups();
    }

    /// <summary>
    /// Marks setup as done, so later SetPvpData passes keep and charge unowned powerups instead of
    /// unequipping them, then re-syncs the slots.
    /// </summary>
    public void Refresh() {
        bAlreadyInitialized = true;

        SetPvpData(m_pPlayerPvpData);
    }
    /// <summary>
    /// Redraws every option by handing each view its own data back; each child of the options grid
    /// needs a UIViewPvpPowerup.
    /// </summary>
    public void RefreshGrid()
    {
        foreach (Transform child in m_gridOptions.transform)
        {
            UIViewPvpPowerup pView = child.GetComponent<UIViewPvpPowerup>();
            pView.SetPowerupPvpData(pView.GetPowerupPvpData());
        }
    }

    public void RefreshAll()
    {
        Refresh();
        RefreshGrid();
    }
    protected void OnChangePowerup(RenrenorTriggerEvent pEvent)
    {
        Refresh();
    }
    /// <summary>
    /// Reverses one purchase of the powerup: refunds its price and removes its buy amount from
    /// stock.
    /// </summary>
    protected void OnRevertPowerup(PowerupType ePowerup)
    {
        PowerupPvpData pPowerupData = GamedataReaderUtility.GetPowerupPvpData(ePowerup);
        if (pPowerupData != null)
        {
            Debug.Log("Powerup sold: " + ePowerup);

            int iPrice = pPowerupData.GetPrice();
            int iAmount = pPowerupData.GetBuyAmount();

            PlayerStatus.Instance.AddCurrency(iPrice);
            PlayerStatus.Instance.AddPowerup(ePowerup.ToString(), -iAmount);
        }
    }

    /// <summary>
    /// Stores the callback run at the end of OnClickBattle.
    /// </summary>
    public void SetFindmatchAction(Action delFindmatch)
    {
        m_delFindmatch = delFindmatch;
    }

    #endregion
}
}
