// Stand-in for UNET's matchmaker (UnityEngine.Networking.Match; outside service, not available here): matches are kept as one file each in a folder of this machine (EngineHost.MatchmakerFolder), so that games running here find each other's, while their host runs; answers come on the next frame, as from the service.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Match
{
    public class MatchInfo
    {
        public NetworkID networkId { get; private set; }
        public NetworkAccessToken accessToken { get; private set; }

        internal MatchInfo(NetworkID eNetworkId, NetworkAccessToken pAccessToken)
        {
            networkId = eNetworkId;
            accessToken = pAccessToken;
        }
    }

    public class MatchInfoSnapshot
    {
        public NetworkID networkId { get; private set; }

        internal MatchInfoSnapshot(NetworkID eNetworkId)
        {
            networkId = eNetworkId;
        }
    }

    public class NetworkMatch : MonoBehaviour
    {
        public delegate void BasicResponseDelegate(bool success, string extendedInfo);
        public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

        internal class LocalMatch
        {
            public NetworkID m_eId;
            public string m_sName;
            public int m_iMaxSize;
            public int m_iCurrentSize;
            public bool m_bListed;
            public string m_sPassword;
            public int m_iDomain;
            public NetworkAccessToken m_pToken;
            // The loopback port its host listens on, once it does, and the host's process.
            public int m_iPort;
            public int m_iProcess = Environment.ProcessId;

            internal string[] ToLines()
            {
                return new[]
                {
                    ((ulong)m_eId).ToString(), m_sName, m_iMaxSize.ToString(), m_iCurrentSize.ToString(), m_bListed.ToString(),
                    m_sPassword, m_iDomain.ToString(), m_pToken.GetByteString(), m_iPort.ToString(), m_iProcess.ToString()
                };
            }

            internal static LocalMatch FromLines(string[] vLines)
            {
                return new LocalMatch
                {
                    m_eId = (NetworkID)ulong.Parse(vLines[0]),
                    m_sName = vLines[1],
                    m_iMaxSize = int.Parse(vLines[2]),
                    m_iCurrentSize = int.Parse(vLines[3]),
                    m_bListed = bool.Parse(vLines[4]),
                    m_sPassword = vLines[5],
                    m_iDomain = int.Parse(vLines[6]),
                    m_pToken = new NetworkAccessToken(vLines[7]),
                    m_iPort = int.Parse(vLines[8]),
                    m_iProcess = int.Parse(vLines[9])
                };
            }
        }

        private static readonly System.Random m_pRandom = new System.Random();

        /// <summary>
        /// The two client addresses and the Elo score are ignored here; the service receives them
        /// with the request.
        /// </summary>
        public void CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            byte[] vToken = new byte[64];
            m_pRandom.NextBytes(vToken);
            LocalMatch pMatch = new LocalMatch
            {
                m_eId = NewId(),
                m_sName = matchName ?? string.Empty,
                m_iMaxSize = (int)matchSize,
                m_iCurrentSize = 1,
                m_bListed = matchAdvertise,
                m_sPassword = matchPassword ?? string.Empty,
                m_iDomain = requestDomain,
                m_pToken = new NetworkAccessToken(vToken)
            };
            Save(pMatch);
            MatchInfo pInfo = new MatchInfo(pMatch.m_eId, pMatch.m_pToken);
            Respond(() => callback(true, string.Empty, pInfo));
        }

        /// <summary>
        /// Listed matches of the domain whose name contains the filter (an empty filter matches
        /// all), leaving out full ones and, if asked, those with a password; one page of them.
        /// </summary>
        public void ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults, int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
        {
            List<MatchInfoSnapshot> lFound = new List<MatchInfoSnapshot>();
            // Paging skips startPageNumber times resultPageSize matches that pass the filters, in
            // file-name order, which is oldest id first. For example, page 2 with a size of 5
            // skips the first 10 such matches. The Elo target is ignored here.
            int iSkip = startPageNumber * resultPageSize;
            foreach (LocalMatch pMatch in All())
            {
                if (lFound.Count >= resultPageSize)
                    break;
                if (pMatch.m_iDomain != requestDomain || !pMatch.m_bListed || pMatch.m_iCurrentSize >= pMatch.m_iMaxSize)
                    continue;
                if (!string.IsNullOrEmpty(matchNameFilter) && !pMatch.m_sName.Contains(matchNameFilter))
                    continue;
                if (filterOutPrivateMatchesFromResults && pMatch.m_sPassword.Length > 0)
                    continue;
                if (iSkip > 0)
                {
                    iSkip--;
                    continue;
                }
                lFound.Add(new MatchInfoSnapshot(pMatch.m_eId));
            }
            Respond(() => callback(true, string.Empty, lFound));
        }

        public void JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            LocalMatch pMatch = Find(netId, requestDomain);
            string sError = null;
            if (pMatch == null)
                sError = "Match not found";
            else if (pMatch.m_sPassword != (matchPassword ?? string.Empty))
                sError = "Wrong password";
            else if (pMatch.m_iCurrentSize >= pMatch.m_iMaxSize)
                sError = "Match is full";

            if (sError != null)
            {
                Respond(() => callback(false, sError, null));
                return;
            }
            pMatch.m_iCurrentSize++;
            Save(pMatch);
            MatchInfo pInfo = new MatchInfo(pMatch.m_eId, pMatch.m_pToken);
            Respond(() => callback(true, string.Empty, pInfo));
        }

        public void DestroyMatch(NetworkID netId, int requestDomain, BasicResponseDelegate callback)
        {
            LocalMatch pMatch = Find(netId, requestDomain);
            if (pMatch != null)
                File.Delete(PathOf(pMatch.m_eId));
            if (callback != null)
                Respond(() => callback(pMatch != null, pMatch != null ? string.Empty : "Match not found"));
        }

        public void SetMatchAttributes(NetworkID networkId, bool isListed, int requestDomain, BasicResponseDelegate callback)
        {
            LocalMatch pMatch = Find(networkId, requestDomain);
            if (pMatch != null)
            {
                pMatch.m_bListed = isListed;
                Save(pMatch);
            }
            if (callback != null)
                Respond(() => callback(pMatch != null, pMatch != null ? string.Empty : "Match not found"));
        }

        private static LocalMatch Find(NetworkID eId, int iDomain)
        {
            LocalMatch pMatch = Load(PathOf(eId));
            return pMatch != null && pMatch.m_iDomain == iDomain ? pMatch : null;
        }

        // The host of a match listens on this port; 0 while it doesn't.
        internal static void SetPort(NetworkID eId, int iPort)
        {
            LocalMatch pMatch = Load(PathOf(eId));
            if (pMatch == null)
                return;
            pMatch.m_iPort = iPort;
            Save(pMatch);
        }

        internal static int GetPort(NetworkID eId)
        {
            LocalMatch pMatch = Load(PathOf(eId));
            return pMatch != null ? pMatch.m_iPort : 0;
        }

        /// <summary>
        /// A new id, later than every one before it: taken by creating its file.
        /// </summary>
        private static NetworkID NewId()
        {
            Directory.CreateDirectory(EngineHost.MatchmakerFolder);
            // The id starts from the current UTC tick count and steps up by one while a file with
            // that id already exists. Ids made here therefore increase over time rather than being
            // assigned by the service.
            for (ulong uId = (ulong)DateTime.UtcNow.Ticks; ; uId++)
            {
                try
                {
                    using (new FileStream(PathOf((NetworkID)uId), FileMode.CreateNew)) { }
                    return (NetworkID)uId;
                }
                catch (IOException)
                {
                }
            }
        }

        private static string PathOf(NetworkID eId)
        {
            return Path.Combine(EngineHost.MatchmakerFolder, ((ulong)eId).ToString("D20") + ".match");
        }

        private static List<LocalMatch> All()
        {
            List<LocalMatch> lMatches = new List<LocalMatch>();
            if (!Directory.Exists(EngineHost.MatchmakerFolder))
                return lMatches;
            string[] vFiles = Directory.GetFiles(EngineHost.MatchmakerFolder, "*.match");
            Array.Sort(vFiles, StringComparer.Ordinal);
            foreach (string sFile in vFiles)
            {
                LocalMatch pMatch = Load(sFile);
                if (pMatch != null && HostRuns(pMatch))
                    lMatches.Add(pMatch);
            }
            return lMatches;
        }

        // As with the service, a match goes with its host: the match of a game that has ended is dropped.
        private static bool HostRuns(LocalMatch pMatch)
        {
            try
            {
                using (System.Diagnostics.Process.GetProcessById(pMatch.m_iProcess))
                    return true;
            }
            catch (ArgumentException)
            {
                File.Delete(PathOf(pMatch.m_eId));
                return false;
            }
        }

        // A match's file; null if it is gone (or is only being created).
        private static LocalMatch Load(string sFile)
        {
            try
            {
                string[] vLines = File.ReadAllLines(sFile);
                // A file with fewer than ten lines, such as one just created by NewId and not yet
                // saved, reads as no match.
                return vLines.Length >= 10 ? LocalMatch.FromLines(vLines) : null;
            }
            catch (IOException)
            {
                return null;
            }
        }

        // Written whole and moved into place, so that another game never reads half of it.
        private static void Save(LocalMatch pMatch)
        {
            string sFile = PathOf(pMatch.m_eId);
            string sTemporary = sFile + "." + Guid.NewGuid().ToString("N");
            File.WriteAllLines(sTemporary, pMatch.ToLines());
            File.Move(sTemporary, sFile, true);
        }

        private void Respond(Action dAnswer)
        {
            StartCoroutine(NextFrame(dAnswer));
        }

        private static IEnumerator NextFrame(Action dAnswer)
        {
            yield return null;
            dAnswer();
        }
    }
}
