/*
 * Singleton that tracks the current menu screen and the one before it, routes the back action per
 * screen, and gates input through named lockers. It holds the intro, book and chapter selection
 * screens and can rebuild the first two from prefabs when returning to the intro, keeping
 * ScreenManager's registry in step. During gameplay it opens and closes the pause popup, pausing
 * the GameScreen it finds by name, and it opens shop popups only while input is enabled. On enable
 * it registers a back-button callback that asks before quitting.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using Pooks;
using Hive;

/// <summary>
/// Screens. Class that deals with the process of showing an screen, hidding, etc.
/// </summary>
public class Screens : Singleton<Screens> 
{
	public enum ScreensEnum
	{
		NONE,
		INTRO,
		BOOK,
		CHAPTER,
		GAMEPLAY
	}
	
    [SerializeField]
    private GameObject popUpOptions;
    [SerializeField]
    private GameObject popUpPause;
    [SerializeField]
    private GameObject introScreensPrefab;
    [SerializeField]
    private GameObject bookSelectionScreenPrefab;
    [SerializeField]
    private GameObject chapterSelectionScreenPrefab;
	[SerializeField]
	private ChapterSelectionScreen chapterSelectionScreen;
	[SerializeField]
	private BookSelectionScreen bookSelectionScreen;
	[SerializeField]
	private IntroScreen introScreen;
	[SerializeField]
	private GameObject popupShopMenu;
	[SerializeField]
	private GameObject popupShopLivesMenu;

    private ScreensEnum actualScreen = ScreensEnum.NONE;
	private ScreensEnum previousScreen;
	public GameObject gameScreen;
	public GameObject gameOverScreen;
	private Book book;
	private string bookName;

	private List<GameObject> continueButtonList = new List<GameObject>();
	private bool inputEnabled = true;
	private bool canPause = true;

	/// <summary>
	/// Names of callers currently holding input locked; input is enabled only while this is empty.
	/// </summary>
	private List<string> m_lLockers = new List<string>();

	public bool CanPause 
	{
		get { return canPause; }
	}

	public ScreensEnum PreviousScreen
	{
		get { return previousScreen; }
	}

	public ScreensEnum ActualScreen
	{
		get { return actualScreen; }
	}

    public void UpdateActualScreen(ScreensEnum actualScreen)
    {
		// The first real screen leaves previous at NONE; calling INTRO then BOOK gives actual BOOK
		// and previous INTRO.
		if (this.actualScreen != ScreensEnum.NONE)
		{
			this.previousScreen = this.actualScreen;
		}

        this.actualScreen = actualScreen;
    }

	public void SaveBookSelected(string bookName, Book book)
	{
		this.bookName = bookName;
		this.book = book;
	}

	public void UpdateBooksValue()
	{
		if (bookSelectionScreen != null)
		{
			bookSelectionScreen.UpdateBooksValue();
		}
	}

	public ChapterSelectionScreen ChapterSelectionScreen
	{
		get
		{
			return chapterSelectionScreen;
		}
	}

	public BookSelectionScreen BookSelecionScreen
	{
		get
		{
			return bookSelectionScreen;
		}
	}

	public IntroScreen IntroScreen
	{
		get
		{
			return introScreen;
		}
	}

	private void OnEnable()
	{
		inputEnabled = true;
		// A fresh list on each enable drops references to earlier continue buttons.
		continueButtonList = new List<GameObject>();
		SetupBackButton();
	}

	public void SetupBackButton()
	{
		Singleton<RenrenorBackButton>.Instance.AddCallback(CloseApplication);
	}

	private void CloseApplication()
	{
		// ConfirmExitApplication is passed by name, so renaming it breaks the exit confirmation.
		Singleton<PopUpManager>.Instance.ShowMessagePopUp(StringTable.GetText("CONFIRM_EXIT_TITLE"), StringTable.GetText("CONFIRM_EXIT_MESSAGE"), StringTable.GetText("CANCEL"), StringTable.GetText("confirm"), gameObject, string.Empty, "ConfirmExitApplication");
	}

	private void ConfirmExitApplication()
	{
		// Fires the quit event before Application.Quit, which does nothing in the editor.
		Solmevio.Trigger.RenrenorTriggerManager.TriggerEvent("OKTLIB_ON_APP_QUIT");
		Application.Quit();
	}

	public void BackScreen()
	{
		// INTRO and NONE do nothing here; afterwards EnableInput(false) without a locker only
		// recomputes the state from existing lockers.
		switch (actualScreen)
		{
			case ScreensEnum.BOOK:
				bookSelectionScreen.FadeIn();
				break;
			case ScreensEnum.CHAPTER:
				BackToBookSelectionScreen();
				break;
			case ScreensEnum.GAMEPLAY:
				BackToChapterSelectionScreen();
				break;
			default:
				break;
		}
		Singleton<Screens>.Instance.EnableInput(false);
	}

	public void SetGameOverScreen(GameObject gameOverScreen)
	{
		this.gameOverScreen = gameOverScreen;
		// Find skips inactive objects, so an active GameScreen must exist. Both screens are
		// reparented under this object and the game over screen starts hidden.
		GameObject gameScreen =  GameObject.Find(ScreensIds.GAME_SCREEN);

		gameScreen.transform.parent = transform;
		gameOverScreen.transform.parent = transform;
		gameOverScreen.SetActive(false);
	}

	public void BackToIntroScreen()
	{
		// Ranking-tagged objects and stored continue buttons are destroyed, and the intro and book
		// selection screens are replaced by fresh prefab copies at the same local positions.
		var elements = GameObject.FindGameObjectsWithTag("ranking");
		Vector3 introScreenPosition = new Vector3(); 
		Vector3 bookSelectionScreenPosition = new Vector3 ();
		introScreenPosition = introScreen.gameObject.transform.localPosition;
		bookSelectionScreenPosition = bookSelectionScreen.gameObject.transform.localPosition;	
		bookSelectionScreen.GetComponent<BookSelectionScreen>().DisableUpperMenuElements();
		for (int i=0; i<elements.Length; i++)
		{
			Destroy(elements[i].gameObject);
		}
		
		for (int i=0; i<continueButtonList.Count; i++)
		{
			Destroy(continueButtonList[i]);
		}

		// Destroy waits until frame end, so the old objects are still valid for RemoveScene just
		// after.
		Destroy(introScreen.gameObject);
		Destroy(bookSelectionScreen.gameObject);
		ScreenManager.Instance.RemoveScene(introScreen.gameObject);
		ScreenManager.Instance.RemoveScene(bookSelectionScreen.gameObject);

		GameObject newIntroScreen = GameObject.Instantiate(introScreensPrefab) as GameObject;
		// Stripping "(Clone)" keeps names equal to those matched elsewhere, such as
		// ScreenManager.DesactiveScreen.
		newIntroScreen.name = newIntroScreen.name.Replace("(Clone)", string.Empty);
     
        GameObject newBookSelectionScreen = GameObject.Instantiate(bookSelectionScreenPrefab) as GameObject;
		newBookSelectionScreen.name = newBookSelectionScreen.name.Replace("(Clone)", string.Empty);


		introScreen = newIntroScreen.GetComponent<IntroScreen>();
        bookSelectionScreen = newBookSelectionScreen.GetComponent<BookSelectionScreen>();

		ScreenManager.Instance.AddScene(newIntroScreen);
		ScreenManager.Instance.AddScene(newBookSelectionScreen);

		newIntroScreen.transform.parent = transform;
		newIntroScreen.transform.localPosition = introScreenPosition;
		newBookSelectionScreen.transform.parent = transform;
		newBookSelectionScreen.transform.localPosition = bookSelectionScreenPosition;
		// The new intro caches the new book screen, whose setup runs before it is hidden.
		newIntroScreen.GetComponent<IntroScreen>().GetBookSelectionScreen();
		newBookSelectionScreen.GetComponent<BookSelectionScreen>().SetParameters();
		newBookSelectionScreen.SetActive(false);
	}
    
	private void BackToBookSelectionScreen()
	{
		chapterSelectionScreen.BackToBookSelectionScreen();
	}
    
	private void BackToChapterSelectionScreen()
	{
		// Removes the pause callback and sets input on directly, without touching lockers.
		Singleton<RenrenorBackButton>.Instance.RemoveCallback(Singleton<Screens>.Instance.OpenPause);
		chapterSelectionScreen.MoveFromGamplayPage();
		inputEnabled = true;
	}
	
	public void ActiveGameOverScreen()
	{
		gameOverScreen.SetActive(true);
	}
	
	public void AddContinueButtonToTheList(GameObject button)
	{
		continueButtonList.Add(button);
	}

    public void OpenOptions()
    {
        popUpOptions.SetActive(true);
        SoundManager.PlayOptionScreenOpen();
    }

	public void EnablePause ( bool enabled)
	{
		canPause = enabled;
	}

	public void EnableInput(bool enabled, string sLocker = "")
	{
		// The enabled argument only adds or removes the named locker; the result depends on
		// whether any locker remains. EnableInput(false, "A") locks, EnableInput(true) without a
		// name keeps it locked, and EnableInput(true, "A") unlocks. A repeated name is stored
		// once.
		if (!string.IsNullOrEmpty(sLocker))
		{
			if (enabled)
			{
				m_lLockers.Remove(sLocker);
			}
			else if (!m_lLockers.Contains(sLocker))
			{
				m_lLockers.Add(sLocker);
			}
		}

		bool bEnable = m_lLockers.Count <= 0;


		// Pause and power-ups follow the lock only during gameplay.
		if (actualScreen == ScreensEnum.GAMEPLAY)
		{
			EnablePause(bEnable);
			if (PowerupsManager.Instance != null) {
				PowerupsManager.Instance.EnableInputAll(bEnable);
			}
		}

		Singleton<RenrenorBackButton>.Instance.enabled = bEnable;
		inputEnabled = bEnable;
	}

    public void OpenPause()
    {
		// Ignored in network mode, while pause is disabled, or during a tutorial.
		if (PooksUtility.IsNetworkMode ()) {
			return;
		}

        if (!canPause || Tutorial.IsRunning())
        {
            return;
        }
        popUpPause.SetActive(true);
        SoundManager.PlayOptionScreenOpen();

		// GameScreen is found lazily by name and cached.
		if (gameScreen == null) {
			gameScreen = GameObject.Find(ScreensIds.GAME_SCREEN);
		}
		gameScreen.GetComponent<GameScreen> ().PauseGame ();
    }
    
    public void OnClosePause()
	{
		// Checks for a missing object or component before unpausing.
		if (gameScreen == null) {
			gameScreen = GameObject.Find(ScreensIds.GAME_SCREEN);
		}
		if (gameScreen != null) {
			GameScreen screenComponent = gameScreen.GetComponent<GameScreen> ();
			if (screenComponent != null) {
				screenComponent.UnpauseGame ();
			}
		}
    }

	public void OpenShop()
	{
		if (inputEnabled)
		{
			Singleton<Menu>.Instance.gameObject.SetActive (true);
			popupShopMenu.SetActive(true);
			SoundManager.PlayOptionScreenOpen();
		}
	}

	public void OpenShopLackingCrystals(string lackingCrystals)
	{
		if (inputEnabled)
		{
			ShopMenu menu = popupShopMenu.GetComponent<ShopMenu>();
			// Parsed with the current culture and NumberStyles.Number, so group separators are
			// accepted; a non-number throws before the shop opens.
			menu.LackingReward = int.Parse (lackingCrystals, NumberStyles.Number);
			OpenShop();
		}
	}

	public void OpenGetMoreLives()
	{
		if (inputEnabled)
		{
			popupShopLivesMenu.SetActive(true);
			SoundManager.PlayOptionScreenOpen();
		}
	}

	public void OpenGetMoreLives(bool overrideEnable)
	{
		// overrideEnable opens it even while input is locked; unlike the other overload, this one
		// also shows the Menu object.
		if (inputEnabled || overrideEnable)
		{
			Singleton<Menu>.Instance.gameObject.SetActive (true);
			popupShopLivesMenu.SetActive(true);
			SoundManager.PlayOptionScreenOpen();
		}
	}
}
