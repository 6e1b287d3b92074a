/*
 * Tracks one world's star total, mission list and friend list, and saves only the id and stars as
 * JSON. A star value of -1 marks the world as locked; Unlock sets it to 0, and any value from 0 up
 * counts as unlocked and accessible. Missions come from SetMissions, which also marks the world as
 * loaded, and mission progress is counted from each mission's stars.
 */
using System.Collections;
using System.Collections.Generic;

using Solmevio.JSON;
using UnityEngine;
using Solmevio.Utils;
using Solmevio.Patterns;

/// <summary>
/// Holds the world status and missions list
/// </summary>
public class WorldData : IJsonObject
{
    private List<MissionData> m_lMissions;
    private List<PlayerData> m_lFriends;

    private int m_iStars;
    private int m_iPoints;

    private bool m_bLoaded;
    private bool m_bUnlocked;

    private int m_iId;
    private int m_iIndex;
    
    public WorldData(int iId, int iIndex = -1, List<MissionData> lMissions = null, int iStars = -1)
	{
        m_iId = iId;
        // An index of -1 means the index follows the id.
        if (iIndex == -1)
        {
            m_iIndex = iId;
        }
        else
        {
            m_iIndex = iIndex;
        }

        m_lMissions = lMissions;
        m_iStars = iStars;        
    }

    public WorldData(string sJson)
    {
        FromJson(sJson);
        // The index is not part of the JSON, so it is set from the loaded id.
        m_iIndex = m_iId;
    }

    public bool IsLoaded()
    {
        return m_bLoaded;
    }
    
    public void Clear()
    {
        // Keeps the mission list; only the loaded flag is reset.
        m_bLoaded = false;
    }
    
    public void SetMissions(List<MissionData> lMissions)
    {
        m_lMissions = lMissions;
        m_bLoaded = true;
    }


    public long GetWorldId()
    {
        return m_iId;
    }

    public void SetStars(int iValue)
    {
        m_iStars = iValue;
    }

    public void AddStars(int iValue)
    {
        // On a locked world, -1 plus 3 gives 2, so adding stars also unlocks it.
        m_iStars += iValue;
    }

    public int GetStars()
    {
        return m_iStars;
    }

    public List<MissionData> GetMissions()
    {
        return m_lMissions;
    }

    public void SetFriends(List<PlayerData> lFriends)
    {
        m_lFriends = lFriends;
    }

    public PlayerData[] GetFriendList(int iMax = 0)
    {
        PlayerData[] lFriends = null;
        if (m_lFriends != null)
        {
            // An iMax of 0 or less returns every friend; a positive value is capped at the list
            // size.
            if (iMax > 0)
            {
                iMax = Mathf.Min(iMax, m_lFriends.Count);
            }
            else
            {
                iMax = m_lFriends.Count;
            }

            lFriends = new PlayerData[iMax];
            for (int i = 0; i < lFriends.Length; i++)
            {
                if (lFriends[i] == null)
                {
                    lFriends[i] = m_lFriends[i];
                }
            }
        }
        else if (Random.value > 0.3f)
        {
            // create random placeholder list
            lFriends = new PlayerData[Random.Range(1, 6)];
            // Without a friends list, about 70% of calls return 1 to 5 placeholder entries, since
            // the int Random.Range excludes 6, and the rest return null.
            for (int i = 0; i < lFriends.Length; i++)
            {
                lFriends[i] = new PlayerData();
                lFriends[i].SetFake();
            }
        }

        return lFriends;
    }

    public bool IsUnlocked()
    {
        return m_iStars >= 0;
    }
    
    public void Unlock()
    {
        m_iStars = 0;
    }

    public bool IsAccessible()
    {
        bool bAccess = false;

        if (IsUnlocked())
        {
            bAccess = true;
        }

        return bAccess;
    }

    public int GetIndex()
    {
        return m_iIndex;
    }
    public int GetId()
    {
        return m_iId;
    }

    public void Dump()
    {
        // Requires a non-null mission list.
        Debug.Log("Id:" + m_iIndex + " Unlocked: " + IsUnlocked() + " MissionCount: " + m_lMissions.Count);
    }

    public int GetMissionTotal()
    {
        if (m_lMissions != null)
        {
            return m_lMissions.Count;
        }
        return 0;
    }

    public int GetUnlockedAmount()
    {
        int iLocked = 0;
        if (m_lMissions != null)
        {
            for (int i = 0; i < m_lMissions.Count; i++)
            {
                // Counts missions with at least one star.
                if (m_lMissions[i].GetStars() > 0)
                {
                    iLocked++;
                }
            }
        }
        else
        {
            iLocked = 0;
        }

        return iLocked;
    }

    public bool IsCompleted()
    {
        int iCompletedAmount = this.GetUnlockedAmount();
        int iTotal = this.GetMissionTotal();

        // A world with no missions counts as completed, since 0 >= 0.
        return iCompletedAmount >= iTotal;
    }

    public MissionData GetNextMission(MissionData pCurrentMission)
    {                
        if (pCurrentMission == null)
        {
            return null;
        }

        // Missions are matched by id, and m_lMissions must be set. Returns null for a null or
        // unknown mission and for the last mission.
        int iIndex = m_lMissions.FindIndex(item => item.GetMissionId() == pCurrentMission.GetMissionId());
        if (iIndex == -1)
        {
            return null;
        }
        if (iIndex >= m_lMissions.Count - 1)
        {
            return null;
        }

        return m_lMissions[iIndex + 1];
    }

    public string ToJson()
    {
        Hashtable hData = new Hashtable();
        // Only the id and stars are written; FromJson reads the same keys and leaves a field as it
        // was when its key is missing.
        hData.Add("world_id", m_iId);
        hData.Add("stars", m_iStars);        

        return MiniJSON.JsonEncode(hData);
    }

    public void FromJson(string sJson)
    {

        JsonObjectHelper pData = new JsonObjectHelper(sJson);

        if (pData.IsInitialized())
        {
            if (pData.ContainsKey("world_id"))
            {
                m_iId = pData.GetInt("world_id");
            }

            if (pData.ContainsKey("stars"))
            {
                m_iStars = pData.GetInt("stars");
            }            
        }
    }    

}
