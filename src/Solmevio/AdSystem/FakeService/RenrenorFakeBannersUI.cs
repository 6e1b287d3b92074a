/*
 * Draws a placeholder banner while shown: a full-width window 50 pixels tall along the bottom of
 * the screen, holding BannerText and using window id 0 so it does not clash with the fake ad
 * window's id 1.
 */
using UnityEngine;

namespace Solmevio.AdSystem.FakeService
{
	public class RenrenorFakeBannersUI : MonoBehaviour {
	
		private bool m_bIsShowing = false;

		public string  BannerText          { get; set; }
		
		public void Show(){ m_bIsShowing = true; }
		public void Stop(){ m_bIsShowing = false; }
	
		public void OnGUI()
		{
			if(!m_bIsShowing)
				return;
		
			GUILayout.Window(0, new Rect(0, Screen.height - 50, Screen.width, 50), id =>
			{				
				GUILayout.BeginVertical();			
				ShowBannerText();
				GUILayout.EndVertical();
				
			}, "Renrenor Fake Banner");
		}			
	
		protected void ShowBannerText()
		{
			GUILayout.Label(BannerText);
		}
	}
}
