/*
 * Loads configuration text from Resources under GameSettings/ and returns null when absent;
 * IsInitialized is always true.
 */
using UnityEngine;

public class XmlConfigFileFetcher : IConfigFileFetcher
{
    private const string RESOURCES_PATH = "GameSettings/";

    public string GetFile(string sName)
    {
        string finalPath = RESOURCES_PATH + sName;

        // Resources paths omit the file extension.
        TextAsset file = (TextAsset)Resources.Load(finalPath, typeof(TextAsset));

        if (file != null)
        {
            return file.ToString();
        }

        return null;
    }

    public bool IsInitialized()
    {
        return true;
    }
}
