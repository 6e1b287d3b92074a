/*
 * Holds one room's description in plain fields that callers fill through setters. ToJson turns the
 * LAN and web fields into a JSON object, and FromJson reads them back using the same six keys. A
 * room built from a matchmaking listing keeps that listing, plus any match info set later, and
 * either one makes IsUnityMatch true.
 */
using System.Collections;
using Solmevio.JSON;
using UnityEngine.Networking.Match;

namespace Solmevio.Networking
{
    /// <summary>
    /// A game room: its host, addresses, players and state, and for a matchmaking room its match.
    /// Rooms found on the LAN or the web service travel as JSON; a matchmaking room comes from
    /// the listed match.
    /// </summary>
    public class GameLobbyData
    {
        protected string m_sHostName;
        protected string m_sIp;
        protected string m_sPublicIp;
        protected int m_iPlayerCount;
        protected bool m_bMultiplayer;
        protected string m_sGameState;

        /// <summary>
        /// The listing snapshot and the match info are not part of the JSON; ToJson ignores them
        /// and FromJson leaves them unchanged.
        /// </summary>
        protected MatchInfoSnapshot m_pMatchDesc;
        protected MatchInfo m_pMatchInfo;

        public GameLobbyData()
        {
        }

        public GameLobbyData(MatchInfoSnapshot pMatchDesc)
        {
            m_pMatchDesc = pMatchDesc;
        }

        public bool IsUnityMatch()
        {
            // True once either is set, so a room read from JSON counts as a matchmaking room only
            // after SetMatchInfo is called on it.
            return m_pMatchDesc != null || m_pMatchInfo != null;
        }

        public MatchInfoSnapshot GetMatchDesc()
        {
            return m_pMatchDesc;
        }

        public MatchInfo GetMatchInfo()
        {
            return m_pMatchInfo;
        }

        public void SetMatchInfo(MatchInfo pMatchInfo)
        {
            m_pMatchInfo = pMatchInfo;
        }

        public string GetIp()
        {
            return m_sIp;
        }

        public void SetIp(string sIp)
        {
            m_sIp = sIp;
        }

        public string GetPublicIp()
        {
            return m_sPublicIp;
        }

        public void SetPublicIp(string sPublicIp)
        {
            m_sPublicIp = sPublicIp;
        }

        public void SetHostName(string sHostName)
        {
            m_sHostName = sHostName;
        }

        public void SetPlayerCount(int iPlayerCount)
        {
            m_iPlayerCount = iPlayerCount;
        }

        public void AddPlayerCount(int iDelta)
        {
            // The count is shifted by iDelta and not clamped; for example, 3 with a delta of -1
            // gives 2, and 0 with -1 gives -1.
            m_iPlayerCount += iDelta;
        }

        public void SetMultiplayer(bool bMultiplayer)
        {
            m_bMultiplayer = bMultiplayer;
        }

        public void SetGameState(string sGameState)
        {
            m_sGameState = sGameState;
        }

        public string ToJson()
        {
            // These keys must match the ones FromJson reads; renaming one on only one side makes
            // that field come back as its default.
            Hashtable pTable = new Hashtable();
            pTable["host_name"] = m_sHostName;
            pTable["ip"] = m_sIp;
            pTable["public_ip"] = m_sPublicIp;
            pTable["player_count"] = m_iPlayerCount;
            pTable["multiplayer"] = m_bMultiplayer;
            pTable["game_state"] = m_sGameState;
            return MiniJSON.JsonEncode(pTable);
        }

        public void FromJson(string sJson)
        {
            // Every JSON field is overwritten. A key that is absent takes the default given here
            // (null for texts, 0 for the count, false for multiplayer), not its previous value.
            JsonObjectHelper pJson = new JsonObjectHelper(sJson);
            m_sHostName = pJson.GetString("host_name", null);
            m_sIp = pJson.GetString("ip", null);
            m_sPublicIp = pJson.GetString("public_ip", null);
            m_iPlayerCount = pJson.GetInt("player_count", 0);
            m_bMultiplayer = pJson.GetBool("multiplayer", false);
            m_sGameState = pJson.GetString("game_state", null);
        }
    }
}
