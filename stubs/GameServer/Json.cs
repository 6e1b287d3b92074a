// Stand-in for the game's web server (outside service, not rebuilt here): its JSON reading and writing.
// Values read become Dictionary<string, object>, List<object>, string, long (whole numbers), double, bool or null.
// Writing is the game's own MiniJSON (linked in), so the game re-encodes a reply to the same characters and the reply
// signature it checks matches.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using Solmevio.JSON;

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

        /// <summary>
        /// Written by the game's own MiniJSON.
        /// </summary>
        public static string Encode(object pValue)
        {
            return MiniJSON.JsonEncode(pValue);
        }
    }
}
