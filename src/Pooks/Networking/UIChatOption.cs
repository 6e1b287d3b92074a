/*
 * Stores the text id of one chat option and shows the string looked up for it on the label.
 */
using Solmevio.Utils;
using Solmevio.Trigger;
using Solmevio.NGUI;


using UnityEngine;


namespace Pooks.Networking
{
    public class UIChatOption : AutoReferenceMonoBehaviour
    {
        [SerializeField]
        protected UIRenrenorLabel m_labelText;

        public string m_sTextId;


        public void SetTextId(string sTextId)
        {
            m_sTextId = sTextId;

            if (m_labelText != null)
            {
                m_labelText.text = StringTable.GetText(sTextId);
            }
        }
    }
}
