/*
 * Refreshes localized texts and stops all audio each time the start screen is enabled.
 */
using UnityEngine;

public class StartScreen : BaseScreen 
{
	[SerializeField]
	private GameObject facebookButton;

	private void OnEnable()
	{
		StringTable.ReplaceTexts ();
		AudioController.StopAll ();

	}

	// Use this for initialization
	private void Start () 
	{

	}
	
}
