/*
 * Three tests on a fresh player's lives. The first starts the menu, spends one life and runs the
 * frame loop to just before the refill, checking the count and timer labels, then past it. The
 * second checks that time waited toward a refill carries over to the next one. The third sets an
 * expiry one minute ahead, which lets a player with no lives play until it passes.
 */
using PooksHost;
using UnityEngine;
using Xunit;

// Energy (lives) refilled with time while the menu runs, and unlimited lives (a play's cost: BoardTests).
public class EnergyTests : EngineTest
{
    [Fact]
    public void A_spent_life_comes_back_after_the_cooldown_while_the_menu_runs()
    {
        PlayerStatus pPlayer = Player.Fresh();
        Program.Start(RepoRoot(), DataFolder, null);
        tk2dTextMesh pLives = GameObject.Find("Menu/Lives/LivesCount").GetComponent<tk2dTextMesh>();
        tk2dTextMesh pTimer = GameObject.Find("Menu/Lives/LifeTimer").GetComponent<tk2dTextMesh>();
        int iFull = pPlayer.GetEnergy();

        pPlayer.ConsumeEnergy(1);
        float fCooldown = pPlayer.GetRemainingTimeEnergyFill();
        // Stops about 30 seconds short of the refill, so the timer text fits the 00:2x or 00:3x
        // pattern below.
        EngineHost.RunSeconds(fCooldown - 30f, 1f);

        Assert.Equal(iFull - 1, pPlayer.GetEnergy());
        Assert.Equal((iFull - 1).ToString(), pLives.text);
        Assert.Matches(@"^00:[23]\d$", pTimer.text);

        EngineHost.RunSeconds(32f, 1f);

        Assert.Equal(iFull, pPlayer.GetEnergy());
        Assert.Equal(iFull.ToString(), pLives.text);
        Assert.Equal(string.Empty, pTimer.text);
        AssertNoExceptions();
    }

    [Fact]
    public void A_refill_keeps_the_part_of_a_cooldown_already_waited()
    {
        PlayerStatus pPlayer = Player.Fresh();
        int iFull = pPlayer.GetEnergy();
        pPlayer.ConsumeEnergy(3);
        float fCooldown = pPlayer.GetRemainingTimeEnergyFill();

        // Three lives are spent and 2.5 cooldowns pass: two lives come back, and half a cooldown
        // is already waited toward the third, which the next 0.5 cooldown plus 10 seconds
        // completes.
        EngineHost.RunSeconds(fCooldown * 2.5f, 10f);
        pPlayer.CheckEnergyRefill();
        Assert.Equal(iFull - 1, pPlayer.GetEnergy());

        EngineHost.RunSeconds(fCooldown * 0.5f + 10f, 10f);
        pPlayer.CheckEnergyRefill();
        Assert.Equal(iFull, pPlayer.GetEnergy());
    }

    [Fact]
    public void Unlimited_lives_let_an_empty_player_play_until_they_expire()
    {
        PlayerStatus pPlayer = Player.Fresh();
        pPlayer.ConsumeEnergy(pPlayer.GetEnergy());
        Assert.False(pPlayer.HasEnoughEnergy(1));

        pPlayer.Data.SetSubscriptionExpireDate(RenrenorTimerUtility.GetServerTimeDate().AddMinutes(1));
        Assert.True(pPlayer.HasEnoughEnergy(1));

        EngineHost.RunSeconds(61f, 1f);
        Assert.False(pPlayer.HasEnoughEnergy(1));
    }
}
