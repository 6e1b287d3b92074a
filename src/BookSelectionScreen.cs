/*
 * Builds and drives a vertical book-selection menu from the books JSON, then fills each book's
 * friend ranking from a web response. Init starts the glow animation. OnEndedGlowEffect then runs
 * a coroutine that registers FadeIn with the back button, spawns and sorts Book objects, and plays
 * the menu entry animations. While that coroutine runs, m_pCoroutineGlowEffect is non-null, and
 * FadeIn ignores back presses. RequestWorldRank leads to OnRequestWorldRank, which groups entries
 * by book, adds the local player to every group and hands each list to its book.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Solmevio.JSON;
using Solmevio.Patterns;
using System;
using SimpleJSON;
using Solmevio.Web;

public static class ChaptersConstants{
	public static string BOOKS_LOCAL = "Books/";
}

public class BookSelectionScreen : MonoBehaviour{

	/// <summary>
	/// Added to BOOK_HEIGHT to give the per-book spacing passed to verticalMenu.Init; with the
	/// defaults that is 925 + 100 = 1025.
	/// </summary>
	[SerializeField] int booksOffset = 100;
	[SerializeField] iTween.EaseType menuElementsEase = iTween.EaseType.linear;
	/// <summary>
	/// AnimateMenuElementsOnScreen moves upper elements down by this amount and bottom elements up
	/// by it.
	/// </summary>
	[SerializeField] float menuElementsOnEnterYMovementAmount = 1000f;
	public const int BOOK_HEIGHT = 925;

	[SerializeField] GameObject introScreen;
	[SerializeField] VerticalMenu verticalMenu;
	[SerializeField] Transform m_pReference;
	[SerializeField] List<GameObject> bookPrefabs;
	[SerializeField] Animator cameraAnimator;
	[SerializeField] Animator glowAnimator;
	[SerializeField] GameObject buttonContinue;
	/// <summary>
	/// Read in step with upperMenuElements by SetParameters, so it needs at least as many entries
	/// or indexing throws.
	/// </summary>
	[SerializeField] List<Vector3> upperMenuElementsPosition = new List<Vector3>();
	[SerializeField] List<GameObject> upperMenuElements;
	[SerializeField] List<GameObject> bottomMenuElements;
	[SerializeField] float menuElementsLeavingScreenAnimationSpeed;
	[SerializeField] float rankingVerticalPosition; 
	[SerializeField] float continueButtonVerticalPosition;

	[SerializeField] GameObject fadeInGameObject;

	[SerializeField] GameObject bookSelectionScreenFog;
	[SerializeField] GameObject chapterSelectionScreenFog;

	/// <summary>
	/// Holds only the spawned, visible books; not_shown entries live in notShownBooksList as data
	/// and are only looked up by GetUnlockedMode.
	/// </summary>
	List<Book> booksList = new List<Book>();
	List<GameModeBook> notShownBooksList = new List<GameModeBook>();

	public JSONNode BooksJson { get; private set; }

	/// <summary>
	/// Set when InitializeBooksList starts and never cleared here, so CloseBook builds the list at
	/// most once.
	/// </summary>
	bool isBooksListInitialized;

	public void Init() {
		glowAnimator.gameObject.SetActive(true);
		glowAnimator.SetTrigger("EnterBookSelectionScreen");

		Singleton<Screens>.Instance.UpdateActualScreen(Screens.ScreensEnum.BOOK);

		EnableBookSelectionScreenFog(true);
    }

	public void CloseScreen(){
		EnableBookSelectionScreenFog(false);
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so childCount stays fixed during this loop and
	/// every child is visited.
	/// </summary>
	private void OnDisable(){
		verticalMenu.DestroyRankingsandButtons();
		for (int i = 0; i < verticalMenu.transform.childCount; i++)
			Destroy(verticalMenu.transform.GetChild(i).gameObject);
	}

	protected Coroutine m_pCoroutineGlowEffect;
	public void OnEndedGlowEffect(){
		glowAnimator.gameObject.SetActive(false);
		m_pCoroutineGlowEffect = StartCoroutine(OnEndedGlowEffectCoroutine());
	}

	IEnumerator OnEndedGlowEffectCoroutine() {
        // Registered before the list is built; FadeIn removes this callback itself when it runs.
        Singleton<RenrenorBackButton>.Instance.AddCallback(FadeIn);

		yield return StartCoroutine(InitializeBooksList());

		// If LastPlayedLevel is above zero, elements and labels appear before the vertical menu's
		// entry animation; otherwise they appear after it finishes. Either way
		// AnimateMenuElementsOnScreen runs once.
		if (PlayerStatus.Instance.LastPlayedLevel > 0) {
			AnimateMenuElementsOnScreen();
			Singleton<Menu>.Instance.SetAllLabelsVisible(true);
		}
		yield return StartCoroutine(verticalMenu.OnEnterScreenCoroutine());

		if (PlayerStatus.Instance.LastPlayedLevel <= 0) {
			AnimateMenuElementsOnScreen();	
		}

		m_pCoroutineGlowEffect = null;
		
		yield return null;
	}

	IEnumerator InitializeBooksList() {
		SoundManager.PlayBGMSelection();
		// Set first, so a CloseBook call during the build does not start a second build.
		isBooksListInitialized = true;
		booksList.Clear();
		notShownBooksList.Clear();

		JSONNode booksPairs = LoadManager.Instance.GetBooksData();
		BooksJson = booksPairs;
		int bookHeight = BOOK_HEIGHT;
		for( int i = 0; i < booksPairs.Count; ++i ){
			JSONNode pJSONValue = booksPairs[i];

			// A not_shown entry becomes a GameModeBook and is never spawned. If construction
			// throws, the error is logged and the entry is dropped so the rest of the list still
			// loads.
			if (pJSONValue["not_shown"].AsBool){
				try {
					GameModeBook pBook = new GameModeBook(pJSONValue);
					notShownBooksList.Add(pBook);
				}catch (Exception ex) {
					Debug.LogError(ex.Message);
				}
				continue;
			}
			else{
				Book tempBook = null;

				bool bIsEvent = pJSONValue["is_event"].AsBool;
				// Event books are skipped until the "Welcome_Back" tutorial is complete. They are
				// loaded by book_type name from the asset bundles, and a missing asset or one
				// without a Book component leaves tempBook null.
				if (bIsEvent){
					bool enableEventBook = PlayerStatus.Instance.Data.GetTutorialData().IsCompleted("Welcome_Back");
					if (enableEventBook == false){
						continue;
					}

					string sBookType = pJSONValue["book_type"].Value;
					GameObject pAsset = Pooks.GameAssetBundles.LoadBook(sBookType);
			        if (pAsset != null && pAsset.GetComponent<Book>() != null){
				        GameObject pBookClone = Instantiate(pAsset.gameObject, m_pReference.position, Quaternion.identity, verticalMenu.transform) as GameObject;
			        	tempBook = pBookClone.GetComponent<Book>();
						tempBook.transform.parent = verticalMenu.transform;
						tempBook.transform.position = m_pReference.position;
			        }
				}else{
					// For regular books, book_type is an index into bookPrefabs; an index outside
					// that list throws.
					int iIndex = pJSONValue["book_type"].AsInt;
					tempBook = ObjectPool.Spawn(bookPrefabs[pJSONValue["book_type"].AsInt]).GetComponent<Book>();
				}

				// Both spawn paths end up parented under the menu at the reference position and
				// linked back to this screen.
				if (tempBook != null){
					tempBook.transform.parent = verticalMenu.transform;
					tempBook.transform.position = m_pReference.position;
					tempBook.BookSelectionScreen = this;
					
					// A missing or empty Priority falls back to the 1-based JSON position: the
					// third entry gets priority 3. List.Sort is not stable, so books with equal
					// priorities may come out in any order.
					if( string.IsNullOrEmpty( pJSONValue["Priority"].Value ) ) {
						tempBook.SetPriority(i + 1);
					}else{
						tempBook.SetPriority(pJSONValue["Priority"].AsInt);
					}
					
					tempBook.Init(pJSONValue["name"], i + 1, pJSONValue["buy_price"].AsInt, pJSONValue["stars_to_unlock"].AsInt, pJSONValue["id"].AsInt, pJSONValue["book_type"].AsInt, pJSONValue["book_background"].AsInt, bIsEvent, pJSONValue["CustomView"].AsArray );
					
					booksList.Add(tempBook);
				}

				// Yields one frame per visible entry, including ones that failed to spawn.
				// Not-shown and hidden event entries skip the yield through continue.
				yield return null;
			}
		}



		// Sorts by ascending priority, then renumbers BookIndex 1..n in that order. For example,
		// priorities 5 and 2 give the priority-2 book BookIndex 1, even though Init got 2 for it.
		booksList.Sort(
			delegate(Book x, Book y){
				return (x.GetPriority().CompareTo(y.GetPriority()));
			}
		);

		for (int i = 0; i < booksList.Count; i++) {
			booksList[i].BookIndex = i + 1;
		}

		verticalMenu.Init(booksList, bookHeight + booksOffset);
	}

	/// <summary>
	/// Returns the first hidden mode unlocked by the given book, or null when none matches.
	/// </summary>
	public GameModeBook GetUnlockedMode(int bookCompleted){
		foreach (GameModeBook mode in notShownBooksList) {
			if (mode.UnlockBook == bookCompleted){
				return mode;
			}
		}
		return null;
	}

	public void RequestWorldRank() {
		// Only asks for rankings when logged in to Facebook; the result arrives in
		// OnRequestWorldRank.
		if (RenrenorDirect.Facebook != null && RenrenorDirect.Facebook.IsLogged()){
			GameWebService.GetInstance().CallRequestWorldFriends (-1, OnRequestWorldRank);
		}
	}

	public void OpenBook() {
		Singleton<Menu>.Instance.DisableInput();
		verticalMenu.OpenBook();
	}

	public void CloseBook() {
		Singleton<Menu>.Instance.DisableInput();
		// If the list was never built, the menu is dropped to local y -500 and the build starts.
		// verticalMenu.CloseBook is still called right away, without waiting for the coroutine.
		if(!isBooksListInitialized){
			verticalMenu.transform.localPosition = Vector3.up * -500f;
			StartCoroutine(InitializeBooksList());
		}
		verticalMenu.CloseBook();
	}

	public void DisableContinueButtonCollider () {
		buttonContinue.GetComponent<Collider2D> ().enabled = false;
	}

	public void OnBookHighlighted(){
		buttonContinue.GetComponent<Collider2D> ().enabled = true;
	}

	public void AnimateMenuElementsOnScreen(bool showTotalCurrency = true) {
		// Uses the same LastPlayedLevel split as the entry coroutine to choose which labels to
		// show.
		if (PlayerStatus.Instance.LastPlayedLevel > 0) {
			Singleton<Menu>.Instance.HideOtherLabels(false);
		}else{
			Singleton<Menu>.Instance.ShowOtherLabels(true);
		}

		for (int i = 0; i < upperMenuElements.Count; i++) {
			iTween.MoveTo(upperMenuElements[i], iTween.Hash("y", upperMenuElements[i].transform.position.y - menuElementsOnEnterYMovementAmount, "speed", menuElementsLeavingScreenAnimationSpeed, "easetype", menuElementsEase));
		}

		// Null bottom entries are skipped. Colliders are turned off before the move, so these
		// elements cannot be tapped while they animate.
		for (int i = 0; i < bottomMenuElements.Count; i++) {
			if(bottomMenuElements[i] == null)
				continue;
			
			if (bottomMenuElements[i].GetComponent<Collider2D> () != null)
				bottomMenuElements [i].GetComponent<Collider2D> ().enabled = false;
			
			iTween.MoveTo(bottomMenuElements[i], iTween.Hash("y", bottomMenuElements[i].transform.position.y + menuElementsOnEnterYMovementAmount, "speed", menuElementsLeavingScreenAnimationSpeed, "easetype", menuElementsEase));
		}			
	}
		
	public void EnableBooks() {
		verticalMenu.EnableBooks();
		UpdateBooksValue();
	}

	public void DisableBooks() {
		verticalMenu.DisableBooks();
	}

	public void EnableUpperMenuElements(){
		foreach (GameObject element in upperMenuElements) {
			element.SetActive (true);
			if (element.GetComponent<Collider2D> () != null) {
				element.GetComponent<Collider2D> ().enabled = true;
			}
		}
	}

	public void FadeIn() {
		// Back presses are ignored until the entry coroutine has finished.
		if(m_pCoroutineGlowEffect != null) return;

		Singleton<Screens>.Instance.EnableInput(false, string.Empty);
        Singleton<RenrenorBackButton>.Instance.RemoveCallback(FadeIn);

		Singleton<Menu>.Instance.SetAllLabelsVisible(false);

		fadeInGameObject.SetActive (true);
	}

	public void DisableUpperMenuElements(){
		foreach (GameObject element in upperMenuElements) {
			element.SetActive (false);
		}
	}

	public float RankingVerticalPosition {
		get{ return rankingVerticalPosition; }
		set {
			rankingVerticalPosition = value;
		}
	}

	public float ContinueButtonVerticalPosition {
		get{ return continueButtonVerticalPosition; }
		set {
			continueButtonVerticalPosition = value;
		}
	}

	/// <summary>
	/// Takes element references from the Menu and Screens singletons in place of the serialized
	/// ones. It then re-enables the upper elements and restores their stored local positions,
	/// undoing the offset applied by AnimateMenuElementsOnScreen.
	/// </summary>
	public void SetParameters() {
		introScreen = Screens.Instance.IntroScreen.gameObject;
		buttonContinue = Menu.Instance.continueButton;
		upperMenuElements = Menu.Instance.upperMenuElements;
		bottomMenuElements = Menu.Instance.bottomMenuElements;

		EnableUpperMenuElements ();

		for (int i = 0; i < upperMenuElements.Count; i++) {
			upperMenuElements [i].transform.localPosition = upperMenuElementsPosition [i];
		}
	}

	/// <summary>
	/// The two fogs are exclusive: turning either on turns the other off, and passing false leaves
	/// both off.
	/// </summary>
	public void EnableBookSelectionScreenFog(bool enable) {
		bookSelectionScreenFog.SetActive (enable);
		chapterSelectionScreenFog.SetActive (false);
	}

	public void EnableChapterSelectionScreenFog(bool enable) {
		chapterSelectionScreenFog.SetActive (enable);
		bookSelectionScreenFog.SetActive (false);
	}

    public void EnableInput() {
		Menu.Instance.EnableInput();
        foreach (Book book in booksList) {
            book.EnableInput();
        }
    }

    public void DisableInput() {
		Menu.Instance.DisableInput();
        foreach (Book book in booksList) {
            book.DisableInput();
        }
    }

	
	int m_iAmountToAdd;
	int m_iCurrentCurrency;
	bool m_bIsAnimatingCurrencyAdd = false;

	public void UpdateBooksValue() {
		foreach (Book book in booksList) {
			book.UpdateValue();
		}
	}

	internal void EnableBookRankings() {
		for (int i = 0; i < booksList.Count; i++) {
			booksList[i].GetComponent<Book> ().EnableRanking ();
		}			
	}

	public void OnRequestWorldRank(RenrenorWebRequestData pRequest, RenrenorWebRequestResponse pResponse){
		// Falls back to 6 books when GameDefs has no NumBooks value.
		int numBooks = SingletonClass<GameManager>.GetInstance().GameDefs.GetInt("NumBooks", 6);

		if (RenrenorDirect.Facebook.IsLogged () && pResponse.Passed ()) {
			// One list per book, indexed from zero; each list is created only when its first entry
			// arrives.
			List<PlayerData>[] authorRankingData = new List<PlayerData>[numBooks];

			JsonObjectHelper d = GameWebService.GetJsonObjectResult (pResponse);
			foreach (Hashtable pDataHashtable in d.ToArray("list")){
				int iCurrentBook = 1;
				// current_world is a 1-based book number. With numBooks 6, "3" becomes index 2,
				// while "7" or a non-numeric value skips the entry.
				if (int.TryParse(pDataHashtable["current_world"].ToString(), out iCurrentBook)){
					if (iCurrentBook > 0 && iCurrentBook <= numBooks){
						iCurrentBook--;
					}else{
						continue;
					}
				}else{
					continue;
				}

				if (authorRankingData[iCurrentBook] == null){
				 	authorRankingData[iCurrentBook] = new List<PlayerData>();
				}

				PlayerData pPlayerData = new PlayerData ();
				pPlayerData.Name =  pDataHashtable["name"] != null ? pDataHashtable["name"].ToString() : string.Empty;
				pPlayerData.SetImageUrl (pDataHashtable["image_url"].ToString());
				pPlayerData.SetFacebookId (pDataHashtable["fb_id"].ToString());
				// The score is the player's points for this same book, converted back to a 1-based
				// number.
				PlayerStatsData playerStatsData = new PlayerStatsData (pDataHashtable["stats_json"].ToString()); 
				pPlayerData.SetScore(playerStatsData.GetBookPoints (iCurrentBook + 1));
				authorRankingData[iCurrentBook].Add(pPlayerData);
			}

			// Every book gets the local player appended and is then sorted by PlayerData's own
			// comparison. Books with no friend entries get a list too, so no slot stays null.
			for (int i = 0; i < numBooks; i++) {
				int iIndex = i+1;
				PlayerData pMeRankingData = PlayerStatus.Instance.ToBookRankingPlayer(iIndex);

				if (authorRankingData [i] == null) {
					authorRankingData [i] = new List<PlayerData> ();
				}

				authorRankingData [i].Add (pMeRankingData);
				authorRankingData [i].Sort ();
			}

			// Each book gets its own book's ranking; a book past numBooks (the event book) ranks the
			// local player alone.
			for (int i = 0; i < booksList.Count; i++) {
				int iBook = booksList [i].BookId;
				booksList [i].SetupRanking (iBook <= numBooks ? authorRankingData[iBook - 1] : new List<PlayerData> { PlayerStatus.Instance.ToBookRankingPlayer(iBook) });
			}
		}
	}
}
