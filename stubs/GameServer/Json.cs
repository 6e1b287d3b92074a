// Stand-in for the game's web server (outside service, not rebuilt here): its JSON reading and writing.
// Values read become Dictionary<string, object>, List<object>, string, long (whole numbers), double, bool or null.
// Writing follows the game's own MiniJSON (no whitespace, keys in ordinal order, the same escapes, doubles as "R"),
// so the game re-encodes a reply to the same characters and the reply signature it checks matches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace GameServer
{
    public static class Json
    {
        /// <summary>
        /// Null when the text is empty or not JSON.
        /// </summary>
        public static object Parse(string sText)
        {
            if (string.IsNullOrEmpty(sText))
            {
                return null;
            }
            try
            {
                using (JsonDocument pDocument = JsonDocument.Parse(sText))
                {
                    return FromElement(pDocument.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object FromElement(JsonElement pElement)
        {
            switch (pElement.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dTable = new Dictionary<string, object>();
                    foreach (JsonProperty pProperty in pElement.EnumerateObject())
                    {
                        dTable[pProperty.Name] = FromElement(pProperty.Value);
                    }
                    return dTable;
                case JsonValueKind.Array:
                    List<object> lList = new List<object>();
                    foreach (JsonElement pItem in pElement.EnumerateArray())
                    {
                        lList.Add(FromElement(pItem));
                    }
                    return lList;
                case JsonValueKind.String:
                    return pElement.GetString();
                case JsonValueKind.Number:
                    string sRaw = pElement.GetRawText();
                    long lValue;
                    if (sRaw.IndexOfAny(new char[] { '.', 'e', 'E' }) < 0 && long.TryParse(sRaw, NumberStyles.Integer, CultureInfo.InvariantCulture, out lValue))
                    {
                        return lValue;
                    }
                    return pElement.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        public static string Encode(object pValue)
        {
            StringBuilder pBuilder = new StringBuilder();
            Write(pBuilder, pValue);
            return pBuilder.ToString();
        }

        private static void Write(StringBuilder pBuilder, object pValue)
        {
            if (pValue == null)
            {
                pBuilder.Append("null");
            }
            else if (pValue is string)
            {
                WriteString(pBuilder, (string)pValue);
            }
            else if (pValue is bool)
            {
                pBuilder.Append((bool)pValue ? "true" : "false");
            }
            else if (pValue is double)
            {
                pBuilder.Append(((double)pValue).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (pValue is IDictionary<string, object>)
            {
                IDictionary<string, object> dTable = (IDictionary<string, object>)pValue;
                List<string> lKeys = new List<string>(dTable.Keys);
                lKeys.Sort(StringComparer.Ordinal);
                pBuilder.Append('{');
                for (int i = 0; i < lKeys.Count; i++)
                {
                    if (i > 0)
                    {
                        pBuilder.Append(',');
                    }
                    WriteString(pBuilder, lKeys[i]);
                    pBuilder.Append(':');
                    Write(pBuilder, dTable[lKeys[i]]);
                }
                pBuilder.Append('}');
            }
            else if (pValue is IEnumerable)
            {
                pBuilder.Append('[');
                bool bFirst = true;
                foreach (object pItem in (IEnumerable)pValue)
                {
                    if (!bFirst)
                    {
                        pBuilder.Append(',');
                    }
                    bFirst = false;
                    Write(pBuilder, pItem);
                }
                pBuilder.Append(']');
            }
            else
            {
                pBuilder.Append(Convert.ToString(pValue, CultureInfo.InvariantCulture));
            }
        }

        private static void WriteString(StringBuilder pBuilder, string sValue)
        {
            pBuilder.Append('"');
            foreach (char c in sValue)
            {
                switch (c)
                {
                    case '"': pBuilder.Append("\\\""); break;
                    case '\\': pBuilder.Append("\\\\"); break;
                    case '\b': pBuilder.Append("\\b"); break;
                    case '\f': pBuilder.Append("\\f"); break;
                    case '\n': pBuilder.Append("\\n"); break;
                    case '\r': pBuilder.Append("\\r"); break;
                    case '\t': pBuilder.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            pBuilder.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            pBuilder.Append(c);
                        }
                        break;
                }
            }
            pBuilder.Append('"');
        }
    }
}
