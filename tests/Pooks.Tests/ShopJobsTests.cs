/*
 * Drives the game through the host's typed commands ("tap", "wait", "swipe", "key") and reads the
 * scene back with "show", checking both the text shown and the stored PlayerStatus. Each test
 * first prepares a saved player, then starts the game, so the game reads that prepared state.
 * PlayerAtChapter builds chapter progress. StartPaid and ServerPays mark purchases as paid at the
 * test store and at the game server started on a local port. PendingReceipts reads the receipts
 * still waiting to be sent. Dispose removes chapter screens before the base cleanup.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Pooks;
using PooksHost;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The powerups on the board (taught by a chapter's tutorial, bought with crystals, offered again after
// a loss for a rewarded ad), and the shops opened from the menu's counters, played through the host's typed commands.
public class ShopJobsTests : EngineTest
{

    // A player who has won the chapters before the one given (and has seen that chapter's tutorial if told so).
    private static PlayerStatus PlayerAtChapter(int iChapter)
    {
        PlayerStatus pPlayer = Player.Fresh();
        // Chapters 1 to iChapter-1 are scored, unlocked and marked progressed; for iChapter 2 only
        // chapter 1 is won and chapter 2 unlocked, and for 1 the loop does nothing.
        for (int i = 1; i < iChapter; i++)
        {
            pPlayer.SaveScorePerLevel(i, 100);
            pPlayer.SaveUnblockedLevel(i + 1);
            pPlayer.SaveProgress(i);
        }
        // Saved before Program.Start, which each test calls afterwards.
        pPlayer.Save();
        return pPlayer;
    }

    [Fact]
    public void A_chapter_tutorial_teaches_a_powerup_that_then_stays_on_the_board()
    {
        PlayerStatus pPlayer = PlayerAtChapter(2);
        Program.Start(RepoRoot(), DataFolder, null);

        string sShown = Play("tap OnlyOption", "tap StoryButton", "wait 8", "tap Chapter2", "tap PlayButton", "wait 8", "show");
        Assert.Matches("buttons: .*Powerups/ExtraMoves", sShown);
        // The tutorial's tap on the button is what makes MOVES available, checked at once below.
        Play("tap ExtraMoves", "wait 3");
        Assert.True(pPlayer.GetPowerupAvailable("MOVES"));

        string[] vSwipes = { "left", "down", "right", "up" };
        // Swipes in turn until one has cost a move ("(29 left)"), stopping early once it shows; at
        // most four swipes are tried.
        for (int i = 0; i < vSwipes.Length && !Commands.Run("show").Contains("(29 left)"); i++)
        {
            Commands.Run("swipe " + vSwipes[i]);
        }
        // Stock read after the tutorial, so the later check measures just one use.
        int iStock = pPlayer.GetPowerupQuantity("MOVES");
        sShown = Play("tap ExtraMoves", "wait 3", "show");
        // One use turns 29 moves left back into 30.
        Assert.Contains("(30 left)", sShown);
        Assert.Equal(iStock - 1, pPlayer.GetPowerupQuantity("MOVES"));
        AssertNoExceptions();
    }

    // Each solo powerup has its chapter's tutorial (the chapter whose win unlocks it): its steps are played (a word
    // touched away, a swipe, moves or seconds waited for), the powerup is used and does its job, and stays the player's.
    [Theory]
    [InlineData(4, "SHUFFLE", "swipe left;swipe right;wait 2;key Mouse0;tap Shuffle")]
    [InlineData(5, "SWITCH", "swipe left;wait 2;key Mouse0;tap Switch;pick two")]
    [InlineData(6, "VANISH", "swipe left;wait 2;key Mouse0;tap Vanish;tap Block_Pool/Block")]
    [InlineData(11, "UNDO", "wait 3;key Mouse0;swipe left;tap Undo")]
    public void Each_solo_powerup_is_taught_in_the_chapter_that_unlocks_it(int iChapter, string sPowerup, string sCommands)
    {
        // Chapter 11 is in book 2 and needs no earlier wins here; chapters up to 6 need the
        // chapters before them won.
        PlayerStatus pPlayer = iChapter > 6 ? Player.Fresh() : PlayerAtChapter(iChapter);
        foreach (string sOther in new[] { "MOVES", "TIME", "SHUFFLE", "SWITCH" })
        {
            // The powerup under test is left unavailable so its tutorial can unlock it; for UNDO
            // all four others are stocked.
            if (sOther == sPowerup) continue;
            pPlayer.SetPowerupAvailable(sOther, true);     // the bar as play fills it, in stock: the word's touch lands on none
            pPlayer.SetPowerup(sOther, 3);
        }
        // Book 2 is unlocked in every case, which is why book 1 chapters need the way back on the
        // shelf.
        pPlayer.SaveUnblockedBook(2);
        pPlayer.SaveUnblockedLevel(iChapter);
        Program.Start(RepoRoot(), DataFolder, null);
        Play("tap OnlyOption", "tap StoryButton", "wait 5");
        if (iChapter <= 6)
        {
            Play("wait 3", "key Escape", "wait 2", "key UpArrow");     // the shelf opens the last unlocked book, 2: back to book 1
        }
        Play("wait 2", "tap Book" + (iChapter > 6 ? 2 : 1) + "/BookModel", "wait 3");
        // Chapter within its book: chapter 11 gives (10 % 6) + 1 = 5, chapter 4 gives 4.
        Play("tap Chapter" + ((iChapter - 1) % 6 + 1), "tap PlayButton", "wait 8");
        Assert.Equal(iChapter, GameBoard.Instance.LevelID);
        // Before the tutorial has run, the powerup is not yet the player's.
        Assert.False(pPlayer.GetPowerupAvailable(sPowerup));

        List<PotionTile> lPicked = new List<PotionTile>();
        foreach (string sCommand in sCommands.Split(';'))
        {
            if (sCommand != "pick two")
            {
                // Places recorded before every command, so Shuffle can be checked to have moved at
                // least one potion.
                string sPlaces = string.Join(" ", GameBoard.Instance.ActiveTiles.ConvertAll(t => t.Coordinates));
                Play(sCommand, "wait 1");
                if (sCommand == "tap Shuffle") Assert.NotEqual(sPlaces, string.Join(" ", GameBoard.Instance.ActiveTiles.ConvertAll(t => t.Coordinates)));
                continue;
            }
            // A VALUE_2 and a VALUE_4 potion are placed so that two movable potions of different
            // values exist.
            SetBoard(GameBoard.Instance, PotionValue.VALUE_2, new Coordinate(3, 2));     // two potions of different values
            GameBoard.Instance.InstantiateTile(PotionValue.VALUE_4, new Coordinate(3, 3));
            foreach (PotionTile pTile in GameBoard.Instance.ActiveTiles.ToArray())
            {
                // The first movable potion is taken, then the first movable one whose value
                // differs from it; later ones are ignored.
                if (lPicked.Count < 2 && pTile.IsMovable() && (lPicked.Count == 0 || lPicked[0].PotionValue != pTile.PotionValue))
                {
                    lPicked.Add(pTile);
                }
            }
            // Saved before the taps: after the switch, the second potion must stand where the
            // first stood.
            Coordinate pFirst = lPicked[0].Coordinates;
            lPicked[0].gameObject.SendMessage("OnMouseUpAsButton");  // what a tap on a potion does (their names repeat)
            lPicked[1].gameObject.SendMessage("OnMouseUpAsButton");
            Play("wait 2");
            Assert.Equal(pFirst.Line, lPicked[1].Coordinates.Line);
            Assert.Equal(pFirst.Column, lPicked[1].Coordinates.Column);
        }
        string sShown = Play("wait 2", "show");

        // The tutorial name comes from the powerup, e.g. SHUFFLE gives "tutorial_shuffle".
        Assert.True(pPlayer.IsTutorialCompleted("tutorial_" + sPowerup.ToLowerInvariant()));
        Assert.True(pPlayer.GetPowerupAvailable(sPowerup));
        Assert.Equal(5, pPlayer.GetPowerupQuantity(sPowerup));       // one of the six given to try used
        if (sPowerup == "VANISH") Assert.DoesNotContain("#", sShown);
        if (sPowerup == "UNDO") Assert.Contains("moves 0", sShown);
        AssertNoExceptions();
    }

    [Fact]
    public void A_powerup_out_of_stock_is_bought_with_crystals_on_the_board()
    {
        PlayerStatus pPlayer = PlayerAtChapter(2);
        pPlayer.CompleteTutorial("tutorial_moves");
        // Available but with no stock, so tapping it opens the buy popup instead of using it.
        pPlayer.SetPowerupAvailable("MOVES", true);
        pPlayer.Save();
        int iCrystals = pPlayer.GetPlayerCurrency();
        Program.Start(RepoRoot(), DataFolder, null);

        string sShown = Play("tap OnlyOption", "tap StoryButton", "wait 8", "tap Chapter2", "tap PlayButton", "wait 8", "tap ExtraMoves", "wait 1", "show");
        // The popup offers five units for 500 crystals.
        Assert.Contains("AcquirePowerups/Price/Value: 500", sShown);
        Assert.Contains("AcquirePowerups/Quantity: +5", sShown);
        sShown = Play("tap BuyButton", "wait 3", "show");

        Assert.DoesNotContain("AcquirePowerups/", sShown);
        Assert.Equal(iCrystals - 500, pPlayer.GetPlayerCurrency());
        // Five bought, one used at once: 0 + 5 - 1 = 4.
        Assert.Equal(4, pPlayer.GetPowerupQuantity("MOVES"));
        Assert.Contains("Powerups/ExtraMoves/Quantity: 4", sShown);
        AssertNoExceptions();
    }

    [Fact]
    public void A_powerup_bought_with_too_few_crystals_shows_the_lack_and_offers_the_crystal_shop()
    {
        PlayerStatus pPlayer = PlayerAtChapter(2);
        pPlayer.CompleteTutorial("tutorial_moves");
        pPlayer.SetPowerupAvailable("MOVES", true);
        // Leaves exactly 200 crystals whatever the start amount, so the 500 price lacks 300.
        pPlayer.SubtractCurrency(pPlayer.GetPlayerCurrency() - 200, false);
        pPlayer.Save();
        Program.Start(RepoRoot(), DataFolder, null);

        string sShown = Play("tap OnlyOption", "tap StoryButton", "wait 8", "tap Chapter2", "tap PlayButton", "wait 8", "tap ExtraMoves", "wait 1", "tap BuyButton", "wait 1", "show");
        Assert.Contains("CurrencyNeeded(Clone)/Value: 300", sShown);
        // Escape closes the lack popup without buying.
        sShown = Play("key Escape", "wait 1", "show");
        Assert.DoesNotContain("CurrencyNeeded", sShown);

        // OptionTwo on the lack popup opens the crystal shop; no crystals change hands.
        sShown = Play("tap ExtraMoves", "wait 1", "tap BuyButton", "wait 1", "tap OptionTwo", "wait 1", "show");
        Assert.DoesNotContain("CurrencyNeeded", sShown);
        Assert.Contains("PopupShopMenu", sShown);
        Assert.Equal(200, pPlayer.GetPlayerCurrency());
        AssertNoExceptions();
    }

    [Fact]
    public void Running_out_of_time_offers_another_chance_for_a_rewarded_ad_then_for_crystals()
    {
        PlayerStatus pPlayer = PlayerAtChapter(3);
        pPlayer.CompleteTutorial("tutorial_time");
        pPlayer.SetPowerupAvailable("TIME", true);
        pPlayer.Save();
        string sNow = RenrenorTimerUtility.GetServerTimeDate().Ticks.ToString();
        // Four timestamps of now under this key count as four rewarded ads today, making the ad
        // watched below the fifth.
        PlayerPrefsX.SetStringArray("Reward AdsDisplayCount", new[] { sNow, sNow, sNow, sNow });    // four rewarded ads seen today
        Program.Start(RepoRoot(), DataFolder, null);

        // The extra 130 seconds run chapter 3's clock out, which opens the out-of-time offer.
        string sShown = Play("tap OnlyOption", "tap StoryButton", "wait 8", "tap Chapter3", "tap PlayButton", "wait 8", "wait 130", "show");
        Assert.Contains("AcquirePowerups/Title: Out of time!", sShown);
        Assert.Contains("AcquirePowerups/WatchAdButton", sShown);
        Assert.Contains("Clock/Counter: 0", sShown);

        sShown = Play("tap WatchAdButton", "wait 1", "tap OnlyOption", "wait 3", "show");
        Assert.DoesNotContain("AcquirePowerups/", sShown);
        Assert.DoesNotContain("GameOverScreen", sShown);
        // The clock is back with a reading from 10 to 15 seconds.
        Assert.Matches(@"Clock/Counter: 1[0-5]\b", sShown);
        Assert.Equal(0, pPlayer.GetPowerupQuantity("TIME"));            // the unit won by the ad is the one used

        // That was the day's fifth rewarded ad: the next chance is bought, one unit at its price in crystals.
        int iCrystals = pPlayer.GetPlayerCurrency();
        // The 20 seconds let the renewed clock run out; the chapter is then replayed and its time
        // run out again.
        sShown = Play("wait 20", "tap PlayAgainButton", "wait 8", "wait 130", "show");
        Assert.DoesNotContain("AcquirePowerups/WatchAdButton", sShown);
        // The price is read from the popup rather than fixed, and the deduction is checked against
        // it.
        int iPrice = int.Parse(System.Text.RegularExpressions.Regex.Match(sShown, @"AcquirePowerups/Price/Value: (\d+)").Groups[1].Value);
        sShown = Play("tap BuyButton", "wait 3", "show");
        Assert.Matches(@"Clock/Counter: 1[0-5]\b", sShown);
        Assert.Equal(iCrystals - iPrice, pPlayer.GetPlayerCurrency());
        // The bought unit is used at once, so the stock stays 0.
        Assert.Equal(0, pPlayer.GetPowerupQuantity("TIME"));
        AssertNoExceptions();
    }

    [Fact]
    public void The_lives_shop_gives_a_life_for_a_rewarded_ad_shown_on_the_menu()
    {
        PlayerStatus pPlayer = Player.Fresh();
        // Two lives are used before the start, and the count is read after saving.
        pPlayer.ConsumeEnergy(2);
        pPlayer.Save();
        int iLives = pPlayer.GetEnergy();
        Program.Start(RepoRoot(), DataFolder, null);

        string sShown = Play("tap OnlyOption", "tap StoryButton", "wait 8", "tap AddLives", "wait 2", "show");
        Assert.Contains("PopupShopLivesMenu", sShown);
        Assert.Contains("Menu/Lives/LivesCount: " + iLives, sShown);
        sShown = Play("tap AdLife/WatchAdButton", "wait 1", "show");

        Assert.Contains("Menu/Lives/LivesCount: " + (iLives + 1), sShown);
        Assert.Equal(iLives + 1, pPlayer.GetEnergy());
        AssertNoExceptions();
    }

    [Fact]
    public void The_crystal_shop_lists_the_packs_and_an_unpaid_purchase_gives_nothing()
    {
        // The server is started with no options and the store is never paid, so the purchase
        // fails.
        int iPort = StartGameServer();
        PlayerStatus pPlayer = Player.Fresh();
        int iCrystals = pPlayer.GetPlayerCurrency();
        StartGameWithServer(iPort);
        Assert.True(EngineHost.RunUntil(() => GameWebService.GetInstance().IsReady(), 600, Frame));

        string sShown = Play("tap OnlyOption", "tap StoryButton", "wait 8", "tap AddCrystals", "wait 2", "show");
        Assert.Contains("PopupShopMenu/Available/Item1/Reward: 500", sShown);
        // The second pack's reward is shown shortened: 1200 as "1.2K".
        Assert.Contains("PopupShopMenu/Available/Item2/Reward: 1.2K", sShown);
        sShown = Play("tap Item1", "wait 3", "show");

        Assert.Contains("The purchase could not be completed.", sShown);
        // A failed purchase leaves the crystal count as it was.
        Assert.Equal(iCrystals, pPlayer.GetPlayerCurrency());
        AssertNoExceptions();
    }

    // The purchases the game keeps to send to the server (as the store manager reads them), empty when none.
    private static string PendingReceipts()
    {
        string sData;
        // When the receipts file cannot be loaded, an empty string is returned, so "does not
        // contain" checks pass.
        return Object.FindObjectOfType<Solmevio.FileSystem.RenrenorFileSystem>().TryLoadFileStringContent(Solmevio.Store.RenrenorBaseStore.ValidationDataFileName, "json", out sData) ? sData : string.Empty;
    }

    // The game with the server stand-in (--test), ready, for a new player; the store and then the server paid for the
    // given products (the test's own calls).
    private PlayerStatus StartPaid(out int iPort, params string[] vStorePaid)
    {
        // The server is started with "--test" and its default settings folder.
        iPort = StartGameServer(null, "--test");
        PlayerStatus pPlayer = Player.Fresh();
        StartGameWithServer(iPort);
        Assert.True(EngineHost.RunUntil(() => GameWebService.GetInstance().IsReady(), 600, Frame));
        // Each product given is marked paid at the test store, before any purchase is made.
        foreach (string sProduct in vStorePaid)
        {
            TestStore.SetPaid(sProduct);
        }
        return pPlayer;
    }

    private static void ServerPays(int iPort, PlayerStatus pPlayer, string sProduct)
    {
        using (System.Net.Http.HttpClient pHttp = new System.Net.Http.HttpClient())
        {
            // The server's debug endpoint marks the product paid for this player; its answer must
            // contain "paid".
            Assert.Contains("paid", pHttp.GetStringAsync("http://127.0.0.1:" + iPort + "/debug/SetPaid?player_id=" + pPlayer.GetId() + "&product_id=" + sProduct).Result);
        }
    }

    [Fact]
    public void A_purchase_paid_at_the_store_and_the_server_gives_its_crystals_once()
    {
        int iPort;
        // Pack 1 is paid at the store here and at the server only once the shop is open.
        PlayerStatus pPlayer = StartPaid(out iPort, "pooks.crystal.pack1");
        int iCrystals = pPlayer.GetPlayerCurrency();
        Play("tap OnlyOption", "tap StoryButton", "wait 8", "tap AddCrystals", "wait 2");
        ServerPays(iPort, pPlayer, "pooks.crystal.pack1");

        // Escape leaves the shop, and the 30 seconds let the purchase finish before reading the
        // screen.
        string sShown = Play("tap Item1", "wait 5", "key Escape", "wait 30", "show");
        Assert.Equal(iCrystals + 500, pPlayer.GetPlayerCurrency());
        Assert.DoesNotContain("Processing", sShown);
        // Once credited, the purchase is no longer kept among the pending receipts.
        Assert.DoesNotContain("pooks.crystal", PendingReceipts());
        AssertNoExceptions();
    }

    [Fact]
    public void Two_purchases_sent_together_each_credit_their_own_product()
    {
        // The first purchase is not paid on the server and waits; the server is paid for the second only, and the
        // second purchase sends both.
        int iPort;
        PlayerStatus pPlayer = StartPaid(out iPort, "pooks.crystal.pack1", "pooks.crystal.pack2");
        int iCrystals = pPlayer.GetPlayerCurrency();
        // Pack 1 is paid at the store but not at the server: its receipt stays pending and
        // OnlyOption dismisses the message.
        Play("tap OnlyOption", "tap StoryButton", "wait 8", "tap AddCrystals", "wait 2", "tap Item1", "wait 5", "tap OnlyOption");
        Assert.Contains("pooks.crystal.pack1", PendingReceipts());
        ServerPays(iPort, pPlayer, "pooks.crystal.pack2");

        Play("tap Item2", "wait 5");
        // Only pack 2's 1200 crystals are credited; pack 1, still unpaid at the server, adds
        // nothing.
        Assert.Equal(iCrystals + 1200, pPlayer.GetPlayerCurrency());
        Assert.Contains("pooks.crystal.pack1", PendingReceipts());
        Assert.DoesNotContain("pooks.crystal.pack2", PendingReceipts());
        AssertNoExceptions();
    }

    [Fact]
    public void The_lives_shop_shows_a_refill_as_time()
    {
        int iPort = StartGameServer();
        Player.Fresh();
        StartGameWithServer(iPort);
        Assert.True(EngineHost.RunUntil(() => GameWebService.GetInstance().IsReady(), 600, Frame));

        string sShown = Play("tap OnlyOption", "tap StoryButton", "wait 8", "tap AddLives", "wait 2", "show");
        // The refill item's reward is shown as a length of time rather than a count.
        Assert.Contains("PopupShopLivesMenu/Available/Item1/Reward: 1 day(s) of lives", sShown);
        AssertNoExceptions();
    }

    // As HostPlayTest: the chapter screen keeps the gameplay scene's load in a static until it is destroyed.
    public override void Dispose()
    {
        foreach (ChapterSelectionScreen pScreen in UnityEngine.Object.FindObjectsOfType<ChapterSelectionScreen>())
        {
            // DestroyImmediate removes each screen now, before base.Dispose runs, rather than at
            // the end of a frame.
            UnityEngine.Object.DestroyImmediate(pScreen);
        }
        base.Dispose();
    }
}
