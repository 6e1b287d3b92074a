// Stand-in for NGUI's Localization (outside library, not available here): holds the languages known and the one chosen.
public static class Localization
{
    /// <summary>The languages that can be chosen; null until something sets them.</summary>
    public static string[] knownLanguages;

    /// <summary>The language chosen.</summary>
    public static string language;
}
