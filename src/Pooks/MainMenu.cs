/*
 * On each enable the main menu refreshes texts, restarts menu music and, in a first session, shows
 * a purchase alert. Once per app run, Start waits for that alert to close, clears the
 * first-session flag, saves, and fires OnMainMenuOpen.
 */
using UnityEngine;
using System.Collections;
using Solmevio.Trigger;
namespace Pooks
{
	public class MainMenu : BaseScreen 
	{
		[SerializeField]
		private GameObject facebookButton;

		protected PopUp m_pFirstPopup;
		/// <summary>
		/// Static, so the wait runs once even if the menu object is recreated.
		/// </summary>
		protected static bool m_bAlreadyTriggered = false;

		private void OnEnable()
		{
			StringTable.ReplaceTexts ();
			AudioController.StopAll ();
			SoundManager.PlayBGMStart ();
			if (PlayerStatus.Instance.IsFirstSession()) {
				m_pFirstPopup = Singleton<PopUpManager>.Instance.ShowMessagePopup(StringTable.GetText("ALERT"), StringTable.GetText("THIS_GAME_HAS_IAP"), StringTable.GetText("confirm"));
			}
		}

		private IEnumerator Start()
		{
			yield return null;

			if (!m_bAlreadyTriggered) {
				m_bAlreadyTriggered = true;
				bool bFirstTime = false;

				while (m_pFirstPopup != null && m_pFirstPopup.isActiveAndEnabled) { 
					bFirstTime = true;
					yield return null; 
				}

				PlayerStatus.Instance.SetFirstSession(false);
				PlayerStatus.Instance.Save();

				RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnMainMenuOpen, bFirstTime);
			}
		}
		
	}
}
