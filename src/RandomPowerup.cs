/*
 * Offers the player a random powerup in exchange for watching a rewarded ad. On enable it picks,
 * in shuffled order, a powerup type that the player status marks as available. It then sets the
 * status text according to whether a type was found and the ad system can show the "Reward" event.
 * WatchAd shows the rewarded ad, and only a finished ad leads GivePowerup to add the ad's reward
 * amount to that type's stored quantity, save, raise an inventory-changed event and show a popup.
 * After each grant attempt a fresh type is drawn for the next ad.
 */
using UnityEngine;
using System;
using Pooks;
using Solmevio.Localization;
using Solmevio.AdSystem;
using Solmevio.AdSystem.Config;

public class RandomPowerup : MonoBehaviour
{
    [SerializeField]
    private tk2dTextMesh m_pStatusText;
    [SerializeField]
    private GameObject[] m_lGameObjects;

    /// <summary>
    /// Null when no powerup type is available; each later step checks it before using it.
    /// </summary>
    private PowerupType? m_eRandomPowerupType;

    [SerializeField]
    private float m_fMinDistanceBetweenObjects = 150f;

    protected virtual void OnEnable()
    {
        m_eRandomPowerupType = GetPowerup();

        SetupShopAvailable();
    }

    private PowerupType? GetPowerup()
    {
        // All enum values are shuffled so that the first available type found varies between
        // calls. The result is null when none is available.
        PowerupType[] lPowerupTypes = (PowerupType[])Enum.GetValues(typeof(PowerupType));
        lPowerupTypes.Shuffle();
        foreach (PowerupType eType in lPowerupTypes)
        {
            string sType = eType.ToString();
            bool bAvailable = PlayerStatus.Instance.GetPowerupAvailable(sType);
            if (bAvailable)
            {
                return eType;
            }
        }
        return null;
    }

    private void SetupShopAvailable()
    {
        // The offer text appears only when a type was picked, the ad system exists and it reports
        // that the Reward event can be shown. Every other case shows the unavailable text.
        if (m_eRandomPowerupType != null && RenrenorAdSystemInvoker.Ads != null && RenrenorAdSystemInvoker.Ads.CanShowEvent("Reward"))
        {
            m_pStatusText.text = StringTable.GetText("WIN_POWERUP");
        }
        else
        {
            m_pStatusText.text = StringTable.GetText("POWERUP_UNAVAILABLE");
        }
    }

    private void WatchAd()
    {
        if (m_eRandomPowerupType != null)
        {
            if (RenrenorAdSystemInvoker.Ads != null)
            { 
                // The callback runs after the ad closes; only FINISHED grants anything, and the
                // amount comes from the ad's RewardInfo.
                RenrenorAdSystemInvoker.Ads.ShowRewardAd("Reward", (RenrenorAdSystem.AdResult eAdResult, RewardInfo pRewardInfo) =>
                {
                    if (eAdResult == RenrenorAdSystem.AdResult.FINISHED)
                    {
                        GivePowerup(pRewardInfo);
                    }
                    else if (eAdResult == RenrenorAdSystem.AdResult.ABORTED)
                    {
                        // ABORTED gets its own message; every other unfinished result is reported
                        // as the ad being unavailable.
                        Singleton<PopUpManager>.Instance.ShowMessagePopup(StringTable.GetText("PURCHASE_FAILED_TITLE"), StringTable.GetText("REWARD_AD_ABORTED"), StringTable.GetText("confirm"));
                    }
                    else
                    {
                        Singleton<PopUpManager>.Instance.ShowMessagePopup(StringTable.GetText("PURCHASE_FAILED_TITLE"), StringTable.GetText("REWARD_AD_UNAVAILABLE"), StringTable.GetText("confirm"));
                    }
                });
            }
            else
            {
                Debug.Log("Invoker was not initialized");

                Singleton<PopUpManager>.Instance.ShowMessagePopup(StringTable.GetText("PURCHASE_FAILED_TITLE"), StringTable.GetText("REWARD_AD_UNAVAILABLE"), StringTable.GetText("confirm"));
            }
        }
        else
        {
            Debug.Log("Powerup is null");

            Singleton<PopUpManager>.Instance.ShowMessagePopup(StringTable.GetText("PURCHASE_FAILED_TITLE"), StringTable.GetText("POWERUP_UNAVAILABLE"), StringTable.GetText("confirm"));
        }
    }

    private void GivePowerup(RewardInfo pRewardInfo)
    {
        // Starts true, so any path that does not complete the grant ends with the error popup.
        // This covers a null type, null reward info and a failed quantity check.
        bool bShowError = true;
        if (m_eRandomPowerupType != null && pRewardInfo != null)
        {
            PowerupType ePowerupType = m_eRandomPowerupType.Value;

            if (TryAddPowerup(ePowerupType.ToString(), pRewardInfo.Value))
            {
                PlayerStatus.Instance.Save();

                // The quantity is read again after saving, so the inventory event carries the
                // stored total rather than the amount added.
                int iQuantity = PlayerStatus.Instance.GetPowerupQuantity(ePowerupType.ToString());

                PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnInventoryChanged, ePowerupType, iQuantity);

                string sMessage = string.Empty;

                // Example: a reward value of 3 uses the plural text with <quantity> replaced by 3.
                // A value of 1 or less uses the singular text, which has no quantity.
                if (pRewardInfo.Value > 1)
                {
                    sMessage = StringTable.GetText("POWERUP_WON_PLURAL");
                    sMessage = sMessage.Replace("<powerup_name>", ePowerupType.GetName());
                    sMessage = sMessage.Replace("<quantity>", pRewardInfo.Value.ToString());
                }
                else
                {
                    sMessage = StringTable.GetText("POWERUP_WON_SINGULAR");
                    sMessage = sMessage.Replace("<powerup_name>", ePowerupType.GetName());
                }
                Singleton<PopUpManager>.Instance.ShowMessagePopup(StringTable.GetText("PURCHASE_SUCCESSFUL_TITLE"), sMessage, StringTable.GetText("confirm"));

                bShowError = false;
            }
        }
        // Runs whether or not the grant succeeded. It switches the text to unavailable once the ad
        // system can no longer show the Reward event.
        if (RenrenorAdSystemInvoker.Ads == null || !RenrenorAdSystemInvoker.Ads.CanShowEvent("Reward"))
        {
            m_pStatusText.text = StringTable.GetText("POWERUP_UNAVAILABLE");
        }

        // A new type is drawn for the next ad, so it may differ from the one just granted or be
        // null.
        m_eRandomPowerupType = GetPowerup();

        if (bShowError)
        {
            Singleton<PopUpManager>.Instance.ShowMessagePopup(StringTable.GetText("PURCHASE_FAILED_TITLE"), StringTable.GetText("POWERUP_ERROR"), StringTable.GetText("confirm"));
        }
    }

    private bool TryAddPowerup(string sPowerupType, int iToAdd)
    {
        int iQuantity = PlayerStatus.Instance.GetPowerupQuantity(sPowerupType);
        // Example: a stored quantity of 2 plus a reward of 3 writes 5. The level is read and
        // written back unchanged.
        int iNewQuantity = iQuantity + iToAdd;

        int iLevel = PlayerStatus.Instance.GetPowerupLevel(sPowerupType);

        PlayerStatus.Instance.SetPowerup(sPowerupType, iNewQuantity, iLevel);

        // Success means the quantity read back equals the one written, 5 in the example above.
        return PlayerStatus.Instance.GetPowerupQuantity(sPowerupType) == iNewQuantity;
    }
}
