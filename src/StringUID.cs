using System.Collections.Generic;

/// <summary>
/// Short numeric ids for strings sent over the network. The id is a hash of the text, so every
/// client gives the same id to the same string; a client can turn an id back into text only for
/// the strings it registered with GenerateUID.
/// </summary>
public static class StringUID
{
    private static readonly Dictionary<int, string> m_dStrings = new Dictionary<int, string>();

    /// <summary>
    /// Registers the string and returns its id.
    /// </summary>
    public static int GenerateUID(string sText)
    {
        // FNV-1a over the UTF-16 code units: fixed across processes, unlike string.GetHashCode.
        uint uHash = 2166136261;
        for (int i = 0; i < sText.Length; i++)
        {
            uHash = (uHash ^ sText[i]) * 16777619;
        }
        int iUID = (int)uHash;
        m_dStrings[iUID] = sText;
        return iUID;
    }

    /// <summary>
    /// The registered string of the id, or null.
    /// </summary>
    public static string UIDToString(int iUID)
    {
        string sText;
        m_dStrings.TryGetValue(iUID, out sText);
        return sText;
    }

    public static bool HasUIDString(string sText)
    {
        return sText != null && m_dStrings.ContainsValue(sText);
    }
}
