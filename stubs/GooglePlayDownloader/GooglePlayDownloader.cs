// Stand-in for the Google Play OBB downloader plugin (outside service, not available here): the game's data ships with it here, so the main expansion counts as present and nothing is downloaded.
using UnityEngine;

public static class GooglePlayDownloader
{
    public static string GetExpansionFilePath()
    {
        return Application.persistentDataPath;
    }

    /// <summary>
    /// No expansion file is needed on this machine, so the main one is always reported present.
    /// </summary>
    public static string GetMainOBBPath(string expansionFilePath)
    {
        return expansionFilePath + "/main.obb";
    }

    /// <summary>
    /// There is no patch file.
    /// </summary>
    public static string GetPatchOBBPath(string expansionFilePath)
    {
        return null;
    }

    public static void FetchOBB()
    {
    }
}
