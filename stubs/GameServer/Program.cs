// Stand-in for the game's web server (outside service, not rebuilt here): a small HTTP program on 127.0.0.1 that
// answers what GameWebService and RenrenorWebServiceBase send. It serves the server list, the server test ("#test",
// a POST to the server address itself), the actions (a form POST to <server>/<Action> with an MD5 "sig" header over
// action + parameter values + secret, long values GZip+base64 compressed when the "b" header counts any) and the
// settings files under <server>/RequestConfigPath/<ci>/<segment>/<file> (GameDefs with its PNAddress pointed at the push
// route <server>/push/, which keeps the device registrations PNManager sends), the asset bundles under
// <server>/RequestAssetbundle/<version>/<file> (the manifest and the bundles in AssetBundles/<version>/ beside this program,
// shipped from stubs/GameServer/AssetBundles), and the battle lobby's public-address request
// (<server>/lobby/ProcessTestGetPublicIp, answered with the caller's address). Replies are JSON {passed, time,
// result, sig}, signed the way GameWebService.GenerateResponseSigned checks them.
// Usage: GameServer [port=8787] [settings folder] [data folder] [--secret <secret>] [--version <current client version>] [--test]
// --test also opens the test-only action /debug/SetPaid (player_id, product_id).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
    public class Program
    {
        public static int Main(string[] args)
        {
            int iPort = 8787;
            string sSettingsFolder = Path.Combine("Resources", "GameSettings");
            string sDataFolder = Path.Combine(Path.GetTempPath(), "GameServer");
            string sSecret = GameServer.DEFAULT_SECRET;
            bool bTest = false;
            int iPosition = 0;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--test")
                {
                    bTest = true;
                }
                else if (args[i] == "--secret" && i + 1 < args.Length)
                {
                    sSecret = args[++i];
                }
                else if (args[i] == "--version" && i + 1 < args.Length)
                {
                    GameActions.CurrentVersion = new Version(args[++i]);
                }
                else if (iPosition == 0)
                {
                    iPort = int.Parse(args[i], CultureInfo.InvariantCulture);
                    iPosition++;
                }
                else if (iPosition == 1)
                {
                    sSettingsFolder = args[i];
                    iPosition++;
                }
                else
                {
                    sDataFolder = args[i];
                }
            }

            GameServer pServer = new GameServer(iPort, sSettingsFolder, sDataFolder, sSecret, bTest);
            pServer.Run();
            return 0;
        }
    }

    public class GameServer
    {
        // The secret GameWebService.m_sSecret names.
        public const string DEFAULT_SECRET = "YOUR_SECRET_HERE";
        // The list file GameWebService.SelectServer asks for under m_sServerListUrl.
        public const string SERVER_LIST_FILE = "server.list.2.0.1";
        // The push registrations (GameDefs' PNAddress, as this server serves it).
        public const string PUSH_PATH = "/push/";
        // The asset bundles (GameWebService.GetAssetbundleDownloadUrl).
        public const string ASSETBUNDLE_PATH = "/RequestAssetbundle/";

        private readonly HttpListener m_pListener = new HttpListener();
        private readonly string m_sServerUrl;
        private readonly string m_sSecret;
        private readonly bool m_bTest;
        private readonly GameActions m_pActions;

        public GameServer(int iPort, string sSettingsFolder, string sDataFolder, string sSecret, bool bTest)
        {
            m_sServerUrl = "http://127.0.0.1:" + iPort.ToString(CultureInfo.InvariantCulture);
            m_sSecret = sSecret;
            m_bTest = bTest;
            m_pActions = new GameActions(sSettingsFolder, sDataFolder);
            m_pActions.PushAddress = m_sServerUrl + PUSH_PATH;
            m_pListener.Prefixes.Add(m_sServerUrl + "/");
        }

        public void Run()
        {
            m_pListener.Start();
            Console.WriteLine("GameServer at " + m_sServerUrl + "/, server list at " + m_sServerUrl + "/serverlist/" + SERVER_LIST_FILE + (m_bTest ? " (test actions on)" : ""));
            while (m_pListener.IsListening)
            {
                HttpListenerContext pContext = m_pListener.GetContext();
                try
                {
                    Handle(pContext);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    Send(pContext.Response, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
                }
            }
        }

        private void Handle(HttpListenerContext pContext)
        {
            HttpListenerRequest pRequest = pContext.Request;
            HttpListenerResponse pResponse = pContext.Response;
            // _ReCheckConnection asks for m_sServerListUrl + "/server.list...", so doubled slashes are one.
            string sPath = Uri.UnescapeDataString(pRequest.Url.AbsolutePath);
            while (sPath.Contains("//"))
            {
                sPath = sPath.Replace("//", "/");
            }
            if (sPath.Length > 1)
            {
                sPath = sPath.TrimEnd('/');
            }
            List<KeyValuePair<string, string>> lForm = ReadForm(pRequest);
            Console.WriteLine(pRequest.HttpMethod + " " + sPath);

            if (sPath == "/serverlist/" + SERVER_LIST_FILE)
            {
                Send(pResponse, 200, "application/json", Encoding.UTF8.GetBytes(Json.Encode(new List<object> { m_sServerUrl })));
                return;
            }
            if (sPath.StartsWith("/RequestConfigPath/", StringComparison.Ordinal))
            {
                byte[] vFile = m_pActions.GetSettingsFile(sPath.Substring(sPath.LastIndexOf('/') + 1));
                if (vFile == null)
                {
                    Send(pResponse, 404, "text/plain", Encoding.UTF8.GetBytes("Not Found"));
                }
                else
                {
                    Send(pResponse, 200, "application/octet-stream", vFile);
                }
                return;
            }
            if (sPath.StartsWith(PUSH_PATH, StringComparison.Ordinal))
            {
                bool bRegistered = m_pActions.RegisterPush(sPath.Substring(PUSH_PATH.Length).Split('/'));
                Send(pResponse, bRegistered ? 200 : 404, "text/plain", Encoding.UTF8.GetBytes(bRegistered ? "OK" : "Not Found"));
                return;
            }
            if (sPath.StartsWith(ASSETBUNDLE_PATH, StringComparison.Ordinal))
            {
                string[] vParts = sPath.Substring(ASSETBUNDLE_PATH.Length).Split('/');
                string sFile = vParts.Length == 2 && vParts[0] != ".." && vParts[1] != ".." ? Path.Combine(AppContext.BaseDirectory, "AssetBundles", vParts[0], vParts[1]) : null;
                if (sFile == null || !File.Exists(sFile))
                {
                    Send(pResponse, 404, "text/plain", Encoding.UTF8.GetBytes("Not Found"));
                }
                else
                {
                    Send(pResponse, 200, "application/octet-stream", File.ReadAllBytes(sFile));
                }
                return;
            }
            // The battle lobby's web service (its address the host's POOKS_LOBBY): tells a game hosting a battle its address.
            if (sPath == "/lobby/ProcessTestGetPublicIp")
            {
                string sAddress = pRequest.RemoteEndPoint.Address.ToString();
                Send(pResponse, 200, "application/json", Encoding.UTF8.GetBytes(Json.Encode(new Dictionary<string, object> { { "result", sAddress } })));
                return;
            }
            if (m_bTest && sPath == "/debug/SetPaid")
            {
                Dictionary<string, string> dDebug = ToDictionary(lForm);
                foreach (string sKey in pRequest.QueryString.AllKeys)
                {
                    if (sKey != null)
                    {
                        dDebug[sKey] = pRequest.QueryString[sKey];
                    }
                }
                string sState = m_pActions.SetPaid(GameActions.Get(dDebug, "player_id"), GameActions.Get(dDebug, "product_id"));
                Send(pResponse, 200, "application/json", Encoding.UTF8.GetBytes(Json.Encode(new Dictionary<string, object> { { "result", sState } })));
                return;
            }

            // The server test goes to the server address itself (RenrenorServerConfig's test URL).
            string sAct = sPath == "/" ? "#test" : sPath.Substring(1);
            if (!m_pActions.Has(sAct))
            {
                Send(pResponse, 404, "text/plain", Encoding.UTF8.GetBytes("Not Found"));
                return;
            }

            GameActions.Reply pReply;
            string sSig = pRequest.Headers["sig"];
            if (sAct == "#test" && lForm.Count == 0 && sSig == null)
            {
                // The plain connection check (_ReCheckConnection) fetches the test address with no form and no signature.
                pReply = m_pActions.Call(sAct, new Dictionary<string, string>());
            }
            else if (sSig != ToMD5(sAct + JoinValues(lForm) + m_sSecret))
            {
                pReply = GameActions.Fail("INVALID_SIGNATURE");
            }
            else
            {
                pReply = m_pActions.Call(sAct, ToDictionary(lForm));
            }
            Send(pResponse, 200, "application/json", Encoding.UTF8.GetBytes(SignedReply(pReply)));
        }

        /// <summary>
        /// The form fields in the order sent; values the game compressed (CompressTheRequest) are restored.
        /// </summary>
        private static List<KeyValuePair<string, string>> ReadForm(HttpListenerRequest pRequest)
        {
            List<KeyValuePair<string, string>> lForm = new List<KeyValuePair<string, string>>();
            if (!pRequest.HasEntityBody)
            {
                return lForm;
            }
            string sBody;
            using (StreamReader pReader = new StreamReader(pRequest.InputStream, Encoding.UTF8))
            {
                sBody = pReader.ReadToEnd();
            }
            int iCompressed;
            int.TryParse(pRequest.Headers["b"], NumberStyles.Integer, CultureInfo.InvariantCulture, out iCompressed);
            foreach (string sPair in sBody.Split('&'))
            {
                if (sPair.Length == 0)
                {
                    continue;
                }
                int iEquals = sPair.IndexOf('=');
                string sKey = WebUtility.UrlDecode(iEquals < 0 ? sPair : sPair.Substring(0, iEquals));
                string sValue = iEquals < 0 ? string.Empty : WebUtility.UrlDecode(sPair.Substring(iEquals + 1));
                if (iCompressed > 0)
                {
                    sValue = UnCompressIfCompressed(sValue);
                }
                lForm.Add(new KeyValuePair<string, string>(sKey, sValue));
            }
            return lForm;
        }

        private static string UnCompressIfCompressed(string sValue)
        {
            byte[] vData;
            try
            {
                vData = Convert.FromBase64String(sValue);
            }
            catch (FormatException)
            {
                return sValue;
            }
            if (vData.Length <= 2 || vData[0] != 0x1F || vData[1] != 0x8B)
            {
                return sValue;
            }
            using (GZipStream pZip = new GZipStream(new MemoryStream(vData), CompressionMode.Decompress))
            using (MemoryStream pResult = new MemoryStream())
            {
                pZip.CopyTo(pResult);
                return Encoding.UTF8.GetString(pResult.ToArray());
            }
        }

        private static string JoinValues(List<KeyValuePair<string, string>> lForm)
        {
            StringBuilder pBuilder = new StringBuilder();
            foreach (KeyValuePair<string, string> pField in lForm)
            {
                pBuilder.Append(pField.Value);
            }
            return pBuilder.ToString();
        }

        private static Dictionary<string, string> ToDictionary(List<KeyValuePair<string, string>> lForm)
        {
            Dictionary<string, string> dParams = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> pField in lForm)
            {
                dParams[pField.Key] = pField.Value;
            }
            return dParams;
        }

        /// <summary>
        /// {passed, time, result, sig}: sig is the MD5 of the reply's text without sig, spaces and backslashes, its
        /// characters sorted, followed by the secret.
        /// </summary>
        public string SignedReply(GameActions.Reply pReply)
        {
            Dictionary<string, object> dReply = new Dictionary<string, object>();
            dReply["passed"] = pReply.bPassed ? 1L : 0L;
            dReply["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            dReply["result"] = pReply.pResult;
            string sRaw = Json.Encode(dReply).Replace(" ", string.Empty).Replace("\\", string.Empty);
            char[] vChars = sRaw.ToCharArray();
            Array.Sort(vChars);
            dReply["sig"] = ToMD5(new string(vChars) + m_sSecret);
            return Json.Encode(dReply);
        }

        public static string ToMD5(string sText)
        {
            using (MD5 pMD5 = MD5.Create())
            {
                byte[] vHash = pMD5.ComputeHash(Encoding.UTF8.GetBytes(sText));
                StringBuilder pBuilder = new StringBuilder();
                foreach (byte b in vHash)
                {
                    pBuilder.Append(b.ToString("x2", CultureInfo.InvariantCulture));
                }
                return pBuilder.ToString();
            }
        }

        private static void Send(HttpListenerResponse pResponse, int iStatus, string sContentType, byte[] vBody)
        {
            pResponse.StatusCode = iStatus;
            pResponse.ContentType = sContentType;
            pResponse.ContentLength64 = vBody.Length;
            pResponse.OutputStream.Write(vBody, 0, vBody.Length);
            pResponse.OutputStream.Close();
        }
    }
}
