/*
 * Loads achievement definitions from downloaded game data, keeps them in a dictionary keyed by
 * each achievement's sort value, and wires each one to the trigger event it listens for. Start
 * runs LoadAchievements, which waits frame by frame for the social game center instance and for
 * the data download. It then parses the achievements file as a JSON array of hashtables and runs
 * AddEventTriggers. AddEventTriggers registers every achievement's OnEventTriggered under its
 * EventName, sets Initialized and broadcasts a copy of all achievements. OnDisable unregisters the
 * same handlers and drops the dictionary.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Solmevio.JSON;
using Solmevio.Trigger;

public class RenrenorAchievementsManager : Singleton<RenrenorAchievementsManager>
{
    private RenrenorSocialGameCenter m_pGameCenter = null;

    private Dictionary<int, IRenrenorAchievement> m_dAchievements = null;
    public Dictionary<int, IRenrenorAchievement> Achievements
    {
        get { return m_dAchievements; }
    }

    /// <summary>
    /// Set to true only after the triggers are registered; it stays false when loading fails or no
    /// achievements parse.
    /// </summary>
    public bool Initialized { get; private set; }

    // ---
    #region PUBLIC METHODS

    // Start is called at initialization.
    protected virtual void Start()
    {
        // Start loading achievements:
        StartCoroutine(LoadAchievements());
    }

    protected virtual void OnDisable()
    {
        RemoveEventTriggers();

        // Destroy dicitionary:
        if (m_dAchievements != null)
        {
            m_dAchievements.Clear();
            m_dAchievements = null;
        }
    }

    #endregion PUBLIC METHODS
    // ---

    #region PRIVATE METHODS

    private IEnumerator LoadAchievements()
    {
        // Both waits poll once per frame and have no timeout, so loading stays pending until the
        // game center exists and the download reports complete.
        while (RenrenorSocialGameCenter.GetInstance() == null)
        {
            yield return null;
        }
        m_pGameCenter = RenrenorSocialGameCenter.GetInstance();

        while (!GameDataDownloader.GetInstance().IsDownloadComplete())
        {
            yield return null;
        }
        string fileContent = GameDataDownloader.GetInstance().GetFile(GameDataDownloader.FILES.Achievements);

        if(fileContent != null)
        { 
            // Parse the saved data:

            JsonObjectHelper pJsonHelper = new JsonObjectHelper(fileContent);

            // If the JSON does not parse, nothing is logged and the dictionary stays null.
            if (pJsonHelper.IsInitialized() == true)
            {
                // Enumerate the parsed array:
                Hashtable[] pAchievementsArray = pJsonHelper.ToArray();

                // Create dictionary object
                m_dAchievements = new Dictionary<int, IRenrenorAchievement>();

                // Parse the hashtables:
                foreach (Hashtable pHashTable in pAchievementsArray)
                {
                    try
                    {
                        RenrenorAchievement pRenrenorAchievement = new RenrenorAchievement(pHashTable);
                        // Sort is the key, so two entries with the same sort value make Add throw;
                        // this includes two entries that both lack a sort value and so both
                        // default to 0. The catch logs the later entry and skips it.
                        m_dAchievements.Add(pRenrenorAchievement.Sort, pRenrenorAchievement);
                    }
                    catch (Exception pEx)
                    {
                        Debug.LogWarning("[" + name + "]:" + "Invalid RenrenorAchievement: " + pEx.Message);
                    }
                }

                // Make sure some achivements where found:
                if (m_dAchievements.Count > 0)
                {
                    yield return StartCoroutine(AddEventTriggers());
                }
                else
                {
                    Debug.LogWarning("[" + name + "]: " + "There's no achievements!");
                }
            }
        }
        else
        {
            Debug.LogError("[" + name + "]: " + "Achievements could not be loaded!");
        }
    }

    private IEnumerator AddEventTriggers()
    {
        if (m_dAchievements != null)
        {
            // Register trigger events:
            foreach (IRenrenorAchievement pAchievement in m_dAchievements.Values)
            {
                if (pAchievement != null)
                {
                    RenrenorTriggerManager.AddEvent(pAchievement.EventName, pAchievement.OnEventTriggered);
                }
            }

            // Copy the dictionarys content:
            IRenrenorAchievement[] lAchievements = new IRenrenorAchievement[m_dAchievements.Count];
            m_dAchievements.Values.CopyTo(lAchievements, 0);

            // Announce initialized achievements (e.g. for the social one, to update it in background):
            Initialized = true;
            // Initialized is set before the broadcast so that listeners reacting to the event
            // already see the manager as ready.
            RenrenorTriggerManager.TriggerEvent("OKTLIB_ON_ACHIEVEMENTS_INITIALIZED", lAchievements);
        }
        else
        {
            Debug.LogError("[" + name + "]: " + "Triggers could not be added!");
        }

        yield return null;
    }

    private void RemoveEventTriggers()
    {
        if (m_dAchievements != null)
        {
            // Unregister trigger events:
            foreach (IRenrenorAchievement pAchievement in m_dAchievements.Values)
            {
                if (pAchievement != null)
                {
                    RenrenorTriggerManager.RemoveEvent(pAchievement.EventName, pAchievement.OnEventTriggered);
                }
            }
        }
    }

    #endregion PRIVATE METHODS
}
