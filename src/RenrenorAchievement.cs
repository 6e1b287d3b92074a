using System.Collections;

using UnityEngine;

/// <summary>
/// Data for one achievement, filled from a downloaded hashtable. When its event fires, it reports
/// progress through the trigger manager.
/// </summary>
public class RenrenorAchievement : IRenrenorHashObject, IRenrenorAchievement
{
    // Attribs:
    private int m_iSort = 0;
    private string m_sApiId;
    private string m_sName;
    private string m_sNameId;
    private string m_sDescription;
    private string m_sDescriptionId;
    private string m_sEventName;
    private object m_oEventParam = default(object);
    private bool m_bIsHidden = false;
    private bool m_bIsActive = false;

    public RenrenorAchievement()
    {
    }

    public RenrenorAchievement(Hashtable pHash)
    {
        // Parse the hashtable:
        FromHashtable(pHash);
    }

    // ---
    #region IRenrenorAchievement

    /// <summary>
    /// Sort (display) value.
    /// </summary>
    public int Sort
    {
        get { return m_iSort; }
    }

    /// <summary>
    /// Identifier provided by the platform API.
    /// </summary>
    public string ApiId
    {
        get { return m_sApiId; }
    }

    /// <summary>
    /// Name of the achievement.
    /// </summary>
    public string Name
    {
        get { return m_sName; }
    }

    /// <summary>
    /// Name identifier.
    /// </summary>
    public string NameId
    {
        get { return m_sNameId; }
    }

    /// <summary>
    /// Description of the achievement.
    /// </summary>
    public string Description
    {
        get { return m_sDescription; }
    }

    /// <summary>
    /// Description identifier.
    /// </summary>
    public string DescriptionId
    {
        get { return m_sDescriptionId; }
    }

    /// <summary>
    /// Required event.
    /// </summary>
    public string EventName
    {
        get { return m_sEventName; }
    }

    /// <summary>
    /// Required event parameter.
    /// </summary>
    public object EventParam
    {
        get { return m_oEventParam; }
    }

    /// <summary>
    /// Flag that determines if the achievement is always inactive unless it is already unlocked.
    /// </summary>
    public bool IsHidden
    {
        get { return m_bIsHidden; }
    }

    /// <summary>
    /// Flag that determines if the achievement is currently active and visible.
    /// </summary>
    public bool IsActive
    {
        get { return m_bIsActive; }
    }

    #endregion IRenrenorAchievement
    // ---

    /// <summary>
    /// Overwrites the attribs that are readable from the provided hashtable.
    /// </summary>
    public void FromHashtable(Hashtable pHash)
    {
        // Parse sort value:
        string sAttrib = "sort";
        int iTempValue = 0;
        // A missing or non-integer "sort" keeps the previous value, which is 0 for a new object.
        // The manager keys achievements by this value, so it must be unique within the list.
        if (pHash.ContainsKey(sAttrib) == true && int.TryParse(pHash[sAttrib].ToString(), out iTempValue) == true)
        {
            m_iSort = iTempValue;
        }

        // Parse ApiId:
        sAttrib = "GPS_ID";
        if (pHash.ContainsKey(sAttrib) == true)
        {
            // Each string attrib throws if its key is present with a null value, since ToString is
            // called on it. The manager catches this and skips the entry.
            m_sApiId = pHash[sAttrib].ToString();
        }

        // Parse name:
        sAttrib = "name";
        if (pHash.ContainsKey(sAttrib) == true)
        {
            m_sName = pHash[sAttrib].ToString();
        }

        // Parse description:
        sAttrib = "Description";
        if (pHash.ContainsKey(sAttrib) == true)
        {
            m_sDescription = pHash[sAttrib].ToString();
        }

        // Parse name-Id:
        sAttrib = "name_tid";
        if (pHash.ContainsKey(sAttrib) == true)
        {
            m_sNameId = pHash[sAttrib].ToString();
        }

        // Parse description-Id:
        sAttrib = "description_tid";
        if (pHash.ContainsKey(sAttrib) == true)
        {
            m_sDescriptionId = pHash[sAttrib].ToString();
        }

        // Parse event:
        sAttrib = "event";
        if (pHash.ContainsKey(sAttrib) == true)
        {
            m_sEventName = pHash[sAttrib].ToString();
        }

        // Parse event parameter:
        sAttrib = "param";
        if (pHash.ContainsKey(sAttrib) == true)
        {
            // Stored as the raw object. It is parsed as the integer target only when the event
            // fires, so a bad value shows up then and not at load.
            m_oEventParam = pHash[sAttrib];
        }

        // Parse hidden flag:
        sAttrib = "hidden";
        if (pHash.ContainsKey(sAttrib) == true && int.TryParse(pHash[sAttrib].ToString(), out iTempValue) == true)
        {
            // Only 1 counts as true and any other integer gives false. A non-integer keeps the
            // current flag.
            m_bIsHidden = (iTempValue == 1);
        }

        // Parse visibility flag:
        sAttrib = "active";
        if (pHash.ContainsKey(sAttrib) == true && int.TryParse(pHash[sAttrib].ToString(), out iTempValue) == true)
        {
            m_bIsActive = (iTempValue == 1);
        }
    }

    /// <summary>
    /// Gets a hashtable filled with all the objects attributes.
    /// </summary>
    public Hashtable ToHashtable()
    {
        // Fill the hashtable:
        Hashtable pHash = new Hashtable();
        pHash.Add("sort", m_iSort);
        pHash.Add("name", m_sName);
        pHash.Add("Description", m_sDescription);
        pHash.Add("name_tid", m_sNameId);
        pHash.Add("description_tid", m_sDescriptionId);
        pHash.Add("event", m_sEventName);
        pHash.Add("param", m_oEventParam);
        pHash.Add("hidden", m_bIsHidden);
        pHash.Add("active", m_bIsActive);

        return pHash;
    }

    /// <summary>
    /// Use this method to process your unlocking trigger.
    /// </summary>
    public void OnEventTriggered(Solmevio.Trigger.RenrenorTriggerEvent pEvent)
    {
        // Events without an int at index 0 are ignored, and no progress is reported.
        if (pEvent.HasParam<int>(0) == true)
        {
            // Always assume the first parameter to be the achievements progress:
            int iEventValue = pEvent.GetParam<int>(0);

            // If the achievement value can be cast into an integer convert it into a float:
            int iAchievementValue = 0;
            if (int.TryParse(m_oEventParam.ToString(), out iAchievementValue) == true)
            {
                // Clamp the progress value between 0 and the unlocking value:
                float fClampedValue = Mathf.Min(iEventValue, iAchievementValue);

                // Lerp the clamped value to a 0 to 1 value:
                float fOutputValue = Mathf.InverseLerp(0, iAchievementValue, fClampedValue);

                // Trigger alert that the conditions for this achievement have been reached:
                Solmevio.Trigger.RenrenorTriggerManager.TriggerEvent("OKTLIB_ON_ACHIEVEMENT_UNLOCKED", this, fOutputValue);
            }
            else
            {
                Debug.LogError("[" + GetType().Name + "]: " + "Event parameter [" + m_oEventParam.ToString() + "] from achievement [" + m_sName + "] could not be parsed to int.");
            }
        }
    }
}
