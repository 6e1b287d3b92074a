using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Solmevio.Trigger;
using UnityEngine;
using Xunit;

// A1: GameWebService finds its server through the server list, tests it and asks for the settings' change dates;
// without a server the game goes on offline.
public class WebServiceTests : EngineTest
{
    private Process m_pServer;

    public override void Dispose()
    {
        if (m_pServer != null)
        {
            m_pServer.Kill();
            m_pServer.WaitForExit();
            m_pServer.Dispose();
        }
        base.Dispose();
    }

    private static int FreePort()
    {
        TcpListener pListener = new TcpListener(IPAddress.Loopback, 0);
        pListener.Start();
        int iPort = ((IPEndPoint)pListener.LocalEndpoint).Port;
        pListener.Stop();
        return iPort;
    }

    // The game server stand-in (stubs/GameServer, built beside the tests) as its own process; ready once it says so.
    private int StartServer()
    {
        int iPort = FreePort();
        ProcessStartInfo pStart = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true };
        pStart.ArgumentList.Add(Path.Combine(System.AppContext.BaseDirectory, "GameServer.dll"));
        pStart.ArgumentList.Add(iPort.ToString());
        pStart.ArgumentList.Add(Path.Combine(RepoRoot(), "001_Pooks", "Resources", "GameSettings"));
        pStart.ArgumentList.Add(Path.Combine(DataFolder, "server"));
        ManualResetEventSlim pReady = new ManualResetEventSlim();
        m_pServer = new Process { StartInfo = pStart };
        m_pServer.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.StartsWith("GameServer at")) pReady.Set(); };
        m_pServer.Start();
        m_pServer.BeginOutputReadLine();
        Assert.True(pReady.Wait(10000), "the game server did not start");
        return iPort;
    }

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
        int iPort = StartServer();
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
