/*
 * Stores one mission's id, score and stars and converts them to and from JSON keyed mission_id,
 * score and stars. A score of -1 means locked, and any score of 0 or more means unlocked. Its
 * reward through IRewardItem is always zero coins.
 */
using UnityEngine;
using System.Collections;

using Solmevio;
using Solmevio.JSON;

[System.Diagnostics.DebuggerDisplay("Id = {m_pMission.id}, Stars = {m_iStars}")]
public class MissionData : IJsonObject, IRewardItem
{
	private int m_iStars;
	private int m_iScore;

	private int m_iId;
	private int m_iIndex;
	private int m_iWorldIndex;
	private int m_iWorldId;
	
	public MissionData(int iId)
	{
		m_iId = iId;
		m_iIndex = iId;
		// A mission made from an id starts locked, with its index equal to the id.
		m_iScore = -1;
	}

	public MissionData(string sJson)
	{
		FromJson(sJson);
	}

	public int GetMissionId()
	{
		return m_iId;
	}

	public long GetWorldId()
	{
		return m_iWorldId;
	}

	public int GetIndex()
	{
		return m_iIndex;
	}

	public int GetWorldIndex()
	{
		return m_iWorldIndex;
	}

	public ITEM_TYPE GetRewardType()
	{
		return ITEM_TYPE.Coin;
	}

	public int GetRewardQuantity()
	{
		return 0;
	}

	public string GetRewardName()
	{
		return string.Empty;
	}

	public void SetStars(int iValue)
	{
		m_iStars = iValue;
	}
	
	public void AddStars(int iValue)
	{
		m_iStars += iValue;
	}
	
	public int GetStars()
	{
		return m_iStars;
	}

	public void SetScore(int iValue)
	{
		m_iScore = iValue;
	}

	public int GetScore()
	{
		return m_iScore;
	}
		
	/// <summary>
	/// Setting the score to 0 makes IsUnlocked return true; calling this on a mission that already
	/// has a score resets that score to 0.
	/// </summary>
	public void Unlock()
	{
		m_iScore = 0;
	}
	
	public bool IsUnlocked()
	{
		return m_iScore >= 0;
	}

	public string ToJson()
	{
		Hashtable pHash = new Hashtable();
		pHash.Add("mission_id", m_iId);
		pHash.Add("score", m_iScore);
		pHash.Add("stars", m_iStars);
		return MiniJSON.JsonEncode(pHash);
	}

	public void FromJson(string sJson)
	{
		// Index and world fields are not read here, so a mission built from JSON keeps them at 0.
		JsonObjectHelper pJsonHelper = new JsonObjectHelper(sJson);

		if(pJsonHelper.IsInitialized())
		{
			if(pJsonHelper.ContainsKey("mission_id")){
				m_iId = pJsonHelper.GetInt("mission_id", -1);
			}
			
			if(pJsonHelper.ContainsKey("score")){
				m_iScore = pJsonHelper.GetInt("score", -1);
			}

			if(pJsonHelper.ContainsKey("stars")){
				m_iStars = pJsonHelper.GetInt("stars", -1);
			}
		}
	}
}
