using Solmevio.Trigger;
using UnityEngine;
using Xunit;

// The player's save kept in ObscuredPrefs and read back on the next start; an edited save resets the player.
public class PlayerSaveTests : EngineTest
{
    private PlayerStatus Launch()
    {
        PlayerStatus pStatus = new PlayerStatus();
        // What the game's finalizer does, so this player stops listening once the test is done with it.
        RenrenorTriggerManager.RemoveEvent(pStatus);
        return pStatus;
    }

    [Fact]
    public void Progress_is_restored_on_the_next_start()
    {
        PlayerStatus pFirst = Launch();
        int iCoins = pFirst.GetPlayerCurrency();
        pFirst.AddCurrency(250);
        pFirst.SaveUnblockedBook(2);
        pFirst.SaveScorePerLevel(3, 120);
        pFirst.ConsumeEnergy(2);
        pFirst.Save();

        EngineHost.DataFolder = DataFolder; // a new process: the prefs are read again from the file
        PlayerStatus pSecond = Launch();

        Assert.Equal(iCoins + 250, pSecond.GetPlayerCurrency());
        Assert.True(pSecond.IsBookUnblocked(2));
        Assert.Equal(120, pSecond.GetScorePerLevel(3));
        Assert.Equal(pFirst.GetEnergy(), pSecond.GetEnergy());
    }

    [Fact]
    public void A_save_edited_outside_the_game_resets_the_player()
    {
        PlayerStatus pStatus = Launch();
        int iCoins = pStatus.GetPlayerCurrency();
        pStatus.AddCurrency(250);

        PlayerPrefs.SetString("PLAYER_SAVE", "A" + PlayerPrefs.GetString("PLAYER_SAVE", ""));
        pStatus.LoadSave();

        Assert.Equal(iCoins, pStatus.GetPlayerCurrency());
    }
}
