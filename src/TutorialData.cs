/*
 * Keeps tutorial progress and per-name power-up availability, saved and loaded as one JSON object.
 * Both constructors run Init, and the string constructor then fills the collections from JSON.
 * ToJson writes all three collections under their keys, and FromJson reads each key back into the
 * same collections.
 */
using System.Collections;
using System.Collections.Generic;
using Solmevio.JSON;

/// <summary>
/// Holds two separate completion lists saved under different keys: tutorial_status, used by
/// CompleteTutorial, and vC, used by IsCompleted and SetCompleted.
/// </summary>
public class TutorialData : IJsonObject
{
    /// <summary>
    /// Created by its initializer and never reassigned, since it is readonly; FromJson clears and
    /// refills it in place.
    /// </summary>
    protected readonly List<string> m_lCompleted = new List<string>();
    private Dictionary<string, bool> m_lAvailablePowerups;
    private List<string> m_lTutorialStatus;

    //Inits
    public TutorialData()
    {
        Init();
    }

    /// <summary>
    /// Init must come first, because FromJson clears and adds to the status list in place, which
    /// would throw on a null list.
    /// </summary>
    public TutorialData(string sJson)
    {
        Init();
        FromJson(sJson);
    }

    /// <summary>
    /// Creates only the dictionary and the status list; the completed list already exists from its
    /// field initializer.
    /// </summary>
    void Init()
    {
        m_lAvailablePowerups = new Dictionary<string, bool>();
        m_lTutorialStatus = new List<string>();
    }

    /// <summary>
    /// Names are added once, so completing "Intro" twice still leaves a single entry.
    /// </summary>
    public void CompleteTutorial(string sTutorialName) 
    {
        if (!IsTutorialCompleted(sTutorialName))
        {
            m_lTutorialStatus.Add(sTutorialName);
        }
    }

    public bool IsTutorialCompleted(string sTutorialName)
    {
        return m_lTutorialStatus.Contains(sTutorialName);
    }

    /// <summary>
    /// Adds the name or overwrites its value, so setting a name to true and then false leaves
    /// false.
    /// </summary>
    public void SetPowerupAvailable(string sPowerupType, bool bAvailable)
    {
        if (!m_lAvailablePowerups.ContainsKey(sPowerupType))
        {
            m_lAvailablePowerups.Add(sPowerupType, bAvailable);
        }
        else
        {
            m_lAvailablePowerups[sPowerupType] = bAvailable;
        }
    }

    /// <summary>
    /// An unknown name reads as unavailable instead of throwing, as the indexer would for a missing
    /// key.
    /// </summary>
    public bool GetPowerupAvailable(string sPowerupType)
    {
        if (!m_lAvailablePowerups.ContainsKey(sPowerupType))
        {
            return false;
        }
        return m_lAvailablePowerups[sPowerupType];
    }

    public string ToJson()
    {
        Hashtable hData = new Hashtable();
        hData.Add("tutorial_status", m_lTutorialStatus.ToArray());
        hData.Add("available_powerups", m_lAvailablePowerups.ToHashtable());
        hData.Add("vC", m_lCompleted.ToArray());
        return MiniJSON.JsonEncode(hData);
    }

    /// <summary>
    /// A null string returns before parsing and leaves all three collections as they were; JSON
    /// that fails to initialize changes nothing either.
    /// </summary>
    public void FromJson(string sJson)
    {
        if (sJson == null)
        {
            return;
        }
        var pData = new JsonObjectHelper(sJson);
        if (pData.IsInitialized())
        {
            if (pData.ContainsKey("tutorial_status"))
            {
                ArrayList vTutorialStatus = pData.ToArray("tutorial_status");

                // Replaced only when the key is present; if it is missing, the list already in
                // memory is kept.
                m_lTutorialStatus.Clear();
                foreach (var item in vTutorialStatus)
                {
                    // The cast throws InvalidCastException if a saved entry is not a string,
                    // whereas the vC loop below converts each entry with ToString.
                    m_lTutorialStatus.Add((string) item);
                }
            }


            if (pData.ContainsKey("available_powerups"))
            {
                var hData = pData.GetHastable("available_powerups");
                // Replaces the whole dictionary, so power-ups not in the saved data become
                // unavailable.
                m_lAvailablePowerups = hData.HashtabletoDictionary<string,bool>();
            }

            // Cleared even when "vC" is missing, unlike the other lists, so an old save starts
            // with nothing completed.
            m_lCompleted.Clear();
            if (pData.ContainsKey("vC"))
            {
                ArrayList vPointsCompleted = pData.ToArray("vC");
                for (int i = 0; i < vPointsCompleted.Count; i++)
                {
                    // ToString accepts any entry, so a saved number 5 becomes the name "5".
                    string sName = vPointsCompleted[i].ToString();
                    m_lCompleted.Add(sName);
                }
            }
        }
    }

    public bool IsCompleted(string sTutorial)
    {
        if (m_lCompleted == null)
        {
            return false;
        }

        // IndexOf uses default string equality, which is case-sensitive, so "Intro" and "intro"
        // are different names.
        int index = m_lCompleted.IndexOf(sTutorial);
        if (index == -1)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// True adds the name once; false removes only the first matching entry.
    /// </summary>
    public void SetCompleted(string sTutorial, bool bCompleted)
    {
        if (bCompleted)
        {
            if (!IsCompleted(sTutorial))
            {
                m_lCompleted.Add(sTutorial);
            }
        }
        else
        {
            // incomplete or reset
            if (m_lCompleted != null)
            {
                int index = m_lCompleted.IndexOf(sTutorial);
                if (index != -1)
                {
                    m_lCompleted.RemoveAt(index);
                }
            }
        }
    }

    /// <summary>
    /// Stops at the first incomplete name; for example, with only "A" done, ["A", "TestB", "C"]
    /// skips "TestB" and returns false at "C".
    /// </summary>
    public bool IsCompletedAll(params string[] vTutorials)
    {
        if (vTutorials == null || vTutorials.Length == 0)
        {
            // With no names given, the full tutorial group list is checked.
            vTutorials = TutorialSettingsFactory.GetTutorialGroupAll();
        }

        bool bAll = true;
        for (int i = 0; i < vTutorials.Length; i++)
        {
            string sTutorial = vTutorials[i];
            if (string.IsNullOrEmpty(sTutorial))
            {
                continue;
            }

            // Names starting with "Test" never count against completion.
            if (sTutorial.StartsWith("Test"))
            {
                continue;
            }

            if(!IsCompleted(sTutorial))
            {
                bAll = false;
                break;
            }
        }
        return bAll;
    }

    /// <summary>
    /// Returns a new array, so changing it does not touch the stored list.
    /// </summary>
    public string[] GetCompleted()
    {
        return m_lCompleted.ToArray();
    }
}
