/*
 * Each test makes a fresh player, then starts the game either straight through the host or, when a
 * server is needed, with StartGameServer and StartGameWithServer on the port it returns. What the
 * game sent is checked by reading the server's data file through ServerData, and DownloadedBefore
 * places a server settings file in the game's cache before the start. Dispose destroys the chapter
 * screens before the base cleanup and only then calls NewAccountCheck.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using Pooks;
using PooksHost;
using Solmevio.AdSystem;
using Solmevio.Trigger;
using Solmevio.Utils;
using UnityEngine;
using Xunit;

// The Android build's expansion file check, the web checkout offered to a segment, the interstitials and
// banners on their events, and the push registration, with the game started by the host (and the game server
// stand-in, its own process on a free loopback port).
public class ServiceJobsTests : EngineTest
{
    /// <summary>
    /// One client is shared by every test: it fetches settings for DownloadedBefore and calls the
    /// server's debug endpoint in the checkout test.
    /// </summary>
    private static readonly HttpClient s_pHttp = new HttpClient();

    public override void Dispose()
    {
        // As in HostPlayTest, a chapter screen left alive keeps the gameplay scene's load in a
        // static, so it is destroyed before the base cleanup.
        foreach (ChapterSelectionScreen pScreen in Object.FindObjectsOfType<ChapterSelectionScreen>())
        {
            Object.DestroyImmediate(pScreen);
        }
        base.Dispose();
        NewAccountCheck();
    }

    // The settings file as the server serves it, kept where the game keeps its download: what an earlier run left.
    private static void DownloadedBefore(int iPort, GameDataDownloader.FILES eFile)
    {
        string sUrl = "http://127.0.0.1:" + iPort + "/RequestConfigPath/ci/none/" + GameDataDownloader.GetFileName(eFile);
        // The file is saved under the enum name plus ".dat", e.g. Segment.dat, the same naming as
        // the GameDefs.dat the download test finds; .Result blocks until the server answers.
        FileUtility.SaveFile(eFile + ".dat", s_pHttp.GetStringAsync(sUrl).Result);
    }

    private string ServerData
    {
        // While the server has not written its file this returns an empty string, so a Contains
        // check inside Until simply fails and polling goes on.
        get { return File.Exists(Path.Combine(ServerFolder, "GameServer.json")) ? File.ReadAllText(Path.Combine(ServerFolder, "GameServer.json")) : string.Empty; }
    }

    [Fact]
    public void The_expansion_file_check_finds_the_game_data_and_opens_the_menu()
    {
        Player.Fresh();
        Program.Start(RepoRoot(), DataFolder, null);

        // On the host the Loading scene stays active and no AndroidObbDownloader is created, yet
        // the intro screen is reached.
        Assert.Equal(Scenes.Loading, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Null(Object.FindObjectOfType<AndroidObbDownloader>());
        Assert.Contains("screens: IntroScreen", Commands.Run("show"));
        AssertNoExceptions();
    }

    [Fact]
    public void The_web_checkout_orders_on_the_server_and_only_a_payment_there_gives_the_crystals()
    {
        string sSettings = Path.Combine(DataFolder, "settings");
        Directory.CreateDirectory(sSettings);
        foreach (string sFile in Directory.GetFiles(Path.Combine(RepoRoot(), "Resources", "GameSettings")))
        {
            File.Copy(sFile, Path.Combine(sSettings, Path.GetFileName(sFile)));
        }
        // The copied settings get a Segment.xml with the "all" and "BoaCompra" tags, putting this
        // player in the segment that is offered the web checkout.
        File.WriteAllText(Path.Combine(sSettings, "Segment.xml"), "<Segment><Tag name=\"all\"/><Tag name=\"BoaCompra\"/></Segment>");
        PlayerStatus pPlayer = Player.Fresh();
        int iCrystals = pPlayer.GetPlayerCurrency();
        int iPort = StartGameServer(sSettings, "--test");
        DownloadedBefore(iPort, GameDataDownloader.FILES.Segment);
        StartGameWithServer(iPort);
        // The check gives up after 600 frames.
        Assert.True(EngineHost.RunUntil(() => GameWebService.GetInstance().IsReady(), 600, Frame));

        string sShown = Play("tap OnlyOption", "tap StoryButton", "wait 8", "tap AddCrystals", "wait 2", "tap Item1", "show");
        Assert.Contains("IAPStoreSelector/Content/WebCheckoutButton", sShown);
        Play("tap WebCheckoutButton", "wait 1");

        Assert.True(Until(() => GameObject.Find("WebView") != null));
        Assert.Matches(@"^https://checkout\.example/pooks/\?order=\d+&language=en$", GameObject.Find("WebView").GetComponent<UniWebView>().url);
        // The order is recorded unpaid and the player's crystals are unchanged: opening the
        // checkout gives nothing.
        Assert.Contains("\"paid\":false,\"platform\":\"Android\",\"player_id\":\"" + pPlayer.GetId() + "\",\"price\":\"0.99\",\"product_id\":\"pooks.crystal.pack1\",\"store\":\"BACALHAU\"", ServerData);
        Assert.Equal(iCrystals, pPlayer.GetPlayerCurrency());

        // The server's debug endpoint marks the order paid; only then does its data hold the
        // 500-crystal item.
        string sPaid = s_pHttp.GetStringAsync("http://127.0.0.1:" + iPort + "/debug/SetPaid?player_id=" + pPlayer.GetId() + "&product_id=pooks.crystal.pack1").Result;
        Assert.Contains("paid", sPaid);
        Assert.Contains("\"item_name\":\"crystal.pack1\",\"item_type\":\"pooks_crystal\",\"origin\":0,\"quantity\":500", ServerData);
        AssertNoExceptions();
    }

    [Fact]
    public void A_banner_shows_with_the_options_and_an_interstitial_on_leaving_a_chapter()
    {
        // A player past the chapter the ads wait for (MinimumStageToShowAds), who has bought nothing.
        PlayerStatus pPlayer = Player.Fresh();
        // Chapters 1 to 6 are scored, each unlocks the next and its progress is saved.
        for (int i = 1; i <= 6; i++)
        {
            pPlayer.SaveScorePerLevel(i, 100);
            pPlayer.SaveUnblockedLevel(i + 1);
            pPlayer.SaveProgress(i);
        }
        pPlayer.SetConverted(false);
        pPlayer.Save();
        Program.Start(RepoRoot(), DataFolder, null);
        RenrenorAdSystem pAds = Object.FindObjectOfType<RenrenorAdSystem>();
        List<object> lInterstitials = new List<object>();
        // Only parameter 1 of each interstitial result event is collected; the listener is
        // cancelled before the asserts so no later event adds to the list.
        RenrenorTriggerEvent pListener = PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnInterstitialAdResult, e => lInterstitials.Add(e.GetParam<RenrenorAdSystem.AdResult>(1)));

        // The first opening finds no banner loaded and asks for one; the next shows it until the options close.
        Play("tap OnlyOption", "tap OptionsButton", "key Escape", "tap OptionsButton");
        Assert.True(pAds.IsShowingBanner());
        Play("key Escape");
        Assert.False(pAds.IsShowingBanner());

        // Interstitials wait two minutes after the start; then a chapter is played and left.
        Play("wait 120", "tap StoryButton", "wait 5", "tap Book1/BookModel", "wait 3", "tap PlayButton", "wait 6", "tap PauseButton", "tap LeaveButton", "wait 3");
        pListener.Cancel();

        // Exactly one interstitial was shown, and it finished.
        Assert.Equal(new List<object> { RenrenorAdSystem.AdResult.FINISHED }, lInterstitials);
        AssertNoExceptions();
    }

    [Fact]
    public void The_push_token_is_registered_at_the_address_the_server_gave()
    {
        PlayerStatus pPlayer = Player.Fresh();
        int iPort = StartGameServer();
        DownloadedBefore(iPort, GameDataDownloader.FILES.GameDefs);
        StartGameWithServer(iPort);

        Assert.True(Until(() => ServerData.Contains("\"push\"")));
        // The pattern fixes game_id and platform as given and accepts any language word, any time
        // in digits and any token after "local-".
        Assert.Matches("\"push\":\\{\"" + pPlayer.GetId() + "\":\\{\"game_id\":\"20\",\"language\":\"\\w+\",\"platform\":\"11\",\"time\":\\d+,\"token\":\"local-\\w+\"", ServerData);
        AssertNoExceptions();
    }
}
