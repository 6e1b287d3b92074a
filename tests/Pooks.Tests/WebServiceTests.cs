/*
 * Each test adds a GameWebService to a fresh root, points it at a server-list URL and pumps engine
 * frames until a trigger event fires. Listeners registered with RenrenorTriggerManager store the
 * outcome in locals and are cancelled before the asserts. The reachable case checks readiness,
 * clock sync and the settings URL built from port and client id. The spoilt case runs the service
 * twice against one server, emptying GameDefs.dat between runs.
 */
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Solmevio.Trigger;
using Solmevio.Utils;
using Solmevio.Web;
using UnityEngine;
using Xunit;

// GameWebService finds its server through the server list, tests it and asks for the settings' change dates (a
// saved settings file that is spoilt is downloaded again); without a server the game goes on offline.
public class WebServiceTests : EngineTest
{
    private GameWebService StartWebService(string sServerListUrl)
    {
        GameObject pRoot = Root("WebService");
        GameWebService pService = pRoot.AddComponent<GameWebService>();
        pService.m_sServerListUrl = sServerListUrl;
        pService.m_sServerList = string.Empty; // what the scene file holds
        // The object is activated last, after both fields are set, so whatever the component does
        // on activation already sees them.
        pRoot.SetActive(true);
        return pService;
    }

    [Fact]
    public void The_game_reaches_its_server_through_the_server_list()
    {
        int iPort = StartGameServer();
        bool? bDownloaded = null;
        // The bool stays null until the event fires, then holds the event's first parameter, the
        // download result.
        RenrenorTriggerEvent pListener = RenrenorTriggerManager.AddEvent(RenrenorWebServiceEvents.OnServerDataDownloaded.ToString(), e => bDownloaded = e.GetParam<bool>(0));

        GameWebService pService = StartWebService("http://127.0.0.1:" + iPort + "/serverlist/");
        // The wait's own result is not checked; on a timeout bDownloaded stays null and
        // Assert.True fails below.
        EngineHost.RunUntil(() => bDownloaded != null, 300, Frame);
        // Cancelled before the asserts so the handler stops writing into this test's local.
        pListener.Cancel();

        Assert.True(bDownloaded);
        Assert.True(pService.IsReady());
        Assert.True(RenrenorTimerUtility.IsSynchronizedWithServer);
        Assert.StartsWith("http://127.0.0.1:" + iPort + "/RequestConfigPath/" + GameWebService.GetClientId() + "/", pService.GetDownloadSettingsUrl());
    }

    [Fact]
    public void A_settings_file_whose_saved_copy_is_spoilt_is_downloaded_again()
    {
        int iPort = StartGameServer();
        bool? bDownloaded = null;
        RenrenorTriggerEvent pListener = RenrenorTriggerManager.AddEvent(RenrenorWebServiceEvents.OnServerDataDownloaded.ToString(), e => bDownloaded = e.GetParam<bool>(0));

        Root("GameDataDownloader").SetActive(true);             // the scene's switch for downloading the settings

        // An earlier run saved the settings with the server's change dates; its GameDefs has been spoilt since.
        GameWebService pService = StartWebService("http://127.0.0.1:" + iPort + "/serverlist/");
        EngineHost.RunUntil(() => bDownloaded != null, 300, Frame);
        // The first run's GameDefs is kept, then that service is destroyed and the saved file
        // emptied, leaving the saved change dates with a spoilt file.
        string sGameDefs = FileUtility.LoadFile("GameDefs.dat");
        Object.DestroyImmediate(pService.gameObject);
        FileUtility.SaveFile("GameDefs.dat", string.Empty);

        // Reset so the next wait ends on the second run's event, not the first run's.
        bDownloaded = null;
        StartWebService("http://127.0.0.1:" + iPort + "/serverlist/");
        EngineHost.RunUntil(() => bDownloaded != null, 300, Frame);
        pListener.Cancel();

        Assert.True(bDownloaded);
        Assert.Contains("<GameDefs>", sGameDefs);
        // Both the downloader's copy and the saved file must equal the first download.
        Assert.Equal(sGameDefs, GameDataDownloader.GetInstance().GetFile(GameDataDownloader.FILES.GameDefs));
        Assert.Equal(sGameDefs, FileUtility.LoadFile("GameDefs.dat"));
    }

    [Fact]
    public void Without_a_server_the_game_goes_on_offline()
    {
        bool bOffline = false;
        RenrenorTriggerEvent pListener = RenrenorTriggerManager.AddEvent(RenrenorWebServiceEvents.OnSetOffline.ToString(), e => bOffline = true);

        GameWebService pService = StartWebService("http://127.0.0.1:" + FreePort() + "/serverlist/");
        EngineHost.RunUntil(() => bOffline, 300, Frame);
        pListener.Cancel();

        Assert.True(bOffline);
        // The offline event alone is not enough; the service must also not report ready.
        Assert.False(pService.IsReady());
    }
}
