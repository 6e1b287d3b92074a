using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Pooks;
using Solmevio;
using Solmevio.JSON;
using Solmevio.XML;

/// <summary>
/// Reads the game data files that are lists of records: the tutorial steps (TutorialSettings),
/// the tutorial triggers (TutorialTriggers) and the PvP powerups (PowerupPvp).
/// </summary>
public static class GamedataReaderUtility
{
	private static PowerupPvpData[] m_vPowerupPvpData = null;

	/// <summary>
	/// Points the settings reader (GameDefs, PlayerDefs) at the game data, and reads the PvP powerup
	/// data: a JSON array with one object per powerup.
	/// </summary>
	public static void Init()
	{
		RenrenorConfigReaderUtility.SetFileFetcher(GameDataDownloader.GetInstance());
		string sData = GameDataDownloader.GetInstance().GetFile(GameDataDownloader.FILES.PowerupPvp);
		m_vPowerupPvpData = JsonObjectHelper.ParseJsonArray<PowerupPvpData>(sData);
	}

	public static PowerupPvpData[] GetPowerupPvpDataAll()
	{
		if (m_vPowerupPvpData == null)
		{
			Init();
		}
		return m_vPowerupPvpData;
	}

	/// <summary>
	/// The data of one powerup type; null when the data has none.
	/// </summary>
	public static PowerupPvpData GetPowerupPvpData(PowerupType ePowerupType)
	{
		PowerupPvpData[] vData = GetPowerupPvpDataAll();
		for (int i = 0; i < vData.Length; i++)
		{
			if (vData[i].GetPowerupType() == ePowerupType)
			{
				return vData[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Every tutorial step, read again from the data on each call.
	/// </summary>
	public static TutorialSettings[] GetTutorialAll()
	{
		return ReadXmlRecords<TutorialSettings>(GameDataDownloader.FILES.TutorialSettings);
	}

	/// <summary>
	/// Every tutorial trigger, read again from the data on each call.
	/// </summary>
	public static TutorialTriggerData[] GetTutorialTriggerData()
	{
		return ReadXmlRecords<TutorialTriggerData>(GameDataDownloader.FILES.TutorialTriggers);
	}

	/// <summary>
	/// One record per element under the root element of the file, in file order.
	/// </summary>
	private static T[] ReadXmlRecords<T>(GameDataDownloader.FILES eFile) where T : BaseXMLData, new()
	{
		List<T> lRecords = new List<T>();

		string sData = GameDataDownloader.GetInstance().GetFile(eFile);
		if (string.IsNullOrEmpty(sData))
		{
			Debug.LogError("GamedataReaderUtility: no data in " + eFile);
			return lRecords.ToArray();
		}

		XmlDocument pDoc = new XmlDocument();
		pDoc.XmlResolver = null;
		pDoc.LoadXml(sData);

		foreach (XmlNode pNode in pDoc.DocumentElement.ChildNodes)
		{
			if (pNode is XmlElement)
			{
				T pRecord = new T();
				pRecord.SetXmlNode(pNode);
				lRecords.Add(pRecord);
			}
		}

		return lRecords.ToArray();
	}
}
