using System;

namespace Solmevio.Localization
{
    /// <summary>
    /// Localized texts by numeric id, read from the game's string table, where the id written in
    /// digits is the text's key.
    /// </summary>
    public static class Lokaki
    {
        public enum LANGUAGES
        {
            ENGLISH,
            PORTUGUESE,
            SPANISH
        }

        public static bool HasText(int iId)
        {
            string sKey = iId.ToString();
            // The string table answers a missing key with the key between '#'.
            return StringTable.GetText(sKey) != "#" + sKey + "#";
        }

        public static string GetText(int iId)
        {
            return StringTable.GetText(iId.ToString());
        }

        /// <summary>
        /// The string table's language by its English name; English when it is none of these.
        /// </summary>
        public static LANGUAGES GetCurrentLanguage()
        {
            LANGUAGES eLanguage;
            if (Enum.TryParse(StringTable.CurrentLanguage, true, out eLanguage) && Enum.IsDefined(typeof(LANGUAGES), eLanguage))
            {
                return eLanguage;
            }
            return LANGUAGES.ENGLISH;
        }
    }
}
