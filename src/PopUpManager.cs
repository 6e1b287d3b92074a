/*
 * Creates popups from inspector prefabs as children of this object, initialises them and queues
 * them so only one is visible at a time. Every Show method ends in AddPopup, which activates a
 * popup only when none is pending and registers the back-button callback with the first one.
 * OnClosePopup destroys the closed popup and promotes the oldest remaining one. When none remain,
 * it unregisters the callback. Update closes the current popup on a click outside its collider,
 * but only if that popup allows closing on unfocus.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopUpManager : Singleton<PopUpManager>
{
	[SerializeField]
	private GameObject popUp;

	[SerializeField]
	private GameObject bigPopUp;

	[SerializeField]
	private GameObject rateMePopUp;

	[SerializeField]
	private GameObject powerUpDescriptionPopUp;

	[SerializeField]
	private GameObject powerUpUnlockedPopUp;

	/// <summary>
	/// Open popups in creation order. The first entry is the visible one, and the rest stay
	/// inactive until earlier ones close.
	/// </summary>
	private List<PopUp> popUpList = new List<PopUp>();

	/// <summary>
	/// The visible popup, or null when the list is empty. It is the one that outside clicks and the
	/// back button close.
	/// </summary>
	private PopUp currentActive;

    /// <summary>
    /// Inspector-tuned close animation settings, exposed read-only below. This class does not use
    /// them itself.
    /// </summary>
    [SerializeField]
	private float m_fCloseDuration = 0.5f;

	[SerializeField]
	private EaseType m_eCloseEaseType = EaseType.BackIn;

	public float CloseDuration
	{
		get
		{
			return m_fCloseDuration;
		}
	}

	public EaseType CloseEaseType
	{
		get
		{
			return m_eCloseEaseType;
		}
	}

	public PopUp ShowMessagePopup(string titleText, string description, string onlyOptionText)
	{
        GameObject popup = NGUITools.AddChild(base.gameObject, popUp);
        PopUp popUpCompononent = popup.GetComponent<PopUp>();
        popUpCompononent.Init(titleText, description, onlyOptionText, null, string.Empty);
        AddPopup(popup);

        return popUpCompononent;
	}

	public void ShowMessagePopup(string titleText, string description, string onlyOptionText, GameObject target, string methodName)
	{
		GameObject content = NGUITools.AddChild(base.gameObject, popUp);
		content.GetComponent<PopUp>().Init(titleText, description, onlyOptionText, target, methodName);
		AddPopup(content);
	}

	public PopUp ShowMessagePopUp(string titleText, string description, string optionOneText, string optionTwoText, GameObject onlyTarget, string methodNameOne, string methodNameTwo)
	{
        GameObject popup = NGUITools.AddChild(base.gameObject, popUp);
        PopUp popUpCompononent = popup.GetComponent<PopUp>();
        popUpCompononent.Init(titleText, description, optionOneText, optionTwoText, onlyTarget, methodNameOne, methodNameTwo);
        AddPopup(popup);

        return popUpCompononent;
	}

	public PopUp ShowMessagePopUp(string titleText, string description, string optionOneText, string optionTwoText, GameObject optionOneTarget, GameObject optionTwoTarget, string methodNameOne, string methodNameTwo)
	{
        GameObject popup = NGUITools.AddChild(base.gameObject, popUp);
        PopUp popUpCompononent = popup.GetComponent<PopUp>();
        popUpCompononent.Init(titleText, description, optionOneText, optionTwoText, optionOneTarget, optionTwoTarget, methodNameOne, methodNameTwo);
        AddPopup(popup);

        return popUpCompononent;
	}

	public PopUp ShowMessagePopUp(string titleText, string description, string optionOneText, string optionTwoText, Action delCallbackOne, Action delCallbackTwo)
	{
        // Reuses the two-target overload with null targets and empty method names, then hands the
        // two delegates to the returned popup.
        PopUp popup = ShowMessagePopUp(titleText, description, optionOneText, optionTwoText, null, null, string.Empty, string.Empty);
        popup.SetButtonCallbacks(delCallbackOne, delCallbackTwo); 
        return popup;
	}

	/// <summary>
	/// Builds the popup from a content type instead of a title and description. param1 to param3
	/// are passed unchanged to PopUp.Init.
	/// </summary>
	public void ShowDynamicContentPopUp(PopUp.ContentType content, string optionOneText, string optionTwoText, GameObject optionOneTarget, GameObject optionTwoTarget, string methodNameOne, string methodNameTwo, string param1 = "", string param2 = "", string param3 = "")
	{
		GameObject popup = NGUITools.AddChild(base.gameObject, popUp);
		popup.GetComponent<PopUp>().Init(content, optionOneText, optionTwoText, optionOneTarget, optionTwoTarget, methodNameOne, methodNameTwo, param1, param2, param3);
		AddPopup(popup);
	}

	public PopUp ShowBigMessagePopUp(string titleText, string description, string onlyOptionText)
	{
        GameObject popup = NGUITools.AddChild(base.gameObject, bigPopUp);
        PopUp popUpCompononent = popup.GetComponent<PopUp>();
        popUpCompononent.Init(titleText, description, onlyOptionText, null, string.Empty);
        AddPopup(popup);

        return popUpCompononent;
	}

	public PopUp ShowBigMessagePopUp(string titleText, string description, string onlyOptionText, GameObject target, string methodName)
	{
		GameObject popup = NGUITools.AddChild(base.gameObject, bigPopUp);
		popup.GetComponent<PopUp>().Init(titleText, description, onlyOptionText, target, methodName);
		AddPopup(popup);
		return popup.GetComponent<PopUp>();
	}

	public void ShowRateMePopUp()
	{
		GameObject popup = NGUITools.AddChild(base.gameObject, rateMePopUp);
		// Passing the popup as its own callback target points the button method names at
		// RateMePopUp's ChoseLater and ChoseOk.
		popup.GetComponent<RateMePopUp>().Init(popup, "ChoseLater", "ChoseOk");
		// With CloseOnUnfocus off, neither an outside click in Update nor the back-button callback
		// closes this popup, since both check the flag.
		popup.GetComponent<PopUp>().CloseOnUnfocus = false;
		AddPopup(popup);
	}

	public void ShowPowerUpDescriptionPopUp(Pooks.PowerupPvpData powerUpPvpData)
	{
		GameObject popup = NGUITools.AddChild(base.gameObject, powerUpDescriptionPopUp);
		popup.GetComponent<PowerUpDescriptionPopUp>().Init(powerUpPvpData);
		popup.GetComponent<PowerUpDescriptionPopUp>().CloseOnUnfocus = false;
		AddPopup(popup);
	}

	public PowerUpUnlockedPopUp ShowPowerUpUnlockedPopUp(Pooks.PowerupPvpData powerUpPvpData, GameObject onCloseTarget = null, string onCloseMethod = "")
	{
		GameObject popup = NGUITools.AddChild(base.gameObject, powerUpUnlockedPopUp);
		popup.GetComponent<PowerUpUnlockedPopUp>().InitPowerupUnlocked(powerUpPvpData, onCloseTarget, onCloseMethod);
		popup.GetComponent<PowerUpUnlockedPopUp>().CloseOnUnfocus = false;
		AddPopup(popup);
		return popup.GetComponent<PowerUpUnlockedPopUp>();
	}

	public PowerUpUnlockedPopUp ShowPowerUpUnlockedPopUp(string title, string name, string description, Sprite icon, string buttonOneText, string buttonTwoText, GameObject buttonOneTarget, GameObject buttonTwoTarget, string buttonOneMethod, string buttonTwoMethod)
	{
		GameObject popup = NGUITools.AddChild(base.gameObject, powerUpUnlockedPopUp);
		popup.GetComponent<PowerUpUnlockedPopUp>().InitPowerupUnlocked(title, name, description, icon, buttonOneText, buttonTwoText, buttonOneTarget, buttonTwoTarget, buttonOneMethod, buttonTwoMethod);
		popup.GetComponent<PowerUpUnlockedPopUp>().CloseOnUnfocus = false;
		AddPopup(popup);
		return popup.GetComponent<PowerUpUnlockedPopUp>();
	}

	public PowerUpUnlockedPopUp ShowPowerUpUnlockedPopUp(string title, string name, string description, Sprite icon, GameObject onCloseTarget = null, string onCloseMethod = "")
	{
		GameObject popup = NGUITools.AddChild(base.gameObject, powerUpUnlockedPopUp);
		popup.GetComponent<PowerUpUnlockedPopUp>().InitPowerupUnlocked(title, name, description, icon, onCloseTarget, onCloseMethod);
		popup.GetComponent<PowerUpUnlockedPopUp>().CloseOnUnfocus = false;
		AddPopup(popup);
		return popup.GetComponent<PowerUpUnlockedPopUp>();
	}

    /// <summary>
    /// Cancel sends the caller's method to the caller's target. Purchase sends
    /// OpenShopLackingCrystals to the Screens singleton's object. The shortfall goes as the first
    /// content parameter in text form, so 40 becomes "40". The Menu singleton's object is switched
    /// on first.
    /// </summary>
    public void ShowBuyPopUp(GameObject pCancelTarget, string sCancelMethodName, int iLackingCrystals)
    {
        Singleton<Menu>.Instance.gameObject.SetActive(true);
        ShowDynamicContentPopUp(PopUp.ContentType.CURRENCY_NEEDED, StringTable.GetText("CANCEL"), StringTable.GetText("PURCHASE"),
            pCancelTarget,  Singleton<Screens>.Instance.gameObject,
            sCancelMethodName, "OpenShopLackingCrystals", iLackingCrystals.ToString(),string.Empty, string.Empty);
    }


	private void AddPopup(GameObject goPopup)
	{
		// The count is read before the Add, so only a popup added to an empty list starts active.
		// With A showing, B and C are created hidden.
		NGUITools.SetActive(goPopup, popUpList.Count == 0);
		popUpList.Add(goPopup.GetComponent<PopUp>());
		// A non-null currentActive means the back-button callback is already registered, so it is
		// added once per run of popups. OnClosePopup removes it when the list empties.
		if (currentActive == null)
		{
			currentActive = goPopup.GetComponent<PopUp>();
			Singleton<RenrenorBackButton>.Instance.AddCallback(CloseCurrentActivePopup);
		}
	}

	public void OnClosePopup(PopUp popup)
	{
		// The popup is destroyed even if it was never in the list.
		if (popUpList.Contains(popup))
		{
			popUpList.Remove(popup);
		}
		NGUITools.Destroy(popup.gameObject);
		// Promotes the oldest waiting popup: closing A while B and C are queued shows B and makes
		// it current.
		if (popUpList.Count > 0)
		{
			NGUITools.SetActive(popUpList[0].gameObject, true);
			currentActive = popUpList[0];
		}
		else
		{
			// Pairs with the single AddCallback in AddPopup, so the back button stops reaching
			// this manager once nothing is open.
			currentActive = null;
			Singleton<RenrenorBackButton>.Instance.RemoveCallback(CloseCurrentActivePopup);
		}
	}

	private void OnBackPressed(Solmevio.Trigger.RenrenorTriggerEvent pEvent)
	{
		if (currentActive != null)
		{
			currentActive.ClosePopup(true);
		}
	}

    protected virtual void Update()
    {
        // Only a fresh primary mouse press counts, and only when the current popup allows closing
        // on unfocus.
        if (Input.GetMouseButtonDown(0) == true && currentActive != null && currentActive.CloseOnUnfocus == true)
        {
            Collider collider = currentActive.GetComponent<Collider>();
            // The ray comes from the NGUI main camera and is tested against the current popup's
            // own collider only. A click on any other collider still counts as outside.
            Ray ray = UICamera.mainCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (collider.Raycast(ray, out hit, Mathf.Infinity) == true && hit.collider != null && hit.collider == collider)
            {
                return;
            }

            CloseCurrentActivePopup();

        }
    }

	private void CloseCurrentActivePopup()
	{
		// The back-button path also lands here, so popups with CloseOnUnfocus off ignore the back
		// button as well.
		if (currentActive != null && currentActive.CloseOnUnfocus)
		{
			currentActive.ClosePopup(true);
		}
	}
}
