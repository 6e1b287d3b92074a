/*
 * Checks for the Android expansion (OBB) files on startup and again on every focus change. It
 * starts the download when the main file is missing and loads the "00_Loading" scene once it
 * exists. A null expansion path means external storage is unavailable and nothing else happens.
 */
using UnityEngine;

public class AndroidObbDownloader : MonoBehaviour  
{

	void Awake()
    {
		CheckObb();
	}

	void OnApplicationFocus(bool paused)
    {      
		CheckObb();      
	}

	void CheckObb()
    {
		string expPath = GooglePlayDownloader.GetExpansionFilePath();
		
		if (expPath == null) 
        {
			Debug.Log("External storage is not available!");
		} 
        else 
        {
			string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
			string patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);


			// Logs only the part of each path after the expansion directory.
			Debug.Log("Main = ..." + (mainPath == null ? " NOT AVAILABLE" : mainPath.Substring(expPath.Length)));
			Debug.Log("Patch = ..." + (patchPath == null ? " NOT AVAILABLE" : patchPath.Substring(expPath.Length)));

			// Downloads when the main file is not present; the main file is
			// required to load the game.
			if (mainPath == null)
            {
				GooglePlayDownloader.FetchOBB();
            }
			else
            {
				Application.LoadLevel("00_Loading");
            }
						
		}
	}
}
