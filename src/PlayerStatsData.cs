/*
 * Holds a player's star count, friend count and per-book point totals, and converts them to and
 * from a JSON string. Both constructors call Reset first, so the book table exists before FromJson
 * runs. FromJson falls back to Reset on null input or an uninitialized helper, and to an empty
 * book table when that entry is absent or fails to parse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Solmevio.JSON;

public class PlayerStatsData : Solmevio.JSON.IJsonObject {
	

	int m_iFriends;
	int m_iStars;
	Dictionary<int,int> m_lBookPoints;
	public PlayerStatsData() {

		Reset();
	}
	public PlayerStatsData(string sJson) {

		Reset();
		FromJson(sJson);
	}
	public void Reset() {

		m_iStars = 0;
		m_iFriends = 0;
		
		m_lBookPoints = new Dictionary<int, int>();
	}
	public string ToJson() {

		Hashtable lHash = new Hashtable();
		lHash.Add("m_iStars", m_iStars);
		lHash.Add("m_iFriends", m_iFriends);
		lHash.Add("m_lBookPoints", m_lBookPoints.ToHashtable());
		return MiniJSON.JsonEncode(lHash);
	}
	public Dictionary<int,int> HashToDict(Hashtable pTable)
	{
		Dictionary<int,int> lResul = new Dictionary<int,int>();
		foreach(object obj in pTable.Keys)
		{
			// Keys and values go through ToString and int.Parse, so a non-numeric entry throws
			// FormatException and two keys parsing to one int, such as "1" and "01", throw on Add;
			// FromJson catches both.
			lResul.Add(int.Parse(obj.ToString()),int.Parse(pTable[obj].ToString()));
		}
		return lResul;
	}
	public void FromJson(string sJson) {

		if(sJson == null)
		{
			Reset();
			return;
		}
		Solmevio.JSON.JsonObjectHelper pJson = new Solmevio.JSON.JsonObjectHelper(sJson);

		if (pJson.IsInitialized()) {

			// Negative values, including the -1 fallback passed to GetInt, are clamped to 0.
			m_iStars = Mathf.Max(0, pJson.GetInt("m_iStars", -1));
			m_iFriends = Mathf.Max(0, pJson.GetInt("m_iFriends", -1));
			try
			{
				Hashtable pTable = pJson.GetHastable("m_lBookPoints");
				if(pTable != null)
				{
					pTable = pJson.GetHastable("m_lBookPoints");
					m_lBookPoints = HashToDict(pTable);
				}
				else
				{
					m_lBookPoints = new Dictionary<int, int>();
				}
			}catch(System.Exception)
			{
				// A bad book table clears only the book points; stars and friends read above are
				// kept.
				m_lBookPoints = new Dictionary<int, int>();
			}
		} else {

			Reset();
		} 
	}
	public int GetStars()
	{
		return m_iStars;
	}
	public int GetFriends()
	{
		return m_iFriends;
	}
	public void SetStars(int iValue)
	{
		m_iStars = iValue;
	}
	public void SetFriends(int iValue)
	{
		m_iFriends = iValue;
	}
	public void AddBookPoints(int iBookId,int iPoints)
	{
		// The first call for a book stores iPoints and later calls add to it, so 5 then 3 gives 8.
		if(!m_lBookPoints.ContainsKey(iBookId))
		{
			m_lBookPoints.Add(iBookId,iPoints);
		}
		else
		{
			m_lBookPoints[iBookId] += iPoints;
		}
	}

	public void SetBookPoints(int iBookId,int iPoints)
	{
		if(!m_lBookPoints.ContainsKey(iBookId))
		{
			m_lBookPoints.Add(iBookId,iPoints);
		}
		else
		{
			m_lBookPoints[iBookId] = iPoints;
		}
	}

	public int GetBookPoints(int iBookId)
	{
		
		// Books never given points read as 0 instead of throwing.
		if(!m_lBookPoints.ContainsKey(iBookId))
		{
			return 0;
		}
		return m_lBookPoints[iBookId];
	}
}
