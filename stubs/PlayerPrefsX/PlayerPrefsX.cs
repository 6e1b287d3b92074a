// Stand-in for PlayerPrefsX (the ArrayPrefs2 script; outside library, not available here): bools, longs and string arrays kept in PlayerPrefs.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class PlayerPrefsX
{
    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public static bool GetBool(string key)
    {
        return PlayerPrefs.GetInt(key, 0) == 1;
    }

    public static void SetLong(string key, long value)
    {
        PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));
    }

    public static long GetLong(string key)
    {
        long value;
        return long.TryParse(PlayerPrefs.GetString(key, "0"), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0L;
    }

    /// <summary>
    /// Stores the array as one string: each entry is its length, a colon and its text.
    /// </summary>
    public static void SetStringArray(string key, string[] values)
    {
        StringBuilder stored = new StringBuilder();
        foreach (string value in values)
        {
            string text = value ?? string.Empty;
            stored.Append(text.Length.ToString(CultureInfo.InvariantCulture)).Append(':').Append(text);
        }
        PlayerPrefs.SetString(key, stored.ToString());
    }

    public static string[] GetStringArray(string key)
    {
        List<string> values = new List<string>();
        string stored = PlayerPrefs.GetString(key, string.Empty);
        int index = 0;
        while (index < stored.Length)
        {
            int colon = stored.IndexOf(':', index);
            int length;
            if (colon < 0 || !int.TryParse(stored.Substring(index, colon - index), out length) || colon + 1 + length > stored.Length)
            {
                break;
            }
            values.Add(stored.Substring(colon + 1, length));
            index = colon + 1 + length;
        }
        return values.ToArray();
    }

    /// <summary>
    /// With nothing stored under key, an array of defaultSize entries set to defaultValue.
    /// </summary>
    public static string[] GetStringArray(string key, string defaultValue, int defaultSize)
    {
        if (PlayerPrefs.HasKey(key))
        {
            return GetStringArray(key);
        }
        string[] values = new string[defaultSize];
        for (int i = 0; i < defaultSize; i++)
        {
            values[i] = defaultValue;
        }
        return values;
    }
}
