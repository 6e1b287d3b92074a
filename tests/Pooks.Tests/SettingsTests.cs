using System.Globalization;
using Solmevio.Patterns;
using UnityEngine;
using Xunit;

// The game's data files: settings (GameDefs, PlayerDefs) read from the bundled copies through GameManager, and
// the order in which the downloader fetches them from the server.
public class SettingsTests : EngineTest
{
    [Fact]
    public void Game_and_player_settings_come_from_the_bundled_files()
    {
        GameManager pManager = SingletonClass<GameManager>.GetInstance();

        // PlayerDefs.xml: EnergyCooldown 1800 (the code's default is 300).
        Assert.Equal(1800, new PlayerEnergy(0, System.DateTime.Now, pManager.PlayerDefs).EnergyCooldown);
        // GameDefs.xml: StoreUrl, a single-quoted JSON object keyed by platform.
        Assert.Equal("https://store.example/pooks/android", pManager.GameDefs.GetStoreUrl(RuntimePlatform.Android));
        Assert.Null(pManager.GameDefs.GetStoreUrl(RuntimePlatform.WindowsPlayer));
    }

    [Fact]
    public void Settings_read_the_same_where_the_decimal_mark_is_a_comma()
    {
        GameManager pManager = SingletonClass<GameManager>.GetInstance();
        CultureInfo pCulture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
        try
        {
            // GameDefs.xml: DragDecceleration 0.15, the books' shelf slowing down after a drag.
            Assert.Equal(0.15f, pManager.GameDefs.GetFloat("DragDecceleration"));
        }
        finally
        {
            CultureInfo.CurrentCulture = pCulture;
        }
    }

    [Fact]
    public void Game_data_files_are_fetched_in_priority_batches()
    {
        GameDataDownloader.GetFileList();

        // SegmentValidators (100) first, then Segment (99), then every file without a priority.
        Assert.Equal(100, GameDataDownloader.GetHighestPriority(int.MaxValue));
        Assert.Equal(99, GameDataDownloader.GetHighestPriority(100));
        Assert.Equal(0, GameDataDownloader.GetHighestPriority(99));
    }
}
