// Stand-in for the engine's Application, RuntimePlatform, SystemLanguage and NetworkReachability (engine not available here).
using System;
using System.Globalization;
using System.Net.NetworkInformation;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        WSAPlayerX86 = 18,
        WSAPlayerX64 = 19,
        WSAPlayerARM = 20,
        WP8Player = 21
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        private static LogCallback s_RegisteredCallback;

        /// <summary>
        /// These two are fixed here: isPlaying is always true and isEditor always false, whereas
        /// Unity reports whether play mode is on and whether the code runs inside the editor.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform { get { return EngineHost.Platform; } }

        public static string persistentDataPath { get { return EngineHost.DataFolder; } }

        /// <summary>
        /// Starts at 0 in this stub, whereas Unity's targetFrameRate defaults to -1.
        /// </summary>
        public static int targetFrameRate { get; set; }
        public static bool runInBackground { get; set; }

        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo c = CultureInfo.CurrentUICulture;
                if (c.Name.StartsWith("zh", StringComparison.Ordinal))
                    return c.Name.Contains("Hant") || c.Name.EndsWith("TW", StringComparison.Ordinal) || c.Name.EndsWith("HK", StringComparison.Ordinal)
                        ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                while (c.Parent != null && !c.Parent.Equals(CultureInfo.InvariantCulture)) c = c.Parent;
                SystemLanguage lang;
                return Enum.TryParse(c.EnglishName, out lang) ? lang : SystemLanguage.Unknown;
            }
        }

        // Reachable when this machine has a working network interface (the services the game calls run here).
        public static NetworkReachability internetReachability
        {
            get
            {
                foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
                    if (n.OperationalStatus == OperationalStatus.Up || n.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                        return NetworkReachability.ReachableViaLocalAreaNetwork;
                return NetworkReachability.NotReachable;
            }
        }

        // Nothing opens here: the address is recorded for the host and tests.
        public static void OpenURL(string url) { EngineHost.OpenedUrls.Add(url); }

        /// <summary>
        /// Nothing shuts down here: the first call sets the host's flag and sends
        /// OnApplicationQuit, and later calls return at once; Unity's player closes the
        /// application.
        /// </summary>
        public static void Quit()
        {
            if (EngineHost.QuitRequested) return;
            EngineHost.QuitRequested = true;
            Engine.SendToAll("OnApplicationQuit", null);
        }

        public static void LoadLevel(string name) { SceneManager.LoadScene(name); }

        public static void RegisterLogCallback(LogCallback handler) { s_RegisteredCallback = handler; }

        internal static void ResetCallbacks()
        {
            logMessageReceived = null;
            s_RegisteredCallback = null;
        }

        [ThreadStatic] private static bool s_InLog;

        internal static void RaiseLog(string text, string stackTrace, LogType type)
        {
            if (s_InLog) return;
            s_InLog = true;
            try
            {
                LogCallback a = logMessageReceived;
                LogCallback b = s_RegisteredCallback;
                if (a != null) a(text, stackTrace, type);
                if (b != null) b(text, stackTrace, type);
            }
            finally { s_InLog = false; }
        }
    }
}
