using Solmevio.Trigger;
using UnityEngine;

public class BackButtonSoundEffect : MonoBehaviour {

	/// <summary>
	/// Gets called by Unity
	/// </summary>
	protected virtual void Start() {
		// The name must match exactly the string RenrenorBackButton.DoBack triggers.
		RenrenorTriggerManager.AddEvent ("ZENVILIX_ONBACK_BUTTON_PRESSED", OnBackPressed);
	}

	protected void OnDestroy() {
		RenrenorTriggerManager.RemoveEvent(this);
	}

	private void OnBackPressed(RenrenorTriggerEvent pEvent) {
		SoundManager.PlayBtnB ();
	}
}
