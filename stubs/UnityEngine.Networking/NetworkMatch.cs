// Stand-in for UNET's matchmaker (UnityEngine.Networking.Match; outside service, not available here): matches are kept in a list in this process; answers come on the next frame, as from the service.
using System;
using System.Collections;
using System.Collections.Generic;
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
        }

        private static readonly List<LocalMatch> m_lMatches = new List<LocalMatch>();
        private static ulong m_uLastId;
        private static readonly System.Random m_pRandom = new System.Random();

        public void CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            byte[] vToken = new byte[64];
            m_pRandom.NextBytes(vToken);
            LocalMatch pMatch = new LocalMatch
            {
                m_eId = (NetworkID)(++m_uLastId),
                m_sName = matchName ?? string.Empty,
                m_iMaxSize = (int)matchSize,
                m_iCurrentSize = 1,
                m_bListed = matchAdvertise,
                m_sPassword = matchPassword ?? string.Empty,
                m_iDomain = requestDomain,
                m_pToken = new NetworkAccessToken(vToken)
            };
            m_lMatches.Add(pMatch);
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
            int iSkip = startPageNumber * resultPageSize;
            foreach (LocalMatch pMatch in m_lMatches)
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
            MatchInfo pInfo = new MatchInfo(pMatch.m_eId, pMatch.m_pToken);
            Respond(() => callback(true, string.Empty, pInfo));
        }

        public void DestroyMatch(NetworkID netId, int requestDomain, BasicResponseDelegate callback)
        {
            LocalMatch pMatch = Find(netId, requestDomain);
            if (pMatch != null)
                m_lMatches.Remove(pMatch);
            if (callback != null)
                Respond(() => callback(pMatch != null, pMatch != null ? string.Empty : "Match not found"));
        }

        public void SetMatchAttributes(NetworkID networkId, bool isListed, int requestDomain, BasicResponseDelegate callback)
        {
            LocalMatch pMatch = Find(networkId, requestDomain);
            if (pMatch != null)
                pMatch.m_bListed = isListed;
            if (callback != null)
                Respond(() => callback(pMatch != null, pMatch != null ? string.Empty : "Match not found"));
        }

        private static LocalMatch Find(NetworkID eId, int iDomain)
        {
            return m_lMatches.Find(pMatch => pMatch.m_eId == eId && pMatch.m_iDomain == iDomain);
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
