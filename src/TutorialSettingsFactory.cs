/*
 * Groups every loaded tutorial step under a key derived from its name by GetTutorialGroupName, and
 * serves those groups from static state shared by the whole program. SetTutorias must run first:
 * it replaces both the group list and the group-to-steps dictionary at once, and the lookups read
 * them afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

using Solmevio.NGUI;
using Solmevio.Utils;
using Solmevio.Localization;
using Solmevio.Trigger;

public abstract class TutorialSettingsFactory
{
	protected static Dictionary<string, TutorialSettings[]> m_dTutorialSettings   = null; 
	protected static string[] m_vTutorialGroup = null;
	
	protected TutorialSettingsFactory()
	{
		
	}
	
	/// <summary>
	/// Groups keep the order in which their keys first appear, and steps keep their input order
	/// within a group. For example, steps whose keys are A, B, A give groups [A, B], with A holding
	/// the first and third steps.
	/// </summary>
	public static void SetTutorias(TutorialSettings[] vAll)
	{
		Dictionary<string, List<TutorialSettings>> dTutorialLists = new Dictionary<string, List<TutorialSettings>>();
		List<string> lGroups = new List<string>();
		for (int a = 0; a < vAll.Length; a++)
		{
			TutorialSettings pSetting = vAll[a];
			string sGroup = GetTutorialGroupName(pSetting);
			List<TutorialSettings> lSettings;
			if (dTutorialLists.TryGetValue(sGroup, out lSettings))
			{
				
			}
			else
			{
				lSettings= new List<TutorialSettings>();
				dTutorialLists[sGroup] = lSettings;
				lGroups.Add(sGroup);
			}
			
			lSettings.Add(pSetting);
		}
		
		m_vTutorialGroup = lGroups.ToArray();
		
		m_dTutorialSettings = new Dictionary<string, TutorialSettings[]>();
		for (int a = 0; a < m_vTutorialGroup.Length; a++)
		{
			string sGroup = m_vTutorialGroup[a];
			m_dTutorialSettings[sGroup] = dTutorialLists[sGroup].ToArray();
		}
	}
		

	public static string[] GetTutorialGroupAll()
	{
		return m_vTutorialGroup;
	}
	
	public static bool IsTutorialGroupDefined(string sGroupName)
	{
		bool bDefined = false;
		
		if (m_vTutorialGroup != null)
		{
			for (int a = 0; a < m_vTutorialGroup.Length; a++)
			{
				if (m_vTutorialGroup[a] == sGroupName)
				{
					bDefined = true;
					break;
				}
			}
		}
		return bDefined;
	}
	
	/// <summary>
	/// Returns null for an unknown group, because TryGetValue leaves the output at its default.
	/// </summary>
	public static TutorialSettings[] GetTutorialByGroupName(string sName)
	{
		TutorialSettings[] vResult;
		m_dTutorialSettings.TryGetValue(sName, out vResult);
		return vResult;
	}
	
	public static string GetTutorialGroupName(TutorialSettings pSetting)
	{
		if (pSetting != null)
		{
			return GetTutorialGroupName(pSetting.m_sName);
		}
		return null;
	}

	public static string GetTutorialGroupName(string sName)
	{

		string s = RenrenorGeneralUtility.GetFirstWord(sName);
		
		return s;
	}
	
}
