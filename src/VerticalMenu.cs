/*
 * Runs the vertical carousel of books, placing them booksSpacement apart on y with the focused
 * book moved forward on z. ActualWorld holds the 1-based focused index. During a drag,
 * m_fActualWorld slides fractionally toward m_iNextWorld and MoveWorlds lerps every book from
 * m_lBooksPositions, while Update adds inertia, snapping and highlighting. Init must run first;
 * OnEnterScreenCoroutine waits for it, picks the starting book, tweens the books in and hands off
 * to CompletedMovement, which steps toward any book waiting to be unlocked before drag input is
 * enabled.
 */
using System.Collections;
using System.Collections.Generic;
using Solmevio.Patterns;
using Solmevio.Trigger;
using Pooks;
using UnityEngine;
using Gartetec;

public class VerticalMenu : Singleton<VerticalMenu>
{
	public int ActualWorld
	{
		get
		{
			return m_iActualWorldIndex;
		}
		set
		{
			m_iActualWorldIndex = value;
		}
	}

	/// <summary>
	/// Returns 0 while ActualWorld is outside the list, for example after InitBooksPositions sets
	/// it to Count + 2.
	/// </summary>
	public int GetActualWorldId()
	{
		int worldId = 0;
		int index = ActualWorld - 1;
		if(index >= 0 && index < books.Count) worldId = books[index].BookId;
		return worldId;
	}
	
	public bool CanDrag
	{
		get
		{
			return canDrag;
		}
		set
		{
			canDrag = value;
			// Dropping any leftover drag speed stops inertia. Code that writes canDrag directly
			// skips this reset.
			if (!canDrag) m_fDrag = 0;
		}
	}

	[SerializeField]
	private BookSelectionScreen bookSelectionScreen;

	[SerializeField]
	private float verticalPositionDifference = 1200;

	[SerializeField]
	private float featuredBookZPosition = -866;
	[SerializeField]
	private float notFeaturedBookZPosition = -175;

	[SerializeField]
	private float booksEnteringAnimationTime = 2;
	[SerializeField]
	private float booksMovingAnimationTime = 0.8f;

	private int m_iActualWorldIndex;
	
	private int totalBook;
	
	private bool canDrag;
	
	/// <summary>
	/// Vertical distance between neighbouring books in local units.
	/// </summary>
	private int booksSpacement;

	private Vector3 initalFingerPosition;

	private DragRecognizer m_pDragRecognizer;
	private DragGesture m_pDragGesture;
	private List<Book> books = new List<Book>();
	private List<Vector3> worldsPosition = new List<Vector3>();
	/// <summary>
	/// Start positions that MoveWorlds lerps from. They are refreshed when a drag lands on a new
	/// book and are set to the tween targets by the move coroutines.
	/// </summary>
	private Vector3[] m_lBooksPositions;
	/// <summary>
	/// Fractional focus position during a drag, between ActualWorld and m_iNextWorld. At rest it
	/// equals ActualWorld.
	/// </summary>
	private float m_fActualWorld = 1;
	private int m_iNextWorld = 1;
	/// <summary>
	/// Inertia loss per second after a drag ends. This and the speed cap below are replaced in
	/// Awake by game settings when those are available.
	/// </summary>
	private float m_fDragDecceleration = 0.15f;
	private float m_fMaxDragSpeed = 0.15f;
	private float m_fDrag;
	private Book m_pLastHighlighted;

	void Awake()
	{
		m_pDragRecognizer = GetComponent<DragRecognizer>();

		GameManager gm = GameManager.GetInstance();
		if(gm != null && gm.GameDefs != null)
		{
			GameSettingsData defs = gm.GameDefs;
			m_fDragDecceleration = defs.GetFloat("DragDecceleration");
			m_fMaxDragSpeed = defs.GetFloat("MaxDragSpeed");
		}
	}

	public void Init(List<Book> booksList, int booksSpacement)
	{
		// Stays false until the books are laid out; OnEnterScreenCoroutine polls it.
		Initialized = false;
		books = booksList;
		this.booksSpacement = booksSpacement;
		totalBook = booksList.Count;
		InitBooksPositions();
	}

	public bool Initialized
	{
		get;
		private set;
	}
	private void InitBooksPositions()
	{
		// Lays the books out for a focus two past the last book, so they all start at higher y.
		// With 3 books, index 0 sits at 4 spacings and index 2 at 2 spacings, ready for the enter
		// tween.
		ActualWorld = books.Count + 2;
		for (int i = 0; i < books.Count; i++)
		{
			Vector3 initialPosition = books[i].gameObject.transform.localPosition;
			initialPosition.y = ((i - ActualWorld + 1) * -booksSpacement);
			books[i].gameObject.transform.localPosition = initialPosition;
		}
		Initialized = true;
	}

	public IEnumerator OnEnterScreenCoroutine()
	{
		while (!Initialized)
		{
			yield return null;
		}
		
		int iLastPlayedLevel = PlayerStatus.Instance.LastPlayedLevel;

		// Tutorial groups override the last played level before the book is chosen.
		if(Tutorial.IsRunningGroup("Welcome_Back"))
		{
			// We want to play the Welcome Back tutorial with the first book open
			iLastPlayedLevel = 0;
		}
		else if(Tutorial.IsRunningGroup("Welcome"))
		{
			iLastPlayedLevel = 1;
		}

		int selectedBook = books[GetLastUnlockedBook()].BookId;

		// SpecialBook 1 opens the first book after the tween and clears the pref. SpecialBook 2
		// opens it at once without animation and clears the pref at that point.
		int iOpenSpecialBook = PlayerPrefs.GetInt("SpecialBook", 0);
		if(iOpenSpecialBook > 0)
		{
			selectedBook = books[0].BookId;
			iLastPlayedLevel = 0;
		}
		else if (iLastPlayedLevel > 0)
		{
			// Open the book corresponding to the last played chapter (if we are coming back to the Books screen)
			selectedBook = Singleton<LoadManager>.Instance.GetChapterBookIdByChapterId(iLastPlayedLevel);
		}

		SoundManager.PlayBookAppear();

		bookSelectionScreen.DisableContinueButtonCollider();
		canDrag = false;

		// The default of -1 detects an id missing from the list, so the code can fall back to the
		// first book.
		int iBookIndex = GetBookIndex(selectedBook, -1);
		if(iBookIndex == -1)
		{
			// Book index not found, choose the first one
			int iFirstBook = books[0].BookId;
			selectedBook = iFirstBook;
			iBookIndex = GetBookIndex(iFirstBook);
		}

		ActualWorld = GetBookIndex(selectedBook) + 1;

		m_iNextWorld = ActualWorld;
		m_fActualWorld = ActualWorld;
		
		// Must be allocated before any drag or MoveWorlds call, since both index it.
		m_lBooksPositions = new Vector3[books.Count];

		int iFocusId = GetActualWorldId();

		for(int i = 0; i < books.Count; i++)
		{
			// Book buttons message this object's OnTouchBook, so touches pass through its drag
			// check before reaching the book.
			Button pButton = books[i].GetComponentInChildren<Button>();
			pButton.Target = this.gameObject;
			pButton.Message = "OnTouchBook";
			books[i].DisableInput();

			books[i].PlayEnterScreenUpAnimation();

			int iId = books[i].BookId;
			
			Vector3 vNextPosition = Vector3.zero;
			// The focused book lands at y 0. With ActualWorld 2 and spacing 500, index 0 goes to
			// 500, index 1 to 0 and index 2 to -500.
			vNextPosition.y = ((i - ActualWorld + 1) * -booksSpacement);
			vNextPosition.z = i == ActualWorld - 1? featuredBookZPosition: notFeaturedBookZPosition;
			m_lBooksPositions[i] = vNextPosition;
			StartCoroutine(Auto.MoveTo(books[i].transform, vNextPosition, booksEnteringAnimationTime, EaseType.QuadOut));
		}
		
		if (iLastPlayedLevel > 0 || iOpenSpecialBook == 2)
		{
			if(iOpenSpecialBook == 2)
			{
				PlayerPrefs.SetInt("SpecialBook", 0);
			}

			// A blocked book is not opened here; after the wait the code moves to the unlock stage
			// instead.
			if (PlayerStatus.Instance.IsBookUnblocked(selectedBook))
			{
				for(int i = 0; i < books.Count; i++)
				{
					if (books[i].BookId == selectedBook)
					{
						books[i].OpenBookSkipAnimation();
					}
				}
			}
		}

		yield return new WaitForSeconds(booksEnteringAnimationTime);
		
		if (iOpenSpecialBook > 0)
		{
			if(iOpenSpecialBook == 1)
			{
				GetActualBook().OpenBook();
				PlayerPrefs.SetInt("SpecialBook", 0);
			}

		}
		else if (iLastPlayedLevel > 0)
		{
			if (!PlayerStatus.Instance.IsBookUnblocked(selectedBook))
			{
				MoveToUnlockedStage();
			}
		}
		else
		{
			CompletedMovement(true);
		}
	}

	private int GetLastUnlockedBook()
	{
		// Returns the highest index of a non-event unblocked book, or 0 if there is none, capped
		// at the NumBooks setting.
		int numBooks = GameManager.GetInstance().GameDefs.GetInt("NumBooks", 6);

		int index = 0;
		for (int i = 0; i < books.Count; i++)
		{
			Book book = books[i].GetComponent<Book>();
			if (book != null && !book.IsEvent() && PlayerStatus.Instance.IsBookUnblocked(book.BookId))
			{
				index = i;
			}
		}
		return Mathf.Min(index, numBooks);
	}

	private void MoveWorlds()
	{
		for (int i = 0; i < books.Count; i++)
		{
			Vector3 startPosition = m_lBooksPositions[i];
			
			Vector3 destination = Vector3.zero;
			destination.y = (i - m_iNextWorld + 1) * -booksSpacement;
			destination.z = i == m_iNextWorld - 1 ? featuredBookZPosition : notFeaturedBookZPosition;
			
			// Shows how far the drag has gone. With ActualWorld 2, next 3 and m_fActualWorld 2.25,
			// each book is a quarter of the way to its new layout.
			float progress = Mathf.InverseLerp(ActualWorld, m_iNextWorld, m_fActualWorld);

			books[i].transform.localPosition = Vector3.Lerp(startPosition, destination, progress);
		}
		
		// On arrival, the reached positions become the new lerp starts and the focus is committed.
		if (Mathf.Approximately(m_fActualWorld, m_iNextWorld))
		{
			for (int i = 0; i < m_lBooksPositions.Length; i++)
			{
				m_lBooksPositions[i] = books[i].transform.localPosition;
			}
			ActualWorld = m_iNextWorld;
		}
	}

	/// <summary>
	/// NextWorld raises ActualWorld only below totalBook. CompletedMovement still runs after the
	/// wait even when nothing moved.
	/// </summary>
	private IEnumerator MoveWorldsToUp(bool bOpenBook = true)
	{
		Screens.Instance.UpdateBooksValue();
		if (ActualWorld < totalBook)
		{
			SoundManager.PlayBookMove();
		
			bookSelectionScreen.DisableContinueButtonCollider();

			NextWorld("Up");

			
			for (int i = 0; i < books.Count; i++)
			{
				Vector3 vNextPosition = Vector3.zero;
				vNextPosition.y = ((i - ActualWorld + 1) * -booksSpacement);
				vNextPosition.z = i == ActualWorld - 1 ? featuredBookZPosition : notFeaturedBookZPosition;
				m_lBooksPositions[i] = vNextPosition;
				StartCoroutine(Auto.MoveTo(books[i].transform, vNextPosition, booksMovingAnimationTime, EaseType.QuadOut));
			}
		}
		
		yield return new WaitForSeconds(booksMovingAnimationTime);
		CompletedMovement(bOpenBook);
	}
	
	private IEnumerator MoveWorldsToDown(bool bOpenBook = true)
	{
		Screens.Instance.UpdateBooksValue();
		if (ActualWorld > 1)
		{
			SoundManager.PlayBookMove();
			bookSelectionScreen.DisableContinueButtonCollider();
			
			NextWorld("Down");

			for (int i = 0; i < books.Count; i++)
			{
				Vector3 vNextPosition = Vector3.zero;
				// This equals (i - ActualWorld + 1) * -booksSpacement, the same layout as the
				// other direction.
				vNextPosition.y = ((-i + ActualWorld - 1) * booksSpacement);
				vNextPosition.z = i == ActualWorld - 1 ? featuredBookZPosition : notFeaturedBookZPosition;
				m_lBooksPositions[i] = vNextPosition;
				StartCoroutine(Auto.MoveTo(books[i].transform, vNextPosition, booksMovingAnimationTime, EaseType.QuadOut));
			}
		}
		
		yield return new WaitForSeconds(booksMovingAnimationTime);
		CompletedMovement(bOpenBook);
	}

	private void CompletedMovement(bool bOpenBook)
	{
		// The guard protects books[ActualWorld - 1] below from an out-of-range index.
		if(books == null || books.Count <= 0 || (ActualWorld - 1) >= books.Count)
		{
			Debug.LogError("null books! actualWorld: " + ActualWorld);
			return;
		}

		m_pLastHighlighted = books[ActualWorld - 1];

		// While dragging is off (during entry or unlock steps), control passes to CheckUnlock,
		// which may start another step.
		if (!canDrag)
		{
			CheckUnlock();
		}
		
		// Auto-open is skipped while a book awaits unlocking, so unlock steps never open books on
		// the way.
		if(bOpenBook && PlayerStatus.Instance.GameProgress > 0 && !Tutorial.IsRunningGroup("Welcome_Back") && PlayerStatus.Instance.GetBookToUnlock() == 0)
		{
			books[ActualWorld - 1].OnTouchBook();
		}
		
		RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnFinishBookListing);
	}

	/// <summary>
	/// Forms a loop with MoveToUnlockedStage and CompletedMovement that moves one book per pass.
	/// From world 1 toward world 3 it takes two moves before the popup or touch. Otherwise drag
	/// input and the save-restored listener are turned on.
	/// </summary>
	public void CheckUnlock()
	{
		if (PlayerStatus.Instance.GetBookToUnlock() != 0 && !Tutorial.IsRunning())
		{
			MoveToUnlockedStage();
		}
		else
		{
			PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.CheckForDailyReward);

			RenrenorTriggerManager.AddEvent("OKTLIB_ON_SAVE_RESTORED", OnSaveRestored);
			bookSelectionScreen.RequestWorldRank();
			EnableInput();
			canDrag = true;
		}
	}

	private void HighlightBook()
	{
		bookSelectionScreen.OnBookHighlighted();
		Book book = GetActualBook();
		book.OnHighlighted();
		Screens.Instance.EnableInput(true, string.Empty);
		m_pLastHighlighted = book;
	}

	public bool ControlEnabled
	{
		get;
		set;
	}

	private void OnSaveRestored(RenrenorTriggerEvent obj)
	{
		if(books != null)
		{
			foreach(Book book in books)
			{
				Book b = book.GetComponent<Book>();
				b.UpdatePurchaseOpenBookButtons(true);
			}
		}
		if (bookSelectionScreen != null) bookSelectionScreen.RequestWorldRank();
	}
	
	private void MoveToUnlockedStage()
	{		
		Screens.Instance.EnableInput(false, string.Empty);
		DisableInput();
		int bookId = PlayerStatus.Instance.GetBookToUnlock();
		// A missing id maps to index 0, so the target becomes world 1.
		int id = GetBookIndex(bookId) + 1;
		if (ActualWorld != id)
		{
			if (ActualWorld < id)
			{
				StartCoroutine(MoveWorldsToUp());
			}
			else
			{
				StartCoroutine(MoveWorldsToDown());
			}
		}
		else
		{
			Book actualBook = GetActualBook();
			
			GameModeBook unlockedMode = bookSelectionScreen.GetUnlockedMode(bookId - 1);
			
			if(unlockedMode != null)
			{
				string bookName = unlockedMode.BookName;
				string bookDescription = unlockedMode.BookDescription;
				Sprite bookSprite = SpriteResources.GetSprite(unlockedMode.BookKey);

				// The popup's buttons call OnUnlockPlayNow or OnUnlockedClose on this GameObject
				// by name.
				PowerUpUnlockedPopUp puup = PopUpManager.Instance.ShowPowerUpUnlockedPopUp(StringTable.GetText("MODE_UNLOCKED_LABEL"), bookName, bookDescription, bookSprite, 
				                                                                     StringTable.GetText("PLAY_NOW"), StringTable.GetText("PLAY_LATER"), 
				                                                                     (gameObject), (gameObject), "OnUnlockPlayNow", "OnUnlockedClose");
				
				SoundManager.PlayModeUnlocked();
			}
			else
			{ 
				actualBook.OnTouchBook();
			}
		}
	}
	
	private void OnUnlockPlayNow()
	{
		Book actualBook = GetActualBook();
		actualBook.UnlockBook();

		Screens.Instance.BackScreen();
		Screens.Instance.BackToIntroScreen();
		Screens.Instance.EnableInput(false, string.Empty);

		string gameMode = "PvP";
		PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnGameModeSelected, gameMode);

		EnableInput();
	}

	private void OnUnlockedClose()
	{
		Book actualBook = GetActualBook();
		actualBook.OnTouchBook();
	}

	public void OpenBook()
	{
		GetActualBook().OpenBook();
		// Pairs with the AddEvent in CheckUnlock while a book is open.
		RenrenorTriggerManager.RemoveEvent("OKTLIB_ON_SAVE_RESTORED", OnSaveRestored);
		DisableInput();
		canDrag = false;
	}

	public void CloseBook()
	{
		EnableBooks();
		GetActualBook().CloseBook();
	}

	private void OnDrag(DragGesture gesture)
	{
		// Ignores purely horizontal motion.
		if (gesture.DeltaMove.y == 0)
		{
			return;
		}
		GameObject selection = gesture.Selection;
		// Only a drag that started on this object's own collider, and not over UI, is kept;
		// anything else clears the gesture so Update stops following it.
		if (MayContinueInput() && selection != null && selection.GetComponent<Collider>() == GetComponent<Collider>())
		{
			HideHighlight();
			m_pDragGesture = gesture;
		}
		else
		{
			m_pDragGesture = null;
		}
	}

	private void HideHighlight()
	{
		if (m_pLastHighlighted != null)
		{
			Book lastHighlighted = m_pLastHighlighted;
			lastHighlighted.HideHighlightAnimation();
			lastHighlighted.OnRankingButtonExitDown();
			lastHighlighted.DisableInput();
			m_pLastHighlighted = null;
		}
	}

	public void CancelBookTouches()
	{
		foreach (Book book in books)
		{
			book.CancelOnTouchBook();
		}
	}
	
	public void DestroyRankingsandButtons()
	{
		foreach (Book book in books)
		{
			book.DestroyMyRankingAndButton();
		}	
	}

	private void NextWorld(string direction)
	{
		// The highlight is hidden on the current book before the index changes.
		GetActualBook().HideHighlightAnimation();
		switch (direction)
		{
		case "Down":
			ActualWorld--;
			break;
		case "Up":
			ActualWorld++;
			break;
		}
		// Resetting the drag state lets Update treat the new focus as at rest.
		m_iNextWorld = ActualWorld;
		m_fActualWorld = ActualWorld;
		
		m_fDrag = 0;
	}

	protected virtual bool MayContinueInput()
	{
		return !UICamera.isOverUI;
	}

	void Update()
	{
		if (canDrag && MayContinueInput())
		{
			// The Down arrow moves to a higher index, matching the layout where higher-index books
			// sit lower.
			if (Input.GetKeyDown(KeyCode.DownArrow))
			{
				StartCoroutine(MoveWorldsToUp(false));
			}
			else if (Input.GetKeyDown(KeyCode.UpArrow))
			{
				StartCoroutine(MoveWorldsToDown(false));
			}
			else if (Input.GetAxis("Ok") > 0.1f)
			{
				OpenBook();
			}

			// Checked in priority order: an active drag, then inertia, then snapping, and finally
			// the rest state.
			if (m_pDragGesture != null && m_pDragGesture.Phase == ContinuousGesturePhase.Updated)
			{
				m_fDrag = CalculateDrag();
				DragWorlds();
			}
			else if (m_fDrag != 0)
			{
				m_fDrag = Mathf.MoveTowards(m_fDrag, 0, m_fDragDecceleration * Time.deltaTime);
				DragWorlds();
			}
			else if (m_fActualWorld != m_iNextWorld && m_fActualWorld != ActualWorld)
			{
				// A drag released past halfway finishes the move; otherwise it returns, at one
				// book per second. From world 2 toward 3, a position of 2.6 goes to 3.
				if (Mathf.InverseLerp(ActualWorld, m_iNextWorld, m_fActualWorld) > 0.5f)
				{
					m_fActualWorld = Mathf.MoveTowards(m_fActualWorld, m_iNextWorld, Time.deltaTime);
				}
				else
				{
					m_fActualWorld = Mathf.MoveTowards(m_fActualWorld, ActualWorld, Time.deltaTime);
				}
				MoveWorlds();
			}
			else
			{
				Book focusedBook = books[ActualWorld - 1].GetComponent<Book>();
				if (!focusedBook.Highlighted)
				{
					// A new highlight is placed only when no other book still holds one.
					if (m_pLastHighlighted == null || m_pLastHighlighted == focusedBook)
					{
						HighlightBook();
						focusedBook.EnableInput();
					}
					
				}
				m_pDragGesture = null;
				m_fDrag = 0;
				m_fActualWorld = ActualWorld;
				m_iNextWorld = ActualWorld;
			}
		}
	}

	public void OnTouchBook()
	{
		// Touches are ignored while a drag or its inertia is still running.
		if (Mathf.Approximately(m_fDrag, 0) && m_pDragGesture == null)
		{
			if (m_pLastHighlighted != null && m_pLastHighlighted.Highlighted)
			{
				m_pLastHighlighted.OnTouchBook();
			}
		}
	}

	private void DragWorlds()
	{
		if (m_fDrag != 0)
		{
			if (Mathf.Approximately(m_fActualWorld, ActualWorld))
			{
				// The neighbour is chosen only at rest, by drag sign and clamped to 1..Count. At
				// the last book a positive drag keeps next equal to ActualWorld, so nothing moves.
				m_iNextWorld = ActualWorld + (int)(Mathf.Sign(m_fDrag));
				m_iNextWorld = Mathf.Clamp(m_iNextWorld, 1, books.Count);
			}
			
			if (m_fDrag > 0)
			{
				m_fActualWorld = Mathf.MoveTowards(m_fActualWorld, Mathf.Max(m_iNextWorld, ActualWorld), Mathf.Abs(m_fDrag));
			}
			else
			{
				m_fActualWorld = Mathf.MoveTowards(m_fActualWorld, Mathf.Min(m_iNextWorld, ActualWorld), Mathf.Abs(m_fDrag));
			}
			if (m_iNextWorld != ActualWorld)
			{
				MoveWorlds();
			}
		}
	}

	private float CalculateDrag()
	{
		// Takes the vertical delta as a fraction of half the screen height, capped per frame. With
		// height 1000, a delta of 50 gives 0.1, cut to 0.0024 at the default cap 0.15 and a
		// deltaTime of 0.016.
		float drag = m_pDragGesture.DeltaMove.y / (Screen.height * 0.5f);
		drag = Mathf.Clamp(Mathf.Abs(drag), 0, m_fMaxDragSpeed * Time.deltaTime) * Mathf.Sign(drag);
		return drag;
	}

	void OnDisable()
	{
		// Drops any gesture held when the object was disabled, so it cannot move books after
		// re-enabling.
		m_pDragGesture = null;
		// GetBookIndex returns a 0-based index, converted here to the 1-based ActualWorld.
		ActualWorld = GetBookIndex(1) + 1;
		m_iNextWorld = ActualWorld;
		RenrenorTriggerManager.RemoveEvent("OKTLIB_ON_SAVE_RESTORED", OnSaveRestored);
	}

	public void DisableInput()
	{
		if (m_pDragRecognizer == null)
		{
			m_pDragRecognizer = GetComponent<DragRecognizer>();
		}
		GetComponent<Collider>().enabled = false;
		m_pDragRecognizer.enabled = false;
		// Collider, recognizer and gesture subscription are switched together, mirroring
		// EnableInput.
		m_pDragRecognizer.OnGesture -= OnDrag;
	}

	public void EnableInput()
	{
		if (m_pDragRecognizer == null)
		{
			m_pDragRecognizer = GetComponent<DragRecognizer>();
		}
		GetComponent<Collider>().enabled = true;
		m_pDragRecognizer.enabled = true;
		m_pDragRecognizer.OnGesture += OnDrag;
	}
	
	public void EnableBooks()
	{
		foreach (Book book in books)
		{
			book.gameObject.SetActive(true);
		}
	}
	
	public void DisableBooks()
	{
		foreach (Book book in books)
		{
			book.gameObject.SetActive(false);
		}
	}
	
	public void LoginCallback(bool bIsLogged)
	{
		if (bIsLogged)
		{
			GetActualBook().LoginCallback(bIsLogged);
		}
	}		
	
	public bool IsBookFocused(Book book)
	{
		return GetActualBook() == book;
	}

	/// <summary>
	/// Returns the 0-based index of the first book with that id, or iDefault when none matches.
	/// </summary>
	public int GetBookIndex(int iId, int iDefault = 0)
	{
		int iIndex = iDefault;
		for(int i = 0; i < books.Count; i++)
		{
			if(books[i].BookId == iId)
			{
				iIndex = i;
				break;
			}
		}
		return iIndex;
	}

	public Book GetActualBook()
	{
		int index = ActualWorld - 1;
		if (index < 0 || index >= books.Count) {
			Debug.LogError("merda: " + index);
		}
		// Out-of-range focus falls back to the nearest end of the list.
		index = Mathf.Clamp(index, 0, books.Count - 1);
		return books[index].GetComponent<Book>();
	}
}
