/*
 * Drives an automated player that repeatedly searches for PVP matches, plays them on auto-play,
 * uses powerups and sends chat. Start disables saving and sound, then waits for the battle-mode
 * button before OnStart, which locks saves, registers triggers and begins the first search.
 * _StartFindmatch polls the lobby until a room is seen twice, then hands off to UINetwork and
 * listens for board init or join failure. OnGameBoardInit turns on auto-play, powerup bots, chat
 * and the idle timer. After the client stops, _PrepareNextBattle starts the next search, and an
 * idle timer reloads the loading scene if play stalls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Runtime.Serialization.Formatters.Binary;
using Solmevio.Utils;
using Solmevio.Trigger;
using Solmevio.NGUI;
using UnityEngine.Networking;
using UnityEngine.Networking.Types;
using Solmevio.Networking;
using Gartetec.Networking;

namespace Pooks.Networking
{
    /// <summary>
    /// Singleton component; the static m_bActive flag lets other code ask whether a bot session is
    /// running without holding a reference.
    /// </summary>
    public class GameNetworkBot : Solmevio.Patterns.SingletonComponent<GameNetworkBot>
    {
        /// <summary>
        /// One captured log entry whose display text is formatted once at construction, with a
        /// timestamp; errors also carry their stack trace.
        /// </summary>
        protected class LogData
        {
            public string m_sMessage;
            public string m_sStackTrace;
            public LogType m_eType;
            protected string m_sInfo;

            /// <summary>
            /// The parameters named like fields shadow them, so the format calls below use the
            /// passed-in values, which are the same ones just stored.
            /// </summary>
            public LogData(string m_sMessage, string sStackTrace, LogType m_eType)
            {
                this.m_sMessage = m_sMessage;
                this.m_eType = m_eType;
                this.m_sStackTrace = sStackTrace;

                string sTime = System.DateTime.Now.ToString("T");

                if (m_eType == LogType.Error)
                {
                    m_sInfo = string.Format("{2}: [{0}] {1}\nStackTrace:\n{3}", m_eType.ToString(), m_sMessage, sTime, m_sStackTrace);
                }
                else
                {
                    m_sInfo = string.Format("{2}: [{0}] {1}", m_eType.ToString(), m_sMessage, sTime);
                }
            }

            public string GetMessage()
            {
                return m_sInfo;
            }
        }

        /// <summary>
        /// Set true in Init and false in OnDestroy; OnDisable reads it to decide whether to log the
        /// shutdown notice.
        /// </summary>
        protected static bool m_bActive = false;

        public static bool IsActive()
        {
            return m_bActive;
        }

        [SerializeField]
        protected bool m_bShowLog = true;

        /// <summary>
        /// Created in Start before the log hook is added; OnLog assumes it is non-null.
        /// </summary>
        protected List<LogData> m_lLogs;

        /// <summary>
        /// Newest-first text of m_lLogs rebuilt by UpdateLog; stays null until the first
        /// non-warning log, which makes DrawGUI skip the text area.
        /// </summary>
        protected string m_sLog = null;

        private float m_fPadWidth = 60;
        private float m_fPadHeight = 60;

        protected Coroutine m_pCoroutine;
        protected RenrenorTriggerEvent m_pEventLobbyDataReceive;
        protected Coroutine m_pUnblockCoroutine;
        protected RenrenorStopwatch m_pIdleTimer;

        /// <summary>
        /// Runs as a coroutine: setup happens at once, but OnStart waits until a GameObject named
        /// "battlemodebutton" exists, plus one extra second.
        /// </summary>
        protected IEnumerator Start()
        {
            bool bEnabled = true;

            bEnabled = false;

            // When bEnabled is false the bot object is destroyed and the coroutine ends before any
            // log hook, save lock or trigger is set up.
            if (!bEnabled)
            {
                UnityEngine.Object.Destroy(gameObject);
                yield break;
            }

            // get all logs
            m_lLogs = new List<LogData>(50);

            // Subscribes to every Unity log message; OnLog drops warnings and keeps the rest.
            Application.logMessageReceived += OnLog;

            // init bot variables
            Init();


            // Polls once per real-time second, so the wait is unaffected by time scale.
            while (GameObject.Find("battlemodebutton") == null)
            {
                yield return new WaitForSecondsRealTime(1);
            }

            yield return new WaitForSecondsRealTime(1);

            OnStart();
        }

        protected void Update()
        {
            Restarter_Update();
        }

        /// <summary>
        /// Any disable destroys the bot, so it cannot be re-enabled in the same run.
        /// </summary>
        protected void OnDisable()
        {
            UnityEngine.Object.Destroy(gameObject);

            if (GameNetworkBot.IsActive())
            {
                UnityEngine.Debug.Log("GameNetworkBot disabled forever! Re-run the game to re-enable.");
            }
        }

        /// <summary>
        /// Clears the static active flag and drops every trigger registered with this object as
        /// owner.
        /// </summary>
        protected void OnDestroy()
        {
            m_bActive = false;

            RenrenorTriggerManager.RemoveEvent(this);
        }

        #region >--[ PREPARE START ]------------------------------------------------------------------------------

        /// <summary>
        /// Must run before OnStart: it sets file and save behaviour, marks the bot active and
        /// strips tutorial, audio and asset-bundle setup.
        /// </summary>
        protected void Init()
        {
            FileUtility.USE_CRYPTED_FILES = false;

            // Random fallback used only if reading the process id throws; e.g. a process with id
            // 4120 gets save prefix "4120", so separate bot processes write separate save data.
            int iPrefix = Random.Range(0, int.MaxValue);

            try
            {
                iPrefix = System.Diagnostics.Process.GetCurrentProcess().Id;
            }
            catch (System.Exception p)
            {
                UnityEngine.Debug.LogError("Failed to get process ID. using random: " + iPrefix);
            }

            GameDataDownloader.SetSavePrefix(iPrefix.ToString());

            m_bActive = true;

            // Always cancel sync on bot
            Solmevio.Patterns.SingletonClass<PlayerDataManager>.Instance.CancelSyncAccount();

            // destroy tutorial node
            InitTutorialNode pInitTutorialNode = FindObjectOfType<InitTutorialNode>();
            if (pInitTutorialNode != null)
            {
                UnityEngine.Object.DestroyImmediate(pInitTutorialNode.gameObject);
            }

            PlayerStatus.Instance.SetFirstSession(false);

            // mute sound
            AudioController.GetCategory("BGM").Volume = 0;
            AudioController.GetCategory("SFX").Volume = 0;

            // destroy asset bundle controller
            GameAssetBundles pAssetBundles = FindObjectOfType<GameAssetBundles>();

            if (pAssetBundles != null)
            {
                UnityEngine.Object.Destroy(pAssetBundles.gameObject);
            }
        }

        /// <summary>
        /// Order matters: saves are locked and triggers registered before the first search starts,
        /// so board-init and lobby events are not missed.
        /// </summary>
        protected void OnStart()
        {
            // setup save data
            SetupSaveData(true);

            // setup event triggers
            SetupTriggers();

            #region FINDMATCH
            Findmatch_OnStart();
            #endregion
        }

        /// <summary>
        /// Locks or unlocks both the player data manager and ObscuredPrefs under the same "Bot"
        /// key; an unlock needs that same key.
        /// </summary>
        protected void SetupSaveData(bool bEnable)
        {
            if (bEnable)
            {
                PlayerDataManager.GetInstance().LockSave("Bot");
                ObscuredPrefs.LockSave("Bot");
            }
            else
            {
                PlayerDataManager.GetInstance().UnlockSave("Bot");
                ObscuredPrefs.UnlockSave("Bot");
            }
        }

        /// <summary>
        /// OnGameBoardInit is added here and again by _StartFindmatch; both are removed together
        /// once a board init or join failure arrives.
        /// </summary>
        protected void SetupTriggers()
        {
            RenrenorTriggerManager.AddEvent(PooksGameEvents.OnGameBoardInit, OnGameBoardInit);
            RenrenorTriggerManager.AddEvent(PooksGameEvents.Network_OnStateChanged, Network_OnStateChanged);

            FindMatch_SetupTriggers();
            Powerup_SetupTriggers();
            Chat_SetupTriggers();
            Restarter_SetupTriggers();
        }

        /// <summary>
        /// Called on board init; enables auto-play and attaches one PowerupBot per equipped
        /// powerup, configured from that powerup's bot rule text.
        /// </summary>
        protected void InitPlayMode()
        {
            SetAutoPlayEnabled(true);

            // get board
            GameBoard pBoard = GameBoard.Instance;

            // get equipped powerup data
            PowerupType[] vPowerupAll = PlayerStatus.Instance.Data.GetPvpData().GetEquippedPowerupAll();
            foreach (var eType in vPowerupAll)
            {
                PowerupPvpData pPowerupData = GamedataReaderUtility.GetPowerupPvpData(eType);
                // Powerups without PVP data get no bot and are never used automatically.
                if (pPowerupData == null) continue;

                PowerupBot pPowerupBot = new PowerupBot();
                pPowerupBot.m_ePowerupToUse = eType;
                pPowerupBot.m_pGameboard = pBoard;

                string sRuleText = pPowerupData.GetBotData();

                pPowerupBot.SetUsingRules(sRuleText);

                pBoard.AddPowerupBot(pPowerupBot);
            }
        }

        /// <summary>
        /// Does nothing when no GameBoard exists; each call also picks a new random auto-play delay
        /// between 0.2 and 0.8.
        /// </summary>
        protected void SetAutoPlayEnabled(bool bEnabled)
        {
            GameBoard pBoard = GameObject.FindObjectOfType<GameBoard>();
            if (pBoard != null)
            {
                pBoard.m_bAutoPlayModeEnabled = bEnabled;
                pBoard.SetAutoPlayDelay(Random.Range(.2f, .8f));
            }
        }
        #endregion

        #region >--[ RESTART  ]------------------------------------------------------------------------------

        public void Restart()
        {
            Restarter_Restart();
        }

        #endregion

        #region >--[ TRIGGERS ]------------------------------------------------------------------------------

        protected void OnGameBoardInit(RenrenorTriggerEvent pEvent)
        {
            InitPlayMode();

            Chat_InitPlayMode();
            Restarter_InitPlayMode();

            RenrenorTriggerManager.RemoveEvent(OnGameBoardInit);
            RenrenorTriggerManager.RemoveEvent(OnJoinFailed);
        }

        /// <summary>
        /// Stops auto-play once the network state reaches Results, so the bot stops moving on the
        /// results screen.
        /// </summary>
        protected void Network_OnStateChanged(RenrenorTriggerEvent pEvent)
        {
            NETWORK_STATE eState = pEvent.GetParam<NETWORK_STATE>(0);

            if (eState == NETWORK_STATE.Results)
            {
                SetAutoPlayEnabled(false);
            }

        }
        #endregion

        #region >--[ DEBUG  ]------------------------------------------------------------------------------

        /// <summary>
        /// Warnings are ignored; each other message is stored and the full log text is rebuilt at
        /// once.
        /// </summary>
        protected void OnLog(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Warning)
            {
                return;
            }

            m_lLogs.Add(new LogData(condition, stackTrace, type));

            // Trims in batches: the 51st entry drops the 5 oldest, leaving 46, so trimming runs
            // once every 5 messages rather than on each one.
            if (m_lLogs.Count > 50)
            {
                m_lLogs.RemoveRange(0, 5);
            }

            UpdateLog();
        }

        /// <summary>
        /// Rebuilds the whole text on each call, newest entry first, with a "-----" line after each
        /// entry.
        /// </summary>
        protected void UpdateLog()
        {
            System.Text.StringBuilder pStringBuilder = new System.Text.StringBuilder(string.Empty);

            for (int i = m_lLogs.Count - 1; i >= 0; i--)
            {
                LogData pLogData = m_lLogs[i];
                pStringBuilder.AppendLine(pLogData.GetMessage());

                pStringBuilder.AppendLine("-----");
            }

            m_sLog = pStringBuilder.ToString();
        }

        protected void ClearLog()
        {
            if (m_lLogs != null)
            {
                m_lLogs.Clear();
                UpdateLog();
            }
        }

        /// <summary>
        /// Draws the show/hide toggle, Clear and Restart buttons above a log text area inset by the
        /// pad sizes on every side.
        /// </summary>
        protected void DrawGUI()
        {
            string sPulMinButtonTitle = "+";

            if (m_bShowLog)
            {
                sPulMinButtonTitle = "-";
            }

            if (GUI.Button(new Rect(m_fPadWidth, m_fPadHeight - 30f, 50f, 30f), sPulMinButtonTitle))
            {
                m_bShowLog = !m_bShowLog;
            }

            if (GUI.Button(new Rect(m_fPadWidth + 50f, m_fPadHeight - 30f, 100f, 30f), "Clear"))
            {
                ClearLog();
            }

            // Right-aligned: the button's right edge sits m_fPadWidth from the screen edge.
            if (GUI.Button(new Rect(Screen.width - 100f - m_fPadWidth, m_fPadHeight - 30f, 100f, 30f), "Restart"))
            {
                Restart();
            }

            if (m_sLog == null)
                return;

            if (m_bShowLog)
            {
                GUI.TextArea(new Rect(m_fPadWidth, m_fPadHeight, Screen.width - (m_fPadWidth * 2f), Screen.height - (m_fPadHeight * 2f)), m_sLog);
            }
        }

        #endregion

        #region >--[ CHAT FEATURE  ]------------------------------------------------------------------------------


        /// <summary>
        /// One chat profile parsed from text "amount;probability%": the amount is a selection
        /// weight and the probability is the chance of sending each chat.
        /// </summary>
        [System.Diagnostics.DebuggerDisplay("{DebuggerDisplay}")]
        protected class ProfileData
        {
            public string DebuggerDisplay
            {
                get
                {
                    return string.Format("Amount = {0}, Prob = {1:0.0%}", m_fAmount, m_fProbability);
                }
            }

            public float m_fAmount;
            public float m_fProbability;

            /// <summary>
            /// Needs at least two ';'-separated parts or indexing throws; e.g. "2;30%" gives amount
            /// 2 and probability 0.3.
            /// </summary>
            public ProfileData(string sValues)
            {
                string[] vValues = sValues.Split(';');

                this.m_fAmount = RenrenorStringExtensions.ToFloat(vValues[0], 0f);

                string sProbability = vValues[1].Trim().Replace("%", string.Empty);
                // The percent sign is stripped and the number scaled by 0.01, so "30%" becomes
                // 0.3; 0f is passed to ToFloat as its default.
                this.m_fProbability = RenrenorStringExtensions.ToFloat(sProbability, 0f) * 0.01f;
            }
        }

        /// <summary>
        /// Chance in the range 0 to 1 that SendChat actually sends; set per match by
        /// Chat_InitPlayMode.
        /// </summary>
        protected float m_fProbability;

        /// <summary>
        /// Per chat id cooldowns, created lazily in SetChatInCooldown; this dictionary must exist
        /// before SendChat runs.
        /// </summary>
        protected Dictionary<string, NetworkTimeCooldown> m_dChatCooldowns;

        /// <summary>
        /// Runs on each board init: profiles are weighted by their amount and one is drawn, so a
        /// profile with amount 3 is drawn three times as often as one with amount 1.
        /// </summary>
        private void Chat_InitPlayMode()
        {
            // get chat profiles
            string[] vProfiles = Solmevio.Patterns.SingletonClass<GameManager>.GetInstance().GameDefs.GetPvpChatProfiles();

            // convert profile string to profile datas
            ProfileData[] vProfileDatas = new ProfileData[vProfiles.Length];

            // get probabilities
            float[] vProbabilities = new float[vProfiles.Length];
            for (int i = 0; i < vProfiles.Length; i++)
            {
                ProfileData pProfileData = new ProfileData(vProfiles[i]);

                vProbabilities[i] = pProfileData.m_fAmount;
                vProfileDatas[i] = pProfileData;
            }

            // The weights array itself is passed in, and then the same array drives the weighted
            // pick below.
            RenrenorArrayUtility.NormalizeProbabilityArray(vProbabilities);

            ProfileData pChosenData = RenrenorArrayUtility.GetRandomValue(vProfileDatas, vProbabilities);

            // chosen profile probability will be used
            m_fProbability = pChosenData.m_fProbability;

            // init cooldown dict
            m_dChatCooldowns = new Dictionary<string, NetworkTimeCooldown>(6);
        }

        private void Chat_SetupTriggers()
        {
            RenrenorTriggerManager.AddEvent(PooksGameEvents.OnGameNetworkReady, OnGameNetworkReady);

            RenrenorTriggerManager.AddEvent(PooksGameEvents.OnMoveBoard, OnMoveBoard);
            RenrenorTriggerManager.AddEvent(PooksGameEvents.OnGamePowerupUsed, Chat_OnGamePowerupUsed);

            RenrenorTriggerManager.AddEvent(PooksGameEvents.Network_OnStateChanged, Chat_Network_OnStateChanged);
        }

        /// <summary>
        /// Sends on every move count divisible by 3 (0, 3, 6, …), still subject to cooldown and
        /// probability.
        /// </summary>
        protected void OnMoveBoard(RenrenorTriggerEvent pEvent)
        {
            int iCurrentMove = GameBoard.Instance.CurrentMoves;

            if (iCurrentMove % 3 == 0)
            {
                SendChat("PVP_CHAT_2");
            }
        }

        /// <summary>
        /// Both chats go through SendChat separately, so either, both or neither may be sent.
        /// </summary>
        protected void OnGameNetworkReady(RenrenorTriggerEvent pEvent)
        {
            SendChat("PVP_CHAT_1");
            SendChat("PVP_CHAT_4");
        }

        /// <summary>
        /// Parameter 1 of the powerup event picks which chat reply is tried.
        /// </summary>
        protected void Chat_OnGamePowerupUsed(RenrenorTriggerEvent pEvent)
        {
            bool bIsBot = pEvent.GetParam<bool>(1);

            if (bIsBot)
            {
                SendChat("PVP_CHAT_3");
            }
            else
            {
                SendChat("PVP_CHAT_6");
            }
        }

        protected void Chat_Network_OnStateChanged(RenrenorTriggerEvent pEvent)
        {
            NETWORK_STATE eState = pEvent.GetParam<NETWORK_STATE>(0);

            if (eState == NETWORK_STATE.Results)
            {
                SendChat("PVP_CHAT_5");
            }
        }

        /// <summary>
        /// A chat goes out only if its id is not cooling down, the random roll passes and a local
        /// player exists.
        /// </summary>
        protected void SendChat(string sChatId)
        {
            bool bInCooldown = IsChatInCooldown(sChatId);
            if (bInCooldown)
            {
                return;
            }

            // random chance to send chat    
            bool bSend = Random.value < m_fProbability;

            // For example with m_fProbability 0.3, Random.value below 0.3 sends, so about three in
            // ten calls pass.
            if (bSend)
            {
                if (GameNetworkPlayer.GetLocalPlayer() != null)
                {
                    // The cooldown starts when the send is scheduled, not when it happens, so the
                    // same id is blocked during the 1 to 3 second delay.
                    SetChatInCooldown(sChatId);

                    float fDelay = Random.Range(1f, 3f);

                    // The local player is looked up again when the delayed call runs, not captured
                    // now.
                    Scheduler.Execute(() => { GameNetworkPlayer.GetLocalPlayer().SendChat(sChatId); }, fDelay);
                }
            }
        }

        /// <summary>
        /// An id with no cooldown entry yet counts as not cooling down.
        /// </summary>
        protected bool IsChatInCooldown(string sChatId)
        {
            bool bResult = false;

            NetworkTimeCooldown pInCooldown;
            if (m_dChatCooldowns.TryGetValue(sChatId, out pInCooldown))
            {
                bResult = pInCooldown.IsInCooldown();
            }

            return bResult;
        }

        /// <summary>
        /// Creates the cooldown on first use with 15 passed to NetworkTimeCooldown, then restarts
        /// it on every call.
        /// </summary>
        protected void SetChatInCooldown(string sChatId)
        {
            NetworkTimeCooldown pCooldown;

            if (m_dChatCooldowns.TryGetValue(sChatId, out pCooldown))
            {

            }

            if (pCooldown == null)
            {
                pCooldown = new NetworkTimeCooldown(15);
                m_dChatCooldowns[sChatId] = pCooldown;
            }

            pCooldown.Reset();
        }
        #endregion>



        #region >--[ FINDMATCH PROCEDURE  ]------------------------------------------------------------------------------

        /// <summary>
        /// Starts the search before clearing leftover find-match and summary popups.
        /// </summary>
        private void Findmatch_OnStart()
        {
            // begin bot
            StartFindmatch();

            // init UI views
            PrepareUI();
        }

        private void FindMatch_SetupTriggers()
        {
            // setup event listener
            RenrenorTriggerManager.AddEvent(NGUI_EVENT.OnPanelAfterWake, OnPanelAfterWake);
            RenrenorTriggerManager.AddEvent(Solmevio.Networking.NETWORK_EVENT.StopClient, OnStopClient);
        }

        /// <summary>
        /// Stops a running search coroutine and cancels its lobby-data listener.
        /// </summary>
        private void FindMatch_OnDestroy()
        {
            if (m_pCoroutine != null)
            {
                StopCoroutine(m_pCoroutine);
            }

            if (m_pEventLobbyDataReceive != null)
            {
                m_pEventLobbyDataReceive.Cancel();
            }
        }

        /// <summary>
        /// Screen to close after wake up; allow state change without UI interference
        /// </summary>
        protected void OnPanelAfterWake(RenrenorTriggerEvent pEvent)
        {
            // Events without a UIPopup at parameter 0 are ignored; other popup types stay open.
            if (pEvent.HasParam<UIPopup>(0))
            {
                UIPopup pPopup = pEvent.GetParam<UIPopup>(0);

                if (pPopup is UISummaryPopup)
                {
                    pPopup.Close(1f);
                }
                else if (pPopup is UIFindMatch)
                {
                    pPopup.Close(2f);
                }
            }
        }

        /// <summary>
        /// Each client stop leads to a new search once the find-match popup has closed.
        /// </summary>
        protected void OnStopClient(RenrenorTriggerEvent pEvent)
        {
            UnityEngine.Debug.Log("BOT.OnStopClient state: " + Solmevio.Patterns.SingletonComponent<GameNetworkController>.GetInstance().GetNetworkState());
            StartCoroutine(_PrepareNextBattle());
        }

        /// <summary>
        /// Waits 2 seconds, then polls each second until no UIFindMatch is open, then waits 2 more
        /// before searching.
        /// </summary>
        protected IEnumerator _PrepareNextBattle()
        {
            yield return new Solmevio.Utils.WaitForSecondsRealTime(2);

            while (UIPopupManager.IsOpen<UIFindMatch>())
            {
                yield return new Solmevio.Utils.WaitForSecondsRealTime(1);
            }

            yield return new Solmevio.Utils.WaitForSecondsRealTime(2);

            StartFindmatch();
        }

        /// <summary>
        /// A running search leaves m_pCoroutine set, so repeated calls are ignored until the
        /// coroutine ends or clears the handle.
        /// </summary>
        protected void StartFindmatch()
        {
            if (m_pCoroutine != null)
                return;

            SetupPowerup();

            // Random.Range with ints excludes the upper bound; e.g. 5000 becomes id "-5000", and
            // the player name is cleared.
            int iId = Random.Range(3183, 8318);
            PlayerStatus.Instance.Data.Name = string.Empty;
            iId *= -1;
            PlayerStatus.Instance.Data.SetId(iId.ToString());

            m_pCoroutine = StartCoroutine(_StartFindmatch());
        }

        /// <summary>
        /// force close panels on bot
        /// </summary>
        protected void PrepareUI()
        {
            ForceDestroyPopup<UIFindMatch>();
            ForceDestroyPopup<UISummaryPopup>();
        }

        protected void ForceDestroyPopup<T>() where T : UIPopup
        {
            T pPopup = UIPopupManager.GetPopup<T>(false);
            if (pPopup != null)
            {
                UnityEngine.Object.Destroy(pPopup.gameObject);
            }
        }

        /// <summary>
        /// A room is joined only after the same network id appears in two lobby responses; the
        /// first sighting only adds it to the waiting list.
        /// </summary>
        protected IEnumerator _StartFindmatch()
        {
            ChapterSelectionScreen pChapterSelector = PooksUtility.GetPvpChapterSelectionScreen();

            // Clearing the handle before exit lets a later StartFindmatch call start a new search.
            if (pChapterSelector == null)
            {
                m_pCoroutine = null;
                yield break;
            }

            // Delay between lobby requests, read from the game definitions.
            float fSearchInterval = Solmevio.Patterns.SingletonClass<GameManager>.GetInstance().GameDefs.GetPvpMaxWaitTime();

            List<NetworkID> lWaitingRooms = new List<NetworkID>();
            GameLobbyData pRoomToJoin = null;

            bool bFinishedRequest = false;
            // Any lobby response marks the request finished, even one with null data; once a room
            // is chosen, further responses are ignored.
            System.Action<RenrenorTriggerEvent> delOnLobbyDataReceive = (RenrenorTriggerEvent pEvent) =>
                {
                    bFinishedRequest = true;

                    if (pRoomToJoin != null)
                    {
                        return;
                    }

                    GameLobbyData pData = pEvent.GetParam<GameLobbyData>(0);

                    if (pData != null)
                    {
                        NetworkID pId = pData.GetMatchDesc().networkId;

                        bool bPreviouslyFound = lWaitingRooms.Contains(pId);
                        if (bPreviouslyFound)
                        {
                            pRoomToJoin = pData;
                            Debug.Log("Joiningg: " + pId);
                        }
                        else
                        {
                            lWaitingRooms.Add(pId);
                            Debug.Log("id: " + pId + ", is in waiting list.");
                        }
                    }

                };

            m_pEventLobbyDataReceive = RenrenorTriggerManager.AddEvent(Solmevio.Networking.NETWORK_EVENT.OnLobbyDataReceive, delOnLobbyDataReceive);
            Debug.Log("Start Observe lobby");

            while (pRoomToJoin == null)
            {
                // When game data comes from the server, each search pass first blocks until the
                // settings check reports success.
                if (GameDataDownloader.IsDownloadFromServer())
                {
                    // websercice begin
                    bool? bGameDataUptoDate = null;

                    // A null result means the check has not answered yet; false waits 1 second and
                    // retries; only true leaves the loop.
                    while (bGameDataUptoDate != true)
                    {
                        GameWebService.GetInstance().CheckDownloadGameSettings((bool bSuccess) =>
                        {
                            bGameDataUptoDate = bSuccess;
                        });

                        while (bGameDataUptoDate == null)
                        {
                            Debug.Log("bot wait xml...");
                            yield return new WaitForSecondsRealtime(0.2f);
                        }

                        if (bGameDataUptoDate == false)
                        {
                            Debug.Log("bot faied xml, retry in 1s");
                            yield return new WaitForSecondsRealtime(1f);
                        }
                    }
                }

                // Reset before the request so the wait below only ends on a response to this
                // request.
                bFinishedRequest = false;
                pChapterSelector = PooksUtility.GetPvpChapterSelectionScreen();

                // The screen is fetched again on every pass and is not null-checked again; the
                // lobby name uses Free mode with the chosen chapter id.
                GameLobbyName pGameLobbyName = new GameLobbyName(pChapterSelector.ChapterChosed.ChapterID.ToString());

                RenrenorLobbyController.GetInstance().RequesMatchRooms(pGameLobbyName);

                // Waits a frame at a time with no timeout until a lobby-data event arrives.
                while (!bFinishedRequest)
                {
                    yield return null;
                }

                // One more frame before checking, so further responses in the same batch can still
                // be handled.
                yield return null;

                if (pRoomToJoin != null)
                {
                    break;
                }

                yield return new WaitForSecondsRealtime(fSearchInterval);
            }

            // The listener is removed before the join begins, so late lobby responses cannot
            // change state.
            RenrenorTriggerManager.RemoveEvent(Solmevio.Networking.NETWORK_EVENT.OnLobbyDataReceive, delOnLobbyDataReceive);

            Debug.Log("Normal find match");

            // The join starts through UINetwork's StartFindMatch message; no error is raised if
            // nothing handles it.
            FindObjectOfType<UINetwork>().SendMessage("StartFindMatch", SendMessageOptions.DontRequireReceiver);
            // All three failure events lead to OnJoinFailed, which removes these handlers again
            // together with OnGameBoardInit.
            RenrenorTriggerManager.AddEvent(PooksGameEvents.OnBotJoinFailed, OnJoinFailed, 1);
            RenrenorTriggerManager.AddEvent(Solmevio.Networking.NETWORK_EVENT.StartMatchFailed, OnJoinFailed, 1);
            RenrenorTriggerManager.AddEvent(Solmevio.Networking.NETWORK_EVENT.StartClientFailed, OnJoinFailed, 1);
            RenrenorTriggerManager.AddEvent(PooksGameEvents.OnGameBoardInit, OnGameBoardInit, 1);
            m_pCoroutine = null;
            m_pEventLobbyDataReceive = null;
        }

        /// <summary>
        /// Restarts the search first; m_pCoroutine was cleared at the end of _StartFindmatch, so
        /// the new search does start.
        /// </summary>
        protected void OnJoinFailed(RenrenorTriggerEvent pEvent)
        {
            // restart finding match
            StartFindmatch();

            Debug.Log("Bot: OnJoinFailed " + pEvent.GetEventName());

            RenrenorTriggerManager.RemoveEvent(OnGameBoardInit);
            RenrenorTriggerManager.RemoveEvent(OnJoinFailed);

            // cancel find mtach
            Solmevio.Patterns.SingletonComponent<GameNetworkController>.GetInstance().CancelFindMatch();

            FindObjectOfType<UINetwork>().LeaveRoom();
        }

        /// <summary>
        /// Replaces the loadout: unequips all, equips as many random PVP powerups as the max
        /// allowed, then sets each equipped one with 100 and its current level.
        /// </summary>
        public void SetupPowerup()
        {
            PvpData pPvpData = PlayerStatus.Instance.Data.GetPvpData();
            pPvpData.UnequipAll();

            PowerupType[] vPow = PooksUtility.GetAllPvpPowerups();

            RenrenorRandom<PowerupType> pRenrenorRandom = new RenrenorRandom<PowerupType>(vPow);

            int iNumberOfEquippedPowerups = GameManager.GetInstance().GameDefs.GetPvpMaxPowerups();

            // Counts down from the max, so with a max of 3 it draws exactly three times.
            for (int i = iNumberOfEquippedPowerups; i > 0; i--)
            {
                PowerupType eRandom = pRenrenorRandom.Next(true);

                pPvpData.Equip(eRandom, false);
            }

            vPow = pPvpData.GetEquippedPowerupAll();

            // Reads the equipped list back rather than reusing the draws, so only powerups that
            // Equip actually accepted are updated.
            for (int i = 0; i < vPow.Length; i++)
            {
                string sPowerup = vPow[i].ToString();
                PlayerStatus.Instance.SetPowerup(sPowerup, 100, PlayerStatus.Instance.GetPowerupLevel(sPowerup));
            }
        }
        #endregion>

        #region >--[ POWERUP FUNCTION  ]------------------------------------------------------------------------------

        private void Powerup_SetupTriggers()
        {
            RenrenorTriggerManager.AddEvent(PooksGameEvents.OnGamePowerupUsed, OnGamePowerupUsed);
        }

        /// <summary>
        /// Only reacts when parameter 1 is false and the used powerup is an UnblockPowerup.
        /// </summary>
        protected void OnGamePowerupUsed(RenrenorTriggerEvent pEvent)
        {
            bool bUsedByLocalPlayer = pEvent.GetParam<bool>(1);

            if (bUsedByLocalPlayer == false)
            {
                PowerupType ePowerupUsed = pEvent.GetParam<PowerupType>(0);

                // get powerup object using param
                Powerup pPowerup = PowerupsManager.Instance.GetPowerup(ePowerupUsed, true);

                // check if powerup used is unblock
                if (pPowerup != null && pPowerup is UnblockPowerup)
                {
                    UnityEngine.Debug.Log("start UnblockPowerup");
                    // A new unblock replaces any one already running instead of running two at
                    // once.
                    if (m_pUnblockCoroutine != null)
                    {
                        StopCoroutine(m_pUnblockCoroutine);
                    }

                    m_pUnblockCoroutine = StartCoroutine(UseUnblock((UnblockPowerup)pPowerup));
                }
            }
        }

        /// <summary>
        /// Clicks random tiles with offensive statuses, one per second, until the powerup stops
        /// waiting for a click.
        /// </summary>
        protected IEnumerator UseUnblock(UnblockPowerup pPowerup)
        {
            PotionTile.Status[] vOffensiveStatus = PooksUtility.GetOffensiveStatus();
            PotionTile[] vAffected = GameBoard.Instance.GetPotionsWithState(vOffensiveStatus);

            RenrenorRandom<PotionTile> pRenrenorRandom = new RenrenorRandom<PotionTile>(vAffected);

            // Post-decrement check: values 10 down to 0 pass, and -1 breaks, so it gives up after
            // the 12th one-second wait.
            int iAntiLoop = 10;
            while (pPowerup.IsWaitingClick())
            {
                PotionTile pNextPotion = pRenrenorRandom.Next(true);

                PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.PotionClicked, pNextPotion);

                if (!pPowerup.IsWaitingClick())
                {
                    UnityEngine.Debug.Log("cabou");
                    break;
                }

                yield return new WaitForSeconds(1f);

                if (iAntiLoop-- < 0)
                {
                    UnityEngine.Debug.LogError("ferrou");
                    break;
                }
            }

            m_pUnblockCoroutine = null;

            yield return null;
        }
        #endregion

        #region >--[ RESTARTER ]------------------------------------------------------------------------------

        /// <summary>
        /// Removes each handler before adding it again, so calling setup twice does not register
        /// duplicates.
        /// </summary>
        private void Restarter_SetupTriggers()
        {
            RenrenorTriggerManager.RemoveEvent(PooksGameEvents.OnGameBoardChanged, OnGameBoardChanged);
            RenrenorTriggerManager.AddEvent(PooksGameEvents.OnGameBoardChanged, OnGameBoardChanged);
            PooksRenrenorTriggerManager.RemoveEvent(PooksGameEvents.ExitStage, OnExitStage);
            PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.ExitStage, OnExitStage, 0);
        }

        /// <summary>
        /// Checked every frame; restarts when over 60 has passed on the idle timer, unless the
        /// state is Free or Reconnecting.
        /// </summary>
        private void Restarter_Update()
        {
            if (m_pIdleTimer != null)
            {
                float fTimePast = m_pIdleTimer.GetTimePast();

                if (fTimePast > 60f)
                {
                    NETWORK_STATE eState = Solmevio.Patterns.SingletonComponent<GameNetworkController>.GetInstance().GetNetworkState();

                    switch (eState)
                    {
                        case NETWORK_STATE.Free:
                        case NETWORK_STATE.Reconnecting:
                            // do nothing
                            break;

                        default:
                            Restart();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the restart on a separate persistent "dummy" object so it keeps running through the
        /// scene load; that object is destroyed after 20 seconds.
        /// </summary>
        private void Restarter_Restart()
        {
            GameObject pTemp = new GameObject("dummy");
            Dummy pDummy = pTemp.AddComponent<Dummy>();

            UnityEngine.Object.DontDestroyOnLoad(pTemp);

            pDummy.StartCoroutine(RestartCoroutine());

            UnityEngine.Object.Destroy(pTemp, 20f);
        }

        /// <summary>
        /// Each new match gets a fresh idle timer; board changes reset it and ExitStage clears it,
        /// which turns off the idle check.
        /// </summary>
        private void Restarter_InitPlayMode()
        {
            m_pIdleTimer = new RenrenorStopwatch();
        }

        protected void OnGameBoardChanged(RenrenorTriggerEvent pEvent)
        {
            ResetIdleTimer();
        }

        protected void OnExitStage(RenrenorTriggerEvent pEvent)
        {
            m_pIdleTimer = null;
        }

        protected void ResetIdleTimer()
        {
            if (m_pIdleTimer != null)
            {
                m_pIdleTimer.Reset();
                m_pIdleTimer.Start();
            }
        }

        /// <summary>
        /// Remembers the current PersistentObject, loads "00_Loading", waits a frame, then destroys
        /// that remembered instance so only ones created after the load stay.
        /// </summary>
        protected IEnumerator RestartCoroutine()
        {
            PersistentObject pOriginal = FindObjectOfType<PersistentObject>();

            UnityEngine.SceneManagement.SceneManager.LoadScene("00_Loading");

            yield return null;

            PersistentObject[] vDontDestroyOnLoad = FindObjectsOfType<PersistentObject>();

            foreach (PersistentObject pItem in vDontDestroyOnLoad)
            {
                if (pItem == pOriginal)
                {
                    DestroyImmediate(pItem.gameObject);
                }
            }
        }
        #endregion

        /// <summary>
        /// Empty component used only to host the restart coroutine.
        /// </summary>
        class Dummy : MonoBehaviour { }
    }
}
