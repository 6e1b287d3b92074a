/*
 * Loads localized text for one language at a time from a JSON object, either downloaded game data
 * or a bundled Resources asset, and caches each parsed table by language name. Init builds the
 * paired language and file lists from game definitions, then SetLanguage picks an index from the
 * saved player setting or the system language and calls LoadLanguage. GetText looks ids up
 * case-insensitively in the current table, and ReplaceTexts and ReplaceTextsCoroutine write the
 * results into scene text objects named with "_dyn_". ToggleLanguage cycles the index, and a
 * server-data-downloaded event clears the cache and reloads. Ready becomes true only after a table
 * is parsed and cached.
 */
using System.Collections;
using System.Collections.Generic;
using Solmevio.NGUI;
using Solmevio.Patterns;
using Solmevio.JSON;
using Solmevio.Trigger;
using UnityEngine;

/// <summary>
///
/// static class: StringTable
/// Handling text and multilanguage.
///
/// </summary>

public static class StringTable
{
    /// <summary>
    /// Shared index into both m_lAvailableLanguages and m_lAvailableLanguagesFiles, which are
    /// matched by position.
    /// </summary>
    static int m_iLanguageIndex;
    static string DEFAULT_LANGUAGE = "English";
    static string DEFAULT_FILE = "en_us";

    public static bool Ready { get; private set; }

    /// <summary>
    /// Current string with all texts in JSON format
    /// </summary>
    static string m_sTexts;

    public static string CurrentLanguage
    {
        get
        {
            // Falls back to DEFAULT_LANGUAGE when the list is missing or the index is out of
            // range.
            if (m_lAvailableLanguages != null && m_lAvailableLanguages.Length > 0 && m_iLanguageIndex >= 0 && m_iLanguageIndex < m_lAvailableLanguages.Length)
            {
                return m_lAvailableLanguages[m_iLanguageIndex];
            }

            return DEFAULT_LANGUAGE;
        }
    }
    /// <summary>
    /// Current language file
    /// </summary>
    static string CurrentLanguageFile
    {
        get
        {
            // This array is checked on its own, so a valid language index can still pair with
            // DEFAULT_FILE if this list is shorter.
            if (m_lAvailableLanguagesFiles != null && m_lAvailableLanguagesFiles.Length > 0 && m_iLanguageIndex >= 0 && m_iLanguageIndex < m_lAvailableLanguagesFiles.Length)
            {
                return m_lAvailableLanguagesFiles[m_iLanguageIndex];
            }

            return DEFAULT_FILE;
        }
    }

    /// <summary>
    /// Parsed tables keyed by language name, each mapping upper-cased text ids to values.
    /// </summary>
    static Dictionary<string, Hashtable> m_pDict;
    static TextAsset table = new TextAsset();

    static System.Text.StringBuilder strBuilder;

    /// <summary>
    /// List of available languages.
    /// </summary>
    static string[] m_lAvailableLanguages;

    /// <summary>
    /// List of available language files.
    /// </summary>
    static string[] m_lAvailableLanguagesFiles;

    public static void Init()
    {
        // Resetting the cache means every later lookup needs LoadLanguage to run again for that
        // language.
        m_pDict = new Dictionary<string, Hashtable>();

        m_lAvailableLanguages = new string[] { DEFAULT_LANGUAGE };
        m_lAvailableLanguagesFiles = new string[] { DEFAULT_FILE };
        m_iLanguageIndex = 0;
        // Load data from game definitions
        GameManager pGameManager = SingletonClass<GameManager>.GetInstance();
        if (pGameManager != null && pGameManager.GameDefs != null)
        {
            // The single-entry defaults set above are passed as the fallback argument.
            m_lAvailableLanguages = pGameManager.GameDefs.GetStringArray("AvailableLanguages", ',', m_lAvailableLanguages, false);
            m_lAvailableLanguagesFiles = pGameManager.GameDefs.GetStringArray("AvailableLanguagesFiles", ',', m_lAvailableLanguagesFiles, false);
        }
        // Set language
        SetLanguage();

        // Makes the label class resolve its text through this table.
        UIRenrenorLabel.GetLocalizedText = GetText;
    }

    public static void ReplaceTexts()
    {
        if (!Ready)
        {
            Init();
        }

        // Only tk2dTextMesh and TextMesh are scanned here; UILabel is handled only by
        // ReplaceTextsCoroutine.
        tk2dTextMesh[] tkTexts = GameObject.FindObjectsOfType<tk2dTextMesh>();
        TextMesh[] nativeTexts = GameObject.FindObjectsOfType<TextMesh>();
        foreach (tk2dTextMesh tkText in tkTexts)
        {
            // The name must start with "_dyn_"; removing it gives the key, e.g. "_dyn_TITLE"
            // becomes "TITLE".
            if (tkText.name.IndexOf("_dyn_") == 0)
            {
                tkText.text = GetText(tkText.name.Replace("_dyn_", string.Empty));
                tkText.Commit();
            }
        }

        foreach (TextMesh nativeText in nativeTexts)
        {
            if (nativeText.name.IndexOf("_dyn_") == 0)
            {
                nativeText.text = GetText(nativeText.name.Replace("_dyn_", string.Empty));
            }
        }
    }

    public static string GetText(string textId)
    {
        Hashtable lTable;

        // Keys are upper-cased here and in LoadLanguage, so "title" and "TITLE" find the same
        // entry.
        if (m_pDict != null && m_pDict.TryGetValue(CurrentLanguage, out lTable))
        {
            string key = textId.ToUpper();

            if (lTable[key] != null)
            {
                return lTable[key].ToString();
            }
        }

        // A missing table or key returns the id in its original case wrapped in hashes, e.g.
        // "#title#".
        return "#" + textId + "#";
    }

    /// <summary>
    /// Arguments are search and replacement pairs, e.g. GetText("SCORE", "{0}", 12) turns "{0}"
    /// into "12"; an odd count logs an error and returns the text unreplaced.
    /// </summary>
    public static string GetText(string textId, params object[] args)
    {
        string str = GetText(textId);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Number of arguments is not pair!");
            return str;
        }
        for (int i = 0; i < args.Length; i+=2)
        {
            // Pairs apply in order, so a later pair can match text inserted by an earlier one.
            str = str.Replace(args[i].ToString(), args[i+1].ToString());
        }
        return str;
    }

    public static void ToggleLanguage()
    {
        // The next language is loaded before scene text is refreshed.
        SwapLanguage();
        ReplaceTexts();
    }

    public static IEnumerator ReplaceTextsCoroutine(GameObject go, bool checkChildren = true)
    {
        // Unlike ReplaceTexts, "_dyn_" may appear anywhere in the name, and UILabel is updated
        // too.
        if (go.name.Contains("_dyn_"))
        {
            string key = go.name.Replace("_dyn_", string.Empty);

            tk2dTextMesh tkText = go.GetComponent<tk2dTextMesh>();
            if (tkText != null)
            {
                tkText.text = GetText(key);
                tkText.Commit();
            }

            TextMesh nativeText = go.GetComponent<TextMesh>();
            if (nativeText != null)
            {
                nativeText.text = GetText(key);
            }

            UILabel nguiText = go.GetComponent<UILabel>();
            if (nguiText != null)
            {
                nguiText.text = GetText(key);
            }
        }

        if (checkChildren)
        {
            // The result includes go itself, which is skipped; descendants are visited with
            // checkChildren false so each one is handled once.
            Transform[] lTransforms = go.GetComponentsInChildren<Transform>();
            for (int i = 0; i < lTransforms.Length; i++)
            {
                if (lTransforms[i].gameObject != go)
                {
                    yield return ReplaceTextsCoroutine(lTransforms[i].gameObject, false);
                }
            }
        }
    }

    #region Private methods

    static void SetLanguage()
    {
        int languageIndex = PlayerStatus.Instance.GetLanguage();
        // A saved index is used when in range; otherwise the system language name is matched, e.g.
        // "French", and with no match the index stays 0 from Init, and the choice is saved.
        if (languageIndex >= 0 && languageIndex < m_lAvailableLanguages.Length)
        {
            m_iLanguageIndex = PlayerStatus.Instance.GetLanguage();
        }
        else
        {
            for (int i = 0; i < m_lAvailableLanguages.Length; i++)
            {
                string lg = m_lAvailableLanguages[i];
                if (Application.systemLanguage.ToString() == lg)
                {
                    m_iLanguageIndex = i;
                    break;
                }
            }
            PlayerStatus.Instance.SetLanguage(m_iLanguageIndex);
            PlayerStatus.Instance.Save();
        }

        LoadLanguage();
        // Removing before adding keeps repeated Init calls from registering the handler twice.
        RenrenorTriggerManager.RemoveEvent(RenrenorWebServiceEvents.OnServerDataDownloaded.ToString(), OnServerDataDownloaded);
        RenrenorTriggerManager.AddEvent(RenrenorWebServiceEvents.OnServerDataDownloaded.ToString(), OnServerDataDownloaded);
    }

    static void OnServerDataDownloaded(RenrenorTriggerEvent pEvent)
    {
        ReloadLanguage();
    }

    static void ReloadLanguage()
    {
        // Dropping every cached table forces LoadLanguage to reread the current language, so newly
        // downloaded data is used.
        m_pDict.Clear();
        m_pDict = null;
        LoadLanguage();
        ReplaceTexts();
    }

    static void SwapLanguage()
    {
        if (m_lAvailableLanguages != null && m_lAvailableLanguages.Length > 0)
        {
            int l = m_lAvailableLanguages.Length;
            // Wraps around, e.g. with three languages index 2 becomes 0.
            m_iLanguageIndex = (m_iLanguageIndex + 1) % l;

            PlayerStatus.Instance.SetLanguage(m_iLanguageIndex);
            PlayerStatus.Instance.Save();

            // Reuses the cached table if this language was loaded before.
            LoadLanguage();
        }
    }

    static string[] GetAllKeys()
    {
        // Returns the current language's upper-cased ids in sorted order, running Init first if
        // there is no cache.
        if (m_pDict == null)
            Init();

        List<string> keys = new List<string>();

        Hashtable lTable;

        if (m_pDict.TryGetValue(CurrentLanguage, out lTable))
        {
            foreach (object key in lTable.Keys)
            {
                keys.Add(key.ToString());
            }
        }

        keys.Sort();

        return keys.ToArray();
    }

    static void LoadLanguage()
    {
        Hashtable lTable;

        // Parses only when no table is cached for the current language.
        if (m_pDict == null || !m_pDict.TryGetValue(CurrentLanguage, out lTable))
        {
            var languageFilePath = "Localization/" + CurrentLanguageFile;

            // This flag restricts loading to the bundled asset; otherwise downloaded data is
            // preferred and the asset, e.g. "Localization/en_us", is the fallback.
            if(Singleton<DebugUtils>.Instance.OnlyEnglishBuild)
            {
                table = (TextAsset)Resources.Load(languageFilePath);
                if (table != null)
                {
                    m_sTexts = table.text;
                }
            }
            else
            {
                var gameData = GameDataDownloader.GetInstance().GetFile(CurrentLanguageFile);

                if(gameData == null)
                {
                    table = (TextAsset)Resources.Load(languageFilePath);
                    m_sTexts = table.text;
                }
                else
                {
                    m_sTexts = gameData;
                }
            }

            try
            {
                // The top level must be a JSON object; a failed parse or cast goes to the catch,
                // caching nothing and leaving Ready unchanged.
                Hashtable gameHashTable = (Hashtable)MiniJSON.JsonDecode(m_sTexts);

                lTable = new Hashtable();

                foreach (System.Collections.DictionaryEntry texts in gameHashTable)
                {
                    var keyToUpper = texts.Key.ToString().ToUpper();
                    // Ids differing only in case collide once upper-cased; the first is kept and
                    // later ones are logged.
                    if (!lTable.ContainsKey(keyToUpper))
                    {
                        lTable.Add(keyToUpper, texts.Value);
                    }
                    else
                    {
                        Debug.LogWarning("[StringTable]: Translation file has a duplicate entry in the json file: " + keyToUpper);
                    }
                }

                if (m_pDict == null)
                {
                    m_pDict = new Dictionary<string, Hashtable>();
                }
                m_pDict.Add(CurrentLanguage, lTable);

                Ready = true;
            }
            catch (System.Exception ex)
            {
                Debug.LogError("[StringTable]: Exception occurred while reading JSON: " + ex.Message + "\n text: " + m_sTexts);
            }
        }
    }
    #endregion Private methods
}
