/*
 * Shows the end-of-match summary: fills the winner and loser player views, switches a toggle on
 * when the local player won, and clears both views when the popup sleeps.
 */
using UnityEngine;
using Solmevio.NGUI;
using Solmevio.Trigger;
using Pooks.Networking;

namespace Pooks
{
public class UISummaryPopup : GameBasePopup
{
    [Header("UISummaryPopup")]
    [Tooltip("What to show when player is the winner")]
    [SerializeField]
    protected UIRenrenorToggledObjects m_togglePlayerIsWinner;
    [SerializeField]
    protected UIChatPlayer   m_pPlayerWinner;
    [SerializeField]
    protected UIChatPlayer   m_pPlayerLoser;

    /// <summary>
    /// Enables input for GameLost and GameWon before the base wake runs.
    /// </summary>
    protected override void OnWake()
    {
        Singleton<Screens>.Instance.EnableInput(true, "GameLost");
        Singleton<Screens>.Instance.EnableInput(true, "GameWon");

        base.OnWake();
    }

    protected override void AfterWake()
    {
        base.AfterWake();
    }

    protected override void OnClose()
    {
        base.OnClose();
    }
    protected override void OnSleep()
    {
        base.OnSleep();

        // Clears both player views so that the next showing starts empty.
        if (m_pPlayerWinner != null)
        {
            m_pPlayerWinner.ClearFields();
        }
        if (m_pPlayerLoser != null)
        {
            m_pPlayerLoser.ClearFields();
        }
    }

    /// <summary>
    /// The winner toggle turns on only when the winner view exists and PooksUtility.IsPlayer
    /// accepts pWinner; otherwise it is set off.
    /// </summary>
    public void SetPlayerData(PlayerData pWinner, PlayerData pLoser)
    {
        bool isWinner = false;
        if (m_pPlayerWinner != null)
        {
            m_pPlayerWinner.SetPlayerData(pWinner);

            if(PooksUtility.IsPlayer(pWinner))
            {
                isWinner = true;
            }
        }

        if(m_pPlayerLoser != null)
        {
            m_pPlayerLoser.SetPlayerData(pLoser);
        }

        if(m_togglePlayerIsWinner != null)
        {
            m_togglePlayerIsWinner.SetToggle(isWinner);
        }
    }

    //  CALLBACK : UI button that closes
    public void OnClickConfirm()
    {
        Close();
    }
}
}
