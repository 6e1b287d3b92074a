/*
 * Drives the title screen. It shows an event-book button when the Welcome_Back tutorial is done
 * and an event book exists, lays out the main buttons to match, and reacts to the mode buttons.
 * Story, endless and new-book taps lock input and fly the buttons offscreen; the last bottom
 * button's tween then starts the door animation, and OnCompleteOpenDoorAnimation either opens book
 * selection or, in endless mode, loads gameplay and builds the endless level. Battle mode sends
 * analytics when unlocked, otherwise shows a locked popup with the mascot moved beside it. Input
 * is gated both through the Screens lockers and through this screen's own button colliders.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pooks;
using Solmevio.Trigger;
using SimpleJSON;

public class IntroScreen : MonoBehaviour 
{
	[SerializeField]
	private GameObject mainMenu;
	[SerializeField]
	private GameObject bookSelectionScreen;
	[SerializeField]
	private Animator perspectiveCameraAnimator, leftDoorAnimator, rightDoorAnimator;
	[SerializeField]
	private Animator glowFxAnimator;
	[SerializeField]
	private Animator cameraAnimator;
	[SerializeField]
	private List<GameObject> upperButtons, bottomButtons;
	[SerializeField]
	private float buttonsLeavingScreenAnimationSpeed;
	[SerializeField]
	private GameObject fadeOutObject;

	[SerializeField]
	private List<GameObject> buttons;

	[SerializeField]
	private GameObject battleModeButton;

	[SerializeField]
	private GameObject eventBookButton;

	[SerializeField]
	private GameObject eventBookModelSlot;

	[SerializeField]
	private GameObject[] vMainButtonsGo;

    private bool alreadyChanged = false;
    
    private float originalCameraSize;
	private Vector3 originalCameraPosition;
	private Quaternion originalCameraRotation;
    /// <summary>
    /// Set only by the endless button and not reset in OnEnable; it decides which branch
    /// OnCompleteOpenDoorAnimation takes.
    /// </summary>
    private bool endlessMode = false;
	private string goalText;
	private GameScreen gameScreen;
	private GameMode gameMode;
	private Condition loseCondition;
	private Level level;
	private JSONNode board;
	/// <summary>
	/// Local positions for the three main buttons, indexed like vMainButtonsGo; the event layout
	/// moves the first two up (112 to 274, -174 to 34) and the third stays at -436.
	/// </summary>
	private Vector2[] vMainButtonsEventPositions = {new Vector2(-1.503516f, 274), new Vector2(-1.503516f, 34), new Vector2(-1.503516f, -436)};
	private Vector2[] vMainButtonsDefaultPositions = {new Vector2(-1.503516f, 112), new Vector2(-1.503516f, -174), new Vector2(-1.503516f, -436)};

	/// <summary>
	/// The collections below are never filled in this class; the endless level receives them empty.
	/// </summary>
	private Dictionary<string, int> specialTiles = new Dictionary<string, int>();
	private List<Vector2> combinationAmountPairs = new List<Vector2>();
	private List<Coordinate> coordinates = new List<Coordinate>();
	private Dictionary<Coordinate, PotionValue> coordinatesAndValues = new Dictionary<Coordinate, PotionValue>();
	private Dictionary<PotionValue, int> potionsBoardWin = new Dictionary<PotionValue, int>();
	bool bNewVersionAvailable = false;

	private void Start()
	{
		// Runs once on first start, not on each re-enable.
		Singleton<MageMascot>.Instance.MoveTo(MageMascot.MascotPositionEnum.MainMenu);
    }
	
	private void OnEnable()
	{
		// Hidden first so it only shows when a matching event book is found below.
		eventBookButton.gameObject.SetActive(false);

		bool eventCompleted = PlayerStatus.Instance.Data.GetTutorialData().IsCompleted("Welcome_Back");
		if (eventCompleted)
		{
			if (eventBookButton != null && eventBookModelSlot != null)
			{
				var booksData = LoadManager.Instance.GetBooksData();
				// The first book flagged is_event wins; later ones are ignored.
				for (int i = 0; i < booksData.Count; i++)
				{
					JSONNode bookData = booksData[i];
					if (bookData["is_event"].AsBool)
					{
						EnableEventButton(bookData["book_type"].Value);
						break;
					}
				}
			}
		}

		// Must run after the event button's state is settled, since the layout depends on whether
		// it is active.
		UpdateMainButtonsPositions();

		alreadyChanged = false;
		mainMenu.SetActive(true);
		Singleton<Screens>.Instance.UpdateActualScreen(Screens.ScreensEnum.INTRO);
		// Checked after UpdateActualScreen, so PreviousScreen is the screen just left; returning
		// from book selection turns on the fade object.
		if (Singleton<Screens>.Instance.PreviousScreen == Screens.ScreensEnum.BOOK) {
			fadeOutObject.SetActive (true);
		}
		// Recomputes the global lock without a locker name, then re-enables this screen's own
		// colliders.
		Singleton<Screens>.Instance.EnableInput(true);
		EnableInput ();
	}

	private void EnableEventButton(string sBookType)
	{
		// The book asset is cloned as a display model: its Book component is destroyed on the
		// clone, and it is parented to the slot at zero position and rotation with a 0.7, 0.7, 1.4
		// scale. An asset without Book makes no model but still shows the button; only a failed
		// load hides it.
		GameObject pGo = GameAssetBundles.LoadBook (sBookType); 
		if (pGo != null) {
			if (pGo.GetComponent<Book> () != null) {
				GameObject pGoBook = Instantiate (pGo.gameObject) as GameObject;
				Destroy (pGoBook.GetComponent<Book> ());
				pGoBook.transform.SetParent (eventBookModelSlot.transform);
				pGoBook.transform.localScale = new Vector3 (0.7f, 0.7f, 1.4f);
				pGoBook.transform.localPosition = Vector3.zero;
				pGoBook.transform.localEulerAngles = Vector3.zero;
			}
			eventBookButton.gameObject.SetActive (true);
		} else { 
			Debug.LogError ("unable to load gameasset");
			eventBookButton.gameObject.SetActive (false);
		}
	}

	private void UpdateMainButtonsPositions()
	{
		Vector2[] vPositions;

		// activeSelf ignores parents, so the event layout is used whenever the button itself is
		// switched on.
		if (eventBookButton != null && eventBookButton.gameObject.activeSelf)
		{
			vPositions = vMainButtonsEventPositions;
		}
		else
		{
			vPositions = vMainButtonsDefaultPositions;
		}

		// Both layouts hold three entries, so vMainButtonsGo must not have more than three.
		for (int i = 0; i < vMainButtonsGo.Length; i++)
		{
			vMainButtonsGo[i].transform.localPosition = vPositions[i];
		}
	}
    
    private void OnTouchedStoryMode()
    {
		// Input stays locked through the exit animation; it is not released here.
		Singleton<Screens>.Instance.EnableInput (false);
		
		string storyMode = "Story";
		PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnGameModeSelected, new object[] { storyMode } );
		
		AnimateButtonsOffscreen();
		Singleton<MageMascot>.Instance.MoveTo(MageMascot.MascotPositionEnum.OutOfScreenTR, 0.4f, iTween.EaseType.easeInBack);
    }
    
    private void OnTouchedEndlessMode()
    {
		Singleton<Screens>.Instance.EnableInput (false);
		SoundManager.PlayButtonHitGameEnter ();
        endlessMode = true;
        AnimateButtonsOffscreen();
    }
	
	private void OnTouchedBattleMode()
	{
		// The button works once the book after the unlock level is unblocked; an unlock level of 5
		// checks book 6.
		int iBattleModeUnlockLevel = PooksUtility.GetNetworkModeUnlockLevel();
		
		if (PlayerStatus.Instance.IsBookUnblocked(iBattleModeUnlockLevel+1) == true)
		{
			Singleton<Screens>.Instance.EnableInput (false);
			string battleMode = "PvP";
			PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnGameModeSelected, new object[] { battleMode } );
			
			// Both branches play the button's Enter trigger and re-enable colliders.
			battleModeButton.GetComponent<Animator>().SetTrigger("Enter");
			EnableInput();
		}
		else
		{
			battleModeButton.GetComponent<Animator>().SetTrigger("Enter");
			EnableInput();
			
			// PopUp Locked
			string lockedMessage = StringTable.GetText("popup_battle_mode_locked").Replace("<chapter>", Solmevio.Utils.RenrenorGeneralUtility.ThousandFormat(iBattleModeUnlockLevel, false));
			// The popup calls BatltleModeLockedPopupClosed on this object by that exact string, so
			// the method name must keep the same spelling.
			PopUp popUp = Singleton<PopUpManager>.Instance.ShowBigMessagePopUp(StringTable.GetText("BATTLE_MODE"), lockedMessage, 
				StringTable.GetText("confirm"), gameObject, "BatltleModeLockedPopupClosed");
			// Losing focus does not close this popup.
			popUp.CloseOnUnfocus = false;
			
			// The mascot's current spot is pushed so the close callback can return it there.
			Singleton<MageMascot>.Instance.AddLastPosition(Singleton<MageMascot>.Instance.CurrentPosition);
			Singleton<MageMascot>.Instance.SetRenderingOrder(2);
			Singleton<MageMascot>.Instance.MoveTo(MageMascot.MascotPositionEnum.BattleModeLockedPopUp);
		}
	}

    private void OnTouchedNewBook()
    {
		Singleton<Screens>.Instance.EnableInput (false);
        
        // SpecialBook becomes 1 on the first tap and 2 on every later one.
        if(PlayerPrefs.HasKey("SpecialBook"))
        {
            PlayerPrefs.SetInt("SpecialBook", 2);
        }
        else
        {
            PlayerPrefs.SetInt("SpecialBook", 1);
        }
		
        AnimateButtonsOffscreen();
		Singleton<MageMascot>.Instance.MoveTo(MageMascot.MascotPositionEnum.OutOfScreenTR, 0.4f, iTween.EaseType.easeInBack);
    }
	
	private void BatltleModeLockedPopupClosed()
	{
		Singleton<MageMascot>.Instance.ReturnToLastPosition();
	}
	
    /// <summary>
    /// BackToIntroScreen calls this on the rebuilt intro so it points at the new book selection
    /// instance.
    /// </summary>
    public void GetBookSelectionScreen()
    {
		bookSelectionScreen = Singleton<Screens>.Instance.BookSelecionScreen.gameObject;
    }

    /// <summary>
    /// Reached as the oncomplete of the last bottom button's tween; starts the door animation on
    /// this screen and on the glow effect together.
    /// </summary>
    public void AnimateScreenTransition()
    {
        glowFxAnimator.gameObject.SetActive(true);
        GetComponent<Animator>().SetTrigger("OpenDoor");
        glowFxAnimator.SetTrigger("OpenDoor");
    }

    public void AnimateButtonsOffscreen()
    {
        // Colliders go off before moving so buttons can't be tapped mid-flight; upper buttons rise
        // 3000 units.
        foreach (GameObject button in upperButtons)
        {
            if(button.GetComponent<Collider>())
            {
                button.GetComponent<Collider>().enabled = false;
            }
            
            iTween.MoveTo(button, iTween.Hash("y", button.transform.position.y + 3000, "speed", buttonsLeavingScreenAnimationSpeed, "easetype", iTween.EaseType.easeInBack));
        }
        
        // All bottom buttons but the last drop 3000 units; the last one is tweened separately
        // below.
        for (int i = 0; i < bottomButtons.Count - 1; i++)
        {
            if(bottomButtons[i].GetComponent<Collider>())
            {
                bottomButtons[i].GetComponent<Collider>().enabled = false;
            }
            
            iTween.MoveTo(bottomButtons[i], iTween.Hash("y", bottomButtons[i].transform.position.y - 3000, "speed", buttonsLeavingScreenAnimationSpeed, "easetype", iTween.EaseType.easeInBack));
        }
        
        // Needs at least one bottom button. Only this tween carries oncomplete, so the door
        // transition starts once, when the last bottom button has left.
        if(bottomButtons[bottomButtons.Count - 1].GetComponent<Collider>())
        {
            bottomButtons[bottomButtons.Count - 1].GetComponent<Collider>().enabled = false;
        }
        
        iTween.MoveTo(bottomButtons[bottomButtons.Count - 1], iTween.Hash("y", bottomButtons[bottomButtons.Count - 1].transform.position.y - 3000, "speed", buttonsLeavingScreenAnimationSpeed, "easetype", iTween.EaseType.easeInBack, "oncomplete", "AnimateScreenTransition", "oncompletetarget", this.gameObject));

		SoundManager.PlayMagicDoorOpen(0.4f);
		SoundManager.StopBGM (2f);
    }

    public void CloseScreen()
    {
        gameObject.SetActive(false);
    }

    public void OnCompleteOpenDoorAnimation()
    {
        // A destroyed or unset reference tests false, so the screen is fetched again from Screens.
        // Book selection is activated before its Init runs, and OnFinishDoorOpen fires in both
        // branches.
        if (!endlessMode)
        {
            if (!bookSelectionScreen)
            {
				bookSelectionScreen = Singleton<Screens>.Instance.BookSelecionScreen.gameObject;
            }
            
            bookSelectionScreen.SetActive(true);
            gameObject.SetActive(false);
            bookSelectionScreen.GetComponent<BookSelectionScreen>().Init();
        }
        else
        {
            StartCoroutine(StartEndlessMode());
        }

		RenrenorTriggerManager.TriggerEvent (PooksGameEvents.OnFinishDoorOpen, this);
    }

    private IEnumerator StartEndlessMode()
    {
		SoundManager.PlayLevelSelectionSFX();
        // Reads the endless level description from Resources; the star_criterion array becomes the
        // star thresholds in order.
        TextAsset levelDescription = Resources.Load("Books/endless") as TextAsset;

        List<int> starCondition = new List<int>();
        JSONNode parser = JSON.Parse(levelDescription.text);
        board = parser["level"]["board"];
        foreach (JSONNode star in parser["level"]["star_criterion"].AsArray)
        {
            starCondition.Add(star.AsInt);
        }
        goalText = " ";
		gameMode = new Endless ();
		// Endless play has no lose condition.
		loseCondition = new Condition (ConditionId.NO_CONDITION);
		
		// Gameplay is loaded additively so the menu scene stays loaded; this screen hides only
		// after loading ends.
		// The story's load of it, which a way back from play leaves waiting to be let through.
		AsyncOperation async = ChapterSelectionScreen.GetGameplaySceneOperation(false);
		async.allowSceneActivation = true;
        yield return async;
		
		gameObject.SetActive(false);
		// As the story's start does: the menu hides, the gameplay screen is recorded and the back
		// key opens the pause.
		Menu.Instance.gameObject.SetActive(false);
		Screens.Instance.UpdateActualScreen(Screens.ScreensEnum.GAMEPLAY);
		RenrenorBackButton.Instance.AddCallback(Screens.Instance.OpenPause);
		GameObject chapterSelection = Singleton<Screens>.Instance.ChapterSelectionScreen.gameObject;
		// The endless level is played as the first chapter card, built from the parsed board.
		Gartetec.Chapter chapter = chapterSelection.GetComponentInChildren<Gartetec.Chapter>(true);
		chapterSelection.GetComponent<ChapterSelectionScreen>().UpdateChapterChosen(chapter);
		// Passes the parsed board as the only board entry along with the star thresholds; this
		// class's collections go in empty.
		chapter.CreateLevel(0, 0, gameMode, loseCondition, new List<Condition>(), new List<JSONNode> { board }, -1, specialTiles, goalText, 0, combinationAmountPairs, new Dictionary<Coordinate, SealType>(), coordinatesAndValues, potionsBoardWin, 0, starCondition, "Endless", 0, new List<int>(), 0, 0, null);

    }

    public void DisableInput()
    {
        // Toggles both 3D and 2D colliders on each listed button, skipping null entries; this is
        // separate from the Screens locker state.
        foreach (GameObject obj in buttons)
        {
            if (obj == null)
                continue;

            if (obj.GetComponent<Collider>() != null)
            {
                obj.GetComponent<Collider>().enabled = false;
            }
            
            if (obj.GetComponent<Collider2D>() != null)
            {
                obj.GetComponent<Collider2D>().enabled = false;
            }
        }
    }
    
    public void EnableInput()
    {
        // Mirror of DisableInput, called from OnEnable and after a battle button tap.
        foreach (GameObject obj in buttons)
        {
            if (obj == null)
                continue;

            if (obj.GetComponent<Collider>() != null)
            {
                obj.GetComponent<Collider>().enabled = true;
            }
            
            if (obj.GetComponent<Collider2D>() != null)
            {
                obj.GetComponent<Collider2D>().enabled = true;
            }
        }
    }
}
