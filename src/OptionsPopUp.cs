/*
 * Runs the options dialog, which toggles sound, music, language and auto-buy through Switcher
 * buttons, persists each choice in PlayerStatus and reports it as analytics and game events.
 * Opening it through OnEnable plays a scale-and-fade entrance, moves the mascot off screen and
 * hooks ClosePopUp to the back button. Closing reverses the animation, returns the mascot and
 * deactivates the object, which unhooks the back button. While it is open, Update polls the login
 * and game-services state every 1.5 seconds to show or relabel the matching buttons, and
 * OnClickGameCenter drives the game-services login with a loading popup that OnLoginResponse
 * closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Solmevio;
using System;
using Solmevio.Patterns;

public class OptionsPopUp : MonoBehaviour
{
    /// <summary>
    /// Scene references assigned in the inspector. The auto-buy button, connect button, client id
    /// label and game-services objects are null-checked before some uses.
    /// </summary>
    [SerializeField]
    private tk2dTextMesh title;

    [SerializeField]
    private GameObject sfxButton;

    [SerializeField]
    private GameObject bgmButton;

    [SerializeField]
    private GameObject m_pAutoBuyButton;

    [SerializeField]
    private GameObject langButton;

    [SerializeField]
    private UnityEngine.UI.Button connectButton;

    [SerializeField]
    private CreditsScreen creditsScreen;

    [SerializeField]
    private List<Collider> popupColliders;

    [SerializeField]
    private List<Collider2D> popupColliders2D;

    [Header("Game center")]
    [SerializeField]
    private GameObject m_goGameCenter;

    [SerializeField]
    private tk2dTextMesh m_txtGameCenter;

    [SerializeField]
    private GameObject m_goGooglePlay;

    [SerializeField]
    private tk2dTextMesh m_txtGooglePlay;

    [Header("Debug")]
    [SerializeField]
    private tk2dTextMesh m_pClientIdTextMesh;

    /// <summary>
    /// Loading popup shown during a game-services login. OnClickGameCenter creates it only when
    /// this field is null, and OnLoginResponse closes it.
    /// </summary>
    protected PopUp m_pLoadingPopup;

    /// <summary>
    /// Seconds since the last login-state poll. Update moves it toward m_fUpdateInterval and
    /// refreshes once it gets there.
    /// </summary>
    private float m_fElapsedTime;

    private float m_fUpdateInterval = 1.5f;
    private void OnEnable()
    {
        if (m_pClientIdTextMesh != null)
        {
            m_pClientIdTextMesh.text = GameWebService.GetClientId();
        }

        RenrenorBackButton.Instance.AddCallback(ClosePopUp);
        // Any value at or above m_fUpdateInterval makes the first Update refresh the connect and
        // game-services buttons straight away, without waiting 1.5 seconds.
        m_fElapsedTime = 123f;
        StartCoroutine(EnterAnimation());
        // Screen name for analytics, taken from the current screen enum and converted with
        // toTitleCase.
        string screen = Screens.Instance.ActualScreen.ToString().toTitleCase();
        PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnOptionsOpened, screen);
        SetupButtons();
        // Stores the mascot's current position so ClosePopUp can send it back there after the
        // off-screen move below.
        MageMascot.Instance.AddLastPosition(MageMascot.Instance.CurrentPosition);
        MageMascot.Instance.MoveTo(MageMascot.MascotPositionEnum.OutOfScreenTR, 1.5f, iTween.EaseType.easeOutBack);    
    }

    private void PauseGame()
    {
    }

    /// <summary>
    /// Start runs after the first OnEnable, so on first activation the buttons are set up twice.
    /// Later reopenings rely on OnEnable alone.
    /// </summary>
    void Start()
    {
        SetupButtons();
    }

    private void SetupButtons()
    {
        // A stored status of exactly 1 shows the switch as on. Any other value shows it as off.
        bgmButton.GetComponent<Switcher>().SetStatus(PlayerStatus.Instance.GetBGMStatus() == 1);
		sfxButton.GetComponent<Switcher>().SetStatus(PlayerStatus.Instance.GetSFXStatus() == 1);
        if (m_pAutoBuyButton != null)
        {
            m_pAutoBuyButton.GetComponent<Switcher>().SetStatus(PlayerStatus.Instance.GetAutoBuyStatus() == 1);
        }
    }

	/// <summary>
	/// Handles a switch flip. For sound types the status gives the volume: true sets the category
	/// to 100 and saves 1, and false sets it to 0 and saves 0. For LANGUAGE the status is ignored
	/// and the language is toggled. For AUTO_BUY only the saved flag changes.
	/// </summary>
	public void SwitchVolume(Switcher.SoundType switcherType, bool status)
	{
        string analyticsEvent = string.Empty;
        switch (switcherType)
        {
            case Switcher.SoundType.SFX:
                analyticsEvent = "UIClicks:Settings:SFXTurn<status>";
                // The placeholder is filled from status, so turning SFX on sends
                // "UIClicks:Settings:SFXTurnOn".
                analyticsEvent = analyticsEvent.Replace("<status>", (status) ? "On" : "Off");
                PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnSFXChange,analyticsEvent);
            if(status)
            {
                AudioController.GetCategory("SFX").Volume = 100;
                PlayerStatus.Instance.SaveSFXStatus(1);
                PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.UiButtonClicked, "Settings:SFXTurnOn");
                }
            else
            {
                AudioController.GetCategory("SFX").Volume = 0;
                PlayerStatus.Instance.SaveSFXStatus(0);
                PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.UiButtonClicked, "Settings:SFXTurnOff");
                }
            break;
            case Switcher.SoundType.BGM:
                analyticsEvent = "UIClicks:Settings:MusicTurn<status>";
                analyticsEvent = analyticsEvent.Replace("<status>", (status) ? "On" : "Off");
                PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnMusicChange, analyticsEvent);
                if (status)
            {
                 Debug.Log("MAX VOLUME");
                AudioController.GetCategory("BGM").Volume = 100;
                PlayerStatus.Instance.SaveBGMStatus(1);
                // Only music is resumed when switched back on. Turning it off relies on the zero
                // volume alone.
                SoundManager.ResumeBGM();
                PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.UiButtonClicked, "Settings:MusicTurnOn");
                }
            else
            {
                AudioController.GetCategory("BGM").Volume = 0;
                PlayerStatus.Instance.SaveBGMStatus(0);
                PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.UiButtonClicked, "Settings:MusicTurnOff");
                }
            break;
            case Switcher.SoundType.LANGUAGE:
                // The language is toggled first so the refresh and both events below see and
                // report the new language.
                StringTable.ToggleLanguage();
                OnChangeLanguage();
                Debug.Log("$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$ TOGGLE LANGUAGE! >> " + StringTable.CurrentLanguage);
                analyticsEvent = "UIClicks:Settings:LangueChangedTo<language>";
                analyticsEvent = analyticsEvent.Replace("<language>", StringTable.CurrentLanguage.toTitleCase());
                PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnLanguageChange, analyticsEvent);
                PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnChangeLanguage);
                break;
            case Switcher.SoundType.AUTO_BUY:
                if (status)
                {
                    PlayerStatus.Instance.SaveAutoBuyStatus(1);
                }
                else
                {
                    PlayerStatus.Instance.SaveAutoBuyStatus(0);
                }
                break;
        }
    }
    private void ButtonClosePressed()
    {
        ClosePopUp();
    }
    /// <summary>
    /// Also registered as the back-button callback in OnEnable. Un-pauses time scale, then starts
    /// the exit animation and sends the mascot back over 1 second, while the animation runs on its
    /// own.
    /// </summary>
    public void ClosePopUp()
    {
        PooksUtility.SetTimescalePaused(false);
        StartCoroutine(EndAnimation());
        MageMascot.Instance.ReturnToLastPosition(1f, iTween.EaseType.easeOutBack);
    }

    /// <summary>
    /// Scales from 1.2 times the current scale back down while fading alpha from 0 to 1. Both run
    /// for 0.25 seconds, and the coroutine ends when the fade ends.
    /// </summary>
    protected IEnumerator EnterAnimation()
	{
		// Game Event
		PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OptionsOpened, this);

		Vector3 vTarget = transform.localScale * 1.2f;
		StartCoroutine (Auto.ScaleFrom (transform, vTarget, 0.25f));

		Fade pFade = GetComponent<Fade> ();
		yield return StartCoroutine (pFade.FadeTo (0f, 1f, 0.25f));
	}

	protected IEnumerator EndAnimation()
	{
		SoundManager.PlayOptionScreenClose();

		// Grows to 1.2 times the scale while fading out. Disable resets the scale to 1 afterwards
		// so the next EnterAnimation starts from the normal size.
		Vector3 vTarget = transform.localScale * 1.2f;
		StartCoroutine (Auto.ScaleTo (transform, vTarget, 0.25f));

		Fade pFade = GetComponent<Fade> ();
		yield return StartCoroutine (pFade.FadeTo (1f, 0f, 0.25f));

		// Runs only after the 0.25 second fade completes, so the popup is hidden after it has
		// become invisible.
		Disable();

        Screens.Instance.OnClosePause();
        
		// Game Event
		PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OptionsClosed, this);
    }

    /// <summary>
    /// The 0.45 second delay is longer than the 0.25 second exit fade, so the screen changes after
    /// the popup has faded. Invoke finds BackScreen by name, so renaming that method breaks this
    /// call.
    /// </summary>
    public void BackToChapterSelection()
    {
        ClosePopUp();
        Invoke("BackScreen", 0.45f);       
    }
    internal void BackScreen() { Screens.Instance.BackScreen(); }

    /// <summary>
    /// Removes the back-button callback added in OnEnable, so a later back press does not call
    /// ClosePopUp on a hidden popup.
    /// </summary>
    private void Disable()
    {
        RenrenorBackButton.Instance.RemoveCallback(ClosePopUp);
        transform.localScale = new Vector3(1f, 1f, 1f);
        gameObject.SetActive(false);
    }
    private void OnChangeLanguage()
    {
        // Looks the chapter details up by a fixed hierarchy path. If that path is not present,
        // such as on another screen, no refresh happens.
        GameObject go = GameObject.Find("Screens/ChapterSelectionScreen/content/FirstPage/ChapterDetails");
        if (go != null)
        {
            go.GetComponent<ChapterDetails>().OnChangeLanguage();
        }
    }
    private void Logout()
    {
        PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.UiButtonClicked, "Settings:FacebookLogout");
        string screenName = Screens.Instance.ActualScreen.ToString();
        // Passes the current screen name to the logout call.
        RenrenorDirect.Facebook.LogoutExt(screenName);
    }
    /// <summary>
    /// Polls every m_fUpdateInterval seconds. MoveTowards clamps the counter at the interval: for
    /// example 1.4 plus a 0.2 second frame becomes 1.5, and the next frame refreshes and resets to
    /// 0. Time.deltaTime follows Time.timeScale, so polling stalls while the time scale is 0.
    /// </summary>
    void Update()
    {
        if (m_fElapsedTime >= m_fUpdateInterval)
        {
            m_fElapsedTime = 0f;
            if (connectButton != null)
            {
                bool bIsLogged = RenrenorDirect.Facebook != null && RenrenorDirect.Facebook.IsLogged();
                // The connect button is shown only while the RenrenorDirect.Facebook instance
                // exists and reports a login.
                connectButton.gameObject.SetActive(bIsLogged);
            }


            // Counts as logged in only if the game-center singleton exists and is authenticated.
            bool bIsLogged2 = SingletonComponent<RenrenorSocialGameCenter>.HasInstance() && SingletonComponent<RenrenorSocialGameCenter>.GetInstance().IsAuthenticated();
            UpdateGameCenterButtons(bIsLogged2);
        }
        m_fElapsedTime = Mathf.MoveTowards(m_fElapsedTime, m_fUpdateInterval, Time.deltaTime);
    }
    /// <summary>
    /// Reacts only to a successful login. It forwards the result to the vertical menu only when
    /// that object is found and active, then hides the connect button.
    /// </summary>
    private void LoginCallback(bool bIsLogged)
    {
        if (bIsLogged)
        {
            GameObject go = GameObject.Find("Screens/BookSelectionScreen/VerticalMenu");
            if (go != null && go.activeSelf)
            {
                go.GetComponent<VerticalMenu>().LoginCallback(bIsLogged);
            }


            connectButton.gameObject.SetActive(false);
        }
    }

    public void OpenCredits()
    {
        PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.UiButtonClicked, "Settings:Credits");
        creditsScreen.Open();
    }

    /// <summary>
    /// Re-enables every 3D and 2D collider listed for the popup, undoing DisableInput.
    /// </summary>
    public void EnableInput()
    {
        foreach (Collider col in popupColliders)
        {
            col.enabled = true;
        }

        foreach (Collider2D col2D in popupColliders2D)
        {
            col2D.enabled = true;
        }
    }

    public void DisableInput()
    {
        foreach (Collider col in popupColliders)
        {
            col.enabled = false;
        }

        foreach (Collider2D col2D in popupColliders2D)
        {
            col2D.enabled = false;
        }
    }

    /// <summary>
    /// Picks which game-services button to show. With no singleton, no Game Center object or no
    /// implementation, both are hidden. A Google Play Games implementation shows only that button,
    /// an Apple Game Center one shows only the Game Center button, and any other type hides both.
    /// The visible label reads as a login prompt when not logged in and as a show prompt when
    /// logged in.
    /// </summary>
    public void UpdateGameCenterButtons(bool bIsLogged)
    {
        if (!SingletonComponent<RenrenorSocialGameCenter>.HasInstance() || m_goGameCenter == null)
        {
            if (m_goGameCenter != null)
            {
                m_goGameCenter.SetActive(false);
            }
            if (m_goGooglePlay != null)
            {
                m_goGooglePlay.SetActive(false);
            }
            return;
        }
        if (SingletonComponent<RenrenorSocialGameCenter>.GetInstance().Implementation == null)
        {
            if (m_goGameCenter != null)
            {
                m_goGameCenter.SetActive(false);
            }
            if (m_goGooglePlay != null)
            {
                m_goGooglePlay.SetActive(false);
            }
            return;
        }
        if (SingletonComponent<RenrenorSocialGameCenter>.GetInstance().Implementation is RenrenorGooglePlayGames)
        {
            if (m_goGameCenter != null)
            {
                m_goGameCenter.SetActive(false);
            }
            if (m_goGooglePlay != null)
            {
                m_goGooglePlay.SetActive(true);
            }
            m_txtGooglePlay.text = ((!bIsLogged) ? StringTable.GetText("GooglePlayGames_Login") : StringTable.GetText("GooglePlayGames_Show"));
            return;
        }
        if (SingletonComponent<RenrenorSocialGameCenter>.GetInstance().Implementation is RenrenorAppleGameCenter)
        {
            if (m_goGameCenter != null)
            {
                m_goGameCenter.SetActive(true);
            }
            if (m_goGooglePlay != null)
            {
                m_goGooglePlay.SetActive(false);
            }
            m_txtGameCenter.text = (bIsLogged ? StringTable.GetText("GameCenter_Show") : StringTable.GetText("GameCenter_Login"));
            return;
        }
        if (m_goGameCenter != null)
        {
            m_goGameCenter.SetActive(false);
        }
        m_goGooglePlay.SetActive(false);
    }

    /// <summary>
    /// When not authenticated, shows a loading popup and starts a login that ends in
    /// OnLoginResponse. When authenticated, shows achievements instead. With no singleton or
    /// implementation it only logs an error.
    /// </summary>
    public void OnClickGameCenter()
    {
        if (SingletonComponent<RenrenorSocialGameCenter>.HasInstance() && SingletonComponent<RenrenorSocialGameCenter>.GetInstance().Implementation != null)
        {
            if (!SingletonComponent<RenrenorSocialGameCenter>.GetInstance().IsAuthenticated())
            {
                if (m_pLoadingPopup == null)
                {
                    m_pLoadingPopup = Singleton<PopUpManager>.Instance.ShowMessagePopup(StringTable.GetText("HOLD_ON"), StringTable.GetText("CONNECTING"), string.Empty);
                    // Keeps the loading popup from closing on unfocus, so only OnLoginResponse
                    // closes it. This must follow ShowMessagePopup because the popup's Init sets
                    // the flag back to true.
                    m_pLoadingPopup.CloseOnUnfocus = false;
                }
                SingletonComponent<RenrenorSocialGameCenter>.GetInstance().LogIn(OnLoginResponse);
                return;
            }
            SingletonComponent<RenrenorSocialGameCenter>.GetInstance().ShowAchievements();
        }
        else
        {
            Debug.LogError("There is no Game Center implementation!");
        }
    }

    /// <summary>
    /// A null or empty error counts as success and only closes the loading popup. Any other text
    /// also shows an error message.
    /// </summary>
    private void OnLoginResponse(string sError)
    {
        if (m_pLoadingPopup != null)
        {
            m_pLoadingPopup.ClosePopup(false);
        }
        if (!string.IsNullOrEmpty(sError))
        {
            Singleton<PopUpManager>.Instance.ShowMessagePopup(StringTable.GetText("GameCenter_LoginError_Title"), StringTable.GetText("GameCenter_LoginError_Description"), StringTable.GetText("confirm"));
        }
    }

	public void OnClickAutoBuyInfo()
	{
		Singleton<PopUpManager>.Instance.ShowBigMessagePopUp(StringTable.GetText("AUTO_RENEW"), StringTable.GetText("AUTO_RENEW_INFO"), StringTable.GetText("confirm"));
	}
}
