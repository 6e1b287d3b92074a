using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Solmevio.Trigger;
using Solmevio.Web;
using UnityEngine;
using Xunit;

// A1: GameWebService finds its server through the server list, tests it and asks for the settings' change dates;
// without a server the game goes on offline.
public class WebServiceTests : EngineTest
{
    private GameWebService StartWebService(string sServerListUrl)
    {
        GameObject pRoot = Root("WebService");
        GameWebService pService = pRoot.AddComponent<GameWebService>();
        pService.m_sServerListUrl = sServerListUrl;
        pService.m_sServerList = string.Empty; // what the scene file holds
        pRoot.SetActive(true);
        return pService;
    }

    [Fact]
    public void The_game_reaches_its_server_through_the_server_list()
    {
        int iPort = StartGameServer();
        bool? bDownloaded = null;
        RenrenorTriggerEvent pListener = RenrenorTriggerManager.AddEvent(RenrenorWebServiceEvents.OnServerDataDownloaded.ToString(), e => bDownloaded = e.GetParam<bool>(0));

        GameWebService pService = StartWebService("http://127.0.0.1:" + iPort + "/serverlist/");
        EngineHost.RunUntil(() => bDownloaded != null, 300, Frame);
        pListener.Cancel();

        Assert.True(bDownloaded);
        Assert.True(pService.IsReady());
        Assert.True(RenrenorTimerUtility.IsSynchronizedWithServer);
        Assert.StartsWith("http://127.0.0.1:" + iPort + "/RequestConfigPath/" + GameWebService.GetClientId() + "/", pService.GetDownloadSettingsUrl());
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
        Assert.False(pService.IsReady());
    }
}
