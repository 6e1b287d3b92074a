/*
 * Two tests on a fresh player: one pays a price of 300 crystals through Price.TryBuy and checks
 * the balance both live and after LoadSave reads the save back. The other starts the menu, empties
 * the lives, then grants the life reward twice, checking that play is allowed, that the menu shows
 * the infinite symbol and that the unlimited time adds up.
 */
using PooksHost;
using UnityEngine;
using Xunit;

// Crystals spent on a price; lives bought as a reward (unlimited lives for a time).
public class EconomyTests : EngineTest
{
    [Fact]
    public void Crystals_pay_a_price_the_player_can_afford_and_the_balance_is_saved()
    {
        PlayerStatus pPlayer = Player.Fresh();
        int iCoins = pPlayer.GetPlayerCurrency();

        Assert.True(Price.TryBuy(300));

        Assert.Equal(iCoins - 300, pPlayer.GetPlayerCurrency());
        pPlayer.LoadSave();
        Assert.Equal(iCoins - 300, pPlayer.GetPlayerCurrency());
    }

    [Fact]
    public void A_bought_day_of_lives_makes_lives_unlimited_and_a_second_day_adds_on()
    {
        PlayerStatus pPlayer = Player.Fresh();
        Program.Start(RepoRoot(), DataFolder, null);
        Transform pLives = GameObject.Find("Menu/Lives/LivesCount").transform;
        pPlayer.ConsumeEnergy(pPlayer.GetEnergy());

        Assert.True(PlayerDataManager.GetInstance().GiveReward(ITEM_TYPE.pooks_energy, "life.refill1", 86400));
        Assert.True(pPlayer.HasEnoughEnergy(1));
        Assert.True(pLives.Find("infinite_symbol").gameObject.activeSelf);

        PlayerDataManager.GetInstance().GiveReward(ITEM_TYPE.pooks_energy, "life.refill1", 86400);
        // Each grant is 86400 seconds, one day; the range lets the total be a little under two
        // days.
        Assert.InRange(pPlayer.UnlimitedLifeDaysRemaining(), 1.99, 2.0);
    }
}
