/*
 * Static queries and commands over the tutorial popup. A tutorial counts as running only while the
 * TutorialPopup from UIPopupManager exists and is open. The popup's current tutorial name is the
 * running name, and the settings factory maps that name to a group. Start opens the popup with
 * every setting of a group, while FinishStep and End act only while a tutorial is running.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using Solmevio.NGUI;

public abstract class Tutorial
{

	#region Querys
	public static bool IsRunning()
	{
		TutorialPopup p = UIPopupManager.GetPopup<TutorialPopup>(true);
		if(p == null || !p.IsOpen()){
			return false;
		}
		else
		{
			return true;
		}
	}

	public static bool IsRunningGroup(string sGroupName){
		bool isRunningGroup = false;
		// With nothing running the group is null, so IsRunningGroup(null) returns true and any
		// other name returns false.
		string sRunningGroup = GetRunningGroup();
		if (sRunningGroup == sGroupName)
		{
			isRunningGroup = true;
		}
		return isRunningGroup;
	}

	public static string GetRunningName(){
		string runningTutorial = null;
		TutorialPopup p = UIPopupManager.GetPopup<TutorialPopup>(true);
		if(p == null || !p.IsOpen()){
			return runningTutorial;
		}
		else
		{
			runningTutorial = p.GetCurrentTutorialName();
		}
		return runningTutorial;
	}

	public static string GetRunningGroup()
	{
		string runningTutorial = GetRunningName();
		if (runningTutorial != null)
		{
			runningTutorial = TutorialSettingsFactory.GetTutorialGroupName(runningTutorial);
		}

		return runningTutorial;
	}

	public static bool IsRunning(string sTutorial, bool bMatchRegex = false){
		TutorialPopup p = UIPopupManager.GetPopup<TutorialPopup>(true);
		if(p == null || !p.IsOpen()){
			return false;
		}
		else 
		{
			string runningTutorial = p.GetCurrentTutorialName();
			if(runningTutorial != null)
			{
				if (bMatchRegex){
					// With bMatchRegex, sTutorial is a pattern that may match anywhere in the
					// name. For example, "Intro" matches "Intro_2" unless it is anchored with ^
					// and $.
					return Regex.IsMatch(runningTutorial, sTutorial);
				}
				else{
					return sTutorial == runningTutorial;
				}				
			}
		}
		return false;
	}
	#endregion

	#region Exec
	public static void FinishStep()
	{
		if(!IsRunning()){
			return;
		}
		
		TutorialPopup p = UIPopupManager.GetPopup<TutorialPopup>(true);
		p.Finish();
	}

	public static void End()
	{
		if(!IsRunning()){
			return;
		}
		
		TutorialPopup p = UIPopupManager.GetPopup<TutorialPopup>(true);
		p.Clear();
	}

	public static void Start(string sGroupName){
		TutorialSettings[] tutorial = TutorialSettingsFactory.GetTutorialByGroupName(sGroupName);
		// No running check is made, so this opens the popup even while another tutorial is shown.
		UIPopupManager.GetPopup<TutorialPopup>().Open(tutorial);
	}
	#endregion
}
