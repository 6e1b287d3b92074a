/*
 * A two-state toggle that swaps between an on object and an off object. SetStatus only sets the
 * visuals. A click that is not over NGUI UI flips the state, reports it to the options popup with
 * this switch's type and plays a sound.
 */
using UnityEngine;

public class Switcher : MonoBehaviour
{
    /// <summary>
    /// Besides the two sound channels, it also names the language and auto-buy options passed to
    /// SwitchVolume.
    /// </summary>
    public enum SoundType
	{
		SFX,
		BGM,
        LANGUAGE,
        AUTO_BUY
    }

	[SerializeField]
	private SoundType myType;

	[SerializeField]
	private OptionsPopUp optionsPopUp;

	[SerializeField]
	private GameObject turnedOn;

	[SerializeField]
	private GameObject turnedOff;

	[SerializeField]
	private tk2dTextMesh label;

	[SerializeField]
	private Vector3 turnedOnDefaultPosition = new Vector3(-6f, 105f, 0f);

	[SerializeField]
	private Vector3 turnedOffDefaultPosition = new Vector3(-90f, 105f, 0f);

	private bool myStatus;

	public void SetStatus(bool myStatus)
	{
		this.myStatus = myStatus;
		if (myStatus)
		{
			// The hidden object is moved too, so both sit at the position of the current state.
			turnedOff.transform.localPosition = turnedOnDefaultPosition;
			turnedOff.SetActive(false);
			turnedOn.transform.localPosition = turnedOnDefaultPosition;
			turnedOn.SetActive(true);
		}
		else
		{
			turnedOn.transform.localPosition = turnedOffDefaultPosition;
			turnedOn.SetActive(false);
			turnedOff.transform.localPosition = turnedOffDefaultPosition;
			turnedOff.SetActive(true);
		}
	}

	private void OnMouseUpAsButton()
	{
		if (MayContinueInput())
		{
			myStatus = !myStatus;
			if (myStatus)
			{
				turnedOff.transform.localPosition = turnedOnDefaultPosition;
				turnedOff.SetActive(false);
				turnedOn.SetActive(true);
				turnedOn.transform.localPosition = turnedOnDefaultPosition;
			}
			else
			{
				turnedOn.transform.localPosition = turnedOffDefaultPosition;
				turnedOn.SetActive(false);
				turnedOff.SetActive(true);
				turnedOff.transform.localPosition = turnedOffDefaultPosition;
			}
			optionsPopUp.SwitchVolume(myType, myStatus);
			SoundManager.PlayOptionSelect();
		}
	}

	/// <summary>
	/// Blocks the click while the pointer is over NGUI UI. Subclasses may override the rule.
	/// </summary>
	protected virtual bool MayContinueInput()
	{
		return !UICamera.isOverUI;
	}
}
