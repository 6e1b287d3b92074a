/*
 * Connects the game to its backend. It picks a server from a JSON server list, tests it, tracks
 * online or offline state, checks responses, keeps server time and wraps each game action in a
 * request. Start builds the config with the client id, then runs SelectServer. SelectServer loads
 * or reuses the list, picks an untried index, registers that server and calls StartTestServer.
 * OnTestServerResponse either reports a new version or calls DownloadGameSettings, which ends in
 * TriggerDownloadFinish. Every response passes through OnRequestResponseReceived, which can clear
 * the Passed flag and resyncs time. SelectServer and _ReCheckConnection share the tried-index list
 * and the attempt counter.
 */
using Solmevio.Crypto;
using Solmevio.JSON;
using Solmevio.Patterns;
using Solmevio.Social;
using Solmevio.Store;
using Solmevio.Trigger;
using Solmevio.Utils;
using Solmevio.Utils.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Solmevio.Web;
using Solmevio.Managers;

/// <summary>
/// The debugger view of this component shows the ready flag and the URL of the selected server.
/// </summary>
[System.Diagnostics.DebuggerDisplay("Ready = {m_bReady}, Server = {m_pSelectedServer.sServerUrl}")]
public class GameWebService : RenrenorWebServiceBase
{
    #region Constants

    /// <summary>
    /// File name that DumpRequest reads into a local before passing the serialized request to
    /// DumpLog.
    /// </summary>
    public const string LOG_FILE = "RequestLog.json";

    #endregion

    #region Properties
    /// <summary>
    /// Passed as the first argument of the web server config built in Start, next to the "md5"
    /// argument.
    /// </summary>
    public string m_sSecret = "YOUR_SECRET_HERE";
    /// <summary>
    /// Base address for the server list; SelectServer and _ReCheckConnection both append the server
    /// list file name to it.
    /// </summary>
    public string m_sServerListUrl = "http://127.0.0.1/pooks-backend/www/serverlist/";
    /// <summary>
    /// Raw JSON server list. SelectServer downloads the list only while this equals string.Empty,
    /// then stores the downloaded text here so later selections reuse it.
    /// </summary>
    public string m_sServerList;
    /// <summary>
    /// Start sets this to true before building the config, so a value set in the inspector does not
    /// reach the config.
    /// </summary>
    public bool m_bCompressionEnabled = true;
    public bool m_bDebug = false;
    /// <summary>
    /// Gates every DumpLog and DumpRequest call in Awake, OnRequestError and
    /// OnRequestResponseReceived.
    /// </summary>
    public bool m_bRecordRequests = false;
    protected bool m_bOnline = false;
    /// <summary>
    /// Enumerator of the running recheck, kept so CheckConnection and CheckConnectionCoroutine can
    /// stop it before starting a new one.
    /// </summary>
    private IEnumerator m_pCheckConnectionRoutine = null;
    public string ServerList
    {
        get { return m_sServerList; }
        set { m_sServerList = value; }
    }
    /// <summary>
    /// Upper bound for m_iSelectServerAttempts; with 2, a server list download is retried at most
    /// twice before the service goes offline.
    /// </summary>
    private int m_iMaxRetries = 2;
    /// <summary>
    /// Incremented on each failed list download in both SelectServer and _ReCheckConnection;
    /// OnStartSelectServer is the only place that resets it to 0.
    /// </summary>
    private int m_iSelectServerAttempts;
    /// <summary>
    /// Indices of the server list entries already tried, so repeated selections rotate through the
    /// servers before one repeats.
    /// </summary>
    private ArrayList m_lServerIndexTested = new ArrayList();

    /// <summary>
    /// Non-null from the moment a recheck starts until _ReCheckConnection clears it at its end;
    /// IsCheckingConnection relies on this.
    /// </summary>
    private Coroutine m_pCheckConnectionCoroutine;
    /// <summary>
    /// Last Unix time reported by the server, paired with the realtime clock reading below taken
    /// when it arrived.
    /// </summary>
    private int m_iLastServerUnixTimeReceived = 0;
    private float m_fTimeServerTimeReceived = 0f;

    /// <summary>
    /// Created again after every download finish; while it runs, CheckDownloadGameSettings reports
    /// success without downloading.
    /// </summary>
    protected RealTimeCooldown m_pDownloadCooldown;
    /// <summary>
    /// Callback of the pending settings download; TriggerDownloadFinish calls it once and clears
    /// it.
    /// </summary>
    protected Action<bool> m_delDownload;
    #endregion

    #region ActionParsing
    /// <summary>
    /// Actions that CallWebServer fails at once while the service is not ready; the list is empty
    /// here, so no action fails that way.
    /// </summary>
    private List<string> m_lListOfActionsNotAllowedOffline = new List<string>()
    {
    };
    #endregion

    #region Methods
    /// <summary>
    /// Casts the base singleton to this type; if the base instance is another subclass, the cast
    /// throws InvalidCastException.
    /// </summary>
    public static GameWebService GetInstance()
    {
        RenrenorWebServiceBase pInstance = RenrenorWebServiceBase.GetInstance();
        GameWebService pComponent = (GameWebService)pInstance;
        return pComponent;
    }

    /// <summary>
    /// Counts whole seconds, raising the count before each one-second wait and comparing after it.
    /// With the default 3.0 the counts 1, 2 and 3 pass and the callback runs after the fourth wait,
    /// about four seconds after start.
    /// </summary>
    private IEnumerator HandleTimeout(Action delOnTimeOut = null, float fDefaultTimeOut = 3.0f)
    {
        float fElapsedTime = 0;
        while (true)
        {
            fElapsedTime++;            
            yield return new WaitForSeconds(1);
            if (fElapsedTime > fDefaultTimeOut)
            { 
                delOnTimeOut();
                yield break;
            }
        }
    }

    /// <summary>
    /// True while fewer selection attempts than m_iMaxRetries have been made: with the limit 2,
    /// attempts 0 and 1 give true and 2 gives false.
    /// </summary>
    protected bool HasServerAvailable()
    {
        if (m_iSelectServerAttempts >= m_iMaxRetries)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Checks that every index from 0 to iCount - 1 is in the tried list; with iCount 0 the loop
    /// does not run and the result is true.
    /// </summary>
    private bool AllServersTested(int iCount)
    {
        for (int i = 0; i < iCount; i++)
        {
            if (!this.m_lServerIndexTested.Contains(i))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Timeout handler for SelectServer: stops the selection and puts the service offline.
    /// </summary>
    protected void OnSelectServerTimeout()
    {
        StopCoroutine("SelectServer");
        this.SetOffline();
    }

    /// <summary>
    /// Starts a timeout watcher, gets the server list, picks one entry and hands it to
    /// StartTestServer. On a failed download it waits one second, then runs a nested SelectServer
    /// to completion, stops its own watcher and exits, so only the innermost call goes on to parse
    /// and test. The watcher is stopped once the list is in hand, so the timeout only covers the
    /// download.
    /// </summary>
    protected IEnumerator SelectServer()
    {
        IEnumerator pTimeOutHandler = HandleTimeout(OnSelectServerTimeout);
        StartCoroutine(pTimeOutHandler);

        // The list is downloaded only when nothing is cached; a cached list skips the network.
        if (m_sServerList == string.Empty)
        {
            string sUrl = this.m_sServerListUrl + "server.list.2.0.1";
            Log("Load ServerList: " + sUrl, 4);

            WWW www = new WWW(sUrl);
            yield return www;

            if (www.error != null)
            {
                if (m_iSelectServerAttempts < m_iMaxRetries)
                {
                    Debug.LogWarning("Error:" + www.error + ". Try again in 1 seconds");
                    m_iSelectServerAttempts++;
                    yield return new WaitForSeconds(1f);
                    // The nested call has its own watcher and does the parsing and testing, so
                    // this call stops its watcher and returns right after it.
                    yield return StartCoroutine(SelectServer());
                    StopCoroutine(pTimeOutHandler);
                    yield break;
                }
                else
                {
                    // With attempts used up the service goes offline; execution then goes on to
                    // the parsing below with the cached list unchanged.
                    SetOffline();
                    yield return null;
                }

            }
            else
                m_sServerList = www.text;
        }
        else
        {
            m_sServerList = ServerList;
        }

        // Stopping the watcher here keeps the timeout from firing while the chosen server is being
        // tested.
        StopCoroutine(pTimeOutHandler);
        JsonObjectHelper pObjects = new JsonObjectHelper(m_sServerList);
        if (pObjects.IsInitialized())
        {
            ArrayList vServers = pObjects.ToArray();
            int iServer = 0;
            // With a single entry the index stays 0, so that server is chosen every time and no
            // random choice is made.
            if (vServers.Count > 1)
            {
                // Once every index has been tried the list is cleared so rotation starts over.
                // Example: with 3 servers and tried {0, 2}, only index 1 passes the loop below;
                // with tried {0, 1, 2} the list is cleared and any index is accepted.
                if (AllServersTested(vServers.Count))
                {
                    this.m_lServerIndexTested.Clear();
                }
                // The integer overload of Random.Range excludes its upper bound, so with 3 servers
                // the result is 0, 1 or 2.
                iServer = UnityEngine.Random.Range(0, vServers.Count);
                while (this.m_lServerIndexTested.Contains(iServer))
                {
                    Debug.Log("repeated index:" + iServer);
                    iServer = UnityEngine.Random.Range(0, vServers.Count);
                }
            }

            // Recording the index before testing means a failed server is skipped on the next
            // selection.
            this.m_lServerIndexTested.Add(iServer);
            string sServer = vServers[iServer].ToString();

            // The server string is passed as both the first and third arguments, with a URL
            // template that joins the server URL and the action name.
            RenrenorServerConfig pServerConfig = new RenrenorServerConfig(sServer, "%SERVER_URL%/%ACTION%", sServer);
            GetInstance().AddServer(pServerConfig);
            // Continues the startup chain: the server test response decides between a version
            // notice and the settings download.
            StartTestServer();
        }
        else
        {
            Debug.Log("Solmevio server is down!");
            this.SetOffline();
        }
    }

    protected void OnStartSelectServer()
    {
        bool bServerAvailable = true;
        if (bServerAvailable)
        {
            // Resetting the counter gives this selection the full retry budget again.
            m_iSelectServerAttempts = 0;
            StartCoroutine("SelectServer");
        }
        else
        {
            this.SetOffline();
            Debug.Log("Failed to connect to an available Server... Starting game as Offline-mode");
        }
    }

    /// <summary>
    /// Builds the client id from a fixed game number, a fixed 23, the numeric platform value and a
    /// fixed suffix; a platform value of 11 gives "1.23.11-2.0.1". Start sends it as the "ci"
    /// default parameter.
    /// </summary>
    public static string GetClientId()
    {
        int iPlatform = (int)Application.platform;
        int iGame = 1;
        return iGame + "." + 23 + "." + iPlatform + "-2.0.1";
    }

    /// <summary>
    /// Parses the whole response body and, if that succeeds, wraps only its "result" table. When
    /// the body does not parse, the unparsed helper is returned, so callers should check
    /// IsInitialized.
    /// </summary>
    public static JsonObjectHelper GetJsonObjectResult(RenrenorWebRequestResponse pResponse)
    {
        JsonObjectHelper pJson = null;
        pJson = new JsonObjectHelper(pResponse.sResponse.ToString());
        if (pJson.IsInitialized())
        {
            pJson = new JsonObjectHelper(pJson.GetHastable("result"));
        }
        return pJson;
    }

    /// <summary>
    /// Wraps the whole response body, including top-level keys such as "passed", "sig" and "time";
    /// both branches return the same helper.
    /// </summary>
    public static JsonObjectHelper GetJsonObjectResponse(RenrenorWebRequestResponse pResponse)
    {
        JsonObjectHelper pJson = null;
        pJson = new JsonObjectHelper(pResponse.sResponse.ToString());

        if (pJson.IsInitialized())
        {
            return pJson;
        }
        return pJson;
    }

    /// <summary>
    /// Removes spaces and backslashes, then sorts the remaining characters before signing, so
    /// neither formatting nor key order in the encoded JSON changes the signature. Example: {"a":
    /// 1} becomes {"a":1}, and sorting by character code gives ""1:a{}.
    /// </summary>
    public string GenerateResponseSigned(string sRaw)
    {
        sRaw = sRaw.Replace(" ", string.Empty);
        sRaw = sRaw.Replace(@"\", string.Empty);
        char[] vChar = sRaw.ToCharArray();
        Array.Sort<char>(vChar);
        sRaw = new string(vChar);
        return GenerateSignature(sRaw);
    }

    /// <summary>
    /// Stops any recheck still running before starting a new one, so at most one _ReCheckConnection
    /// runs from these entry points.
    /// </summary>
    public void CheckConnection(bool bShowLoading, bool bRestartIfNecessary)
    {
        if (m_pCheckConnectionRoutine != null)
        {
            this.StopCoroutine(m_pCheckConnectionRoutine);
        }
        m_pCheckConnectionRoutine = _ReCheckConnection(bShowLoading, bRestartIfNecessary);
        m_pCheckConnectionCoroutine = StartCoroutine(m_pCheckConnectionRoutine);
    }

    /// <summary>
    /// Same as CheckConnection, but yields until the recheck finishes, so a caller can wait on it
    /// inside its own coroutine.
    /// </summary>
    public IEnumerator CheckConnectionCoroutine(bool bShowLoading, bool bRestartIfNecessary)
    {
        if (m_pCheckConnectionRoutine != null)
        {
            this.StopCoroutine(m_pCheckConnectionRoutine);
        }
        m_pCheckConnectionRoutine = _ReCheckConnection(bShowLoading, bRestartIfNecessary);
        m_pCheckConnectionCoroutine = this.StartCoroutine(m_pCheckConnectionRoutine);
        yield return m_pCheckConnectionCoroutine;
    }
    /// <summary>
    /// Also reports true while a recheck of this class is pending, on top of the base class's own
    /// check.
    /// </summary>
    public override bool IsCheckingConnection()
    {
        bool bIsChecking = base.IsCheckingConnection();
        if (!bIsChecking && m_pCheckConnectionCoroutine != null)
        {
            bIsChecking = true;
        }
        return bIsChecking;
    }

    /// <summary>
    /// Rechecks reachability, registers a server from the list and tests it. With iCheckCount 1, an
    /// unreachable network at the first check drops the count to 0 after one 0.5 s wait and ends
    /// the loop. A count of 0 then forces offline even if the network came back during the wait.
    /// Otherwise the "#test" request decides online or offline, and GameManager is updated only
    /// when its status differs.
    /// </summary>
    protected IEnumerator _ReCheckConnection(bool bShowLoading, bool bRestartIfNecessary)
    {
        int iCheckCount = 1;
        bool bIsOnline = false;
        if (bShowLoading)
        {
            this.ShowLoadingWithTimeout("RecheckingConnection");
        }

        while (iCheckCount > 0 && Application.internetReachability == NetworkReachability.NotReachable)
        {
            iCheckCount--;
            Debug.Log("No Internet Connection... trying again withing 0.5s");
            yield return new WaitForSeconds(0.5f);
        }

        // Default list when nothing is cached; this method never writes the downloaded text back
        // into m_sServerList.
        string sServerList = "[]";
        if (ServerList == string.Empty)
        {
            string sListUrl = this.m_sServerListUrl + "/server.list.2.0.1";
            Debug.Log("Load ServerList: " + sListUrl);

            WWW pListRequest = new WWW(sListUrl);
            yield return pListRequest;

            if (pListRequest.error != null)
            {
                // Unlike SelectServer, a failed download here does not start a nested attempt; it
                // only counts the attempt and pauses for one second.
                if (m_iSelectServerAttempts < m_iMaxRetries)
                {
                    Debug.LogWarning("Error:" + pListRequest.error + ". Try again in 1 seconds");
                    m_iSelectServerAttempts++;
                    yield return new WaitForSeconds(1f);
                }
                else
                {
                    yield return null;
                }
            }
            sServerList = pListRequest.text;
        }
        else
        {
            sServerList = ServerList;
        }

        JsonObjectHelper pObjects = new JsonObjectHelper(sServerList);
        if (pObjects.IsInitialized())
        {
            ArrayList vServers = pObjects.ToArray();
            int iServer = 0;
            if (vServers.Count > 1)
            {
                if (AllServersTested(vServers.Count))
                {
                    this.m_lServerIndexTested.Clear();
                }
                iServer = UnityEngine.Random.Range(0, vServers.Count);
                while (this.m_lServerIndexTested.Contains(iServer))
                {
                    Debug.Log("repeated index:" + iServer);
                    iServer = UnityEngine.Random.Range(0, vServers.Count);
                }
            }

            this.m_lServerIndexTested.Add(iServer);
            string sServer = vServers[iServer].ToString();

            RenrenorServerConfig pServerConfig = new RenrenorServerConfig(sServer, "%SERVER_URL%/%ACTION%", sServer);
            // Adds the chosen server to this instance directly, without a separate server test;
            // the reachability test comes below.
            this.AddServer(pServerConfig);
        }
        else
        {
            Debug.Log("Solmevio server is down!");
        }

        // A count of 0 means the network was unreachable at the first check, so the server test is
        // skipped.
        if (iCheckCount <= 0)
        {
            Debug.LogWarning("Failed to detected Internet Connection... Starting game as Offline-mode");
            bIsOnline = false;
        }
        else
        {
            bIsOnline = true;
            GetInstance().RefreshServer(true);
            // An empty test URL means no usable server is selected, so the service goes offline
            // without sending a request.
            string sTestUrl = GetInstance().Server.GetUrl("#test");
            if (sTestUrl != string.Empty)
            {
                WWW pTestRequest = new WWW(sTestUrl);
                yield return pTestRequest;

                if (pTestRequest.error != null)
                {
                    Debug.LogWarning("Game Server is unreacheable. Game is offline-mode! " + pTestRequest.error);
                    bIsOnline = false;
                    this.SetOffline();
                }
                else
                {
                    this.SetOnline();
                }
            }
            else
            {
                bIsOnline = false;
                this.SetOffline();
            }
        }

        if (bShowLoading)
        {
            this.CloseLoading("RecheckingConnection");
        }

        // GameManager is only told when its online status differs from the result of this check.
        if (SingletonClass<GameManager>.GetInstance().IsOnline() != bIsOnline)
        {
            SingletonClass<GameManager>.GetInstance().SetOnlineStatus(bIsOnline);
        }

        // Clearing the field marks the end of the recheck for IsCheckingConnection.
        m_pCheckConnectionCoroutine = null;
    }


    public int GetLastServerTimeUnix()
    {
        return m_iLastServerUnixTimeReceived;
    }

    /// <summary>
    /// Adds the real seconds elapsed since the last sync to the last server time, truncated to
    /// whole seconds. Example: time 1,000,000 received at realtime 50.0 and read at 62.7 gives
    /// 1,000,012. Before any sync both values are 0, so the result is just the seconds since
    /// startup.
    /// </summary>
    public int GetCurrentServerTimeUnix()
    {
        float fTimeDelta = Time.realtimeSinceStartup - m_fTimeServerTimeReceived;
        return (int)(m_iLastServerUnixTimeReceived + fTimeDelta);
    }

    /// <summary>
    /// Stores the server time with the local realtime reading so GetCurrentServerTimeUnix can
    /// extrapolate, and passes the same time, converted to ticks, to the timer utility.
    /// </summary>
    private void SyncServerTime(int iUnixTime)
    {
        m_iLastServerUnixTimeReceived = iUnixTime;
        m_fTimeServerTimeReceived = Time.realtimeSinceStartup;
        RenrenorTimerUtility.SetServerTime(RenrenorGeneralUtility.GetUnixDate(iUnixTime).Ticks);
    }

    /// <summary>
    /// Syncs only from responses that still count as passed and carry a "time" key at the top
    /// level.
    /// </summary>
    private void SyncServerTime(RenrenorWebRequestResponse pResponse)
    {
        if (pResponse.Passed())
        {    
            JsonObjectHelper pJson = GetJsonObjectResponse(pResponse);
            if (pJson != null && pJson.ContainsKey("time"))
            {
                SyncServerTime(pJson.GetInt("time", -1));
            }
        }
    }

    /// <summary>
    /// Requests the settings change dates for the current segment and hands them to the data
    /// downloader, which runs its download with up to 3 automatic retries. Every outcome ends in
    /// TriggerDownloadFinish: true after the downloader finishes, false when the request fails.
    /// </summary>
    private void DownloadGameSettings()
    {        
        CallRequestSettingsChangedDates((data, response) =>
        {
            if (response.Passed())
            {                
                JsonObjectHelper pJson = GetJsonObjectResult(response);
                if (pJson == null)
                {
                    Debug.LogError("Could not convert settings changed dates. Response: " + response.sResponse);
                    GameDataDownloader.GetInstance().SetFileChangeDate(null);
                    this.TriggerDownloadFinish(false);
                }
                else
                {
                    GameDataDownloader.GetInstance().SetFileChangeDate(pJson);
                    StartCoroutine(GameDataDownloader.GetInstance().InitDownloadCoroutineAutoRetry(
                        this, 
                        delegate ()
                        {
                            TriggerDownloadFinish(true);
                        },
                        3));
                }
            }
            else
            {
                GameDataDownloader.GetInstance().SetFileChangeDate(null);
                this.TriggerDownloadFinish(false);
            }
        });
    }

    /// <summary>
    /// Not ready reports false right away; during the cooldown it reports true without downloading;
    /// otherwise it stores the callback and downloads. A second call during a running download
    /// replaces the stored callback.
    /// </summary>
    public void CheckDownloadGameSettings(Action<bool> delOnFinish)
    {
        if (this.IsReady())
        {
            if (m_pDownloadCooldown == null || !m_pDownloadCooldown.IsInCooldown())
            {
                m_delDownload = delOnFinish;
                DownloadGameSettings();
            }
            else
            {
                delOnFinish(true);
            }
            
        }
        else
        {
            Debug.Log("Cant download with offline mode.");
            delOnFinish(false);
        }
    }

    /// <summary>
    /// Raises the downloaded event, then calls and clears the stored callback. Each finish, failed
    /// or not, starts a new cooldown whose length comes from the game definitions.
    /// </summary>
    protected void TriggerDownloadFinish(bool bSuccess)
    {
        RenrenorTriggerManager.TriggerEvent(RenrenorWebServiceEvents.OnServerDataDownloaded.ToString(), bSuccess);
        if (m_delDownload != null)
        {
            m_delDownload(bSuccess);
            m_delDownload = null;
        }

        float fCooldownTime = SingletonClass<GameManager>.GetInstance().GameDefs.GetPvpCheckFilesCooldown();
        m_pDownloadCooldown = new RealTimeCooldown(fCooldownTime);
    }
    #endregion

    #region GameDataDownloaderHelpers
    /// <summary>
    /// Segment sent with the settings dates request and placed in the config path URL; "none" until
    /// SetSegment is called.
    /// </summary>
    protected string m_sSegment = "none";
    public void SetSegment(string sValue)
    {
        m_sSegment = sValue;
    }
    public string GetSegment()
    {
        return m_sSegment;
    }

    /// <summary>
    /// Completes a callback at once with an empty request and an empty response marked Passed,
    /// without any network traffic.
    /// </summary>
    private void TriggerDummyResponse(RenrenorWebRequestCallback pCallback)
    {
        if (pCallback != null)
        {
            pCallback(
                new RenrenorWebRequestData(),
                new RenrenorWebRequestResponse(
                    string.Empty,
                    string.Empty,
                    RenrenorWebRequestResponseCode.Passed
                    )
                );
        }
    }

    /// <summary>
    /// Builds the config path URL from the selected server, the "ci" default parameter and the
    /// segment. For a server URL S, ci "1.23.11-2.0.1" and segment "none" the result is S +
    /// "/RequestConfigPath/1.23.11-2.0.1/none/". A missing "ci" leaves the out value null and
    /// throws.
    /// </summary>
    public string GetDownloadSettingsUrl()
    {
        string sUrl = string.Empty;
        string sCI = string.Empty;

        this.m_pConfig.lDefaultParams.TryGetValue("ci", out sCI);
        
        if (sCI == null)
        {
            throw new ServerNotWellConfiguredException("custom field ci must be passed to WebService Config");
        }
        
        sUrl = this.m_pSelectedServer.GetServerUrl() + "/RequestConfigPath/" + sCI + "/" + GetSegment() + "/";
        return sUrl;
    }
    #endregion
    #region RenrenorWebService

    public override void Awake()
    {
        base.Awake();
        // The compression utility is installed before any request, so ParseResponse can detect and
        // expand compressed bodies.
        SetCompressionUtility(new StringCompressionUtility());
        if (m_bRecordRequests)
        {
            DumpLog("-------------------- SESSION START ---------------------");
        }
    }

    void Start()
    {
        m_bCompressionEnabled = true;

        Dictionary<string, string> lDefaultParams = new Dictionary<string, string>();
        lDefaultParams.Add("ci", GetClientId());

        // The config carries the secret, the default parameters with the client id, the "md5"
        // argument and the forced compression flag.
        RenrenorWebServerConfig pConfig = new RenrenorWebServerConfig(m_sSecret, 5f, 1f, lDefaultParams, true, "md5", m_bCompressionEnabled, 15f);
        // Init runs before SelectServer, so the config and default parameters exist before the
        // first test request is sent.
        this.Init(pConfig);
        this.StartCoroutine(SelectServer());
        m_CacheManager.SetStatus(true);
        // These actions go on the cache manager's ignore list: the save and Facebook sync calls,
        // the two settings requests and the Google and Apple receipts.
        m_CacheManager.AddToIgnoreList("ProcessSavePlayerProgress");
        m_CacheManager.AddToIgnoreList("ProcessVerifyPlayerSyncFacebook");
        m_CacheManager.AddToIgnoreList("RequestSettingsChangedDates");
        m_CacheManager.AddToIgnoreList("RequestConfigPath");
        m_CacheManager.AddToIgnoreList("ProcessGoogleReceipt");
        m_CacheManager.AddToIgnoreList("ProcessAppleReceipt");
    }

    /// <summary>
    /// Tests the registered server; with no servers, or when the base reports none available, the
    /// service goes offline instead.
    /// </summary>
    protected void StartTestServer()
    {
        try
        {
            if (GetInstance().Servers.Count > 0)
            {
                GetInstance().TestServer(OnTestServerResponse);
            }
            else
            {
                SetOffline();
            }
        }
        catch (ServersNotAvailableException)
        {
            this.SetOffline();
            Debug.Log("Failed to connect to an available Server... Starting game as Offline-mode");
        }
    }

    /// <summary>
    /// A passed test whose result has "fu" other than "0" reports a new version and stops, storing
    /// the "fu" preference only when "um" is "1". Any other passed test clears that preference and
    /// downloads settings, even if the result did not parse. A failed test with the preference
    /// still stored from an earlier response reports the new version instead of going offline.
    /// </summary>
    protected void OnTestServerResponse(RenrenorWebRequestData pRequest, RenrenorWebRequestResponse pResponse)
    {
        if (pResponse.Passed())
        {
            JsonObjectHelper pJson = GetJsonObjectResult(pResponse);
            if (pJson.IsInitialized())
            {
                if(pJson.GetString("fu") != "0")
                {
                    Debug.LogWarning ("This version is out of date");
                    //CHECK IF FORCE UPDATING GAME
                    if(pJson.GetString("um") == "1")
                    {
                        PlayerPrefs.SetString ("fu", "1");
                    }
                    else
                    {
                        PlayerPrefs.DeleteKey ("fu");
                    }
                    PooksRenrenorTriggerManager.TriggerEvent (PooksGameEvents.NewVersionAvailable, this.IsReady());
                    return;
                }
                else
                {
					PlayerPrefs.DeleteKey ("fu");
                }
            }
            this.DownloadGameSettings(); 
        }
        else
        {
            if (PlayerPrefs.HasKey("fu"))
            {
				PooksRenrenorTriggerManager.TriggerEvent (PooksGameEvents.NewVersionAvailable, this.IsReady());
                return;
            }
            this.SetOffline();
            Debug.Log("Failed to connect to an available Server... Starting game as Offline-mode");
        }
    }

    protected override void OnRequestError(RenrenorWebRequest pRequest)
    {
        if (m_bRecordRequests)
        {
            DumpLog("#### ERROR  ######");
            DumpLog(pRequest.WWW.error);
            DumpLog("##########################");
        }

        // Only errors the request cannot retry by itself start a silent recheck, and only while
        // the service counts as ready.
        if (!pRequest.CanAutoRetry() && this.IsReady())
        {
            CheckConnection(false, false);
        }

        base.OnRequestError(pRequest);
    }

    /// <summary>
    /// Runs on every received response before it is handed on. A top-level "passed" of 0 clears the
    /// Passed flag. Otherwise a present "sig" is checked against a signature of the remaining
    /// fields, and a mismatch also clears the flag. Time sync runs after these checks, so rejected
    /// responses do not update server time.
    /// </summary>
    protected override void OnRequestResponseReceived(RenrenorWebRequest pRequest)
    {
        RenrenorWebRequestResponse pResponse = pRequest.RequestResponse;
        WWW pRequestData = pRequest.WWW;

        if (m_bRecordRequests)
        {
            DumpRequest(pRequest);
        }

        if (pRequestData.error == null)
        {
            JsonObjectHelper pJson = GetJsonObjectResponse(pResponse);
            if (pJson != null && pJson.IsInitialized())
            {
                int iCheckPass = pJson.GetInt("passed", -1);
                
                if (iCheckPass == 0)
                {
                    pResponse.ResultCode = pResponse.ResultCode.Remove(RenrenorWebRequestResponseCode.Passed);
                }
                else if (pJson.ContainsKey("sig"))
                {
                    //ValidateSignedResponse
                    string sSig = pJson.GetString("sig");
                    // "sig" is removed before encoding so the signature is computed over the other
                    // fields only, matching what the server signed.
                    Hashtable pJsonClon = pJson.ToHashtable();
                    pJsonClon.Remove("sig");
                    string sJson = MiniJSON.JsonEncode(pJsonClon);
                    string sGenSig = GenerateResponseSigned(sJson);
                    if (sSig != sGenSig)
                    {
                        Debug.LogWarning("Signed Response is invalid");
                        pResponse.ResultCode = pResponse.ResultCode.Remove(RenrenorWebRequestResponseCode.Passed);
                    }
                }
            }
            
            SyncServerTime(pResponse);
        }

        pRequest.RequestResponse = pResponse;
    }

    public override RenrenorWebRequest CallWebServer(RenrenorWebRequestData pData, params RenrenorWebRequestCallback[] pCallbacks)
    {
        // "#test" is exempt so connection tests can run before the service is ready. In both
        // not-ready branches the method returns null, so callers must handle a null request.
        if (!this.IsReady() && pData.sAct != "#test")
        {
            if (m_lListOfActionsNotAllowedOffline.Contains(pData.sAct))
            {
                OnRequestResponseDone(RenrenorWebRequest.CreateFailureRequest(pData, pCallbacks));
                return null;
            }
            else
            {
                RenrenorWebRequest pRequest = new RenrenorWebRequest(pData, pCallbacks);
                pRequest.AddParameters(m_pConfig.lDefaultParams);
                if (m_pConfig.bSignedRequestEnabled)
                {
                    GenerateSignature(pRequest);
                }
                string sJson = pRequest.ToJson();
                return null;
            }
        }
        else
        {
            return base.CallWebServer(pData, pCallbacks);
        }
    }

    protected void ShowLoadingWithTimeout(string sParam)
    {
    }

    protected void CloseLoading(string sParam)
    {
    }

    protected override void ShowLoadingScreen()
    {
    }

    protected override void CloseLoadingScreen()
    {
    }

    /// <summary>
    /// On success the body is expanded if compressed and kept only if it starts with "{". Any other
    /// body, such as a bare JSON array, becomes an empty string. On a transport error the error
    /// text is returned instead of a body.
    /// </summary>
    protected override string ParseResponse(WWW www)
    {
        string sResponse = string.Empty;
        if (www.error == null)
        {
            string sWebResponse = www.text;
            if (GetCompressionUtility().IsCompressed(sWebResponse))
                sWebResponse = GetCompressionUtility().UnCompress(sWebResponse);

            if (sWebResponse.StartsWith("{"))
            {
                sResponse = sWebResponse;
            }
        }
        else
        {
            sResponse = www.error;
        }
        return sResponse;
    }

    #endregion

    #region DevLog/DemoServices
    void DumpLog(string s)
    {
    }

    /// <summary>
    /// Serializes the request to JSON and passes it to DumpLog.
    /// </summary>
    void DumpRequest(RenrenorWebRequest pRequest)
    {
        string sLogName = LOG_FILE;
        string sData = pRequest.ToJson();
        DumpLog(sData);
    }
    #endregion

    #region CommunicationToServer

    /// <summary>
    /// Each friend is turned into a hashtable and the whole array is JSON-encoded into one
    /// "friends_json" parameter.
    /// </summary>
    public RenrenorWebRequest CallProcessFacebookFriends(FBUserData[] friends,RenrenorWebRequestCallback pCallback = null)
    {
        ArrayList vJsArray = new ArrayList();
        for(int i = 0; i < friends.Length; i++)
        {
            vJsArray.Add(friends[i].ToHashtable());
        }

        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_id", PlayerDataManager.Data.GetId().ToString());
        lParams.Add("friends_json", MiniJSON.JsonEncode(vJsArray).ToString());
        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("ProcessFacebookFriends", lParams, false, false, true, 1, true, true);
        return this.CallWebServer(pRequestData, pCallback);
    }

    public RenrenorWebRequest CallSavePlayerProgress(IPlayerAccount pPlayer, RenrenorWebRequestCallback pCallback = null)
    {
        // Serializes the account and delegates to the string overload, so both overloads send the
        // same action.
        return CallSavePlayerProgress(pPlayer.ToJson(), pCallback);
    }

    public RenrenorWebRequest CallSavePlayerProgress(string sPlayerJson, RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_json", sPlayerJson);
        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("ProcessSavePlayerProgress", lParams, false, false, true, 1, true, true);
        return this.CallWebServer(pRequestData, pCallback);
    }

    public RenrenorWebRequest CallProcessVerifyPlayerSyncFacebook(IPlayerAccount pData, RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_json", pData.ToJson());
        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("ProcessVerifyPlayerSyncFacebook", lParams, false, false, true, 1, true, true);
        return this.CallWebServer(pRequestData, pCallback);
    }

    /// <summary>
    /// bool.ToString sends "True" or "False" for friends_only.
    /// </summary>
    public RenrenorWebRequest CallRequestMissionRank(long iMissionId, bool bFriendsOnly = true, RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_id", PlayerDataManager.Data.GetId().ToString());
        lParams.Add("mission_id", iMissionId.ToString());
        lParams.Add("friends_only", bFriendsOnly.ToString());
        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("RequestMissionRank", lParams, false, false, true, 1, true, true);
        return this.CallWebServer(pRequestData, pCallback);
    }

    public RenrenorWebRequest CallRequestWorldFriends(long iWorldId, RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_id", PlayerDataManager.Data.GetId().ToString());
        lParams.Add("world_id", iWorldId.ToString());
        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("RequestWorldFriends", lParams, false, false, true, 1, true, true);
        return this.CallWebServer(pRequestData, pCallback);
    }

    public RenrenorWebRequest CallRequestSettingsChangedDates(RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("segment", GetSegment());
        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("RequestSettingsChangedDates", lParams, false, false, true, 1, true, true);
        return this.CallWebServer(pRequestData, pCallback);
    }

    public string GetAssetbundleDownloadUrl(string sBundleFileName, string sBundleVersionName)
    {
        return GetAssetbundleDownloadUrl(sBundleVersionName);
    }

    public string GetAssetbundleDownloadUrl(string sBundleVersionName)
    {
        string sUrl = this.Server.GetUrl(string.Concat("RequestAssetbundle/", sBundleVersionName));
        return sUrl;
    }

    public RenrenorWebRequest CallProcessSaveInstalledApplications(string sPlayerJson, string sJsonApps, RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_json", sPlayerJson);
        lParams.Add("appList", sJsonApps);
        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("ProcessSaveInstalledApplications", lParams, false, false, true, 1, true, true);

        return this.CallWebServer(pRequestData, pCallback);
    }

    public RenrenorWebRequest CallProcessCheckForMigrationActions(RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_id", PlayerDataManager.Data.GetId().ToString());

        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("ProcessCheckForMigrationActions", lParams, false, false, true, 1, true, true);

        return this.CallWebServer(pRequestData, pCallback);
    }

    /// <summary>
    /// bool.ToString sends "True" or "False" for completed.
    /// </summary>
    public RenrenorWebRequest CallProcessUpdateMigrationStatus(long migration_id, bool completed, RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_id", PlayerDataManager.Data.GetId().ToString());
        lParams.Add("migration_id", migration_id.ToString());
        lParams.Add("completed", completed.ToString());
        
        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("ProcessUpdateMigrationStatus", lParams, false, false, true, 1, true, true);

        return this.CallWebServer(pRequestData, pCallback);
    }

    public RenrenorWebRequest CallProcessVerifyAccountSynchronization(IPlayerAccount pPlayer, RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_json", pPlayer.ToJson());

        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("ProcessVerifyAccountSynchronization", lParams, false, false, true, 1, true, true);

        return this.CallWebServer(pRequestData, pCallback);
    }

    public RenrenorWebRequest CallRequestPlayerProgress(IPlayerAccount pPlayer, RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_json", pPlayer.ToJson());
        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("RequestPlayerProgress", lParams, false, false, true, 1, true, true);
        return this.CallWebServer(pRequestData, pCallback);
    }

    /// <summary>
    /// The id array is JSON-encoded into a single "id_list" parameter.
    /// </summary>
    public RenrenorWebRequest CallRequestPlayerData(int[] vIds, RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("id_list", MiniJSON.JsonEncode(vIds));
        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("RequestPlayerData", lParams, false, false, true, 1, true, true);
        return this.CallWebServer(pRequestData, pCallback);
    }

    public RenrenorWebRequest CallProcessMissionRankUpdate(long iMissionId, int iScore, RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_id", PlayerDataManager.Data.GetId().ToString());
        lParams.Add("mission_id", iMissionId.ToString());
        lParams.Add("score", iScore.ToString());
        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("ProcessMissionRankUpdate", lParams, false, false, true, 1, true, true);
        return this.CallWebServer(pRequestData, pCallback);
    }

    public RenrenorWebRequest CallRequestPlayerFriends(RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_id", PlayerDataManager.Data.GetId().ToString());

        // Unlike most calls here, this one passes false as the third flag and adds a trailing 5f
        // argument.
        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("RequestPlayerFriends", lParams, false, false, false, 1, true, true, 5f);

        return this.CallWebServer(pRequestData, pCallback);
    }

    public RenrenorWebRequest CallRequestMissionFriends(long iWorldId, long iMissionId = -1, RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_id", PlayerDataManager.Data.GetId().ToString());
        lParams.Add("world_id", iWorldId.ToString());
        lParams.Add("mission_id", iMissionId.ToString());
        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("RequestMissionFriends", lParams, false, false, true, 1, true, true);
        return this.CallWebServer(pRequestData, pCallback);
    }

    public RenrenorWebRequest CallRequestMPData(RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_id", PlayerDataManager.Data.GetId().ToString());

        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("RequestMPData", lParams, false, false, false, 1, true, true, 6f);

        return this.CallWebServer(pRequestData, pCallback);
    }

    public RenrenorWebRequest CallRequestRandomOpponent(RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_id", PlayerDataManager.Data.GetId().ToString());
        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("RequestRandomOpponent", lParams, false, false, false, 1, true, true, 3f);
        return this.CallWebServer(pRequestData, pCallback);
    }

    /// <summary>
    /// Shares the action of CallRequestFriendsRanking but sends only_friends "0". When bFindMe is
    /// false, player_id is "-1" instead of the local player's id.
    /// </summary>
    public RenrenorWebRequest RequestGlobalRank(int iOffSet, int iStep, bool bFindMe, RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        if (bFindMe)
        {
            lParams.Add("player_id", PlayerDataManager.Data.GetId().ToString());
        }
        else
        {
            lParams.Add("player_id", "-1");
        }
        lParams.Add("step", iStep.ToString());
        lParams.Add("offset", iOffSet.ToString());
        lParams.Add("only_friends", "0");
        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("RequestGlobalRankWithOffset", lParams, false, false, false, 1, true, true, 7f);
        return this.CallWebServer(pRequestData, pCallback);
    }

    /// <summary>
    /// Same action as RequestGlobalRank with only_friends "1", always sending the local player's
    /// id.
    /// </summary>
    public RenrenorWebRequest CallRequestFriendsRanking(int iOffSet, int iStep, RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_id", PlayerDataManager.Data.GetId().ToString());
        lParams.Add("step", iStep.ToString());
        lParams.Add("offset", iOffSet.ToString());
        lParams.Add("only_friends", "1");
        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("RequestGlobalRankWithOffset", lParams, false, false, false, 1, true, true, 7f);
        return this.CallWebServer(pRequestData, pCallback);
    }

    /// <summary>
    /// The replace flag is sent as "1" or "0" rather than as a bool string.
    /// </summary>
    public RenrenorWebRequest CallProcessMprankUpdate(int iScore, bool bReplace, RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_id", PlayerDataManager.Data.GetId().ToString());
        lParams.Add("score", iScore.ToString());
        if (bReplace)
        {
            lParams.Add("replace", "1");
        }
        else
        {
            lParams.Add("replace", "0");
        }

        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("ProcessMprankUpdate", lParams, false, false, true, 1, true, true);
        return this.CallWebServer(pRequestData, pCallback);
    }

    public RenrenorWebRequest CallRequestPlayerRanking(long iPlayerId, RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_id", iPlayerId.ToString());
        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("GetPlayerRank", lParams, false, false, false, 1, true, true, 7f);
        return this.CallWebServer(pRequestData, pCallback);
    }

    public RenrenorWebRequest CallProcessConsumeGift(long iGiftId, RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_id", PlayerDataManager.Data.GetId().ToString());
        lParams.Add("gift_id", iGiftId.ToString());
        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("ProcessConsumeGift", lParams, false, false, true, 1, true, true);
        return this.CallWebServer(pRequestData, pCallback);
    }

    public RenrenorWebRequest CallProcessOfferView(long iOfferId, RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_id", PlayerDataManager.Data.GetId().ToString());
        lParams.Add("offer_id", iOfferId.ToString());
        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("ProcessOfferView", lParams, false, false, true, 1, true, true);
        return this.CallWebServer(pRequestData, pCallback);
    }

    /// <summary>
    /// Sends the change dates of the purchase and shopping info files known to the data downloader,
    /// together with their versions and the platform name.
    /// </summary>
    public RenrenorWebRequest CallProcessPreOrder(string sProductId, RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_id", PlayerDataManager.Data.GetId().ToString());
        lParams.Add("product_id", sProductId);
        lParams.Add("iapinfo_date", GameDataDownloader.GetInstance().GetFileChangedDate(GameDataDownloader.FILES.IAPInfo));
        lParams.Add("shoppinginfo_date", GameDataDownloader.GetInstance().GetFileChangedDate(GameDataDownloader.FILES.ShoppingInfo));
        lParams.Add("platform", Application.platform.ToString());
        lParams.Add("iapinfo_version", ShopManager.IAPINFO_VERSION.ToString());
        lParams.Add("shoppinginfo_version", ShopManager.SHOPPINGINFO_VERSION.ToString());

        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("ProcessPreOrder", lParams, false, false, true, 1, true, true);

        return this.CallWebServer(pRequestData, pCallback);
    }

    public RenrenorWebRequest CallProcessVirtualStorePreOrder(string sProductId, AvailableStore eStore, float fPrice = -1, string sCurrencyCode = "USD", RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_id", PlayerDataManager.Data.GetId().ToString());
        lParams.Add("product_id", sProductId);
        lParams.Add("platform", Application.platform.ToString());
        lParams.Add("store", eStore.ToString());
        // float.ToString formats with the current culture, and the default price of -1 is sent as
        // "-1".
        lParams.Add("price", fPrice.ToString());
        lParams.Add("currency_code", sCurrencyCode);

        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("ProcessVirtualStorePreOrder", lParams, false, false, true, 1, true, true);

        return this.CallWebServer(pRequestData, pCallback);
    }

    public RenrenorWebRequest CallRequestPendingGifts(RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_id", PlayerDataManager.Data.GetId().ToString());

        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("RequestPendingGifts", lParams, false, false, true, 1, true, true);

        return this.CallWebServer(pRequestData, pCallback);
    }

    /// <summary>
    /// Each receipt call sends the player id, the receipt and the purchase and shopping info
    /// versions; the Apple and Google calls add their store-specific fields.
    /// </summary>
    public RenrenorWebRequest CallProcessPCReceipt(string sReceipt, RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_id", PlayerDataManager.Data.GetId().ToString());
        lParams.Add("receipt_data", sReceipt);
        lParams.Add("iapinfo_version", ShopManager.IAPINFO_VERSION.ToString());
        lParams.Add("shoppinginfo_version", ShopManager.SHOPPINGINFO_VERSION.ToString());

        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("ProcessPCReceipt", lParams, false, false, true, 1, true, true);

        return this.CallWebServer(pRequestData, pCallback);
    }

    public RenrenorWebRequest CallProcessAppleReceipt(string sReceipt, string sTransactionIdentifier, RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_id", PlayerDataManager.Data.GetId().ToString());
        lParams.Add("receipt_data", sReceipt);
        lParams.Add("transaction_identifier", sTransactionIdentifier);
        lParams.Add("iapinfo_version", ShopManager.IAPINFO_VERSION.ToString());
        lParams.Add("shoppinginfo_version", ShopManager.SHOPPINGINFO_VERSION.ToString());

        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("ProcessAppleReceipt", lParams, false, false, true, 1, true, true);

        return this.CallWebServer(pRequestData, pCallback);
    }

    public RenrenorWebRequest CallProcessGoogleReceipt(string sReceipt, string sSignature, string sDeveloperPayload, RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_id", PlayerDataManager.Data.GetId().ToString());
        lParams.Add("receipt_data", sReceipt);
        lParams.Add("signature", sSignature);
        lParams.Add("developer_payload", sDeveloperPayload);
        lParams.Add("iapinfo_version", ShopManager.IAPINFO_VERSION.ToString());
        lParams.Add("shoppinginfo_version", ShopManager.SHOPPINGINFO_VERSION.ToString());

        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("ProcessGoogleReceipt", lParams, false, false, true, 1, true, true);

        return this.CallWebServer(pRequestData, pCallback);
    }

    public RenrenorWebRequest CallProcessWindowsStoreReceipt(string sReceipt, RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_id", PlayerDataManager.Data.GetId().ToString());
        lParams.Add("receipt_data", sReceipt);
        lParams.Add("iapinfo_version", ShopManager.IAPINFO_VERSION.ToString());
        lParams.Add("shoppinginfo_version", ShopManager.SHOPPINGINFO_VERSION.ToString());

        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("ProcessWindowsStoreReceipt", lParams, false, false, true, 1, true, true);

        return this.CallWebServer(pRequestData, pCallback);
    }

    /// <summary>
    /// The purchase list is JSON-encoded into one "purchase_list" parameter.
    /// </summary>
    public RenrenorWebRequest CallProcessGoogleCheckOwnedItems(List<Hashtable> lPurchaseData, RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_id", PlayerDataManager.Data.GetId().ToString());
        lParams.Add("purchase_list", MiniJSON.JsonEncode(lPurchaseData));
        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("ProcessGoogleCheckOwnedItems", lParams, false, false, true, 1, true, true);
        return this.CallWebServer(pRequestData, pCallback);
    }

    /// <summary>
    /// Sends the given log text as "content" together with the local player's id.
    /// </summary>
    public RenrenorWebRequest CallProcessCollectPlayerLog(string sContent, RenrenorWebRequestCallback pCallback = null)
    {
        Dictionary<string, string> lParams = new Dictionary<string, string>();
        lParams.Add("player_id", PlayerDataManager.Data.GetId().ToString());
        lParams.Add("content", sContent.ToString());
        RenrenorWebRequestData pRequestData = new RenrenorWebRequestData("ProcessCollectPlayerLog", lParams, false, false, true, 1, true, true);
        return this.CallWebServer(pRequestData, pCallback);
    }
    #endregion
}
