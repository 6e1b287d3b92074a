/*
 * Shows one reusable NGUI dialog with a title and description, or a prefab picked by ContentType,
 * and zero, one or two option buttons. The Init overloads fill the texts, show the right buttons
 * and store a target object and method name for each option. SetButtonCallbacks can add delegates,
 * which take precedence over the names. The option buttons are set up to call back into
 * OptionOneClick, OptionTwoClick or OptionSingleClick on this object. Each click runs its
 * delegate, or sends its method name to its target, and then closes. Closing plays a 0.5 second
 * scale-and-alpha tween, clears the content and reports back to PopUpManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Solmevio.Patterns;
using UnityEngine;

public class PopUp : MonoBehaviour
{
    /// <summary>
    /// Inspector entry that pairs a ContentType with the prefab placed in the container for it.
    /// </summary>
    [Serializable]
	private struct ContentData
	{
		public ContentType content;
		public GameObject gameObject;
	}

	public enum ContentType
	{
		CURRENCY_NEEDED = 0,
		NONE = 1,
	}

    [SerializeField]
    public UILabel title;

    [SerializeField]
    private UILabel description;

    [SerializeField]
    private PopUpOption optionOne;

    [SerializeField]
    private PopUpOption optionTwo;

    [SerializeField]
    private PopUpOption onlyOption;

    [SerializeField]
    private UIWidget clickThroughProtection;

    [SerializeField]
    private Transform container;

    [SerializeField]
    private List<ContentData> dynamicContent;

    /// <summary>
    /// Set to false in Disable. Nothing in this class sets it to true.
    /// </summary>
    private bool isVisivble;

    private GameObject optionOneTarget;

    private string optionOneName;

    protected System.Action m_delOptionOne;

    private GameObject optionTwoTarget;

    private string optionTwoName;

    protected System.Action m_delOptionTwo;

    private GameObject singleOptionTarget;

    private string singleOptionName;

    protected System.Action m_delSingleOption;

    private PopupContentCurrencyNeeded currencyPopup;

    private bool m_bCloseOnUnfocus;

    /// <summary>
    /// Every Init overload sets this to true, so a caller that wants false must set it after Init.
    /// </summary>
    public bool CloseOnUnfocus
    {
        get
        {
            return m_bCloseOnUnfocus;
        }
        set
        {
            m_bCloseOnUnfocus = value;
        }
    }

    public bool IsVisible
    {
        get { return isVisivble; }
        set { isVisivble = value; }
    }

    /// <summary>
    /// An empty singleOptionText hides all buttons, while any other text, null included, shows the
    /// single button. The delegates are reset to null here, so SetButtonCallbacks must be called
    /// after this Init to take effect.
    /// </summary>
    public void Init(string titleText, string description, string singleOptionText, GameObject target, string methodName)
	{
		this.singleOptionTarget = target;
		this.singleOptionName	= methodName;

		if (singleOptionText != string.Empty)
			SingleButtonSetup (singleOptionText);
		else
			NoButtonSetup ();

        m_delOptionOne   = null;
        m_delOptionTwo   = null;
        m_delSingleOption= null;
        currencyPopup   = null;
        if(title != null)
		    this.title.text = titleText;
		if(this.description != null)
			this.description.text = description;		
        
        ClearContainer();
        
        // The hierarchy name includes the description, which tells popup instances apart in the
        // scene.
        gameObject.name = "POPUP_SINGLE_BUTTON_" + description;
        CloseOnUnfocus = true;
        if(clickThroughProtection != null)
            clickThroughProtection.SetAnchor(Singleton<PopUpManager>.Instance.transform);
        MageMascot.Instance.SetRenderingOrder(-2);
    }

    /// <summary>
    /// Sends both options' methods to the same target.
    /// </summary>
    public void Init(string titleText, string description, string optionOneText, string optionTwoText, GameObject singleTarget, string methodNameOne, string methodNameTwo)
	{
		Init (titleText, description, optionOneText, optionTwoText, singleTarget, singleTarget, methodNameOne, methodNameTwo);
	}

	/// <summary>
	/// Unlike the single-button overloads, this one leaves any delegates from SetButtonCallbacks in
	/// place, and a set delegate overrides the stored target and method name.
	/// </summary>
	public void Init(string titleText, string description, string optionOneText, string optionTwoText, GameObject optionOneTarget, GameObject optionTwoTarget, string methodNameOne, string methodNameTwo)
	{
        currencyPopup = null;
        if(title != null)
		    this.title.text = titleText;
        if(this.description != null)
            this.description.text = description;		
        
        ClearContainer();

		this.optionOneTarget = optionOneTarget;
		this.optionOneName	 = methodNameOne;

		this.optionTwoTarget = optionTwoTarget;
		this.optionTwoName	 = methodNameTwo;

		TwoButtonsSetup (optionOneText, optionTwoText);
        gameObject.name = "POPUP_TWO BUTTONS_" + description;
        CloseOnUnfocus = true;
        if(clickThroughProtection != null)
            clickThroughProtection.SetAnchor(Singleton<PopUpManager>.Instance.transform);
        MageMascot.Instance.SetRenderingOrder(-2);
    }

	/// <summary>
	/// Shows a content prefab instead of text. Only the CURRENCY_NEEDED content reads a parameter,
	/// param1.
	/// </summary>
	public void Init (ContentType content, string optionOneText, string optionTwoText, GameObject optionOneTarget, GameObject optionTwoTarget, string methodNameOne, string methodNameTwo, string param1 = "", string param2 = "", string param3 = "")
	{
		this.optionOneTarget = optionOneTarget;
		this.optionOneName	 = methodNameOne;

		this.optionTwoTarget = optionTwoTarget;
		this.optionTwoName	 = methodNameTwo;

		TwoButtonsSetup (optionOneText, optionTwoText);

		SetupDynamicContent(content, param1, param2, param3);
        gameObject.name = "POPUP_TWO BUTTONS_" + content.ToString();
        CloseOnUnfocus = true;
        if(clickThroughProtection != null)
            clickThroughProtection.SetAnchor(Singleton<PopUpManager>.Instance.transform);
        MageMascot.Instance.SetRenderingOrder(-2);
    }

    public void Init(ContentType content, string optionText, GameObject target, string methodName, string param1 = "", string param2 = "", string param3 = "")
    {
        this.singleOptionTarget = target;
        this.singleOptionName   = methodName;
        SingleButtonSetup(optionText);
        m_delOptionOne   = null;
        m_delOptionTwo   = null;
        m_delSingleOption= null;
        SetupDynamicContent(content, param1, param2, param3);
        gameObject.name = "POPUP_SINGLE_BUTTON_" + content.ToString();
        CloseOnUnfocus = true;
        if (clickThroughProtection != null)
            clickThroughProtection.SetAnchor(Singleton<PopUpManager>.Instance.gameObject);
        MageMascot.Instance.SetRenderingOrder(-2);
    }

    /// <summary>
    /// Blanks the title and description so only the prefab shows, and swaps the container's content
    /// for a new instance of that prefab.
    /// </summary>
    private void SetupDynamicContent (ContentType content, string param1, string param2, string param3)
	{
		if(title != null)
			title.text = string.Empty;
		
		if(description != null)
			description.text = string.Empty;		

		GameObject go = AddChild(GetContentPrefab(content));

		switch(content)
		{
		case ContentType.CURRENCY_NEEDED:

			currencyPopup = go.GetComponent<PopupContentCurrencyNeeded>();
			// Keeps the currency component so OptionTwoClick can pass its TextPrice to the
			// option-two target.
			currencyPopup.init(param1);

			break;
		}
	}

	/// <summary>
	/// Returns the first prefab listed for the type, or null if none is listed.
	/// </summary>
	private GameObject GetContentPrefab (ContentType content)
	{
		foreach(ContentData data in dynamicContent)
		{
			if(data.content == content)
				return data.gameObject;
		}

		return null;
	}

	/// <summary>
	/// Clears the container first, so it holds at most one content instance.
	/// </summary>
	private GameObject AddChild (GameObject prefabContent)
    {
        ClearContainer();
		return NGUITools.AddChild (container.gameObject, prefabContent);
	}

    private void ClearContainer()
    {
        // GetComponentsInChildren also returns the container's own Transform, which the loop skips
        // so the container itself is kept.
        Transform[] containerChildren = container.GetComponentsInChildren<Transform>();

        for (int i = 0; i < containerChildren.Length; i++)
        {
            if (containerChildren[i].gameObject 
                != container.gameObject)
            {
                NGUITools.Destroy(containerChildren[i].gameObject);
            }
        }
    }

	private void NoButtonSetup ()
	{
        if(optionOne != null)
		    NGUITools.SetActive (optionOne.gameObject, false);
		if (optionOne != null)
			NGUITools.SetActive (optionTwo.gameObject, false);
		if (optionOne != null)
			NGUITools.SetActive (onlyOption.gameObject, false);
	}

	private void SingleButtonSetup (string singleOptionText)
	{
        if (optionOne != null)
            NGUITools.SetActive(optionOne.gameObject, false);
        if (optionOne != null)
            NGUITools.SetActive(optionTwo.gameObject, false);
        if (optionOne != null)
            NGUITools.SetActive(onlyOption.gameObject, true);

        // The button is given this object and a method name, so its click leads back to
        // OptionSingleClick here.
        onlyOption.Init(singleOptionText, 
			this.gameObject, "OptionSingleClick");
	}

	private void TwoButtonsSetup (string optionOneText, string optionTwoText)
	{
        if (optionOne != null)
            NGUITools.SetActive (optionOne.gameObject, true);
        if (optionOne != null)
            NGUITools.SetActive (optionTwo.gameObject, true);
        if (optionOne != null)
            NGUITools.SetActive (onlyOption.gameObject, false);

		optionOne.Init (optionOneText,
			this.gameObject, "OptionOneClick");

		optionTwo.Init (optionTwoText,
			this.gameObject, "OptionTwoClick");
	}

	/// <summary>
	/// Public entry point to the internal click handler. The public_OptionTwoClick and
	/// public_OptionSingleClick wrappers below do the same for their handlers.
	/// </summary>
	public void public_OptionOneClick ()
	{
		OptionOneClick ();
	}
	internal void OptionOneClick ()
	{
        // A delegate wins over the target and method name. For option one the popup starts closing
        // before the delegate runs, while options two and single run their delegate first.
        if (m_delOptionOne != null)
        {
            ClosePopup();
            m_delOptionOne();
            return;
        }

        // With no target or method name the click only closes the popup.
        if ((optionOneTarget == null)
            || string.IsNullOrEmpty(optionOneName))
        {
            ClosePopup();
            return;
        }

        optionOneTarget.SendMessage (optionOneName);
		
		ClosePopup ();
	}

	public void public_OptionTwoClick ()
	{
		OptionTwoClick ();
	}
	internal void OptionTwoClick ()
	{
        if (m_delOptionTwo != null)
        {
            m_delOptionTwo();
            ClosePopup();
            return;
        }

        if((optionTwoTarget == null)
            || string.IsNullOrEmpty(optionTwoName))
        {
            ClosePopup();
            return;
        }

        // When currency content is shown, the target's method receives the price text as its
        // argument.
        if(currencyPopup == null)
            optionTwoTarget.SendMessage(optionTwoName);
        else
            optionTwoTarget.SendMessage(optionTwoName, currencyPopup.TextPrice);
		
		ClosePopup ();
	}

	public void public_OptionSingleClick ()
	{
		OptionSingleClick ();
	}
	internal void OptionSingleClick ()
	{
        if (m_delSingleOption != null)
        {
            m_delSingleOption();
            ClosePopup();
            return;
        }

        if ((singleOptionTarget == null)
            || string.IsNullOrEmpty(singleOptionName))
        {
            ClosePopup();
            return;
        }

        singleOptionTarget.SendMessage (singleOptionName);
		
		ClosePopup ();
	}

    /// <summary>
    /// With triggerOptionOne true, sends option one's message if its target and name are set,
    /// otherwise the single option's. Delegates are not consulted on this path. The exit animation
    /// runs either way.
    /// </summary>
    public virtual void ClosePopup(bool triggerOptionOne = false)
    {
        if (triggerOptionOne)
        {
            bool isValid  = (optionOneTarget != null) && (!string.IsNullOrEmpty(optionOneName));
            if (isValid)
            {
                optionOneTarget.SendMessage(optionOneName);
            }
            else
            {
                isValid = (singleOptionTarget != null) && (!string.IsNullOrEmpty(singleOptionName));
                if (isValid)
                {
                    singleOptionTarget.SendMessage(singleOptionName);
                }
            }
        }

        StartCoroutine(EndAnimation());
    }

    /// <summary>
    /// Runs when the exit animation ends. It removes the dynamic content and hands the popup back
    /// to PopUpManager.
    /// </summary>
    private void Disable()
    {
        isVisivble = false;
        ClearContainer();
        Singleton<PopUpManager>.Instance.OnClosePopup(this);
	}

	protected IEnumerator EndAnimation()
	{
		// The scale tween, alpha tween and mesh fade all use this duration, and the wait below
		// matches it. WaitForSeconds uses scaled time, so a time scale of 0 delays Disable.
		float fAnimDuration = 0.5f;

		TweenScale pScale = GetComponent<TweenScale>();
		pScale.duration = fAnimDuration;
		pScale.PlayForward();
		TweenAlpha pFade = GetComponent<TweenAlpha>();
		pFade.duration = fAnimDuration;
		pFade.PlayForward();
		Fade pMeshFade = GetComponent<Fade> ();
		StartCoroutine (pMeshFade.FadeTo (1f, 0f, fAnimDuration));

		yield return new WaitForSeconds(fAnimDuration);
        
        Disable();
	}

    /// <summary>
    /// del1 serves both option one and the single button, and del2 serves option two. For example,
    /// a one-button popup given only del1 runs del1 on click. Call this after Init, because the
    /// single-button overloads clear the delegates.
    /// </summary>
    public void SetButtonCallbacks(System.Action del1, System.Action del2 = null)
    {
        m_delOptionOne = del1;
        m_delSingleOption   = del1;
        m_delOptionTwo = del2;
    }
}
