/*
 * Tracks one achievement's progress as a fraction from 0 to 1 under a sort number, and converts
 * both to and from a JSON object keyed id and progress.
 */
using UnityEngine;
using System.Collections;

using Solmevio.JSON;

public class AchievementData : IJsonObject
{
	const float PROGRESS_MIN_PERCENT = 0;
	const float PROGRESS_MAX_PERCENT = 1;

	int m_iSort;			
	float m_fProgress;

	public AchievementData(int iSort)
	{
		m_iSort = iSort;
		m_fProgress = 0;
	}

	public AchievementData(string sJson)
	{
		FromJson(sJson);
	}

	public int Sort { get { return m_iSort; } }
	/// <summary>
	/// Unlocked becomes true only when progress is within float tolerance of 1, so setting progress
	/// to 1.5 clamps it to 1 and unlocks.
	/// </summary>
	public bool Unlocked { get { return Mathf.Approximately(m_fProgress, PROGRESS_MAX_PERCENT); } }
	
	public float Progress
	{ 
		get { return m_fProgress; } 
		// Values outside 0 to 1 are clamped to the nearest end, e.g. -0.2 is stored as 0.
		set { m_fProgress = Mathf.Clamp(value, PROGRESS_MIN_PERCENT, PROGRESS_MAX_PERCENT);}
	}

	public string ToJson()
	{
		System.Collections.Hashtable pJson = new System.Collections.Hashtable();
		
		pJson.Add("id", m_iSort);
		pJson.Add("progress", m_fProgress);
		
		return MiniJSON.JsonEncode(pJson);
	}
	
	public void FromJson(string sJson)
	{
		JsonObjectHelper pJsonHelper = new JsonObjectHelper(sJson);

		if(pJsonHelper.IsInitialized())
		{
			if(pJsonHelper.ContainsKey("id")){
				m_iSort = pJsonHelper.GetInt("id", -1);
			}

			if(pJsonHelper.ContainsKey("progress")){
				m_fProgress = pJsonHelper.GetFloat("progress", -1);
			}
		}
	}
}
