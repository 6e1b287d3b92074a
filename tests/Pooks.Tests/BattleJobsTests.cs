using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Pooks;
using Pooks.Networking;
using PooksHost;
using Solmevio.Networking;
using Solmevio.Patterns;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

// G1/G2: the battle through the host (with the game server stand-in, which the find-match popup checks first): the
// battle button opens the find-match popup with the powerups to take along; one chosen with none in stock is paid for
// when the battle starts, and the battle creates a match that the lobby then lists; waiting for an opponent, the
// player cancels and leaves it.
public class BattleJobsTests : EngineTest
{
    private void StartGame()
    {
        int iPort = StartGameServer();
        Player.Fresh();
        StartGameWithServer(iPort);
        Until(() => SingletonClass<PlayerDataManager>.GetInstance().IsSyncDone());
    }

    [Fact]
    public void The_battle_takes_the_chosen_powerups_paying_for_those_not_in_stock_and_creates_a_listed_match()
    {
        StartGame();
        PlayerStatus pPlayer = PlayerStatus.Instance;
        pPlayer.SaveUnblockedBook(2);                   // battle opens with the book after Book_PvP's UnlockBook
        pPlayer.SetPowerup("UNDO", 0, 1);               // undo unlocked (its unlock stage), none in stock
        int iCrystals = pPlayer.GetPlayerCurrency();
        Commands.Run("tap OnlyOption");

        Commands.Run("tap BattleButton");
        UIViewPvpPowerup pUndo = null;
        Until(() => (pUndo = Array.Find(UnityEngine.Object.FindObjectsOfType<UIViewPvpPowerup>(),
            v => v.transform.parent.name == "Options" && v.GetPowerupPvpData().GetPowerupType() == PowerupType.UNDO)) != null);
        Assert.NotNull(pUndo);
        Commands.Run("tap " + pUndo.name);
        Assert.True(pPlayer.Data.GetPvpData().IsEquippedPowerup(PowerupType.UNDO));
        Assert.Equal(iCrystals - 300, pPlayer.GetPlayerCurrency());   // its price, held until the battle or the close

        // The match's network objects, which the scene keeps off (see host/Battle.cs), switched on for the battle.
        GameObject.Find("Pooks").transform.Find("Network").gameObject.SetActive(true);
        Commands.Run("tap UIFindMatch/Container/BattleButton");
        Commands.Run("wait 3");
        Assert.Equal(3, pPlayer.GetPowerupQuantity("UNDO"));         // the buy amount
        Assert.Equal(NETWORK_STATE.WaitingOpponent, GameNetworkController.GetInstance().GetNetworkState());
        Assert.True(NetworkServer.active);                           // hosting the new match

        RenrenorLobbyController.GetInstance().RequesMatchRooms(null);
        Commands.Run("wait 1");
        Assert.Single(RenrenorLobbyController.GetInstance().GetRoomList());

        // Waiting for an opponent, the overlay's cancel leaves the match.
        Commands.Run("tap Loading/Cancel");
        Commands.Run("wait 2");
        Assert.Equal(NETWORK_STATE.None, GameNetworkController.GetInstance().GetNetworkState());
        Assert.False(NetworkServer.active);
        AssertNoExceptions();
    }

    public override void Dispose()
    {
        if (NetworkManager.singleton != null && NetworkServer.active)
        {
            NetworkManager.singleton.StopHost();
        }
        Loading.CloseLoading("UINetwork", true);
        foreach (ChapterSelectionScreen pScreen in UnityEngine.Object.FindObjectsOfType<ChapterSelectionScreen>())
        {
            UnityEngine.Object.DestroyImmediate(pScreen);
        }
        base.Dispose();
        NewAccountCheck();
    }
}
