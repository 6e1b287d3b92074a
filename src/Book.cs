/*
 * Represents one selectable book in the vertical book-selection menu. Init stores the book's data,
 * and the padlock and price texts reflect the player's stars. A touch either opens the book or
 * tries to unlock it. Open, close, page-turn and move-to-stage sequences play clips on the book
 * model's Animation, forward or reversed. Animation events then switch the model between the
 * "Book" and "Menu" layers and run one-shot callbacks stored by the Play methods. Ranking and
 * button containers are scaled in and out with iTween, and custom views parsed from JSON are
 * initialised and torn down by game events.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Solmevio.Trigger;
using SimpleJSON;
using Pooks;

#pragma warning disable 618

/// <summary>
/// The debugger shows the DebuggerDisplay property, for example "Id = 3, Name = Forest", instead of
/// the type name.
/// </summary>
[System.Diagnostics.DebuggerDisplay("{DebuggerDisplay}")]
public class Book : MonoBehaviour
{

	public VerticalMenu VerticalMenu
	{
		get
		{
			// Lazy lookup among the children of BookSelectionScreen, which must already be
			// assigned. If no VerticalMenu is found, the cache stays null and the search runs
			// again on the next access.
			if(verticalMenu == null)
			{
				verticalMenu = BookSelectionScreen.GetComponentInChildren<VerticalMenu>();
			}
			return verticalMenu;
		}
	}
	
	#region Class attributes

#region SerializeField

	/// <summary>
	/// Per-axis target scale for each connect-to-view-ranking element when it pops in, giving a
	/// localScale of (1.5, 1.5, 1.5).
	/// </summary>
	const float CONNECT_TO_VIEW_RANKING_SCALE = 1.5f;
	/// <summary>
	/// Target scale of buttonsContainer when it pops in, 30 on each axis; every exit tween takes it
	/// back to zero.
	/// </summary>
	const float ORIGINAL_BUTTONS_CONTAINER_SCALE = 30f;

	[SerializeField]
	private tk2dTextMesh textBookValue = null;

	[SerializeField]
	private string screenToShow = string.Empty;
	[SerializeField]
	private GameObject purchaseBookButton = null;

	[SerializeField]
	private GameObject bookModel = null;
	
	[SerializeField]
	private SmallRanking rankingDisplay = null;
	
	[SerializeField]
	private Padlock padlock = null;

	[SerializeField]
	private GameObject buttonsContainer = null;
	
	[SerializeField]
	private BookGameBackgroundPreviewSelector bgPreviewSelector = null;
	
	[SerializeField]
	private tk2dTextMesh unlockPrice = null;

	/// <summary>
	/// Passed as the iTween "speed" for the ranking and connect elements. Exits of rankingDisplay
	/// use twice this value.
	/// </summary>
	[SerializeField]
	float rankingAnimationSpeed = 1500f;

	/// <summary>
	/// Passed as the iTween "speed" for buttonsContainer. Every exit uses twice this value, so
	/// hiding is faster than showing.
	/// </summary>
	[SerializeField]
	float buttonsContainerAnimationSpeed = 1500f;

	/// <summary>
	/// Seconds every pop-in tween waits before growing.
	/// </summary>
	[SerializeField]
	float rankingEnteringAnimationDelay = .15f;

	[SerializeField]
	private GameObject connectToViewRankingButtonsContainer = null;
	/// <summary>
	/// Each element is forced to zero scale on enable and grows or shrinks together with the
	/// ranking.
	/// </summary>
	[SerializeField]
	private List<GameObject> connectToViewRankingButtonsContent = null;

	/// <summary>
	/// Highlighted is true only while this object is active in the hierarchy, and the
	/// WhileHighlighted loop runs until it is not.
	/// </summary>
	[SerializeField]
	private GameObject highlightObject = null;

#endregion SerializeField

#region Pirvate
	/// <summary>
	/// Cache filled by the VerticalMenu property.
	/// </summary>
	private VerticalMenu verticalMenu = null;
	/// <summary>
	/// Prioridad con la que se descargan los libros.
	/// </summary>
	protected int m_iPriority = 0;
	
	/// <summary>
	/// List of gameobjects of the chapters that this book has
	/// </summary>
	private List<GameObject> chaptersOnThisBook;

	/// <summary>
	/// Reference to the entire screens
	/// </summary>
	private Screens screens;

	/// <summary>
	/// Reference to the avatar in the chest version
	/// </summary>
	private GameObject avatar;
	
	/// <summary>
	/// Reference to the screens holder
	/// </summary>
	private GameObject screensGO;	
	
	/// <summary>
	/// Book info
	/// </summary>
	private string bookName;
	private int bookIndex;
	/// <summary>
	/// Shown as text in unlockPrice and textBookValue.
	/// </summary>
	private int buyPrice;
	/// <summary>
	/// Star threshold compared with the player's total star count; it is also registered with
	/// PlayerStatus as this book's price.
	/// </summary>
	private int starsToUnlock;
	private int bookId;
	private int initialChapter;
	private int finalChapter;
	private int bookModelIndex;
	private int bookBackground;
	private bool globalRankingShowing;
	private List<RankingPlayer> rankingObjects;
	/// <summary>
	/// Set by PlayAnimation. AnimationEvent acts only while it is true and AnimationReversedEvent
	/// only while it is false, so events fired by a clip running in the other direction are
	/// ignored.
	/// </summary>
	private bool playingForwardAnimation;
	/// <summary>
	/// One-shot callbacks, each filled by a Play method and invoked then cleared by the matching
	/// animation event. They are null until a Play method has stored one.
	/// </summary>
	private Action nextPageAnimationCallback;
	private Action reverseNextPageAnimationCallback;
	private Action moveToGameplayAnimationCallback;
	private Action moveFromGameplayAnimationCallback;
    /// <summary>
    /// Returned by IsEvent.
    /// </summary>
    private bool m_bIsEvent;
    private BookCustomView[] m_vCustomView;
	/// <summary>
	/// Guards UpdatePurchaseOpenBookButtons, so the call from OnEnable before Init does nothing.
	/// </summary>
	private bool bInitialized = false;
#endregion Private

#endregion Class attributes

#region Properties
	public List<GameObject> ChaptersOnThisBooks
	{
	get	{ return chaptersOnThisBook;}
	set	{ chaptersOnThisBook = value;}
	}
	
	public int BookIndex
	{
		get	{ return bookIndex;}
		set	{ bookIndex = value;}
	}
	
	public int BookId
	{
		get	{ return bookId;}
	}

	public BookSelectionScreen BookSelectionScreen { get; set; }

	public List<RankingPlayer> RankingObjects
	{
		get	{ return rankingObjects;}
	}
	
	public int BookBackground
	{
		get	{ return bookBackground;}
	}
	
	public int BookModelIndex
	{
		get	{ return bookModelIndex;}
	}

	public bool Highlighted
	{
		get	{ return highlightObject != null && highlightObject.activeInHierarchy;}
	}

	public string BookName
	{
		get	{ return bookName;}
	}
#endregion Properties

	void OnEnable()
	{
		// Zero scale hides the ranking and connect elements until a pop-in tween grows them.
		rankingDisplay.transform.localScale = Vector3.zero;
		foreach(GameObject go in connectToViewRankingButtonsContent)
		{
			go.transform.localScale = Vector3.zero;
		}

		// Registers buttonsContainer with Screens on every enable.
		Singleton<Screens>.Instance.AddContinueButtonToTheList(buttonsContainer.gameObject);

		UpdatePurchaseOpenBookButtons(true);
	}

	/// <summary>
	/// Polls once per frame while the highlight is active. It shows the ranking when
	/// RenrenorDirect.Facebook exists and IsLogged returns true, otherwise the
	/// connect-to-view-ranking container. When the highlight turns inactive, both are hidden.
	/// </summary>
	IEnumerator WhileHighlighted()
	{
		while(Highlighted)
		{
			if((RenrenorDirect.Facebook != null) && RenrenorDirect.Facebook.IsLogged())
			{
				rankingDisplay.gameObject.SetActive(true);
				connectToViewRankingButtonsContainer.SetActive(false);
			}
			else
			{
				rankingDisplay.gameObject.SetActive(false);
				connectToViewRankingButtonsContainer.SetActive(true);
			}
			yield return null;
		}

		rankingDisplay.gameObject.SetActive(false);
		connectToViewRankingButtonsContainer.SetActive(false);
	}
	
	/// <summary>
	/// Init
	/// </summary>
	public void Init(string bookName, int bookIndex,int buyPrice,int starsToUnlock,int bookId, int bookModelIndex, int bookBackground, bool bIsEvent, JSONArray vCustomView)
	{		
		// Guardamos los datos
		this.bookName = bookName;
		this.bookIndex = bookIndex;
		this.buyPrice = buyPrice;
		this.starsToUnlock = starsToUnlock;
		this.bookId = bookId;
		this.bookModelIndex = bookModelIndex;
		this.bookBackground = bookBackground;
        m_bIsEvent = bIsEvent;
        // Also resets this book's event subscriptions for custom views.
        SetCustomView(vCustomView);
		
		if(unlockPrice != null)
		{
			unlockPrice.text = buyPrice.ToString();
		}
		
		PlayerStatus.Instance.SetBookPrice(bookId, starsToUnlock);
		// Book id 1 is unlocked, saved and announced the first time it is initialised. The
		// UpdatePurchaseOpenBookButtons call below therefore already finds it unlocked and hides
		// its padlock.
		if (bookId == 1 && !PlayerStatus.Instance.IsBookUnblocked(bookId))
		{
			PlayerStatus.Instance.SaveUnblockedBook(this.bookId);
			PlayerStatus.Instance.Save();
			RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnBookUnlocked.ToString(), this.bookId);
		}
		
		globalRankingShowing = true;
		// Must be set before UpdatePurchaseOpenBookButtons, which returns early while this is
		// false.
		bInitialized = true;
		
		UpdatePurchaseOpenBookButtons();
		UpdateValue();

		if(purchaseBookButton != null)
		{
			purchaseBookButton.gameObject.SetActive(false);
		}

	}

	public void SetupRanking(string data)
	{
		// Both SetupRanking overloads build the same config on the "Menu" layer, with a z offset
		// of -1 and 0.8 scales. They differ only in passing raw data or an already-loaded player
		// list to SmallRanking.
		RankingConfig rankingConfig = new RankingConfig(LayerMask.NameToLayer("Menu"),
		                                                new Vector3(0f, 0f, -1f),
		                                                new Vector3(0.8f, 0.8f, 0.8f),
		                                                new Vector3(0.8f, 0.8f, 0.8f),
		                                                true);
		rankingDisplay.SetupRanking(data, rankingConfig);		
	}

	public void SetupRanking(List<PlayerData> lList)
	{
		RankingConfig rankingConfig = new RankingConfig(LayerMask.NameToLayer("Menu"),
		                                                new Vector3(0f, 0f, -1f),
		                                                new Vector3(0.8f, 0.8f, 0.8f),
		                                                new Vector3(0.8f, 0.8f, 0.8f),
		                                                true);
		rankingDisplay.LoadRankingList(lList, rankingConfig);		
	}
	
	public void CancelOnTouchBook()
	{
		// Cancels every pending Invoke on this behaviour, including a pending OnTouchBookDelayed.
		CancelInvoke();
	}
	
	public void OnTouchBook()
	{
		// Reacts only when VerticalMenu reports this book as focused. The 0.05 s delay leaves a
		// window in which CancelOnTouchBook can abort the touch.
		if(VerticalMenu.IsBookFocused(this))
		{
			Invoke("OnTouchBookDelayed", 0.05f);
		}
	}

	protected bool IsSelectedByVerticalMenu()
	{
		// This book is selected when its BookId equals the id VerticalMenu reports as the current
		// world.
		return BookId == VerticalMenu.GetActualWorldId();
	}
	
	private void OnTouchBookDelayed()
	{
		// Selection is checked again after the delay, because it may have changed in the meantime.
		if(IsSelectedByVerticalMenu())
		{
			bool bookUnblocked = PlayerStatus.Instance.IsBookUnblocked(bookId);
			if(bookUnblocked)
			{
				OpenBook();
				HideHighlightAnimation();
			}
			else
			{
				PurchaseBook();
			}
		}
	}
	
	public void OpenBook()
	{
		// Ignored unless this is the selected book. Input is removed from Screens, Menu, the
		// model's collider and VerticalMenu, and dragging stops. The transition clip then plays
		// forward, and later AnimationEvent calls (ChangeToOrtho, AnimationEnded) carry the flow
		// on to ShowOpenBook.
		if(IsSelectedByVerticalMenu())
		{
			Singleton<Menu>.Instance.HideOtherLabels(false);
			
			Singleton<Screens>.Instance.EnableInput(false,string.Empty);
			DisableInput();
			
			SoundManager.PlayBookOpen(1.6f);
            PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnBookOpened, bookId);
			VerticalMenu.DisableInput();
			VerticalMenu.CanDrag = false;
			PlayAnimation(bookModel, "anim_chapter_select_book_transition");
			OnRankingButtonExitUp();
		}
	}
	
	public void OpenBookSkipAnimation()
	{
		// Same state changes as OpenBook, but gated on the book being unlocked instead of
		// selected. The model is moved straight to the "Menu" layer and ShowOpenBook runs at once;
		// a locked book goes to PurchaseBook.
		if(PlayerStatus.Instance.IsBookUnblocked(bookId))
		{
			Singleton<Screens>.Instance.EnableInput(false,string.Empty);
			DisableInput();
			
            PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnBookOpened, bookId);
			VerticalMenu.DisableInput();
			VerticalMenu.CanDrag = false;
			OnRankingButtonExitUp();
			
			ChangeLayer(bookModel, "Menu");
			
			ShowOpenBook();
		}
		else
		{
			PurchaseBook();
		}
	}
	
	public void DestroyMyRankingAndButton()
	{
		if(rankingDisplay != null)
		{
			// rankingDisplay is null-checked here, while buttonsContainer is used directly.
			rankingDisplay.gameObject.SetActive(false);
		}
		
		buttonsContainer.gameObject.SetActive(false);
	}

	public void ShowOpenBook()
	{
		// Records this book as current, switches Screens to CHAPTER, and activates the chapter
		// selection screen and its first child before Init, so Init runs on an active screen. The
		// book-selection fog then gives way to the chapter fog.
		PlayerStatus.Instance.SetCurrentBook(bookId);
		Singleton<Screens>.Instance.UpdateActualScreen(Screens.ScreensEnum.CHAPTER);
		Singleton<Screens>.Instance.ChapterSelectionScreen.gameObject.SetActive(true);
		Singleton<Screens>.Instance.ChapterSelectionScreen.gameObject.transform.GetChild(0).gameObject.SetActive(true);
		Singleton<Screens>.Instance.ChapterSelectionScreen.Init(bookName, this, false);

		BookSelectionScreen.DisableBooks();
		BookSelectionScreen.EnableBookSelectionScreenFog(false);
		BookSelectionScreen.EnableChapterSelectionScreenFog(true);
	}

	public void CloseBook()
	{
		Singleton<Screens>.Instance.EnableInput(false,string.Empty);
		SoundManager.PlayBookClose(0.5f);
		BookSelectionScreen.EnableUpperMenuElements();
		// The next-page clip runs reversed at speed 2 and stores PlayAnimationBookClosing as its
		// reverse callback. When ReverseNextPageAnimationEnded arrives, the opening clip plays
		// reversed, and the following reversed events handled in AnimationReversedEvent lead to
		// OnBookClosed.
		PlayNextPageAnimation(PlayAnimationBookClosing, true);

		BookSelectionScreen.EnableChapterSelectionScreenFog(false);
		BookSelectionScreen.EnableBookSelectionScreenFog(true);
	}

	private void PlayAnimationBookClosing()
	{
		PlayAnimation(bookModel, "anim_chapter_select_book_opening", true, 2f);
	}

	public void OnBookClosed()
	{
		// Final step of closing: input returns to VerticalMenu and Screens, and VerticalMenu
		// re-checks unlock state.
		VerticalMenu.EnableInput();
		Singleton<Screens>.Instance.EnableInput(true,string.Empty);
		VerticalMenu.CheckUnlock();
	}

	public bool IsAffordable()
	{
		int starsAmount = PlayerStatus.Instance.GetNumberOfStars();
		// The threshold is inclusive: 30 stars with starsToUnlock of 30 is affordable, 29 is not.
		return (starsAmount >= starsToUnlock);
	}
	
	public void PurchaseBook()
	{
		// Input stays disabled until EnableInput runs, either from the popup callback below or
		// through the unlock flow.
		DisableInput();
		int bookToUnlock = PlayerStatus.Instance.GetBookToUnlock();
		// Only the book PlayerStatus names as next to unlock (a non-zero id) can actually be
		// unlocked here. Other books only show a message, and they answer YOU_SHALL_NOT_PASS even
		// when the player has enough stars.
		if((bookToUnlock != 0) && (bookId == bookToUnlock))
		{
			if(IsAffordable())
			{
				SoundManager.PlayBookUnlocked();
				UnlockBook();
			}
			else
			{
				int starsAmount = PlayerStatus.Instance.GetNumberOfStars();
				
				// The placeholders are filled in from the numbers. With starsToUnlock 40 and 25
				// stars, "<starsToUnlock>" becomes "40" and "<starsAmount>" becomes "25". Each
				// popup receives this gameObject and "EnableInput" as its callback target and
				// method.
				Singleton<PopUpManager>.Instance.ShowMessagePopup(StringTable.GetText("ALERT"),
				                                                  StringTable.GetText("BOOK_PURCHASE_NOT_ENOUGH_STARS").Replace("<starsToUnlock>", starsToUnlock + string.Empty).Replace("<starsAmount>",starsAmount + string.Empty),
				                                                  StringTable.GetText("confirm"),
				                                                  gameObject,
				                                                  "EnableInput");
			}
		}
		else
		{
			if(IsAffordable())
			{
				Singleton<PopUpManager>.Instance.ShowMessagePopup(StringTable.GetText("ALERT"),
				                                                  StringTable.GetText("YOU_SHALL_NOT_PASS"),
				                                                  StringTable.GetText("confirm"),
				                                                  gameObject,
				                                                  "EnableInput");
			}
			else
			{
				int starsAmount = PlayerStatus.Instance.GetNumberOfStars();

				Singleton<PopUpManager>.Instance.ShowMessagePopup(StringTable.GetText("ALERT"),
				                                                  StringTable.GetText("BOOK_PURCHASE_NOT_ENOUGH_STARS").Replace("<starsToUnlock>", starsToUnlock + string.Empty).Replace("<starsAmount>",starsAmount + string.Empty),
				                                                  StringTable.GetText("confirm"),
				                                                  gameObject,
				                                                  "EnableInput");
			}
		}
	}

	public void UnlockBook()
	{
		// The unlock and the current-book choice are saved before the event fires, so listeners
		// see the new state.
		VerticalMenu.CanDrag = false;
		PlayerStatus.Instance.SaveUnblockedBook(bookId);
		PlayerStatus.Instance.SetCurrentBook(bookId);
		PlayerStatus.Instance.Save();
		
		PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnBookUnlocked, bookId);
		SoundManager.PlayBookOpen(3.6f);
		VerticalMenu.DisableInput();
		// The ranking and buttons shrink, and OpenPadlock is sent to this object when the
		// buttonsContainer tween completes. The padlock therefore opens only after the buttons
		// have gone.
		OnRankingButtonExitUp(this.gameObject, "OpenPadlock");
		HideHighlightAnimation();
	}
	
	private void InitCurrencyPurchase()
	{
		// Input is restored before the shop opens.
		EnableInput();
		Singleton<Screens>.Instance.OpenShop();
	}

	private void OpenPadlock()
	{
		if(padlock != null)
		{
			padlock.gameObject.SetActive(true);
			// PlayTransitionUnlockAnimation runs when the padlock finishes opening.
			padlock.OpenPadlock(PlayTransitionUnlockAnimation);
		}

	}

	private void PlayTransitionUnlockAnimation()
	{
		Singleton<Menu>.Instance.HideOtherLabels(false);
		PlayAnimation(bookModel, "anim_chapter_select_book_transition_unlock");
		// The book is unlocked by now, so this hides the padlock and purchase button without
		// playing star feedback.
		UpdatePurchaseOpenBookButtons(false);
	}
	
	public void UpdatePurchaseOpenBookButtons(bool playStarsFeedback = true)
	{
		if(!bInitialized) return;

		// Unlocked books hide both the purchase button and the padlock. Locked books show the
		// padlock with the required stars. For example, with starsToUnlock 50, a player with 60
		// stars gets EnoughStars and one with 20 gets NotEnoughStars, each only when
		// playStarsFeedback is true.
		if(PlayerStatus.Instance.IsBookUnblocked(bookId))
		{
			if(purchaseBookButton != null)
			{
				purchaseBookButton.gameObject.SetActive(false);
			}
			
			if(padlock != null)
			{
				padlock.gameObject.SetActive(false);
			}
		}
		else
		{
			int starsAmount = PlayerStatus.Instance.GetNumberOfStars();
			if(padlock != null)
			{
				padlock.gameObject.SetActive(true);
				padlock.SetStars(starsToUnlock);
			}
			if(starsAmount >= starsToUnlock)
			{
				if(playStarsFeedback && padlock != null)
				{
					padlock.EnoughStars();
				}
			}
			else
			{
				if(purchaseBookButton != null)
				{
					purchaseBookButton.gameObject.SetActive(false);
				}
				
				if(playStarsFeedback && padlock != null)
				{
					padlock.NotEnoughStars();
				}
			}
		}
	}

	private void OnRankingButtonEnterUp(bool animateRanking = false)
	{
		// Running tweens are stopped first, so a new tween does not fight one still scaling the
		// same object.
		StopPopTweenAnimations();
		DisableInput();
		rankingDisplay.transform.localScale = Vector3.zero;
		buttonsContainer.transform.localScale = Vector3.zero;

		foreach(GameObject go in connectToViewRankingButtonsContent)
		{
			go.transform.localScale = Vector3.zero;
		}
		// Without animateRanking, everything stays at zero scale and this call leaves input
		// disabled. With it, buttonsContainer grows to 30 after the delay and calls EnableInput on
		// completion. The ranking and connect elements also grow, but only for unlocked books.
		if(animateRanking)
		{
			iTween.ScaleTo(buttonsContainer.gameObject,iTween.Hash("scale",
		                                                           Vector3.one * ORIGINAL_BUTTONS_CONTAINER_SCALE,
		                                                           "speed",
			                                                       buttonsContainerAnimationSpeed,
		                                                           "easetype",
		                                                           iTween.EaseType.easeOutBack,
			                                                       "delay", rankingEnteringAnimationDelay,
		                                                           "oncomplete","EnableInput",
		                                                           "oncompletetarget",
		                                                           gameObject));

			if(PlayerStatus.Instance.IsBookUnblocked(bookId))
			{
				iTween.ScaleTo(rankingDisplay.gameObject,iTween.Hash("scale",
				                                                           Vector3.one,
				                                                           "speed",
				                                                           rankingAnimationSpeed,
				                                                           "easetype",
				                                                           iTween.EaseType.easeOutBack,
				                                                           "delay", rankingEnteringAnimationDelay));

				foreach(GameObject go in connectToViewRankingButtonsContent)
				{
					iTween.ScaleTo(go,iTween.Hash("scale",
					                              Vector3.one * CONNECT_TO_VIEW_RANKING_SCALE,
					                              "speed",
					                              rankingAnimationSpeed,
					                              "easetype",
					                              iTween.EaseType.easeOutBack,
					                              "delay", rankingEnteringAnimationDelay));
				}
			}
		}
	}

	private void OnRankingButtonExitUp(GameObject callbackTarget = null, string callback = "")
	{
		StopPopTweenAnimations();

		// The ranking and buttonsContainer shrink at double speed with easeInBack, while the
		// connect elements shrink at normal speed.
		iTween.ScaleTo(rankingDisplay.gameObject,iTween.Hash("scale",
		                                                     Vector3.zero,
		                                                     "speed",
		                                                     rankingAnimationSpeed * 2,
		                                                     "easetype",
		                                                     iTween.EaseType.easeInBack));

		foreach(GameObject go in connectToViewRankingButtonsContent)
		{
			iTween.ScaleTo(go,iTween.Hash("scale",
			                              Vector3.zero,
			                              "speed",
			                              rankingAnimationSpeed,
			                              "easetype",
			                              iTween.EaseType.easeOutBack));
		}

		// With a callbackTarget, iTween sends the method named by callback to that object when the
		// buttonsContainer tween completes. UnlockBook uses this to chain OpenPadlock.
		if(callbackTarget == null)
		{
			iTween.ScaleTo(buttonsContainer.gameObject,iTween.Hash("scale",
		                                                           Vector3.zero,
		                                                           "speed",
			                                                       buttonsContainerAnimationSpeed * 2,
		                                                           "easetype",
		                                                           iTween.EaseType.easeInBack));
		}
		else
		{
			iTween.ScaleTo(buttonsContainer.gameObject,iTween.Hash("scale",
		                                                           Vector3.zero,
		                                                           "speed",
			                                                       buttonsContainerAnimationSpeed * 2,
		                                                           "easetype",
		                                                           iTween.EaseType.easeInBack,
			                                                       "oncompletetarget",
			                                                       callbackTarget,
			                                                       "oncomplete",
			                                                       callback));
		}
	}

	private void OnRankingButtonEnterDown(bool animateRanking = false)
	{
		StopPopTweenAnimations();
		DisableInput();
		rankingDisplay.transform.localScale = Vector3.zero;
		buttonsContainer.transform.localScale = Vector3.zero;

		// Unlike the Up variant, the connect elements are reset only when animating, and the
		// unlocked check sits outside the animateRanking test. The resulting tweens are the same.
		if(animateRanking)
		{
			foreach(GameObject go in connectToViewRankingButtonsContent)
			{
				go.transform.localScale = Vector3.zero;
			}

			iTween.ScaleTo(buttonsContainer.gameObject,iTween.Hash("scale",
		                                                           Vector3.one * ORIGINAL_BUTTONS_CONTAINER_SCALE,
		                                                           "speed",
			                                                       buttonsContainerAnimationSpeed,
		                                                           "easetype",
		                                                           iTween.EaseType.easeOutBack,
			                                                       "delay", rankingEnteringAnimationDelay,
		                                                           "oncomplete","EnableInput",
		                                                           "oncompletetarget",
		                                                           gameObject));
		}

		if(PlayerStatus.Instance.IsBookUnblocked(bookId))
		{
			if(animateRanking)
			{
				iTween.ScaleTo(rankingDisplay.gameObject,iTween.Hash("scale",
				                                                           Vector3.one,
				                                                           "speed",
				                                                           rankingAnimationSpeed,
				                                                           "easetype",
				                                                           iTween.EaseType.easeOutBack,
				                                                           "delay", rankingEnteringAnimationDelay));
				foreach(GameObject go in connectToViewRankingButtonsContent)
				{
					iTween.ScaleTo(go,iTween.Hash("scale",
					                              Vector3.one * CONNECT_TO_VIEW_RANKING_SCALE,
					                              "speed",
					                              rankingAnimationSpeed,
					                              "easetype",
					                              iTween.EaseType.easeOutBack,
					                              "delay", rankingEnteringAnimationDelay));
				}
			}
		}
	}

	public void OnRankingButtonExitDown()
	{
		// Same shrink as OnRankingButtonExitUp, without the option of a completion callback.
		StopPopTweenAnimations();

		iTween.ScaleTo(rankingDisplay.gameObject,iTween.Hash("scale",
		                                                     Vector3.zero,
		                                                     "speed",
		                                                     rankingAnimationSpeed * 2,
		                                                     "easetype",
		                                                     iTween.EaseType.easeInBack));

		iTween.ScaleTo(buttonsContainer.gameObject,iTween.Hash("scale",
	                                                           Vector3.zero,
	                                                           "speed",
		                                                       buttonsContainerAnimationSpeed * 2,
	                                                           "easetype",
	                                                           iTween.EaseType.easeInBack));

		foreach(GameObject go in connectToViewRankingButtonsContent)
		{
			iTween.ScaleTo(go,iTween.Hash("scale",
			                              Vector3.zero,
			                              "speed",
			                              rankingAnimationSpeed,
			                              "easetype",
			                              iTween.EaseType.easeOutBack));
		}
	}

	public void PlayEnterScreenUpAnimation(bool animateRanking = true)
	{
		// Going up plays the intro clip forward on entry and the end clip forward on exit. The
		// Down methods play those clips reversed at speed 2, so the down transitions are the up
		// ones run backwards.
		PlayAnimation(bookModel, "anim_chapter_select_book_intro");
		OnRankingButtonEnterUp();
	}
	
	
	public void PlayExitScreenUpAnimation()
	{
		PlayAnimation(bookModel, "anim_chapter_select_book_end");
		OnRankingButtonExitUp();
	}
	
	public void PlayEnterScreenDownAnimation()
	{
		PlayAnimation(bookModel, "anim_chapter_select_book_end", true, 2f);
		OnRankingButtonEnterDown();
	}

	
	public void PlayExitScreenDownAnimation()
	{
		PlayAnimation(bookModel, "anim_chapter_select_book_intro", true, 2f);
		OnRankingButtonExitDown();
	}

	/// <summary>
	/// Function called from flash animation for changing the projection mode.
	/// </summary>
	public void AnimationEvent(string eventName)
	{
		// Called from animation events with an event name and ignored while a reversed clip plays.
		// Names not listed below are ignored.
		if(!playingForwardAnimation)
		{
			return;
		}
		
		if(eventName == "ChangeToOrtho")
		{
			StartCoroutine(ChangeToOrthoCoroutine());
		}
		else if(eventName == "ChangeToPersp")
		{
			gameObject.layer = LayerMask.NameToLayer("Book");
			ChangeLayer(bookModel.gameObject, "Book");
		}
		else if(eventName == "AnimationEnded")
		{
			ShowOpenBook();
		}
		else if(eventName == "NextPageAnimationEnded")
		{
			// The callback runs before the field is cleared. If a next-page callback stores a new
			// one, the next line erases it; the same holds for MoveToGameEnded.
			nextPageAnimationCallback();
			nextPageAnimationCallback = null;
		}
		else if(eventName == "MoveToGameEnded")
		{
			moveToGameplayAnimationCallback();
			moveToGameplayAnimationCallback = null;
		}
	}

	private IEnumerator ChangeToOrthoCoroutine()
	{
		// Wait a couple frames to make sure the transition is going well (cutting some jump)
		yield return new WaitForSeconds(0.15f);
		
		gameObject.layer = LayerMask.NameToLayer("Menu");
		ChangeLayer(bookModel.gameObject, "Menu");
		PlayAnimation(bookModel, "anim_chapter_select_book_opening");
	}
	
	public void AnimationReversedEvent(string eventName)
	{
		// Mirror of AnimationEvent for clips played with negative speed; it is ignored during
		// forward playback.
		if(playingForwardAnimation)
		{
			return;
		}

		if(eventName == "BookTransitionReversedEnded")
		{
			StartCoroutine(OnBookClosedCoroutine());
		}
		else if(eventName == "CloseAnimationEnded")
		{
			StartCoroutine(BookReverseAnimationEnded());
		}
		else if(eventName == "MoveToGameReversedEnded")
		{
			moveFromGameplayAnimationCallback();
			moveFromGameplayAnimationCallback = null;
		}
		else if(eventName == "ReverseNextPageAnimationEnded")
		{
			reverseNextPageAnimationCallback();
			reverseNextPageAnimationCallback = null;
		}
	}
	
	private IEnumerator OnBookClosedCoroutine()
	{
		// Short wait before the final OnBookClosed, matching the other layer-switch delays.
		yield return new WaitForSeconds(0.15f);
		OnBookClosed();
	}

	private IEnumerator BookReverseAnimationEnded()
	{
		// Wait a couple frames to make sure the transition is going well (cutting some jump)
		yield return new WaitForSeconds(0.15f);

		// Back to the "Book" layer, then the transition clip runs reversed at speed 2. Its events
		// therefore go to AnimationReversedEvent, where BookTransitionReversedEnded finishes the
		// close.
		gameObject.layer = LayerMask.NameToLayer("Book");
		ChangeLayer(bookModel.gameObject, "Book");
		PlayAnimation(bookModel, "anim_chapter_select_book_transition", true, 2f);
	}

	private void ChangeLayer(GameObject go, string layer)
	{
		go.layer = LayerMask.NameToLayer(layer);
		// GetComponentsInChildren without includeInactive returns the root and its active
		// descendants only, so inactive children keep their old layer.
		Transform[] childs = go.transform.GetComponentsInChildren<Transform>();
		foreach(Transform t in childs)
		{
			t.gameObject.layer = LayerMask.NameToLayer(layer);
		}
	}

	public void PlayNextPageAnimation(Action callback, bool bReverse = false)
	{
		// The callback goes to the forward or the reverse slot, matching the direction, and fires
		// on NextPageAnimationEnded or ReverseNextPageAnimationEnded respectively.
		PlayAnimation(bookModel, "anim_chapter_select_book_next_page", bReverse, 2f);
		if(!bReverse)
		{
			nextPageAnimationCallback = callback;
		}
		else
		{
			reverseNextPageAnimationCallback = callback;
		}
	}

	public void PlayMoveToGameplayScreen(Action callback)
	{
		// The stage background for this book is activated before the zoom-to-stage clip starts.
		bgPreviewSelector.ActivateBackground(BookBackground);
		PlayAnimation(bookModel, "anim_chapter_select_book_to_stage");
		moveToGameplayAnimationCallback = callback;
	}

	public void PlayMoveFromGameplayScreen(Action callback)
	{
		// Same clip reversed at speed 1; the callback fires on MoveToGameReversedEnded.
		PlayAnimation(bookModel, "anim_chapter_select_book_to_stage", true);
		moveFromGameplayAnimationCallback = callback;
	}

	private void PlayAnimation(GameObject obj, string animation, bool reversed = false, float speed = 1f)
	{
		// Sets which event handler is live before the clip starts.
		playingForwardAnimation = !reversed;
		
		// Reversed playback starts at the end with negative speed. For example, speed 2 becomes
		// -2, so the clip runs from normalizedTime 1 back to 0 at double rate. The model must have
		// an Animation component holding the named clip.
		if(reversed)
		{
			obj.GetComponent<Animation>()[animation].normalizedTime = 1.0f;
			obj.GetComponent<Animation>()[animation].speed = -speed;
		}
		else
		{
			obj.GetComponent<Animation>()[animation].normalizedTime = 0.0f;
			obj.GetComponent<Animation>()[animation].speed = speed;
		}
		
		obj.GetComponent<Animation>().Play(animation);
	}

	/// <summary>
	/// Enables the loading.
	/// </summary>
	/// <param name="bEnable">If set to <c>true</c> b enable.</param>
	public void EnableLoading(bool bEnable)
	{
		if(bgPreviewSelector != null)
		{
			bgPreviewSelector.EnableLoading(false);
		}
	}

	void OnShopClosed(RenrenorTriggerEvent obj)
	{
		EnableInput();
	}

	public void EnableInput()
	{
		// EnableInput and DisableInput toggle both global Menu input and the model's collider, so
		// touches on the book itself also stop.
		Singleton<Menu>.Instance.EnableInput();
		bookModel.GetComponent<Collider>().enabled = true;
	}
	
	public void DisableInput()
	{
		Singleton<Menu>.Instance.DisableInput();
		bookModel.GetComponent<Collider>().enabled = false;
	}

	public void EnableBookSelectionScreenCompleteInput()
	{
		// Also toggles BookSelectionScreen input, on top of this book's own.
		EnableInput();
		BookSelectionScreen.EnableInput();
	}

	public void DisableBookSelectionScreenCompleteInput()
	{
		DisableInput();
		BookSelectionScreen.DisableInput();
	}

	internal void UpdateValue()
	{
		if (textBookValue != null)
		{
			// Shows buyPrice, not starsToUnlock.
			textBookValue.text = buyPrice.ToString();
		}
	}

	protected void ConnectToFacebook()
	{
		// The screen name is passed on to Facebook login. The coroutine shows loading, waits for
		// the connection check to finish, then logs in and reports through LoginCallback.
		string sScreenName = Singleton<Screens>.Instance.BookSelecionScreen.name;
		StartCoroutine(ConnectToFacebookCoroutine(sScreenName));
	}

	protected IEnumerator ConnectToFacebookCoroutine(string sScreenName)
	{
		RenrenorFacebookExt.EnableLoading(true);
		yield return StartCoroutine(GameWebService.GetInstance().CheckConnectionCoroutine(false, false));
		RenrenorDirect.Facebook.LoginExt(sScreenName, LoginCallback);
	}

	internal void LoginCallback(bool bIsLogged)
	{
		// On a successful login, the ranking pops in with animation, which also re-enables input
		// when the buttons finish. VerticalMenu re-checks unlocks whatever the result.
		if(bIsLogged)
		{
			OnRankingButtonEnterDown(true);
			BookSelectionScreen.EnableBookRankings();
		}
		VerticalMenu.CheckUnlock();
	}

	public void EnableRanking()
	{
		rankingDisplay.gameObject.SetActive(true);
	}

	private void StopPopTweenAnimations()
	{
		// Stops every tween on the connect elements, buttonsContainer and rankingDisplay, so a new
		// scale tween starts from the current scale without competition.
		foreach(GameObject go in connectToViewRankingButtonsContent)
		{
			iTween.Stop(go);
		}

		iTween.Stop(buttonsContainer.gameObject);
		iTween.Stop(rankingDisplay.gameObject);
	}
	
	public void OnHighlighted()
	{
		// Shows the highlight, pops the buttons in with animation, and refreshes the padlock and
		// price without star feedback.
		ShowHighlightAnimation();
		OnRankingButtonEnterUp(true);
		UpdatePurchaseOpenBookButtons(false);
		UpdateValue();
	}

	public void ShowHighlightAnimation()
	{
		// rankingDisplay is activated here, but from the next frame on WhileHighlighted decides
		// each frame whether the ranking or the connect container is shown.
		rankingDisplay.gameObject.SetActive(true);
		highlightObject.SetActive(true);
		StartCoroutine(WhileHighlighted());
	}

	public void HideHighlightAnimation()
	{
		// The "Exit" trigger is set only on an active highlight.
		if(highlightObject.activeInHierarchy)
		{
			highlightObject.GetComponent<Animator>().SetTrigger("Exit");
		}
	}

	private void DisableHighlight()
	{
		// Deactivating the highlight ends the WhileHighlighted loop on its next frame, which then
		// hides the ranking and connect container.
		highlightObject.SetActive(false);
	}

    #region Helpers

    /// <summary>
    /// Book es de tipo evento
    /// </summary>
    /// <returns></returns>
    public bool IsEvent()
    {
        bool bRet;
        if(m_bIsEvent)
            bRet = true;
        else
            bRet = false;
        return bRet;
    }

    /// <summary>
    /// Sets the priority.
    /// </summary>
    /// <param name="iPriority">The priority.</param>
    public void SetPriority(int iPriority)
    {
        // Stored and returned by GetPriority; this class does not use it otherwise.
        m_iPriority = iPriority;
    }

    /// <summary>
    /// Gets the priority.
    /// </summary>
    /// <returns>The priority.</returns>
    public int GetPriority()
    {
        return m_iPriority;
    }

    /// <summary>
    /// Gets the debugger display.
    /// </summary>
    /// <value>The debugger display.</value>
    public string DebuggerDisplay
	{
		get
		{
            return String.Format("Id = {0}, Name = {1}", BookId, BookName);
		}
	}


	/// <summary>
	/// Sets the custom view.
	/// </summary>
	/// <param name="vCustomView">V custom view</param>
    protected void SetCustomView(JSONArray vCustomView)
	{
        // Both handlers are removed first, so calling Init again does not subscribe this book
        // twice.
        RenrenorTriggerManager.RemoveEvent(OnGameBoardInit);
		RenrenorTriggerManager.RemoveEvent(OnExitStage);

        // Each JSON entry becomes one BookCustomView. Handlers are subscribed only when there is
        // at least one entry. A null or empty array gives an empty array, so the Init and Deinit
        // loops do nothing.
        if(vCustomView != null && vCustomView.Count > 0)
        {
            BookCustomView[] vCustom = new BookCustomView[vCustomView.Count];
            for(int i = 0; i < vCustom.Length; i++)
            {
                vCustom[i] = new BookCustomView(vCustomView[i]);
            }
            m_vCustomView = vCustom;

            // Nos suscribimos a los eventos.
            RenrenorTriggerManager.AddEvent(PooksGameEvents.OnGameBoardInit, OnGameBoardInit);
			PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.ExitStage, OnExitStage, 0);
        }
        else
            m_vCustomView = new BookCustomView[0];
	}

	/// <summary>
	/// Gets the custom views.
	/// </summary>
	/// <returns>The custom views.</returns>
	public BookCustomView[] GetCustomView()
	{
		return m_vCustomView;
	}

    /// <summary>
    /// Gets the custom view.
    /// </summary>
    /// <returns>The custom view.</returns>
    /// <param name="sType">S type.</param>
    public BookCustomView GetCustomView(string sType)
    {
        BookCustomView vBCV = null;
        // Linear search that returns the first entry whose m_sType equals sType, or null when none
        // matches. m_vCustomView is null only before Init.
        if(m_vCustomView != null)
        {
            for(int i = 0; i < m_vCustomView.Length; i++)
            {
                BookCustomView vBookCustom = m_vCustomView[i];

                if(vBookCustom.m_sType == sType)
                {
                    vBCV = vBookCustom;
                    break;
                }
            }
        }
        return vBCV;
    }

    /// <summary>
    /// Gets the custom view asset name.
    /// </summary>
    /// <returns>The custom view asset name.</returns>
    /// <param name="sType">S type.</param>
    public string GetCustomViewAssetName(string sType)
    {
        string sAsset = null;

		// "Extra" entries may appear more than once, so this lookup logs an error and returns null
		// for them. Other types return the first match's asset name, or null.
		if(sType == "Extra")
		{
			Debug.LogError("Extra assets are not unique, and should not be accessed directly");
		}
		else
		{
	        BookCustomView vBCV = GetCustomView(sType);
	        if(vBCV != null)
	        {
	            sAsset = vBCV.m_sAssetName;
	        }
		}

        return sAsset;
    }

    /// <summary>
    /// Raises the init stage event.
    /// </summary>
    /// <param name="pEvent">P event.</param>
    protected void OnGameBoardInit(RenrenorTriggerEvent pEvent)
    {
        // Every Book with custom views receives this event. The chosen chapter is mapped to its
        // book id through LoadManager, and only the matching book initialises its views.
        int iChapterID = Singleton<Screens>.Instance.ChapterSelectionScreen.ChapterChosed.ChapterID;
        int iBookId = Singleton<LoadManager>.Instance.GetChapterBookIdByChapterId(iChapterID);
        if(iBookId == BookId)
            // Inicia los datos que haya podido en el customview
                InitCustomView();
    }

	protected void OnExitStage(RenrenorTriggerEvent pEvent)
	{
		Debug.Log("OnExitStage");
		// Unlike OnGameBoardInit, this deinitialises every custom view without checking which
		// book's stage was left.
		for (int i = 0; i < m_vCustomView.Length; i++)
		{
			BookCustomView vCC = m_vCustomView[i];

			vCC.Deinit();
		}
	}

    /// <summary>
    /// Inits the custom view.
    /// </summary>
    protected void InitCustomView()
    {
		Debug.Log("InitCustomView");
        // Runs Init on each custom view in array order.
        for(int i = 0; i < m_vCustomView.Length; i++)
        {
            BookCustomView vCC = m_vCustomView[i];

            vCC.Init();
        }
    }

    #endregion
}
#pragma warning restore 618
