/*
 * Loads the tip strings from the game definitions once, at construction, wraps each one in a Tip
 * and hands them to a random picker. GetRandomTip returns one of them, and its text is looked up
 * through StringTable each time GetContent is called.
 */
using Solmevio.JSON;
using UnityEngine;
using Solmevio.Patterns;
using Solmevio.Utils;

namespace Pooks
{
    public class TipsData
    {
        public class Tip
        {
            string m_sContent;

            public Tip(string sContent)
            {
                m_sContent = sContent;
            }

            public string GetContent()
            {
                return StringTable.GetText(m_sContent);
            }
        }

        RenrenorRandom<Tip> m_pAllTips = null;

        public TipsData()
        {
            // Requires the GameManager instance and its GameDefs. With no strings, m_pAllTips
            // stays null, so TipsCount is 0 and GetRandomTip returns null.
            string[] vTipsStrings = SingletonClass<GameManager>.Instance.GameDefs.GetTipsStrings();

            if (vTipsStrings != null && vTipsStrings.Length > 0)
            {
                Tip[] vTips = new Tip[vTipsStrings.Length];

                for (int i = 0; i < vTips.Length; i++)
                {
                    vTips[i] = new Tip(vTipsStrings[i]);
                }

                m_pAllTips = new RenrenorRandom<Tip>(vTips);
            }
            else
            {
                Debug.LogError("error initializing tips"); 
            }
        }

        public int TipsCount
        {
            get
            {
                if (m_pAllTips != null)
                {
                    return m_pAllTips.Length;
                }
                return 0;
            }
        }

        public Tip GetRandomTip()
        {
            if (m_pAllTips == null)
            {
                return null;
            }

            return m_pAllTips.Next();
        }
    }
}
