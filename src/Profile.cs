/*
 * Static helpers read and set tutorial completion through the current PlayerStatus instance's
 * tutorial data; when that instance or its tutorial data is missing, the queries return false and
 * the setter does nothing.
 */
using UnityEngine;

public class Profile
{
	public static bool IsTutorialCompleted(string sTutorialName)
	{
		bool result = false;
		
		// The && short-circuits, so Data is only read once Instance is known to exist.
		if (PlayerStatus.Instance != null &&			
			PlayerStatus.Instance.Data.GetTutorialData() != null
			)
		{		
			result = PlayerStatus.Instance.Data.GetTutorialData().IsCompleted(sTutorialName);
		}
		
		return result;
	}
	
	public static void SetTutorialCompleted(string sTutorialName)
	{
		if (PlayerStatus.Instance != null &&			
			PlayerStatus.Instance.Data.GetTutorialData() != null
			)
		{
			PlayerStatus.Instance.Data.GetTutorialData().SetCompleted(sTutorialName,true);			
		}
	}
	
	public static void ResetAllTutorial()
	{
		if (PlayerStatus.Instance != null)
		{
			Debug.Log("ResetAllTutorial not implemeted for pooks!");
		}
	}
	
	public static bool IsTutorialCompletedAll()
	{
		bool result = false;
		
		if (PlayerStatus.Instance != null &&			
			PlayerStatus.Instance.Data.GetTutorialData() != null
			)
		{		
			result = PlayerStatus.Instance.Data.GetTutorialData().IsCompletedAll(new string[0]);
		}
		
		return result;
	}	

    public static TutorialData GetTutoData()
    {
        // This has no separate tutorial-data check; a null from GetTutorialData passes straight
        // through to the caller.
        if (PlayerStatus.Instance != null)
            return PlayerStatus.Instance.Data.GetTutorialData();
		
		return null;
    }
}
