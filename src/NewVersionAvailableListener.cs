/*
 * While enabled, listens for the NewVersionAvailable game event and shows a message popup whose
 * button opens the store URL, which is read from the game definitions on enable. The listener is
 * removed on disable.
 */
using UnityEngine;
using Solmevio.Trigger;
using Solmevio.Patterns;

public class NewVersionAvailableListener : MonoBehaviour
{
	bool bNewVersionAvailable = false;
	string sStoreUrl = null;

	private void OnEnable()
	{
		sStoreUrl = SingletonClass<GameManager>.GetInstance().GameDefs.GetStoreUrl();

		bNewVersionAvailable = false;
		PooksRenrenorTriggerManager.AddEvent( PooksGameEvents.NewVersionAvailable, OnNewVersionAvailable, 0 );
	}
	
	private void OnNewVersionAvailable( RenrenorTriggerEvent pEvent )
	{
		bNewVersionAvailable = true;

		PopUp pPopup = Singleton<PopUpManager>.Instance.ShowMessagePopup
		( StringTable.GetText( "PURCHASE_FAILED_TITLE" ), StringTable.GetText( "NEW_VERSION_AVAILABLE_TEXT" ), StringTable.GetText( "NEW_VERSION_AVAILABLE_BUTTON" ) );
		// The popup stays open when focus moves away.
		pPopup.CloseOnUnfocus = false;
		pPopup.SetButtonCallbacks(OnClickUpdate, null);
	}

	private void OnClickUpdate()
	{
		Application.OpenURL(sStoreUrl);
		// Re-shows the same popup after opening the store, so the prompt keeps coming back. The
		// null event is not read by the handler.
		OnNewVersionAvailable( null );
	}

	private void OnDisable()
	{
		PooksRenrenorTriggerManager.RemoveEvent( PooksGameEvents.NewVersionAvailable, OnNewVersionAvailable );
	}
}
