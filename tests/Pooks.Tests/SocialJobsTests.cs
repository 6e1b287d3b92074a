using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Pooks;
using PooksHost;
using Solmevio.Trigger;
using UnityEngine;
using Xunit;

// The game started by the host with the game server stand-in (its own process on a free
// loopback port): the new version prompt, the settings download with its cache, the asset bundles, the server's gifts
// and migrations, the save kept on the server, and Facebook's login with the friends' ranking of the book screen.
public class SocialJobsTests : EngineTest
{
    public override void Dispose()
    {
        Facebook.Unity.FB.LogOut();
        base.Dispose();
        NewAccountCheck();
    }

    // The game server stand-in with the given settings folder (default: the game's own) and options; then the game,
    // started by the host with its server list pointed there, for a new player whose account the server checks once.
    private PlayerStatus StartGame(string sSettingsFolder = null, params string[] vServerOptions)
    {
        int iPort = StartGameServer(sSettingsFolder, vServerOptions);

        StartGameWithServer(iPort);
        return PlayerStatus.Instance;
    }

    // What the server keeps (its data file), written before it starts or read after.
    private string ServerData
    {
        get { return File.Exists(Path.Combine(ServerFolder, "GameServer.json")) ? File.ReadAllText(Path.Combine(ServerFolder, "GameServer.json")) : string.Empty; }
        set
        {
            Directory.CreateDirectory(ServerFolder);
            File.WriteAllText(Path.Combine(ServerFolder, "GameServer.json"), value);
        }
    }

    private static bool WaitForDownload()
    {
        bool? bDownloaded = null;
        RenrenorTriggerEvent pListener = RenrenorTriggerManager.AddEvent(RenrenorWebServiceEvents.OnServerDataDownloaded.ToString(), e => bDownloaded = e.GetParam<bool>(0));
        Until(() => bDownloaded != null);
        pListener.Cancel();
        return bDownloaded == true;
    }

    [Fact]
    public void An_outdated_game_is_sent_to_the_store_and_asked_again()
    {
        Player.Fresh();
        StartGame(null, "--version", "2.1.0");
        Commands.Run("tap OnlyOption");                 // the first session's notice; the prompt waits for it
        string sPrompt = "PopUpManager/POPUP_SINGLE_BUTTON_A new version of the game is available. Please update to keep playing.";
        Assert.True(Until(() => GameObject.Find(sPrompt) != null));

        Commands.Run("tap " + sPrompt + "/OnlyOption");

        Assert.Contains("https://store.example/pooks/android", EngineHost.OpenedUrls);
        Assert.Contains("popup " + sPrompt, Commands.Run("show"));
        AssertNoExceptions();
    }

    [Fact]
    public void The_settings_are_downloaded_from_the_server_and_kept()
    {
        string sSettings = Path.Combine(DataFolder, "settings");
        Directory.CreateDirectory(sSettings);
        foreach (string sFile in Directory.GetFiles(Path.Combine(RepoRoot(), "Resources", "GameSettings")))
        {
            File.Copy(sFile, Path.Combine(sSettings, Path.GetFileName(sFile)));
        }
        string sGameDefs = File.ReadAllText(Path.Combine(sSettings, "GameDefs.xml")).Replace("<MinSessionTime>30<", "<MinSessionTime>45<");
        File.WriteAllText(Path.Combine(sSettings, "GameDefs.xml"), sGameDefs);
        Player.Fresh();
        StartGame(sSettings);

        Assert.True(WaitForDownload());

        Assert.Contains("<MinSessionTime>45<", GameDataDownloader.GetInstance().GetFile(GameDataDownloader.FILES.GameDefs));
        Assert.True(File.Exists(Path.Combine(DataFolder, "GameDefs.dat")));
        AssertNoExceptions();
    }

    [Fact]
    public void The_asset_bundles_are_asked_for_once_the_settings_are_in()
    {
        Player.Fresh();
        StartGame();
        Assert.True(WaitForDownload());

        // The loader asks the game server for the manifest and the bundles it names, and is ready with them.
        Assert.True(Until(() => GameAssetBundles.IsReady()));
        Assert.False(GameAssetBundles.Instance.IsInitializing());
        Assert.NotNull(GameAssetBundles.LoadBook("EventBook"));
        AssertNoExceptions();
    }

    [Fact]
    public void Server_gifts_and_migrations_are_given_after_the_account_check()
    {
        PlayerStatus pStatus = Player.Fresh();
        string sId = pStatus.GetId();
        int iCrystals = pStatus.GetPlayerCurrency();
        ServerData = "{\"next_id\": 10, \"players\": {\"" + sId + "\": " + pStatus.Data.ToJson() + "}, \"gifts\": {\"" + sId + "\": [{\"id\": 8, \"item_type\": \"pooks_crystal\", \"item_name\": \"crystals\", \"quantity\": 250, \"silent\": 1, \"sender_id\": 0, \"origin\": 0}]},"
            + " \"migrations\": {\"" + sId + "\": [{\"action\": \"legacy-to-pvp-migration\", \"id\": 9}]}}";
        StartGame();
        Assert.True(WaitForDownload());
        Commands.Run("tap OnlyOption");                 // the first session's notice; then the main menu opens

        Assert.True(Until(() => ServerData.Contains("\"completed\":true") && ServerData.Contains("\"consumed\":true")));
        Assert.Equal(iCrystals + 250, pStatus.GetPlayerCurrency());
        Assert.True(PlayerDataManager.GetInstance().IsGiftConsumed(8));
        AssertNoExceptions();
    }

    [Fact]
    public void The_server_copy_of_the_save_is_taken_and_a_pause_sends_it_back()
    {
        // The server keeps this player's save from another device: more games played, more crystals.
        PlayerStatus pStatus = Player.Fresh();
        int iServerCrystals = pStatus.GetPlayerCurrency() + 4000;
        pStatus.AddCurrency(4000);
        pStatus.Data.AddGamesPlayed();
        ServerData = "{\"players\": {\"" + pStatus.GetId() + "\": " + pStatus.Data.ToJson() + "}}";
        pStatus = Player.Fresh();
        StartGame();
        Assert.True(WaitForDownload());
        Commands.Run("tap OnlyOption");

        Assert.True(Until(() => pStatus.GetPlayerCurrency() == iServerCrystals));

        pStatus.AddCurrency(7);
        EngineHost.SetPaused(true);
        EngineHost.SetPaused(false);
        Assert.True(Until(() => ServerData.Contains((iServerCrystals + 7).ToString())));
        AssertNoExceptions();
    }

    [Fact]
    public void A_returning_players_own_newer_save_is_kept_at_a_tie_in_games_played()
    {
        // The server keeps this player's last save; since then 7 crystals came in, with as many games played.
        PlayerStatus pStatus = Player.Fresh();
        ServerData = "{\"players\": {\"" + pStatus.GetId() + "\": " + pStatus.Data.ToJson() + "}}";
        pStatus.AddCurrency(7);
        int iCrystals = pStatus.GetPlayerCurrency();
        StartGame();
        Assert.True(WaitForDownload());
        Commands.Run("tap OnlyOption");

        Assert.True(Until(() => PlayerDataManager.GetInstance().IsSyncDone()));
        Assert.Equal(iCrystals, pStatus.GetPlayerCurrency());
        AssertNoExceptions();
    }

    [Fact]
    public void A_Facebook_login_from_the_book_shows_the_friends_ranking_of_each_book_with_the_event_book()
    {
        PlayerStatus pPlayer = Player.Fresh();
        pPlayer.Data.GetTutorialData().SetCompleted("Welcome_Back", true);   // the event book on the shelf
        pPlayer.SetBookPoints(1, 111);
        pPlayer.SetBookPoints(1002, 333);
        pPlayer.Save();
        StartGame();
        Assert.True(WaitForDownload());
        Assert.True(Until(() => GameAssetBundles.IsReady()));
        Commands.Run("tap OnlyOption");
        Commands.Run("tap StoryButton");
        Commands.Run("wait 5");

        Commands.Run("tap Book1/ConnectToViewRanking/ConnectButton");
        Commands.Run("wait 3");

        string sShown = Commands.Run("show");
        Assert.Contains("Connected to Facebook.", sShown);
        Assert.Contains("Book1(Clone)/Ranking/Player1/Name: Local Player", sShown);
        Assert.Contains("Book1(Clone)/Ranking/Player1/Score: 111", sShown);
        Assert.Contains("EventBook(Clone)/Ranking/Player1/Score: 333", Play("swipe down", "wait 2", "show"));
        Assert.Contains("\"fb_id\":\"100000000000001\"", ServerData.Replace(" ", string.Empty));
        AssertNoExceptions();
    }
}
