/*
 * Exercises the social features end to end against a local game server the test fills from JSON:
 * logging out from the options, a server gift shown and credited, a friend's life collected and an
 * ask answered, the requests manager's ask and invite callbacks, and the friends' ranking and
 * share button on the results screen. StartGame writes the server's store with this player's id
 * and save filled in, starts the server and the game, waits for the game data download and then
 * dismisses the first-session notice. Each test taps screen paths and checks the "show" text or
 * game state. Dispose logs out and clears chapter screens before the base cleanup.
 */
using System.IO;
using System.Reflection;
using System.Threading;
using Facebook.Unity;
using Pooks;
using PooksHost;
using UnityEngine;
using Xunit;

// Through the host with the game server stand-in: a gift the server announces, the friends' ranking and
// the share button of the results, and the Facebook lives (a friend's life collected, a friend's ask answered, lives
// asked for and friends invited).
public class FriendJobsTests : EngineTest
{
    public override void Dispose()
    {
        // FB is static, so a login left here would carry into the next test.
        FB.LogOut();
        // As HostPlayTest's Dispose explains, a chapter screen keeps the gameplay scene's load in
        // a static until it is destroyed; destroying it lets the next test load that scene afresh.
        foreach (ChapterSelectionScreen pScreen in Object.FindObjectsOfType<ChapterSelectionScreen>())
        {
            Object.DestroyImmediate(pScreen);
        }
        base.Dispose();
        NewAccountCheck();
    }

    // The server (with what it keeps, if given) and the game started by the host for a new player, past the first
    // session's notice once the settings are in.
    private PlayerStatus StartGame(string sServerData = null)
    {
        // The fresh player comes first because its id and save fill the <player> and <save>
        // placeholders in the server's data.
        PlayerStatus pStatus = Player.Fresh();
        // With no server data, no GameServer.json is written here.
        if (sServerData != null)
        {
            Directory.CreateDirectory(ServerFolder);
            // For example, "\"<player>\": <save>" becomes this player's id mapped to their saved
            // JSON, so the server's gifts and players line up with the game's player.
            File.WriteAllText(Path.Combine(ServerFolder, "GameServer.json"), sServerData.Replace("<player>", pStatus.GetId()).Replace("<save>", pStatus.Data.ToJson()));
        }
        int iPort = StartGameServer();
        StartGameWithServer(iPort);
        // The first-session notice is only tapped once the download has completed.
        Assert.True(Until(() => GameDataDownloader.GetInstance().IsDownloadComplete()));
        Commands.Run("tap OnlyOption");
        return pStatus;
    }

    private static void LoginFromTheBook()
    {
        Commands.Run("tap StoryButton");
        Commands.Run("wait 5");
        // The book's connect button starts the Facebook login; the confirmation popup that follows
        // is closed by the next tap.
        Commands.Run("tap Book1/ConnectToViewRanking/ConnectButton");
        Commands.Run("wait 3");
        Commands.Run("tap OnlyOption");                 // "Connected to Facebook."
    }

    [Fact]
    public void The_options_log_out()
    {
        StartGame();
        LoginFromTheBook();
        // The options show the Facebook button only while logged in; tapping it logs out, and the
        // button is gone on the next look.
        Assert.Contains("PopUpOptions/FacebookButton", Play("tap OptionsButton", "wait 3", "show"));
        Assert.DoesNotContain("PopUpOptions/FacebookButton", Play("tap FacebookButton", "wait 3", "show"));
        Assert.False(FB.IsLoggedIn);
        AssertNoExceptions();
    }

    [Fact]
    public void A_gift_the_server_announces_is_shown_and_given()
    {
        // Gift 8 gives 250 crystals to this player; "silent": 0 makes it one the popup shows.
        PlayerStatus pStatus = StartGame("{\"next_id\": 10, \"players\": {\"<player>\": <save>}, \"gifts\": {\"<player>\": [{\"id\": 8, \"item_type\": \"pooks_crystal\", \"item_name\": \"crystals\","
            + " \"quantity\": 250, \"silent\": 0, \"sender_id\": 0, \"origin\": 0}]}}");
        // Read before the popup's button is tapped, so the later check measures exactly the 250
        // the gift adds.
        int iCrystals = pStatus.GetPlayerCurrency();

        // The popup appears only after the server's answer arrives, hence the wait rather than an
        // immediate check.
        Assert.True(Until(() => Object.FindObjectOfType<GiftsReceivedPopup>() != null));
        Commands.Run("wait 1");
        string sShown = Commands.Run("show");
        Assert.Contains("GiftsReceivedPopup/Container/WindowTitle: Gifts received", sShown);
        Assert.Contains("GiftsReceivedPopup/Container/Title: 250 Crystals", sShown);

        Commands.Run("tap GiftsReceivedPopup/Container/NextButton");

        // The gift is credited and marked consumed by the time the Next tap returns.
        Assert.Equal(iCrystals + 250, pStatus.GetPlayerCurrency());
        Assert.True(PlayerDataManager.GetInstance().IsGiftConsumed(8));
        AssertNoExceptions();
    }

    [Fact]
    public void A_life_a_friend_sent_is_collected_and_a_friend_who_asked_is_sent_one()
    {
        // Both friend requests are queued before the game starts: one sending a life, one asking
        // for one.
        TestGraph.SendRequestFromFriend("Here is a life", OGActionType.SEND, "Sent");
        TestGraph.SendRequestFromFriend("Please send me a life!", OGActionType.ASKFOR, "AskFor");
        PlayerStatus pStatus = StartGame();
        // Energy is lowered by 2 and then read, so the single collected life shows as exactly +1
        // against this value.
        pStatus.ConsumeEnergy(2);
        int iEnergy = pStatus.GetEnergy();
        Commands.Run("tap StoryButton");
        Commands.Run("wait 5");
        Commands.Run("tap AddLives");

        // Not logged in: the panel's button logs in first, and collects once the login is confirmed.
        Commands.Run("tap LivesReceived/Button");
        Commands.Run("wait 3");
        Commands.Run("tap OnlyOption");                 // "Connected to Facebook."
        Commands.Run("wait 1");
        Assert.Contains("Request sent!", Commands.Run("show"));
        Assert.Equal(iEnergy + 1, pStatus.GetEnergy());
        Commands.Run("tap OnlyOption");

        Assert.Contains("LivesAsked/Status: 1 friend asked you for a life.", Commands.Run("show"));
        Commands.Run("tap LivesAsked/Button");

        string sShown = Commands.Run("show");
        Assert.Contains("LivesAsked/Count: 0", sShown);
        AssertNoExceptions();
    }

    [Fact]
    public void Lives_are_asked_for_and_friends_invited()
    {
        StartGame();
        LoginFromTheBook();
        // Nullable flags stay null if a callback never runs, and Assert.True fails on null, so
        // both callbacks must have run before the asserts.
        bool? bAsked = null;
        bool? bInvited = null;

        // Nothing in the game's screens asks or invites: the requests manager's own calls.
        RequestsManager.Instance.AskForObjects("Please send me a life!", b => bAsked = b);
        RequestsManager.Instance.Invite("Come and play!", b => bInvited = b);

        Assert.True(bAsked);
        Assert.True(bInvited);
        AssertNoExceptions();
    }

    [Fact]
    public void The_results_show_the_friends_ranking_and_share_the_result()
    {
        // The friend has a Facebook id and 5000 points with 3 stars on mission 1; each mission
        // entry is itself a JSON string, hence the escaped quotes.
        StartGame("{\"players\": {\"friend\": {\"player\": {\"id\": \"friend\", \"fb_id\": \"100000000000002\", \"name\": \"Friend Player\", \"image_url\": \"\"},"
            + " \"progression\": {\"missions\": [\"{\\\"mission_id\\\":1,\\\"score\\\":5000,\\\"stars\\\":3}\"]}}}}");
        Commands.Run("tap StoryButton");
        Commands.Run("wait 5");
        Commands.Run("tap Book1/BookModel");
        Commands.Run("wait 3");
        Commands.Run("tap PlayButton");
        Commands.Run("wait 6");
        string[] vSwipes = { "left", "down", "right", "up" };
        // Up to 200 swipes cycling left, down, right, up (i = 5 gives "down"), stopping as soon as
        // the results screen shows.
        for (int i = 0; i < 200 && !Commands.Run("show").Contains("GameOverScreen"); i++)
        {
            Commands.Run("swipe " + vSwipes[i % vSwipes.Length]);
        }
        Commands.Run("wait 3");
        Commands.Run("tap OnlyOption");                 // the power the win unlocked
        Commands.Run("wait 4");

        Commands.Run("tap GameOverScreen/Popup/ConnectButton");
        Commands.Run("wait 3");
        Commands.Run("tap OnlyOption");                 // "Connected to Facebook."
        Commands.Run("wait 2");
        string sShown = Commands.Run("show");
        // The friend's 5000 on mission 1 puts them first, above the local player.
        Assert.Contains("GameOverScreen/Popup/Ranking/Player1/Name: Friend Player", sShown);
        Assert.Contains("GameOverScreen/Popup/Ranking/Player2/Name: Local Player", sShown);
        // The friend's picture shows at the size of the default portrait it replaces.
        RankingPlayer pFriend = GameObject.Find("GameOverScreen/Popup/Ranking/Player1").GetComponent<RankingPlayer>();
        // The default portrait is a private field, so it is read by reflection.
        Sprite pDefault = (Sprite)typeof(RankingPlayer).GetField("m_pDefaultPortrait", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pFriend);
        Sprite pPicture = pFriend.Avatar.GetComponent<SpriteRenderer>().sprite;
        // Compares world widths, pixel width divided by pixels per unit (e.g. 128 px at 100 ppu is
        // 1.28 units), to 5 decimal places.
        Assert.Equal(pDefault.rect.width / pDefault.pixelsPerUnit, pPicture.rect.width / pPicture.pixelsPerUnit, 5);

        Commands.Run("tap GameOverScreen/Popup/buttonShare");

        Assert.Contains("Shared!", Commands.Run("show"));
        AssertNoExceptions();
    }
}
