/*
 * Builds the lobby match name used to look up rooms for a PVP mode. The mode name is always the
 * first parameter. The second is the string parameter in Free mode and the integer one in any
 * other mode. Both are joined by the inherited FormatParams.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;
using Solmevio.Trigger;
using Solmevio.Networking;

namespace Pooks
{
    public class GameLobbyName : BaseGameLobbyName
    {
        public PVP_MODE m_eGameMode;
        public int m_iParam;
        public string m_sParam;

        /// <summary>
        /// Used for non-Free modes; m_sParam stays null here and is never read on this path.
        /// </summary>
        public GameLobbyName(PVP_MODE eGameMode, int iParam)
        {
            this.m_eGameMode = eGameMode;
            this.m_iParam = iParam;
        }

        /// <summary>
        /// Always uses Free mode, so only the string parameter ends up in the match name.
        /// </summary>
        public GameLobbyName(string sParam)
        {
            this.m_eGameMode = PVP_MODE.Free;
            this.m_sParam = sParam;
        }

        /// <summary>
        /// For example, Free mode with sParam "12" yields the array { "Free", "12" } before
        /// formatting, because enum ToString gives the member name.
        /// </summary>
        public override string ToMatchName()
        {
            string sMatchName;

            List<string> vParams = new List<string>(); ;

            // Mode and parameter kind must match the constructor used: a Free-mode name ignores
            // m_iParam, and any other mode ignores m_sParam.
            if (m_eGameMode == PVP_MODE.Free)
            {
                vParams.Add(m_eGameMode.ToString());
                vParams.Add(m_sParam);
            }
            else
            {
                vParams.Add(m_eGameMode.ToString());
                vParams.Add(m_iParam.ToString());
            }

            sMatchName = FormatParams(vParams.ToArray());

            return sMatchName;
        }
    }
}
