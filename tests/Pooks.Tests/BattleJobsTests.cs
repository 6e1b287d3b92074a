using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Gartetec.Networking;
using Pooks;
using Pooks.Networking;
using PooksHost;
using Solmevio.Networking;
using Solmevio.NGUI;
using Solmevio.Patterns;
using Solmevio.Trigger;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

// The battle through the host (with the game server stand-in, which the find-match popup checks first): the
// battle button opens the find-match popup with the powerups to take along; one chosen with none in stock is paid for
// when the battle starts, and the battle creates a match that the lobby then lists; waiting for an opponent, the
// player cancels and leaves it, and closing the popup leaves the battle; it is locked until book 1 is finished, and
// offline the popup offers a retry that finds the server once it answers. A battle against a second game on
// this machine.
public class BattleJobsTests : EngineTest
{
    public BattleJobsTests()
    {
        EngineHost.MatchmakerFolder = Path.Combine(DataFolder, "matches");
    }

    /// <summary>
    /// The game with the game server stand-in, which also answers as the lobby's web service; its port.
    /// </summary>
    private int StartGame()
    {
        int iPort = StartGameServer();
        Player.Fresh();
        Scenes.LobbyUrl = "http://127.0.0.1:" + iPort + "/lobby/";
        StartGameWithServer(iPort);
        Until(() => SingletonClass<PlayerDataManager>.GetInstance().IsSyncDone());
        return iPort;
    }

    [Fact]
    public void The_battle_takes_the_chosen_powerups_paying_for_those_not_in_stock_and_creates_a_listed_match()
    {
        StartGame();
        PlayerStatus pPlayer = PlayerStatus.Instance;
        pPlayer.SaveUnblockedBook(2);                   // battle opens with the book after Book_PvP's UnlockBook
        pPlayer.SetPowerup("UNDO", 0, 11);              // undo unlocked (its unlock stage), none in stock
        int iCrystals = pPlayer.GetPlayerCurrency();
        Commands.Run("tap OnlyOption");
        // The scene holds the battle's network objects; outside a battle plays are no network matches.
        Assert.Equal(NETWORK_STATE.Disabled, GameNetworkController.GetInstance().GetNetworkState());

        Commands.Run("tap BattleButton");
        UIViewPvpPowerup pUndo = Option(PowerupType.UNDO);
        Assert.NotNull(pUndo);
        foreach (PowerupType e in new[] { PowerupType.HiddenBlockingPower, PowerupType.Unblock, PowerupType.SuperUnblock, PowerupType.SpawnPotion,
            PowerupType.LevelUp, PowerupType.FixedPotion, PowerupType.DarkPotion, PowerupType.RainingPotion, PowerupType.SilencePower })
        {
            Assert.NotNull(Option(e));                                      // every battle powerup is offered to take along
        }
        Commands.Run("tap " + pUndo.name);
        Assert.True(pPlayer.Data.GetPvpData().IsEquippedPowerup(PowerupType.UNDO));
        Assert.Equal(iCrystals - 300, pPlayer.GetPlayerCurrency());   // its price, held until the battle or the close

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

        // Closing the find-match popup leaves the battle: plays are no network matches any more.
        Play("tap UIFindMatch/CloseButton", "wait 1");
        Assert.False(PooksUtility.IsNetworkMode());
        AssertNoExceptions();
    }

    [Fact]
    public void The_battle_opens_after_book_one_and_offline_its_popup_retries_until_the_server_answers()
    {
        int iPort = FreePort();
        PlayerStatus pPlayer = Player.Fresh();
        StartGameWithServer(iPort);                     // nothing answers there yet
        Assert.Contains("Battle mode opens after book 1.", Play("tap OnlyOption", "tap BattleButton", "show"));

        pPlayer.SaveUnblockedBook(2);
        string sShown = Play("tap OnlyOption", "tap BattleButton", "wait 3", "show");
        Assert.Contains("UIFindMatch/Retry/RetryButton", sShown);
        Assert.DoesNotContain("UIFindMatch/Container/BattleButton", sShown);
        Assert.True(LoadingShown());

        // The first retry connects (the account's sync asks for a connected service), the second syncs and loads.
        StartGameServerOn(iPort);
        Play("tap RetryButton", "wait 5", "tap RetryButton");
        Assert.NotNull(Option(PowerupType.UNDO));
        sShown = Play("wait 1", "show");
        Assert.Contains("UIFindMatch/Container/BattleButton", sShown);
        Assert.DoesNotContain("RetryButton", sShown);
        Assert.False(LoadingShown());
        AssertNoExceptions();
    }

    // The find-match popup's loading part is shown.
    private static bool LoadingShown()
    {
        return UnityEngine.Object.FindObjectOfType<UIFindMatch>().transform.Find("Loading").gameObject.activeSelf;
    }

    /// <summary>
    /// The find-match popup's option of the powerup, once the popup has listed it (null if it never does).
    /// </summary>
    private static UIViewPvpPowerup Option(PowerupType ePowerup)
    {
        UIViewPvpPowerup pOption = null;
        Until(() => (pOption = Array.Find(UnityEngine.Object.FindObjectsOfType<UIViewPvpPowerup>(),
            v => v.transform.parent.name == "Options" && v.GetPowerupPvpData().GetPowerupType() == ePowerup)) != null);
        return pOption;
    }

    /// <summary>
    /// This game waits in a battle (with the powerups vMine taken along) that a second game on this machine joins (or,
    /// bSecondHosts, joins the battle the second game waits in): the host as its own process, with a copy of this
    /// player's data, taking vSecond along and typing the given commands once it has chosen the battle.
    /// </summary>
    private void StartBattleWithASecondGame(bool bSecondHosts, PowerupType[] vMine, PowerupType[] vSecond, params string[] vSecondCommands)
    {
        int iPort = StartGame();
        PlayerStatus pPlayer = PlayerStatus.Instance;
        pPlayer.SaveUnblockedBook(2);
        foreach (PowerupType e in vMine.Union(vSecond))
        {
            pPlayer.SetPowerup(e.ToString(), 3, GamedataReaderUtility.GetPowerupPvpData(e).GetUnlockStage());  // unlocked, in stock
        }
        Play("tap OnlyOption", "tap BattleButton");
        Play(vMine.Select(e => "tap " + Option(e).name).ToArray());
        // The copy takes off this player's powerups that it leaves and takes its own.
        string[] vSecondLoadout = vMine.Except(vSecond).Concat(vSecond.Except(vMine)).Select(e => "tap " + Option(e).name).ToArray();
        if (!bSecondHosts)
        {
            Play("tap UIFindMatch/Container/BattleButton", "wait 3");
            Assert.Equal(NETWORK_STATE.WaitingOpponent, GameNetworkController.GetInstance().GetNetworkState());
        }
        // A moment in the background sends the save to the server, which the copy's account check then gives back.
        EngineHost.SetPaused(true);
        EngineHost.SetPaused(false);
        EngineHost.RunSeconds(1f, Frame);
        string sSecond = Directory.CreateDirectory(Path.Combine(DataFolder, "second")).FullName;
        foreach (string sFile in Directory.GetFiles(DataFolder))
        {
            File.Copy(sFile, Path.Combine(sSecond, Path.GetFileName(sFile)));
        }

        ProcessStartInfo pStart = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
        pStart.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "PooksHost.dll"));
        pStart.ArgumentList.Add(sSecond);
        pStart.WorkingDirectory = RepoRoot();
        pStart.Environment["POOKS_SERVER"] = "http://127.0.0.1:" + iPort + "/serverlist/";
        pStart.Environment["POOKS_MATCHES"] = EngineHost.MatchmakerFolder;
        pStart.Environment["POOKS_LOBBY"] = Scenes.LobbyUrl;
        m_pSecondGame = Process.Start(pStart);
        m_pSecondGame.OutputDataReceived += (o, e) => { lock (m_pSecondSays) m_pSecondSays.AppendLine(e.Data); };
        m_pSecondGame.BeginOutputReadLine();
        foreach (string sCommand in new[] { "wait 3", "tap BattleButton", "wait 3" }.Concat(vSecondLoadout).Concat(new[] { "tap UIFindMatch/Container/BattleButton" }))
        {
            m_pSecondGame.StandardInput.WriteLine(sCommand);
        }
        foreach (string sCommand in vSecondCommands)
        {
            m_pSecondGame.StandardInput.WriteLine(sCommand);
        }
        m_pSecondGame.StandardInput.Flush();
        if (bSecondHosts)
        {
            for (int i = 0; i < 600 && !(Directory.Exists(EngineHost.MatchmakerFolder) && Directory.GetFiles(EngineHost.MatchmakerFolder, "*.match").Length > 0); i++)
            {
                Thread.Sleep(100);
            }
            Play("tap UIFindMatch/Container/BattleButton");
        }
        Assert.True(EngineHost.RunUntil(() => GameNetworkController.GetInstance().GetNetworkState() == NETWORK_STATE.Connected, 30 * 60, Frame), "no opponent joined; the second game said:\n" + m_pSecondSays);
    }

    /// <summary>
    /// The second game joins the match this game waits in: both players are spawned here, the other's profile comes in
    /// by its command, its board by a command and a client call, its quick message and its freeze (on this board) by
    /// commands that the server sends on as client calls, and finishing first goes to the other game as a client call
    /// that answers by a command; then the win, the summary of both players, the win's crystals and the find-match popup
    /// again.
    /// </summary>
    [Fact]
    public void A_second_game_joins_the_waiting_match_chats_uses_a_powerup_and_finishing_first_wins_it_with_the_summary()
    {
        PowerupType? eOpponentPowerup = null;
        RenrenorTriggerEvent pPowerupUsed = RenrenorTriggerManager.AddEvent(PooksGameEvents.OnGamePowerupUsed, e =>
        {
            if (e.GetParam<bool>(1) && eOpponentPowerup == null) eOpponentPowerup = e.GetParam<PowerupType>(0);
        });
        StartBattleWithASecondGame(false, new[] { PowerupType.FreezePotion, PowerupType.HiddenBlockingPower }, new[] { PowerupType.FreezePotion, PowerupType.RainingPotion },
            "wait 12", "tap ChatButton", "tap ChatOptions/ChatOption(Clone)", "swipe left", "swipe right", "swipe up", "swipe down",
            "swipe left", "swipe right", "swipe up", "swipe down", "wait 4", "tap FreezePotion", "wait 2", "tap RainingPotion");
        PlayerStatus pPlayer = PlayerStatus.Instance;
        Assert.Equal(2, ClientScene.objects.Count);
        UIRenrenorLabel pCountdown = GameObject.Find("Screens/GameScreen/Countdown").transform.Find("Text").GetComponent<UIRenrenorLabel>();
        Assert.True(EngineHost.RunUntil(() => pCountdown.text == "Go!", 30 * 10, Frame), "no countdown");
        GameNetworkPlayer pOpponent = null;
        Assert.True(EngineHost.RunUntil(() => (pOpponent = GameNetworkPlayer.GetEnemyPlayer()) != null && pOpponent.GetPlayerData().GetId() != "0", 30 * 10, Frame), "the opponent's profile did not come");
        Assert.Equal(pPlayer.Data.GetId(), pOpponent.GetPlayerData().GetId());    // the copy's player

        // The other game's board, in small on this one's gameplay screen.
        Transform pMiniBoard = GameObject.Find("Screens/GameScreen/MiniBoard").transform;
        Assert.True(EngineHost.RunUntil(() => pMiniBoard.GetComponentsInChildren<PotionTile>().Length > 0, 30 * 10, Frame), "no opponent's board");

        // The other game's first quick message, in the opponent's bubble.
        UIRenrenorLabel pBubble = GameObject.Find("Screens/GameScreen/Hud/EnemyChat").transform.Find("Bubble/Text").GetComponent<UIRenrenorLabel>();
        Assert.True(EngineHost.RunUntil(() => pBubble.text == "Hello!", 30 * 20, Frame), "no chat; the second game said:\n" + m_pSecondSays);

        // The other game's freeze, cast from its board, is told here as the opponent's, and freezes a potion of this
        // board a turn later.
        Assert.True(EngineHost.RunUntil(() => eOpponentPowerup != null, 30 * 20, Frame), "no powerup; the second game said:\n" + m_pSecondSays);
        pPowerupUsed.Cancel();
        Assert.Equal(PowerupType.FreezePotion, eOpponentPowerup);
        // Its rain acts on its own board (its active powerup shown with the small board here), not on this one.
        Assert.True(EngineHost.RunUntil(() => GameNetworkPlayer.GetLocalPlayer().GetEnemyActivePowerup()?.m_ePowerupType == PowerupType.RainingPotion, 30 * 10, Frame), "no rain");
        Assert.False(GameBoard.Instance.m_bRainingPotionPowerupEnabled);
        GameObject pUpcoming = GameObject.Find("Screens/GameScreen/UpcomingPowerup").transform.Find("Next").gameObject;
        Assert.True(EngineHost.RunUntil(() => pUpcoming.activeSelf, 30 * 2, Frame), "the attack is not shown coming");
        Func<int> iFrozen = () => Array.FindAll(GameBoard.Instance.GetNonNullTiles(), d => d.GetNewStatus() == PotionTile.Status.FROZEN).Length;
        string[] vSwipes = { "left", "up", "right", "down" };
        for (int i = 0; i < 12 && iFrozen() == 0; i++)
        {
            Play("swipe " + vSwipes[i % 4]);                                // a turn is a move that moves a potion
        }
        Assert.True(iFrozen() > 0, "no frozen potion");

        // This player's freeze lands on the other board only (shown here in small); this one's shield blocks the other
        // game's second freeze.
        int iFrozenHere = iFrozen();
        Usable("FreezePotion");
        Play("tap FreezePotion", "wait 1");
        Assert.Equal(iFrozenHere, iFrozen());
        // It lands at the other board's turns, typed into the other game here (each with a moment to send its board);
        // then the other game's second freeze.
        Func<bool> bReached = () => pMiniBoard.GetComponentsInChildren<UIViewMiniPotionStatus>().Length > 0;
        for (int i = 0; i < 12 && !bReached(); i++)
        {
            m_pSecondGame.StandardInput.WriteLine("swipe " + vSwipes[i % 4] + "\nwait 2");
            EngineHost.RunUntil(bReached, 30 * 5, Frame);
        }
        Assert.True(bReached(), "the freeze did not reach the other board; the second game said:\n" + m_pSecondSays);
        m_pSecondGame.StandardInput.WriteLine("wait 15\ntap FreezePotion");         // its cooldown over
        Assert.True(EngineHost.RunUntil(() => pUpcoming.activeSelf, 30 * 60, Frame), "no second attack");
        bool bBlocked = false;
        RenrenorTriggerEvent pBlocked = RenrenorTriggerManager.AddEvent(PooksGameEvents.OnPowerupBlocked, e => bBlocked = true);
        Usable("HiddenBlockingPower");
        Play("tap HiddenBlockingPower", "wait 1");
        Assert.True(PowerupsManager.Instance.bBlockingPowerupEnabled);
        for (int i = 0; i < 12 && !bBlocked; i++)
        {
            Play("swipe " + vSwipes[i % 4]);
        }
        pBlocked.Cancel();
        Assert.True(bBlocked, "the attack was not blocked");
        Assert.True(iFrozen() <= iFrozenHere, "the blocked freeze froze a potion");   // the first one may thaw meanwhile

        Assert.True(EngineHost.RunUntil(() => pOpponent.GetScore() > 0, 30 * 5, Frame), "no opponent's score");   // from its moves

        // Finishing first: the other game confirms it, and the first to finish wins.
        m_pSecondGame.StandardInput.WriteLine("wait 20");
        RenrenorTriggerManager.TriggerEvent(PooksGameEvents.ObjectiveComplete);
        UISummaryPopup pSummary = null;
        Assert.True(EngineHost.RunUntil(() => (pSummary = UIPopupManager.GetPopup<UISummaryPopup>(false)).IsOpen(), 30 * 20, Frame), "no summary");
        Assert.True(pSummary.transform.Find("Container/YouWon").gameObject.activeSelf);

        // Closing it, the win's crystals are given; then the battle is left for the find-match popup.
        int iCrystals = pPlayer.GetPlayerCurrency();
        string sShown = Play("tap UISummaryPopup/Container/ConfirmButton", "wait 2", "show");
        Assert.Contains("GiftsReceivedPopup/Container/Title: 20 Crystals", sShown);
        Play("tap GiftsReceivedPopup/Container/NextButton", "wait 3");
        Assert.Equal(iCrystals + 20, pPlayer.GetPlayerCurrency());
        Assert.True(UIPopupManager.GetPopup<UIFindMatch>(false).IsOpen());
        Assert.Equal(NETWORK_STATE.None, GameNetworkController.GetInstance().GetNetworkState());
        AssertNoExceptions();
    }

    /// <summary>
    /// The other game leaves in the battle: this one waits for it to come back, as long as the lobby's reconnect time,
    /// and with the game server still answering, wins.
    /// </summary>
    [Fact]
    public void An_opponent_who_leaves_and_does_not_come_back_loses_the_battle()
    {
        // Before it leaves, its attacks land on this board at this player's turn, and this player's unblocks clear them.
        StartBattleWithASecondGame(false, new[] { PowerupType.Unblock, PowerupType.SuperUnblock }, new[] { PowerupType.FixedPotion, PowerupType.DarkPotion },
            "wait 18", "tap FixedPotion", "wait 20", "tap DarkPotion", "wait 20", "quit");
        Func<PotionTile.Status, int> iTiles = e => Array.FindAll(GameBoard.Instance.GetNonNullTiles(), d => d.GetNewStatus() == e).Length;
        Land(() => iTiles(PotionTile.Status.FIXED) == 1);
        Usable("Unblock");
        Play("tap Unblock", "wait 1");
        Assert.Equal(0, iTiles(PotionTile.Status.FIXED));
        Land(() => iTiles(PotionTile.Status.DARK) == 2);
        Usable("SuperUnblock");
        Play("tap SuperUnblock", "wait 1");
        Assert.Equal(0, iTiles(PotionTile.Status.DARK));

        Assert.True(EngineHost.RunUntil(() => GameNetworkController.GetInstance().GetNetworkState() == NETWORK_STATE.Reconnecting, 30 * 20, Frame), "the opponent did not leave");
        Assert.Single(ClientScene.objects);                                  // its player went with it

        UISummaryPopup pSummary = UIPopupManager.GetPopup<UISummaryPopup>(false);
        Assert.True(EngineHost.RunUntil(() => pSummary.IsOpen(), 30 * 45, Frame), "no summary");
        Assert.True(pSummary.transform.Find("Container/YouWon").gameObject.activeSelf);
        AssertNoExceptions();
    }

    /// <summary>
    /// The game that hosts the battle quits in it: this one, its client, waits for it to come back as long as the lobby's
    /// reconnect time, and then has the result and the summary.
    /// </summary>
    [Fact]
    public void A_host_who_quits_the_battle_leaves_its_opponent_with_the_result()
    {
        StartBattleWithASecondGame(true, new[] { PowerupType.SpawnPotion, PowerupType.LevelUp }, new[] { PowerupType.Block, PowerupType.SilencePower },
            "wait 20", "tap Block", "wait 5", "tap SilencePower", "wait 15", "quit");
        Assert.False(NetworkServer.active);                                  // this game is the client
        // Its attacks land on this board; this player's own powerups act on this board.
        UIRenrenorLabel pCountdown = GameObject.Find("Screens/GameScreen/Countdown").transform.Find("Text").GetComponent<UIRenrenorLabel>();
        Assert.True(EngineHost.RunUntil(() => pCountdown.text == "Go!", 30 * 10, Frame), "no countdown");
        GameBoard pBoard = GameBoard.Instance;
        int iPotions = pBoard.GetNonNullTiles().Length;
        Play("wait 11");
        Usable("SpawnPotion");
        Play("tap SpawnPotion", "wait 1");
        Assert.Equal(iPotions + 2, pBoard.GetNonNullTiles().Length);
        Usable("LevelUp");
        Play("tap LevelUp", "wait 1");
        Assert.True(pBoard.bLevelUpPowerupEnabled);
        Land(() => Array.FindAll(pBoard.GetNonNullTiles(), d => d.GetNewStatus() == PotionTile.Status.OBSTACLE).Length == 2);
        Land(() => PowerupsManager.Instance.bSilencePowerupEnabled);
        Assert.True(EngineHost.RunUntil(() => GameNetworkController.GetInstance().GetNetworkState() == NETWORK_STATE.Reconnecting, 30 * 30, Frame), "the host did not leave");

        UISummaryPopup pSummary = UIPopupManager.GetPopup<UISummaryPopup>(false);
        Assert.True(EngineHost.RunUntil(() => pSummary.IsOpen(), 30 * 45, Frame), "no summary");
        Assert.True(pSummary.transform.Find("Container/YouWon").gameObject.activeSelf);
        AssertNoExceptions();
    }

    /// <summary>
    /// Waits until the bar's powerup takes a touch (the attack that landed has finished its own cast: a tap while the
    /// opponent's cast of the same powerup still runs on this board would cancel that cast instead).
    /// </summary>
    private static void Usable(string sPowerup)
    {
        Powerup pPowerup = GameObject.Find("Screens/GameScreen/Powerups/" + sPowerup).GetComponent<Powerup>();
        Assert.True(EngineHost.RunUntil(() => pPowerup.FinalCanUse() && pPowerup.GetComponent<Collider>().enabled && PowerupsManager.Instance.CastingPowerupType == null, 30 * 10, Frame), sPowerup + " can't be used");
    }

    /// <summary>
    /// Once the opponent's attack is shown coming, this player moves until it has landed.
    /// </summary>
    private static void Land(Func<bool> bLanded)
    {
        GameObject pUpcoming = GameObject.Find("Screens/GameScreen/UpcomingPowerup").transform.Find("Next").gameObject;
        Assert.True(EngineHost.RunUntil(() => pUpcoming.activeSelf || bLanded(), 30 * 60, Frame), "no attack coming");
        string[] vSwipes = { "left", "up", "right", "down" };
        for (int i = 0; i < 12 && !bLanded(); i++)
        {
            Play("swipe " + vSwipes[i % 4], "wait 1");
        }
        Assert.True(bLanded(), "the attack did not land");
    }

    /// <summary>
    /// The winner sorts first: a win (its time) before a loss (minus its time) or no finish (0); of two wins the earlier,
    /// of two losses the later; no finish before a loss.
    /// </summary>
    [Fact]
    public void The_first_to_win_wins_the_battle_else_the_last_to_lose()
    {
        Assert.True(GameNetworkPlayer.SortResultTimes(5f, 8f) < 0);
        Assert.True(GameNetworkPlayer.SortResultTimes(-5f, -8f) > 0);
        Assert.True(GameNetworkPlayer.SortResultTimes(9f, -2f) < 0);
        Assert.True(GameNetworkPlayer.SortResultTimes(0f, 3f) > 0);
        Assert.True(GameNetworkPlayer.SortResultTimes(0f, -3f) < 0);
        Assert.True(GameNetworkPlayer.SortResultTimes(-3f, 0f) > 0);
    }

    private Process m_pSecondGame;
    private readonly System.Text.StringBuilder m_pSecondSays = new System.Text.StringBuilder();

    public override void Dispose()
    {
        if (m_pSecondGame != null)
        {
            m_pSecondGame.Kill();
            m_pSecondGame.WaitForExit();
            m_pSecondGame.Dispose();
        }
        if (NetworkManager.singleton != null && NetworkServer.active)
        {
            NetworkManager.singleton.StopHost();
        }
        Scenes.LobbyUrl = null;
        Loading.CloseLoading("UINetwork", true);
        foreach (ChapterSelectionScreen pScreen in UnityEngine.Object.FindObjectsOfType<ChapterSelectionScreen>())
        {
            UnityEngine.Object.DestroyImmediate(pScreen);
        }
        base.Dispose();
        NewAccountCheck();
    }
}
