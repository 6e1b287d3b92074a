/*
 * Shows the flag of the current language, loaded from Resources under Localization/Flags/ by
 * language name. The flag is loaded when the object is enabled and after each click that passes
 * the UI check.
 */
using UnityEngine;
using System;
public class SwitcherLanguage : MonoBehaviour {

    [SerializeField]
    private OptionsPopUp optionsPopUp;
    private string RESOURCES_PATH = "Localization/Flags/";
    [SerializeField]
    private SpriteRenderer m_pFlag;

	private void OnEnable()
   {
        if (m_pFlag != null)
        {
            m_pFlag.sprite = Resources.Load<Sprite>(RESOURCES_PATH + StringTable.CurrentLanguage);
        }
         
	}

	private void OnMouseUpAsButton()
   {
		if (!MayContinueInput()) return;

        if (optionsPopUp != null)
        {
            // Reports the language switch first, so the flag reloaded below reflects any language
            // change it makes.
            optionsPopUp.SwitchVolume(Switcher.SoundType.LANGUAGE, false);
            SoundManager.PlayOptionSelect();
        }
        if (m_pFlag != null)
        {
            m_pFlag.sprite = Resources.Load<Sprite>(RESOURCES_PATH + StringTable.CurrentLanguage);
        }
	}

	protected virtual bool MayContinueInput()
	{
		return !UICamera.isOverUI;
	}
}
