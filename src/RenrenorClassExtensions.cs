using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Extension methods on strings, collections and arrays used across the game.
/// </summary>
public static class RenrenorClassExtensions
{
    /// <summary>
    /// Each word with a capital first letter and the rest lower case: "GAME_OVER screen" gives
    /// "Game_over Screen".
    /// </summary>
    public static string toTitleCase(this string sText)
    {
        if (sText == null)
        {
            return null;
        }
        return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(sText.ToLowerInvariant());
    }

    /// <summary>
    /// The enum member named by the text, in any case; default(T) when there is none.
    /// </summary>
    public static T ConvertEnum<T>(this string sText) where T : struct
    {
        T eResult;
        if (sText != null && Enum.TryParse(sText.Trim(), true, out eResult))
        {
            return eResult;
        }
        return default(T);
    }

    public static Hashtable ToHashtable<K, V>(this Dictionary<K, V> dData)
    {
        Hashtable pTable = new Hashtable();
        foreach (KeyValuePair<K, V> pPair in dData)
        {
            pTable[pPair.Key] = pPair.Value;
        }
        return pTable;
    }

    /// <summary>
    /// Copies the table; keys and values are converted to K and V (text to numbers and the like).
    /// </summary>
    public static Dictionary<K, V> HashtabletoDictionary<K, V>(this Hashtable pTable)
    {
        Dictionary<K, V> dData = new Dictionary<K, V>();
        foreach (DictionaryEntry pEntry in pTable)
        {
            dData[ConvertTo<K>(pEntry.Key)] = ConvertTo<V>(pEntry.Value);
        }
        return dData;
    }

    private static T ConvertTo<T>(object pValue)
    {
        if (pValue == null || pValue is T)
        {
            return (T)pValue;
        }
        return (T)Convert.ChangeType(pValue, typeof(T), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Puts the items in random order, in place.
    /// </summary>
    public static void Shuffle<T>(this T[] vItems)
    {
        for (int i = vItems.Length - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T pTemp = vItems[i];
            vItems[i] = vItems[j];
            vItems[j] = pTemp;
        }
    }
}
