/*
 * Shows an on-screen debug panel whose speed and auto-play values are kept in PlayerPrefs, so they
 * persist across sessions. Update applies both every frame, to Time.timeScale and to the board
 * when one exists. A separate button writes full progress for six books into PlayerStatus.
 */
using UnityEngine;
using Pooks;

public class FasterTest : MonoBehaviour
{
	public FasterTest() {}
	
	void Update()
	{
		Time.timeScale = Speed;
		
		if(Pooks.GameBoard.Instance!=null)
		{
			// Re-applied every frame so a board created after the toggle was pressed still
			// receives the current setting.
			Pooks.GameBoard.Instance.m_bAutoPlayModeEnabled = AutoPlay;
		}
	}
	
	public void OnGUI()
	{
		if(GUI.Button(new Rect(0,0,150,50), "+"))
		{
			Speed++;
		}
		if(GUI.Button(new Rect(150,0,150,50), "-"))
		{
			Speed--;
		}
		
		GUI.Label(new Rect(0,50,300,50),"sp: "+Speed+" auto["+AutoPlay+"]");
		
		if(GUI.Button(new Rect(0,100,150,50), "Auto play"))
		{
			AutoPlay = !AutoPlay;
			
			if(Pooks.GameBoard.Instance!=null)
			{
				Pooks.GameBoard.Instance.m_bAutoPlayModeEnabled = AutoPlay;
			}
		}

		if(GUI.Button(new Rect(0,150,150,50), "Unlock books"))
		{
			UnlockBooks();
		}

	}

	void UnlockBooks()
	{	
		int levelsPerBooks = 12;

		for(int bT = 1; bT<=6;bT++)
		{
			PlayerStatus.Instance.SaveUnblockedBook(bT);

			for(int lT = 1; lT<=levelsPerBooks;lT++)
			{
				// Level numbers run across books, e.g. book 2, level 3 gives 12*1+3 = 15.
				int currentLevelToUnblock = levelsPerBooks*(bT-1)+lT;

				PlayerStatus.Instance.AddStars(bT,currentLevelToUnblock,4);

				PlayerStatus.Instance.SaveUnblockedLevel(currentLevelToUnblock);

				PlayerStatus.Instance.SaveScorePerLevel(currentLevelToUnblock, 9999);
			}
		}

		PlayerStatus.Instance.SaveCheat(1);

		PlayerStatus.Instance.SetPlayerCurrency(9999);	
	}

	private int Speed
	{
		get { return PlayerPrefs.GetInt("hugospeed",1); }
		set { PlayerPrefs.SetInt("hugospeed",value); }
	}

	private bool AutoPlay
	{
		// Any stored value above zero counts as on, and a missing key defaults to on.
		get { return PlayerPrefs.GetInt("hugoautoplay",1)>0; }
		set { PlayerPrefs.SetInt("hugoautoplay",(value)?1:0); }
	}
}
