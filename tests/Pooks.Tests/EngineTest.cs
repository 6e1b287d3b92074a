using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Net.Sockets;
using System.Net;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using Pooks;
using PooksHost;
using UnityEngine;
using Xunit;

// Every test that drives the engine stand-in or the game's statics runs in this one collection, one at a time.
[CollectionDefinition(EngineTest.Collection, DisableParallelization = true)]
public class EngineCollection
{
}

/// <summary>
/// Base of the tests that run the game's code on the engine stand-in: each test gets the game's Resources, a data
/// folder of its own (so PlayerPrefs, ObscuredPrefs and saved files start empty) and a fresh frame loop. Objects the
/// test builds with Root are destroyed after it, as a scene change would.
/// </summary>
[Collection(EngineTest.Collection)]
public abstract class EngineTest : IDisposable
{
    public const string Collection = "Engine";
    public const float Frame = 1f / 30f;

    private readonly List<GameObject> m_lRoots = new List<GameObject>();
    private Process m_pServer;
    protected readonly string DataFolder;

    protected EngineTest()
    {
        EngineHost.ResourcesFolder = Path.Combine(RepoRoot(), "Resources");
        DataFolder = Path.Combine(Path.GetTempPath(), "pooks-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataFolder);
        EngineHost.LogToConsole = false;
        EngineHost.Reset();
        EngineHost.DataFolder = DataFolder;
        NewRun();
    }

    public virtual void Dispose()
    {
        if (m_pServer != null)
        {
            m_pServer.Kill();
            m_pServer.WaitForExit();
            m_pServer.Dispose();
        }
        foreach (GameObject pRoot in m_lRoots)
        {
            UnityEngine.Object.DestroyImmediate(pRoot);
        }
        // A test that started the game (the host's menu scene): the chapter screen keeps the gameplay scene's load in
        // a static that its OnDestroy clears, so that the next start loads the gameplay scene afresh.
        Screens pScreens = UnityEngine.Object.FindObjectOfType<Screens>();
        if (pScreens != null && pScreens.ChapterSelectionScreen != null)
        {
            UnityEngine.Object.DestroyImmediate(pScreens.ChapterSelectionScreen.gameObject);
        }
        // The scene's objects are switched off and destroyed, as unloading it does, so that the event listeners they added
        // go with them.
        foreach (Transform pObject in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            if (pObject != null && pObject.parent == null)
            {
                pObject.gameObject.SetActive(false);
                UnityEngine.Object.DestroyImmediate(pObject.gameObject);
            }
        }
        EngineHost.Reset();
        try { Directory.Delete(DataFolder, true); } catch (IOException) { }
    }

    /// <summary>
    /// What a new run of the app starts with: the game keeps some states once per process (statics), and each test is
    /// a run of its own. No Singleton has seen the app quit; no settings are downloaded, the download switch is not
    /// looked up yet, the main menu has not told that it opened, no asset bundle is loaded.
    /// </summary>
    private static void NewRun()
    {
        foreach (Type t in typeof(Screens).Assembly.GetTypes())
        {
            Type tBase = t.BaseType;
            if (tBase != null && tBase.IsGenericType && tBase.GetGenericTypeDefinition() == typeof(Singleton<>))
            {
                tBase.GetProperty("IsApplicationQuitting", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            }
        }
        GameDataDownloader.Clear();
        typeof(GameDataDownloader).GetField("m_bIsDownloadFromServer", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        typeof(Pooks.MainMenu).GetField("m_bAlreadyTriggered", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        typeof(Pooks.GameAssetBundles).GetField("m_bReady", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        Solmevio.AssetBundles.AssetBundleManager.Clear();
    }

    /// <summary>
    /// The account is checked with the server once per run too.
    /// </summary>
    protected static void NewAccountCheck()
    {
        typeof(PlayerDataManager).GetField("m_bSyncAccountWithServer", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(PlayerDataManager.GetInstance(), true);
    }

    protected static int FreePort()
    {
        TcpListener pListener = new TcpListener(IPAddress.Loopback, 0);
        pListener.Start();
        int iPort = ((IPEndPoint)pListener.LocalEndpoint).Port;
        pListener.Stop();
        return iPort;
    }

    protected string ServerFolder
    {
        get { return Path.Combine(DataFolder, "server"); }
    }

    /// <summary>
    /// The game server stand-in (stubs/GameServer, built beside the tests) as its own process on a free loopback port,
    /// with the given settings folder (default: the game's own) and options; ready once it says so. Stopped after the test.
    /// </summary>
    protected int StartGameServer(string sSettingsFolder = null, params string[] vOptions)
    {
        return StartGameServerOn(FreePort(), sSettingsFolder, vOptions);
    }

    protected int StartGameServerOn(int iPort, string sSettingsFolder = null, params string[] vOptions)
    {
        ProcessStartInfo pStart = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true };
        pStart.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GameServer.dll"));
        pStart.ArgumentList.Add(iPort.ToString());
        pStart.ArgumentList.Add(sSettingsFolder ?? Path.Combine(RepoRoot(), "Resources", "GameSettings"));
        pStart.ArgumentList.Add(ServerFolder);
        foreach (string sOption in vOptions)
        {
            pStart.ArgumentList.Add(sOption);
        }
        ManualResetEventSlim pReady = new ManualResetEventSlim();
        m_pServer = new Process { StartInfo = pStart };
        m_pServer.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.StartsWith("GameServer at")) pReady.Set(); };
        m_pServer.Start();
        m_pServer.BeginOutputReadLine();
        Assert.True(pReady.Wait(10000), "the game server did not start");
        return iPort;
    }

    /// <summary>
    /// Starts the game as the host does, its server list pointed at the game server stand-in on that port, for an
    /// account the server checks once. A player made or settings read before the scene was there looked the download
    /// switch up and read the settings without it: as in a run that starts with the scene, both are read again.
    /// </summary>
    protected void StartGameWithServer(int iPort)
    {
        typeof(GameDataDownloader).GetField("m_bIsDownloadFromServer", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        Solmevio.RenrenorConfigReaderUtility.SetFileFetcher(GameDataDownloader.GetInstance());
        NewAccountCheck();
        PooksHost.Program.Start(RepoRoot(), DataFolder, "http://127.0.0.1:" + iPort + "/serverlist/");
    }

    /// <summary>
    /// Frames until the condition holds, each with a moment for the server's replies (real HTTP) to come in.
    /// </summary>
    protected static bool Until(Func<bool> pCondition)
    {
        for (int i = 0; i < 1500 && !pCondition(); i++)
        {
            EngineHost.Step(Frame);
            Thread.Sleep(2);
        }
        return pCondition();
    }

    /// <summary>
    /// Types the commands into the host, one after the other; what the last one answered.
    /// </summary>
    protected static string Play(params string[] vCommands)
    {
        string sReply = string.Empty;
        foreach (string sCommand in vCommands)
        {
            sReply = PooksHost.Commands.Run(sCommand);
        }
        return sReply;
    }

    // The repository: two folders above the tests' sources (the build output may be anywhere).
    public static string RepoRoot([CallerFilePath] string sSourceFile = "")
    {
        return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(sSourceFile), "..", ".."));
    }

    /// <summary>
    /// An inactive root object: the test adds components and sets their serialized fields, then activates it
    /// (Awake and OnEnable run then, as when a scene loads).
    /// </summary>
    protected GameObject Root(string sName)
    {
        GameObject pObject = new GameObject(sName);
        pObject.SetActive(false);
        m_lRoots.Add(pObject);
        return pObject;
    }

    // The menu scene for a player who has opened this chapter, then the chapter until its board waits for input.
    protected GameBoard PlayChapter(int iBook, int iChapter)
    {
        PlayerStatus pPlayer = Player.Fresh();
        pPlayer.SaveUnblockedBook(iBook);
        pPlayer.SaveUnblockedLevel(6 * (iBook - 1) + iChapter);
        string sTutorial = LoadManager.Instance.GetChapterData("b" + iBook + "_l" + iChapter.ToString("000"))["level"]["tutorial_prefab"].Value;
        if (!string.IsNullOrEmpty(sTutorial))
        {
            pPlayer.CompleteTutorial(sTutorial);        // its tutorial seen
        }
        Program.Start(RepoRoot(), DataFolder, null);
        Commands.Run("tap OnlyOption");
        Commands.Run("tap StoryButton");
        Commands.Run("wait 5");
        if (iBook == 2)
        {
            Commands.Run("swipe up");                   // the shelf's next book
            Commands.Run("wait 2");
        }
        Commands.Run("tap Book" + iBook + "/BookModel");
        Commands.Run("wait 3");
        Commands.Run("tap Chapter" + iChapter);
        Commands.Run("tap PlayButton");
        Assert.True(EngineHost.RunUntil(() => GameBoard.Instance != null && GameBoard.Instance.CanReset && GameBoard.Instance.IsWaitingInput(), 600, Program.FrameTime));
        return GameBoard.Instance;
    }

    // Only these potions on the board.
    protected static void SetBoard(GameBoard pBoard, PotionValue eValue, params Coordinate[] vCells)
    {
        foreach (PotionTile pTile in pBoard.ActiveTiles.ToArray())
        {
            pBoard.SetTile(pTile.Coordinates, null);
            pBoard.Despawn(pTile);
        }
        foreach (Coordinate pCell in vCells)
        {
            pBoard.InstantiateTile(eValue, pCell);
        }
    }

    /// <summary>
    /// Fails on the first exception that the game's code threw inside the frame loop.
    /// </summary>
    protected static void AssertNoExceptions()
    {
        Assert.True(EngineHost.Exceptions.Count == 0, EngineHost.Exceptions.Count == 0 ? "" : EngineHost.Exceptions[0].ToString());
    }

    /// <summary>
    /// The game keeps one PlayerStatus for the whole process; tests that need a new player reset its data through the
    /// game's own calls (what a tamper reset does) and read the empty save of their own data folder back.
    /// </summary>
    protected static class Player
    {
        public static PlayerStatus Fresh()
        {
            PlayerStatus pStatus = PlayerStatus.Instance;
            pStatus.Data.Reset();
            pStatus.LoadSave();
            return pStatus;
        }
    }
}
