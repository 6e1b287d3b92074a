/*
 * Draws a debug on-screen panel with two buttons: one reports an achievement as fully complete and
 * one prints its current state. Every logged message shows beneath them. Each button advances
 * iPosY by one row, so the widgets stack in one column and the label takes the next row. Log
 * writes to the Unity console and also appends to m_sPrint, which the label redraws on every GUI
 * pass.
 */
using UnityEngine;

using UnityEngine.SocialPlatforms;
using Solmevio.Patterns;


public class AchievementTest : MonoBehaviour {

	public int iColumns = 3;
	public int iLines = 15;

	public string m_sPrint = string.Empty;

	void OnGUI()
	{
		int iPosX = 0;
		int iPosY = 0;
		// Screen.width and iColumns are both int, so the division truncates before the float
		// conversion, e.g. 1000 / 3 gives 333.
		float w = Screen.width / iColumns;
		float h = Screen.height / iLines;
		if(GUI.Button(new Rect(iPosX * w, iPosY++ * h, w, h), "Achieve POTIONHOLIC "))
		{
			IAchievement mAchievement = RenrenorSocialGameCenter.GetInstance().GetAchievementById( "ACHIEVEMENT_ID_PLACEHOLDER" );
			if( mAchievement != null )
			{
				mAchievement.percentCompleted = 100f;
				mAchievement.ReportProgress( null );
				Log("Achieving  completed["+mAchievement.completed+"] hidden["+mAchievement.hidden+"] id["+mAchievement.id+"] percentCompleted["+mAchievement.percentCompleted+"]");
			}
			else
			{
				Log("Null Achieve");
			}
		}
		
		if(GUI.Button(new Rect(iPosX * w, iPosY++ * h, w, h), "Get POTIONHOLIC"))
		{
			IAchievement mAchievement = RenrenorSocialGameCenter.GetInstance().GetAchievementById( "ACHIEVEMENT_ID_PLACEHOLDER" );
			if( mAchievement != null )
			{
				Log("see  completed["+mAchievement.completed+"] hidden["+mAchievement.hidden+"] id["+mAchievement.id+"] percentCompleted["+mAchievement.percentCompleted+"]");
			}
			else
			{
				Log("Null Achieve");
			}	
		}
		
		
		GUI.Label(new Rect(iPosX * w, iPosY * h, Screen.width, Screen.height - h), m_sPrint);
	}

	private void Log( string sLog )
	{
		Debug.Log("[RenrenorFuse] " + sLog);
		m_sPrint += sLog + "\n";
	}
}
