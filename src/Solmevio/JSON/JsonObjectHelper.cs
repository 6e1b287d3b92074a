using System;
using System.Collections;
using System.Globalization;

namespace Solmevio.JSON
{
    /// <summary>
    /// Typed reads over a decoded JSON object (a Hashtable) or array (an ArrayList). Getters give
    /// their default when the key is missing or its value does not convert.
    /// </summary>
    public class JsonObjectHelper
    {
        protected Hashtable m_pTable;
        protected ArrayList m_pArray;

        /// <summary>
        /// pData is JSON text, an already decoded Hashtable or ArrayList. Anything else, or text
        /// that does not decode to an object or an array, leaves the helper uninitialized.
        /// </summary>
        public JsonObjectHelper(object pData)
        {
            if (pData is string)
            {
                pData = MiniJSON.JsonDecode((string)pData);
            }
            m_pTable = pData as Hashtable;
            m_pArray = pData as ArrayList;
        }

        public bool IsInitialized()
        {
            return m_pTable != null || m_pArray != null;
        }

        public bool ContainsKey(string sKey)
        {
            return m_pTable != null && m_pTable.ContainsKey(sKey);
        }

        /// <summary>
        /// True when the key is missing or holds null.
        /// </summary>
        public bool IsNull(string sKey)
        {
            return GetValue(sKey) == null;
        }

        protected object GetValue(string sKey)
        {
            if (m_pTable == null || sKey == null)
            {
                return null;
            }
            return m_pTable[sKey];
        }

        #region Getters
        public string GetString(string sKey, string sDefault = "")
        {
            object pValue = GetValue(sKey);
            if (pValue == null)
            {
                return sDefault;
            }
            return ToText(pValue);
        }

        public int GetInt(string sKey, int iDefault = 0)
        {
            return (int)ToNumber(GetValue(sKey), iDefault);
        }

        public long GetLong(string sKey, long lDefault = 0)
        {
            object pValue = GetValue(sKey);
            long lValue;
            if (pValue is long)
            {
                return (long)pValue;
            }
            if (pValue is string && long.TryParse((string)pValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out lValue))
            {
                return lValue;
            }
            return (long)ToNumber(pValue, lDefault);
        }

        public float GetFloat(string sKey, float fDefault = 0)
        {
            return (float)ToNumber(GetValue(sKey), fDefault);
        }

        /// <summary>
        /// Takes JSON booleans, numbers (non-zero is true) and the texts "true"/"false"/"1"/"0".
        /// </summary>
        public bool GetBool(string sKey, bool bDefault = false)
        {
            return ToBool(GetValue(sKey), bDefault);
        }

        /// <summary>
        /// An enum stored by member name (any case) or by number.
        /// </summary>
        public T GetEnum<T>(string sKey, T eDefault = default(T)) where T : struct
        {
            object pValue = ConvertValue(GetValue(sKey), typeof(T));
            return pValue is T ? (T)pValue : eDefault;
        }

        public Hashtable GetHastable(string sKey)
        {
            return GetValue(sKey) as Hashtable;
        }

        public Hashtable ToHashtable()
        {
            return m_pTable;
        }

        /// <summary>
        /// The array this helper was made from; the game reads it as an ArrayList (the server list's
        /// texts) or as Hashtable[] (an array of objects).
        /// </summary>
        public JsonArray ToArray()
        {
            return m_pArray != null ? new JsonArray(m_pArray) : null;
        }

        public ArrayList ToArray(string sKey)
        {
            return GetValue(sKey) as ArrayList;
        }

        public string[] ToStringArray(string sKey)
        {
            ArrayList pList = ToArray(sKey);
            if (pList == null)
            {
                return null;
            }
            string[] vResult = new string[pList.Count];
            for (int i = 0; i < vResult.Length; i++)
            {
                vResult[i] = pList[i] != null ? ToText(pList[i]) : null;
            }
            return vResult;
        }

        public int[] ToIntArray(string sKey)
        {
            ArrayList pList = ToArray(sKey);
            if (pList == null)
            {
                return null;
            }
            int[] vResult = new int[pList.Count];
            for (int i = 0; i < vResult.Length; i++)
            {
                vResult[i] = (int)ToNumber(pList[i], 0);
            }
            return vResult;
        }
        #endregion

        #region Arrays of objects
        public class JsonArray : ArrayList
        {
            public JsonArray(ICollection pItems) : base(pItems)
            {
            }

            /// <summary>
            /// The objects of the array (null for an element that is not an object).
            /// </summary>
            public static implicit operator Hashtable[](JsonArray pArray)
            {
                if (pArray == null)
                {
                    return null;
                }
                Hashtable[] vResult = new Hashtable[pArray.Count];
                for (int i = 0; i < vResult.Length; i++)
                {
                    vResult[i] = pArray[i] as Hashtable;
                }
                return vResult;
            }
        }

        /// <summary>
        /// Builds one T per element of a JSON array (text or a decoded ArrayList). Each element
        /// object is read by JsonObjectData.FromJsonObject, IHashtableObject.FromHashtable, or
        /// copied entry by entry into a dictionary. Gives an empty array when there is no array.
        /// </summary>
        public static T[] ParseJsonArray<T>(object pData) where T : new()
        {
            JsonObjectHelper pHelper = new JsonObjectHelper(pData);
            ArrayList pList = pHelper.ToArray();
            if (pList == null)
            {
                return new T[0];
            }

            T[] vResult = new T[pList.Count];
            for (int i = 0; i < vResult.Length; i++)
            {
                T pItem = new T();
                Hashtable pElement = pList[i] as Hashtable;
                if (pItem is JsonObjectData)
                {
                    ((JsonObjectData)(object)pItem).FromJsonObject(new JsonObjectHelper(pElement));
                }
                else if (pItem is IHashtableObject)
                {
                    ((IHashtableObject)pItem).FromHashtable(pElement);
                }
                else if (pItem is IDictionary && pElement != null)
                {
                    foreach (DictionaryEntry pEntry in pElement)
                    {
                        ((IDictionary)pItem)[pEntry.Key] = pEntry.Value != null ? ToText(pEntry.Value) : null;
                    }
                }
                vResult[i] = pItem;
            }
            return vResult;
        }

        public static string EncodeJsonArray<T>(T[] vItems)
        {
            return MiniJSON.JsonEncode(vItems);
        }
        #endregion

        #region Conversion
        /// <summary>
        /// A value as text: numbers in invariant form, nested objects and arrays as JSON.
        /// </summary>
        internal static string ToText(object pValue)
        {
            if (pValue is string)
            {
                return (string)pValue;
            }
            if (pValue is Hashtable || pValue is ArrayList)
            {
                return MiniJSON.JsonEncode(pValue);
            }
            if (pValue is IFormattable)
            {
                return ((IFormattable)pValue).ToString(null, CultureInfo.InvariantCulture);
            }
            return pValue.ToString();
        }

        private static bool ToBool(object pValue, bool bDefault)
        {
            if (pValue is bool)
            {
                return (bool)pValue;
            }
            if (pValue is long || pValue is double)
            {
                return Convert.ToDouble(pValue) != 0;
            }
            if (pValue is string)
            {
                bool bValue;
                if (bool.TryParse((string)pValue, out bValue))
                {
                    return bValue;
                }
                if ((string)pValue == "1") { return true; }
                if ((string)pValue == "0") { return false; }
            }
            return bDefault;
        }

        private static double ToNumber(object pValue, double dDefault)
        {
            if (pValue is long || pValue is double || pValue is int || pValue is float)
            {
                return Convert.ToDouble(pValue);
            }
            if (pValue is bool)
            {
                return (bool)pValue ? 1 : 0;
            }
            double dValue;
            if (pValue is string && double.TryParse((string)pValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue))
            {
                return dValue;
            }
            return dDefault;
        }

        /// <summary>
        /// A decoded JSON value as eType (text, numbers, bool, enums); null when it does not fit.
        /// </summary>
        internal static object ConvertValue(object pValue, Type eType)
        {
            if (pValue == null)
            {
                return null;
            }
            if (eType.IsInstanceOfType(pValue))
            {
                return pValue;
            }
            if (eType == typeof(string))
            {
                return ToText(pValue);
            }
            if (eType.IsEnum)
            {
                if (pValue is string)
                {
                    try
                    {
                        return Enum.Parse(eType, ((string)pValue).Trim(), true);
                    }
                    catch (ArgumentException)
                    {
                        return null;
                    }
                }
                if (pValue is long || pValue is double)
                {
                    return Enum.ToObject(eType, Convert.ToInt64(pValue));
                }
                return null;
            }
            if (eType == typeof(bool))
            {
                return ToBool(pValue, false);
            }
            if (eType.IsPrimitive || eType == typeof(decimal))
            {
                double dValue = ToNumber(pValue, double.NaN);
                if (double.IsNaN(dValue))
                {
                    return null;
                }
                return Convert.ChangeType(dValue, eType, CultureInfo.InvariantCulture);
            }
            return null;
        }
        #endregion
    }
}
