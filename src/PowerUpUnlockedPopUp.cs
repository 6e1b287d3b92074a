/*
 * Fills a powerup-unlocked dialog's name, icon and texts, hands its buttons to the base PopUp
 * Init, then starts the particle effect. PopUpManager creates the prefab, calls one overload and
 * then sets CloseOnUnfocus false, so outside taps and the back key leave it open.
 */
using UnityEngine;

public class PowerUpUnlockedPopUp : PopUp
{
	[SerializeField]
	private UILabel powerUpName;

	[SerializeField]
	private UI2DSprite powerUpIcon;

	[SerializeField]
	private Pooks.PowerupSprite m_pPowerupSprite;

	[SerializeField]
	private GameObject particleFX;

	/// <summary>
	/// This overload alone plays the unlock sound; all three overloads enable the particle effect
	/// after Init.
	/// </summary>
	public void InitPowerupUnlocked(string title, string name, string description, Sprite iconSprite, GameObject onCloseTarget = null, string onCloseMessage = "")
	{
		powerUpIcon.sprite2D = iconSprite;
		powerUpName.text = name;
		Init(title, description, StringTable.GetText("confirm"), onCloseTarget, onCloseMessage);
		particleFX.SetActive(true);
		SoundManager.PlayModeUnlocked();
	}

	/// <summary>
	/// Two-button form: each button keeps its own target and message name, passed unchanged to the
	/// base eight-argument Init.
	/// </summary>
	public void InitPowerupUnlocked(string title, string name, string description, Sprite iconSprite, string buttonOneText, string buttonTwoText, GameObject buttonOneTarget, GameObject buttonTwoTarget, string buttonOneMessage, string buttonTwoMessage)
	{
		powerUpIcon.sprite2D = iconSprite;
		powerUpName.text = name;
		Init(title, description, buttonOneText, buttonTwoText, buttonOneTarget, buttonTwoTarget, buttonOneMessage, buttonTwoMessage);
		particleFX.SetActive(true);
	}

	/// <summary>
	/// Title and description are fixed localized strings. Only the name and sprite come from the
	/// powerup data.
	/// </summary>
	public void InitPowerupUnlocked(Pooks.PowerupPvpData powerUpPvpData, GameObject onCloseTarget = null, string onCloseMessage = "")
	{
		// Falls back to the powerup type's enum name when no text id is set.
		string displayName = (!string.IsNullOrEmpty(powerUpPvpData.GetTextIdName())) ? StringTable.GetText(powerUpPvpData.GetTextIdName()) : powerUpPvpData.GetPowerupType().ToString();
		string title = StringTable.GetText("POWERUP_UNLOCKED_LABEL");
		string description = StringTable.GetText("POWERUP_UNLOCKED_DESCRIPTION");
		powerUpName.text = displayName;
		// The icon here comes from the powerup sprite component, not powerUpIcon; when that
		// component is unassigned, the prefab's sprite stays as it is.
		if (m_pPowerupSprite != null)
		{
			m_pPowerupSprite.SetPowerupType(powerUpPvpData.GetPowerupType());
		}
		Init(title, description, StringTable.GetText("confirm"), onCloseTarget, onCloseMessage);
		particleFX.SetActive(true);
	}
}
