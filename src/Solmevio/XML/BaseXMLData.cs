using System;
using System.Globalization;
using System.Xml;
using UnityEngine;

namespace Solmevio.XML
{
    /// <summary>
    /// Data read from one XML element: values are the texts of its child elements, looked up by
    /// name. Subclasses read their fields in SetXmlNode.
    /// </summary>
    public abstract class BaseXMLData
    {
        protected XmlNode m_pNode;

        protected BaseXMLData()
        {
        }

        public virtual void SetXmlNode(XmlNode pNode)
        {
            m_pNode = pNode;
        }

        public bool HasNode(string sName)
        {
            return GetChild(sName) != null;
        }

        /// <summary>
        /// The text of the child element, or sDefault when there is none.
        /// </summary>
        public string GetString(string sName, string sDefault = null)
        {
            XmlNode pChild = GetChild(sName);
            return pChild != null ? pChild.InnerText : sDefault;
        }

        /// <summary>
        /// The text of the child element split at commas (parts are not trimmed), or vDefault when
        /// there is no such element.
        /// </summary>
        public string[] GetStringArray(string sName, string[] vDefault = null)
        {
            string sValue = GetString(sName, null);
            return sValue != null ? sValue.Split(',') : vDefault;
        }

        public int GetInt(string sName, int iDefault = 0)
        {
            int iValue;
            return int.TryParse(GetString(sName, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out iValue) ? iValue : iDefault;
        }

        public float GetFloat(string sName, float fDefault = 0f)
        {
            float fValue;
            return float.TryParse(GetString(sName, null), NumberStyles.Float, CultureInfo.InvariantCulture, out fValue) ? fValue : fDefault;
        }

        /// <summary>
        /// The member named by the text (any case), or eDefault.
        /// </summary>
        public T GetEnum<T>(string sName, T eDefault) where T : struct
        {
            T eValue;
            string sValue = GetString(sName, null);
            return sValue != null && Enum.TryParse(sValue.Trim(), true, out eValue) ? eValue : eDefault;
        }

        /// <summary>
        /// "x,y,z" (or "x,y") as a vector; missing or unparsable parts are 0.
        /// </summary>
        public Vector3 GetVector3(string sName)
        {
            Vector3 vResult = Vector3.zero;
            string[] vParts = GetStringArray(sName);
            if (vParts != null)
            {
                for (int i = 0; i < vParts.Length && i < 3; i++)
                {
                    float fValue;
                    if (float.TryParse(vParts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out fValue))
                    {
                        vResult[i] = fValue;
                    }
                }
            }
            return vResult;
        }

        /// <summary>
        /// The value of the attribute on this data's own element, or null.
        /// </summary>
        public string GetStringAttribute(string sName)
        {
            XmlAttribute pAttribute = m_pNode != null && m_pNode.Attributes != null ? m_pNode.Attributes[sName] : null;
            return pAttribute != null ? pAttribute.Value : null;
        }

        protected XmlNode GetChild(string sName)
        {
            return m_pNode != null ? m_pNode[sName] : null;
        }
    }
}
