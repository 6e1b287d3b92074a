/*
 * Draws a placeholder interstitial with Unity's immediate-mode GUI. While Show has been called and
 * Stop has not, each OnGUI pass renders a window holding the ad text, a countdown and a close
 * button that forwards to FakeAdsProvider.ForceCloseAd. AdText and AdRemainingTime are set from
 * outside and read every frame.
 */
using UnityEngine;

namespace Solmevio.AdSystem.FakeService
{
	public class RenrenorFakeAdsUI : MonoBehaviour {
		private bool m_bIsShowing = false;

		public string  AdText          { get; set; }
		public float   AdRemainingTime { get; set; }
		public RenrenorFakeAds FakeAdsProvider{ get; set; }
	
		public void Show()
		{
			m_bIsShowing = true;
		}

		public void Stop()
		{
			m_bIsShowing = false;
		}
	
		public void OnGUI()
		{
			if(!m_bIsShowing)
				return;
		
			// The window is inset 50 pixels from every screen edge and uses id 1, which keeps it
			// apart from the fake banner window's id 0.
			GUILayout.Window(1, new Rect(50, 50, Screen.width - 100, Screen.height - 100), id =>

				{				
					GUILayout.BeginVertical();			
					ShowAdText();
					GUILayout.Space(100);
					ShowCountDown();
					GUILayout.Space(100);
					ShowSkipAdButton();
					GUILayout.EndVertical();
				}, "Renrenor Fake Ad");
		}
	
		protected void ShowCountDown()
		{
			GUILayout.Label("Remaining Time");
			GUILayout.Space(10);
			// The remaining time is rounded to a whole number for display, so 4.6 shows as 5.
			GUILayout.Label(Mathf.Round(AdRemainingTime).ToString());
		}
	
		protected void ShowAdText()
		{
			GUILayout.Label(AdText);
		}
	
		protected void ShowSkipAdButton()
		{
			if(GUILayout.Button("Close Ad"))
			{
				FakeAdsProvider.ForceCloseAd();
			}
		}
	}
}
