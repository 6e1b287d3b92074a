/*
 * Runs the chapter-selection page of an opened book. Init reads each chapter's level JSON through
 * LoadManager, builds a game-mode object for it and hands the data to the Chapter components in
 * chapterList, then picks which chapter to highlight. The entry animations chain through iTween
 * oncomplete callbacks named by string: chapters slide in, then the detail elements and medals pop
 * in, and then CheckUnlockNextStage decides which popup or input state follows. Leaving the page
 * leads either back to book selection or into gameplay. Gameplay uses an additive scene loaded
 * through a static AsyncOperation, and the book screens stay hidden until MoveFromGamplayPage
 * turns them back on. A network flag cuts most of these paths down to a single chapter and skips
 * the book-page visuals.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Pooks;
using Pooks.Networking;
using SimpleJSON;
using System;
using Hive;
using Solmevio.Patterns;
using Solmevio.Trigger;
using Gartetec;

public class ChapterSelectionScreen : MonoBehaviour {

	/// <summary>
	/// Local Y targets for the two chapter rows. When there are more than six chapters, slots 0–5
	/// take the upper value and slots 6 and up take the lower one; with six or fewer, slots 0–5
	/// take the lower row (see GetChapterObjectPos).
	/// </summary>
	private const int UPPER_CHAPTERS_IN_POSITION = 370;
	private const int BOTTOM_CHAPTERS_IN_POSITION = 250;
	/// <summary>
	/// World Y that every chapter slot is snapped to before it slides in, and that
	/// AnimateAllElemetsOut sends the slots back to.
	/// </summary>
	private const int CHAPTERS_OUT_POSITION = 0;
	/// <summary>
	/// Z of chaptersContainer while the book's page-turn animation plays (NextPage);
	/// CHAPTERS_ORIGINAL_Z_POSITION restores it once the animation ends.
	/// </summary>
	private const int ON_TURN_PAGE_CHAPTERS_Z_POSITION = -125;
	private const int CHAPTERS_ORIGINAL_Z_POSITION = 1716;
	/// <summary>
	/// Per-slot local Z for the front and back rows, so the two rows are drawn at different depths.
	/// </summary>
	private const int ORIGINAL_INDIVIDUAL_FRONT_CHAPTER_Z_POS = -420;
	private const int ORIGINAL_INDIVIDUAL_BACK_CHAPTER_Z_POS = -402;
	/// <summary>
	/// Uniform scale each medal is tweened to whenever the medals are shown.
	/// </summary>
	private const float ORIGINAL_MEDAL_SCALE = 6f;
	/// <summary>
	/// Local X of the two row containers. AnimateChaptersIn gives FRONT_LINE_X_POSITION to
	/// whichever container currently holds the front row.
	/// </summary>
	private const int BACK_LINE_X_POSITION = -2;
	private const int FRONT_LINE_X_POSITION = 16;
    
	[SerializeField]
    private Transform chapters1to6;
	[SerializeField]
	private Transform chapters7to12;

	/// <summary>
	/// Slide-in duration and per-index stagger: slot i starts moving after i × delay seconds.
	/// </summary>
	[SerializeField]
	private float chapterInAnimationTime = 0.15f;
	[SerializeField]
	private float chapterInAnimationDelay = 0.075f;

	/// <summary>
	/// Pop-in duration and per-index stagger for the detail elements. The same values also time the
	/// medal tweens and the pop-out tweens.
	/// </summary>
	[SerializeField]
	private float elementsPopInAnimationTime = 0.15f;
	[SerializeField]
	private float elementsPopInAnimationDelay = 0.075f;

	/// <summary>
	/// Chapter slots in display order: slot k receives the book's (k+1)th chapter. Every entry must
	/// carry a Chapter and a Collider component, because EnableInput, DisableInput and the
	/// selection loops read them without checks.
	/// </summary>
	[SerializeField]
	private List<GameObject> chapterList;
	[SerializeField]
	private ChapterDetails chapterDetails;
	/// <summary>
	/// Detail widgets that pop in and out as a group. The last entry's tween carries each
	/// animation's completion callback, so the order of this list matters.
	/// </summary>
	[SerializeField]
	private List<GameObject> chapterDetailsScreenElements;

	[SerializeField]
	private GameObject bookSelectionScreen;

	/// <summary>
	/// Distance the selected chapter is moved away from its row Y in UpdateChapterChosen.
	/// </summary>
	[SerializeField]
	private int chapterAnimatonAmount;

	[SerializeField]
	private GameObject backgroundBook;
	[SerializeField]
	private GameObject chaptersContainer;
	/// <summary>
	/// Medal objects: index 0 shows the game mode, 1 the lose condition and 2 the special tiles, as
	/// SetupChapterMedals assigns them.
	/// </summary>
	[SerializeField]
	private List <GameObject> medals;
	/// <summary>
	/// Local X per medal for the two-medal and three-medal layouts. Entry 1 of the three-medal list
	/// also centres a game-mode medal that is shown alone.
	/// </summary>
	[SerializeField]
	private List<float> twoMedalsLayoutHorizontalPositions;
	[SerializeField]
	private List<float> threeMedalsLayoutHorizontalPositions;

	/// <summary>
	/// Textures looked up by fixed index in GetGameModeTexture, GetLoseConditionTexture and
	/// GetSpecialTilesMedalsTextures, so their order must match those mappings.
	/// </summary>
	[SerializeField]
	private List<Texture> gameModeMedalsTextures;
	[SerializeField]
	private List<Texture> loseConditionMedalsTextures;
	[SerializeField]
	private List<Texture> specialTilesMedalsTextures;

	/// <summary>
	/// Open-book models. SelectBookBackground leaves only the one at the chosen index active, and
	/// custom models loaded at runtime are appended here.
	/// </summary>
	[SerializeField]
	private List<GameObject> backgroundBooks;

	[SerializeField]
	private GameObject bookShadowOverlay;

	[SerializeField]
	private MedalDetailsPopup medalDetailsPopup;

	//  Networking 
	// ---------------------------------------------
	[Header("Networking")]
	public bool m_bNetwork = false;
	// ---------------------------------------------

	GameObject currentSelectedMedal;

	/// <summary>
	/// Chapter components in parse order, filled by Init. SetChapterChoosen indexes into this list.
	/// </summary>
	private List<Chapter> chapters;
	private List<Vector2> combinationAmountPairs;
	/// <summary>
	/// Board JSON for the chapter being parsed: the main board comes first, followed by any
	/// additional boards.
	/// </summary>
	private List<SimpleJSON.JSONNode> m_lBoards = null;
	private Chapter chapterChosen;
	private Level levelBeingPlayed;
	private GameMode newGameMode;
	private Condition newCondition;
	private List<Condition> lAdditionalConditions;
	private string bookName;
	private string levelName;
	private string gameMode;
	private string loseCondition;
	private List<String> lAdditionalConditionsString;
	private int chapterID;
	private int levelIndex;
	private int orderOnBook;
	private int winningCondition;
	private int loseValue;
	private int tilesToSpawnOnStart;
	private int currencyOnLose;
	private string tutorialPrefabName;
	private List<Vector3> chapterScreenElementsOriginalScales;
	/// <summary>
	/// book_background read from the chapter JSON, or null when the key is absent. Because the
	/// field is overwritten for each parsed chapter, after Init it holds the last chapter's value.
	/// _LoadGameplayScreen prefers it over the book's own background.
	/// </summary>
	private int? m_iBookBackground = null;
	/// <summary>
	/// Per-chapter parse buffers. Init replaces each of them with a new instance before parsing
	/// every chapter.
	/// </summary>
	List<int> starCondition = new List<int>();
	Dictionary<PotionValue, int> potionsBoardWin = new Dictionary<PotionValue, int>();
	Dictionary<Coordinate, PotionValue> coordinatesAndValues = new Dictionary<Coordinate, PotionValue>();
	Dictionary<string, int> specialTiles = new Dictionary<string, int>();
	Dictionary<Coordinate, SealType> lSeals = new Dictionary<Coordinate, SealType>();
	List<int> currencyOnWin = new List<int>();
	/// <summary>
	/// Indices of the detail elements that play a sound when they pop in. The match is a substring
	/// test: index 2 finds "2" and plays a sound, while index 1 does not.
	/// </summary>
	public string m_sElementsAudioSettings = "0,2,3,5,7"; // Indexes
    /// <summary>
    /// Number of chapters in the book (fixed to 1 in network mode). It drives the row layout, which
    /// slots are enabled and the chapter-choice loops.
    /// </summary>
    private int iChapterCount = 0;
    private SpawnRules m_pSpawnRules;
	
	#region accessors

	/// <summary>
	/// Chapter currently highlighted. Set by Init, UpdateChapters and UpdateChapterChosen, and read
	/// when gameplay starts.
	/// </summary>
	public Chapter ChapterChosed {
		get { 
			return this.chapterChosen;
		}
	}

	public Level LevelBeingPlayed {
		get { return this.levelBeingPlayed; }
	}

	public GameObject BookSelectionScreen {
		get { return this.bookSelectionScreen; }
	}

	#endregion

	/// <summary>
	/// Book object passed to Init. Its animations carry the page turn and the moves into and out of
	/// gameplay.
	/// </summary>
	private Book bookSelectionScreenBook;
	/// <summary>
	/// Gate for the back handlers. Only EnableInput sets it to true and only DisableInput clears
	/// it.
	/// </summary>
	private bool inputEnabled;

	/// <summary>
	/// Parses every chapter of bookName into the Chapter slots, then chooses the starting chapter
	/// and, outside network mode, starts the entry animations. bBackFromGameplay is true when
	/// MoveFromGaplayPageAnimationEnded calls it again after a level.
	/// </summary>
	public void Init(string bookName, Book myBook, bool bBackFromGameplay)
	{
		// In network mode all of the book-screen bookkeeping (back button, music, saved book
		// selection) is skipped.
		if( m_bNetwork == true )
		{
		}
		else
		{
			// On the return from gameplay the back callback from the first entry is still
			// registered, so adding it again here would register it twice.
			if (bBackFromGameplay == false) {
				RenrenorBackButton.Instance.AddCallback (BackToBookSelectionScreenFromBackInput);
			}

			bookSelectionScreenBook = myBook;

			SoundManager.PlayBGMSelection ();
			Screens.Instance.SaveBookSelected (bookName, myBook);

			ScreenManager.Instance.BookName = bookName;
			ScreenManager.Instance.Book = myBook;
		}

		// levelIndex counts the chapters parsed so far and becomes each chapter's 1-based slot
		// number.
		levelIndex = 0;
		this.chapters = new List<Chapter>();
		JSONNode bookData = LoadManager.Instance.GetBookData(bookName);

		if (m_bNetwork == true)
        {
			iChapterCount = 1;
        }
		else
        {
			// int.Parse throws if the book JSON has no numeric number_of_chapters value.
			iChapterCount = int.Parse(bookData["number_of_chapters"].Value.ToString());
        }

		for (int i = 0; i < iChapterCount; ++i) {

			string chapterDataName = bookName;

			int iID = 0;
			if (m_bNetwork == true)
            {
				iID = bookData["id"].AsInt;
            }
			else
			{
				iID = myBook.BookId;
			}
			// Chapter key built as b<bookId>_l<chapter as three digits>: book 2, first chapter
			// gives "b2_l001".
			chapterDataName = "b" + iID + "_l" + (i + 1).ToString("000");

			levelIndex++;
			JSONNode chapterData;
			// When _testJsonNode is set, that same node is used as the data for every chapter.
			if (_testJsonNode == null) {
				chapterData = LoadManager.Instance.GetChapterData (chapterDataName);
			} else {
				chapterData = _testJsonNode;
			}

			// New collections for each chapter, so the objects passed to one chapter's Init are
			// not cleared and refilled for the next chapter.
			starCondition = new List<int> ();
			potionsBoardWin = new Dictionary<PotionValue, int> ();
			currencyOnWin = new List<int> ();
			combinationAmountPairs = new List<Vector2>();
			lSeals = new Dictionary<Coordinate, SealType> ();
			coordinatesAndValues = new Dictionary<Coordinate, PotionValue> ();
			combinationAmountPairs = new List<Vector2> ();
			bookName = (string)chapterData ["level"] ["book"];
			levelName = (string)chapterData ["level"] ["level_stage"];
			chapterID = chapterData ["level"] ["id"].AsInt;
			winningCondition = chapterData ["level"] ["winning_value"].AsInt;
			loseCondition = (string)chapterData ["level"] ["lose_condition"];
			loseValue = chapterData ["level"] ["lose_value"].AsInt;

			// Board 0 is the main board. PAINT_BOARD and DELIVER_POTION scan only this board.
			m_lBoards = new List<JSONNode>();
			m_lBoards.Add(chapterData ["level"] ["board"]);

			// A missing or unreadable additional_boards entry is ignored, which leaves only the
			// main board.
			try {
				foreach (JSONNode board in chapterData["level"]["additional_boards"].AsArray) {
					m_lBoards.Add(board);
				}
			} catch {}

			gameMode = (string)chapterData ["level"] ["game_mode"];
			try
			{
				// Reset before reading, so a chapter without book_background does not keep the
				// previous chapter's value.
				m_iBookBackground = null;
				JSONNode pBookBackground = chapterData["level"]["book_background"];
				
				if (pBookBackground != null)
				{
					string sValue = pBookBackground.Value;
					m_iBookBackground = pBookBackground.AsInt;
				}
			}
			catch (System.Exception)
			{
			}

			this.lAdditionalConditionsString = new List<string>();

			// Splits on commas and spaces and drops empty entries: "DARK, BOMB" becomes DARK and
			// BOMB. Any failure leaves the list empty.
			try {
				string additionalConditions = (string)chapterData["level"]["additional_conditions"];
				char[] separators = new char[2];
				separators[0] = ',';
				separators[1] = ' ';

				string[] listOfConditions = additionalConditions.Split(separators, System.StringSplitOptions.RemoveEmptyEntries);
				lAdditionalConditionsString.AddRange(listOfConditions);
			} catch {
				// chapter without additional conditions
			}

			if (m_bNetwork == true)
            {
				// Network chapters always get the DARK additional condition, on top of whatever
				// the JSON lists.
				lAdditionalConditionsString.Add("DARK");
            }

			// currency_on_win may be an array or a single number. [10,20,30] yields three entries;
			// a scalar 15 has Count 0 and yields the single entry 15.
			if (chapterData ["level"] ["currency_on_win"] != null) {
				int count = chapterData ["level"] ["currency_on_win"].Count;
				if (count > 0) {
					for (int c = 0; c < count; c++) {
						currencyOnWin.Add (chapterData ["level"] ["currency_on_win"] [c].AsInt);
					}
				} else {
					currencyOnWin.Add (chapterData ["level"] ["currency_on_win"].AsInt);
				}
			}

			this.currencyOnLose = chapterData ["level"] ["currency_on_lose"].AsInt;

			this.tutorialPrefabName = (string)chapterData ["level"] ["tutorial_prefab"];

			// An empty spawn_on_start is stored as -1, the "not set" value passed on to
			// Chapter.Init.
			if (chapterData ["level"] ["spawn_on_start"].Value != string.Empty) {
				this.tilesToSpawnOnStart = chapterData ["level"] ["spawn_on_start"].AsInt;
			} else {
				this.tilesToSpawnOnStart = -1;
			}

			this.orderOnBook = chapterData ["level"] ["order_on_book"].AsInt;
			// One star threshold per array entry, kept in JSON order.
			for (int c = 0; c < chapterData ["level"] ["star_criterion"].Count; c++) {
				starCondition.Add (chapterData ["level"] ["star_criterion"] [c].AsInt);
			}

            // The raw JSON text of potion_spawn_rules goes to SpawnRules together with loseValue.
            // A constructor exception is logged and leaves the chapter without spawn rules.
            if (chapterData["level"]["potion_spawn_rules"] != null)
            {
                string spawnRulesString = chapterData["level"]["potion_spawn_rules"].ToString();

                if (!string.IsNullOrEmpty(spawnRulesString))
                {
                    try
                    {
                        m_pSpawnRules = new SpawnRules(spawnRulesString, loseValue);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.Message);
                        m_pSpawnRules = null;
                    }
                }
            }
            else
            {
                m_pSpawnRules = null;
            }

			// Entries are [acronym, health] pairs. A repeated acronym makes Add throw and a
			// non-numeric health makes int.Parse throw; neither is caught here.
			this.specialTiles = new Dictionary<string, int>();
			if (chapterData ["level"] ["special_tiles"] != null) {
				JSONNode tile = chapterData ["level"] ["special_tiles"];

				foreach (JSONNode t in tile.AsArray) {
					string tileAcronym = t [0].Value.ToString ();
					int health = int.Parse (t [1].Value.ToString ());
					this.specialTiles.Add (tileAcronym, health);
				}
			}

			if (this.gameMode == "POTION_BOARD") {
				JSONNode potionObjectives = chapterData ["level"] ["potions_board_win"];

				foreach (JSONNode potionObjective in potionObjectives.AsArray) {
					// Each target value is stored as the enum index log2(value) − 1: a target of 8
					// gives log2 8 = 3, so index 2. The int cast truncates values that are not
					// powers of two.
					PotionValue value = (PotionValue)((int)(Mathf.Log ((float) potionObjective [0].AsInt, 2)) - 1);
					potionsBoardWin.Add (value, potionObjective [1].AsInt);
				}
			} else if (this.gameMode == "COMBINATION" || this.gameMode == "COMBINATIONS")
            {
                JSONNode combinationsJson = chapterData["level"]["combinations_win"];

                foreach (JSONNode combinationValue in combinationsJson.AsArray)
                {
                    // Each pair is stored as x = potion value, y = amount, which is how RetryLevel
                    // reads them back.
                    combinationAmountPairs.Add(new Vector2(combinationValue[0].AsInt, combinationValue[1].AsInt));
                }
			} else if (this.gameMode == "PAINT_BOARD") {
				this.lSeals = new Dictionary<Coordinate, SealType> ();
                // Seals come from the main board only and are keyed by (row, column). A tile is
                // checked for blue, then orange, then crimson, and the first code it contains
                // decides its seal.
                for (int a = 0; a < m_lBoards[0].AsArray.Count; a++)
                {
					JSONNode pRow = m_lBoards [0].AsArray [a];
					for (int b = 0; b < pRow.AsArray.Count; b++) {
						string sAcronym = pRow [b].Value.ToUpper ();
						if (sAcronym.Contains (GameBoard.BLUE_SEAL)) {
							this.lSeals.Add (new Coordinate (a, b), SealType.BLUE);
						} else if (sAcronym.Contains (GameBoard.ORANGE_SEAL)) {
							this.lSeals.Add (new Coordinate (a, b), SealType.ORANGE);
						} else if (sAcronym.Contains (GameBoard.CRIMSON_SEAL)) {
							this.lSeals.Add (new Coordinate (a, b), SealType.CRIMSON);
						}
					}
				}
			} else if (this.gameMode == "DELIVER_POTION") {
				this.coordinatesAndValues = new Dictionary<Coordinate, PotionValue> ();

				// Only tiles containing '/' become delivery targets. The text after the slash is
				// the value; it is skipped when it contains any special-tile character and
				// otherwise converted as in potions_board_win, so 16 gives log2 16 − 1 = 3.
				// int.Parse throws on other non-numeric content.
				for (int a = 0; a < m_lBoards[0].AsArray.Count; a++)
				{
					JSONNode row = m_lBoards[0].AsArray[a];
					for (int j = 0; j < row.AsArray.Count; j++)
					{
						//just register tiles with a value to deliver (a seal letter is no delivery)
						if (row [j].Value.Contains ("/")) {
							string[] tileValue = row [j].Value.Split ('/');
							string tileContent = tileValue [1];
							if (tileContent.ToUpper ().IndexOfAny (GameBoard.SPECIAL_TILES) == -1) {
								coordinatesAndValues.Add (new Coordinate(a,j), (PotionValue) ((int) (Mathf.Log ((float) int.Parse(tileContent), 2)) - 1));
							}
						}
					}
				}
			}

			if (this.iChapterCount >= this.levelIndex) {

				// The chapter parsed in position levelIndex is bound to slot levelIndex − 1, so
				// chapterList needs at least iChapterCount entries.
				Chapter chapter = chapterList [levelIndex - 1].GetComponent<Chapter> ();
				this.chapters.Add (chapter);

				// Each mode builds its own GameMode and calls the Chapter.Init overload that
				// carries that mode's extra data. A mode name not listed here still adds the
				// slot's Chapter to chapters, but Init is not called on it.
				if (this.gameMode == "COMBINATION" || this.gameMode == "COMBINATIONS") {
					GameMode combination = new Pooks.Combinations(combinationAmountPairs);
					chapter.Init (chapterID, bookName, levelName, this.orderOnBook.ToString (), combination, this.loseCondition, lAdditionalConditionsString, loseValue, winningCondition, currencyOnWin, currencyOnLose, tilesToSpawnOnStart, m_lBoards, starCondition, specialTiles, combinationAmountPairs, this.levelIndex, m_pSpawnRules);
					chapter.TutorialPrefabName = tutorialPrefabName;
				} else if (this.gameMode == "SCORE") {
					GameMode score = new Pooks.Score(winningCondition);
					chapter.Init (chapterID, bookName, levelName, this.orderOnBook.ToString (), score, this.loseCondition, lAdditionalConditionsString, loseValue, winningCondition, currencyOnWin, currencyOnLose, tilesToSpawnOnStart, m_lBoards, starCondition, specialTiles, this.levelIndex, m_pSpawnRules);
					chapter.TutorialPrefabName = tutorialPrefabName;
				} else if (this.gameMode == "PAINT_BOARD") {
					GameMode paintBoard = new Pooks.PaintBoard(lSeals);
					chapter.Init (chapterID, bookName, levelName, this.orderOnBook.ToString (), paintBoard, this.loseCondition, lAdditionalConditionsString, loseValue, winningCondition, currencyOnWin, currencyOnLose, tilesToSpawnOnStart, m_lBoards, starCondition, specialTiles, lSeals, this.levelIndex, m_pSpawnRules);
					chapter.TutorialPrefabName = tutorialPrefabName;
				} else if (this.gameMode == "POTION_BOARD") {
					GameMode potionBoard = new Pooks.PotionBoard(potionsBoardWin);
					chapter.Init (chapterID, bookName, levelName, this.orderOnBook.ToString (), potionBoard, this.loseCondition, lAdditionalConditionsString, loseValue, winningCondition, currencyOnWin, currencyOnLose, tilesToSpawnOnStart, m_lBoards, starCondition, specialTiles, potionsBoardWin, this.levelIndex, m_pSpawnRules);
					chapter.TutorialPrefabName = tutorialPrefabName;
				} else if (this.gameMode == "DELIVER_POTION") {
					GameMode deliverPotion = new Pooks.DeliverPotion(coordinatesAndValues);
					chapter.Init (chapterID, bookName, levelName, this.orderOnBook.ToString (), deliverPotion, lAdditionalConditionsString, this.loseCondition, loseValue, winningCondition, currencyOnWin, currencyOnLose, tilesToSpawnOnStart, m_lBoards, starCondition, specialTiles, coordinatesAndValues, this.levelIndex, m_pSpawnRules);
					chapter.TutorialPrefabName = tutorialPrefabName;
				}
				else if (this.gameMode == "GIVE_AND_TAKE") {
					// Optional GIVE_AND_TAKE settings are read as strings. Missing or non-integer
					// values fall back to 1 spawn, 1 removal and 0 max combinations, the same
					// defaults RetryLevel uses.
					int num_spawns;
					int num_removes;
					int max_combinations;

					// default values
					if (chapterData ["level"] ["num_spawns"] == null || !int.TryParse((string)chapterData ["level"] ["num_spawns"], out num_spawns))
					{
						num_spawns = 1;
					}

					if (chapterData ["level"] ["num_removes"] == null || !int.TryParse((string)chapterData ["level"] ["num_removes"], out num_removes))
					{
						num_removes = 1;
					}

					if (chapterData ["level"] ["max_combinations"] == null || !int.TryParse((string)chapterData ["level"] ["max_combinations"], out max_combinations))
					{
						max_combinations = 0;
					}

					GameMode giveAndTake = new GiveAndTake (winningCondition, num_spawns, num_removes, max_combinations);
					chapter.Init (chapterID, bookName, levelName, this.orderOnBook.ToString (), giveAndTake, this.loseCondition, lAdditionalConditionsString, loseValue, winningCondition, currencyOnWin, currencyOnLose, tilesToSpawnOnStart, m_lBoards, starCondition, specialTiles, this.levelIndex, m_pSpawnRules);
					chapter.TutorialPrefabName = tutorialPrefabName;
				}
				else if (this.gameMode == "MADNESS") {
					// MADNESS defaults are 1 for num_spawns and 3 for num_spawns_no_comb, kept the
					// same in RetryLevel.
					int num_spawns;
					int num_spawns_no_comb;

					// default values
					if (chapterData ["level"] ["num_spawns"] == null || !int.TryParse((string)chapterData ["level"] ["num_spawns"], out num_spawns))
					{
						num_spawns = 1;
					}

					if (chapterData ["level"] ["num_spawns_no_comb"] == null || !int.TryParse((string)chapterData ["level"] ["num_spawns_no_comb"], out num_spawns_no_comb))
					{
						num_spawns_no_comb = 3;
					}

					GameMode madness = new Madness (winningCondition, num_spawns, num_spawns_no_comb);
					chapter.Init (chapterID, bookName, levelName, this.orderOnBook.ToString (), madness, this.loseCondition, lAdditionalConditionsString, loseValue, winningCondition, currencyOnWin, currencyOnLose, tilesToSpawnOnStart, m_lBoards, starCondition, specialTiles, this.levelIndex, m_pSpawnRules);
					chapter.TutorialPrefabName = tutorialPrefabName;
				}
				else if (this.gameMode == "DOUBLE_COMBINATIONS") {
					GameMode doubleCombinations = new DoubleCombination(winningCondition);
					chapter.Init (chapterID, bookName, levelName, this.orderOnBook.ToString (), doubleCombinations, this.loseCondition, lAdditionalConditionsString, loseValue, winningCondition, currencyOnWin, currencyOnLose, tilesToSpawnOnStart, m_lBoards, starCondition, specialTiles, this.levelIndex, m_pSpawnRules);
					chapter.TutorialPrefabName = tutorialPrefabName;
				}
				else if (this.gameMode == "ELIMINATE_POTIONS") {
					GameMode eliminatePotions = new EliminatePotions();
					chapter.Init (chapterID, bookName, levelName, this.orderOnBook.ToString (), eliminatePotions, this.loseCondition, lAdditionalConditionsString, loseValue, winningCondition, currencyOnWin, currencyOnLose, tilesToSpawnOnStart, m_lBoards, starCondition, specialTiles, this.levelIndex, m_pSpawnRules);
					chapter.TutorialPrefabName = tutorialPrefabName;
				}
				else if (this.gameMode == "DECOMPOSITION") {
	                GameMode decomposition = new Decomposition();
					chapter.Init (chapterID, bookName, levelName, this.orderOnBook.ToString (), decomposition, this.loseCondition, lAdditionalConditionsString, loseValue, winningCondition, currencyOnWin, currencyOnLose, tilesToSpawnOnStart, m_lBoards, starCondition, specialTiles, this.levelIndex, m_pSpawnRules);
					chapter.TutorialPrefabName = tutorialPrefabName;
				}
				else if (this.gameMode == "ENDLESS") {
					GameMode endless = new Pooks.Endless();
					chapter.Init (chapterID, bookName, levelName, this.orderOnBook.ToString (), endless, this.loseCondition, lAdditionalConditionsString, loseValue, winningCondition, currencyOnWin, currencyOnLose, tilesToSpawnOnStart, m_lBoards, starCondition, specialTiles, this.levelIndex, m_pSpawnRules);
					chapter.TutorialPrefabName = tutorialPrefabName;
				}
                else if (this.gameMode == "UNFREEZE")
                {
                    GameMode unfreeze = new Pooks.Unfreeze();
                    chapter.Init(chapterID, bookName, levelName, this.orderOnBook.ToString(), unfreeze, this.loseCondition, lAdditionalConditionsString, loseValue, winningCondition, currencyOnWin, currencyOnLose, tilesToSpawnOnStart, m_lBoards, starCondition, specialTiles, this.levelIndex, m_pSpawnRules);
                    chapter.TutorialPrefabName = tutorialPrefabName;
                }
			}
		}

		// chapterID still holds the last chapter parsed, so this check covers only that chapter.
		if (chapterID <= 0) {
			Debug.LogError ("CHAPTER ID IS ZERO OR LESS THAN ZERO");
		}

		// The book's first chapter is always unlocked on entry.
		if (!PlayerStatus.Instance.IsLevelUnblocked (chapterList [0].GetComponent<Chapter>().ChapterID)) {
			PlayerStatus.Instance.SaveUnblockedLevel (chapterList [0].GetComponent<Chapter>().ChapterID);
		}

        // Picks the furthest playable chapter: an unlocked chapter whose next ID is still locked,
        // or the book's last chapter. The loop has no break, so the highest matching index wins.
        // If nothing matches, chapterChosen keeps whatever it held before.
        for (int i = 0; i < iChapterCount; i++)
        {
            if (PlayerStatus.Instance.IsLevelUnblocked(chapterList[i].GetComponent<Chapter>().ChapterID))
            {
                if (!PlayerStatus.Instance.IsLevelUnblocked(chapterList[i].GetComponent<Chapter>().ChapterID + 1) || i + 1 == iChapterCount)
                {
                    chapterChosen = chapterList[i].GetComponent<Chapter>();
                }
            }
        }

        if ( m_bNetwork == true)
        {
		}
		else
		{
			myBook.ChaptersOnThisBooks = chapterList;

			// Original scales must be captured before AnimateChaptersIn sets them to zero. They
			// are recorded only once, so later Init calls keep the first values.
			InitScreenElementsOriginalScales ();
			AnimateChaptersIn ();
			SelectBookBackground ();
			ShowShadowOverlay ();

			// Registered on every non-network Init. BackToBookSelectionScreen and
			// GoToGameplayScreen remove it again.
			RenrenorTriggerManager.AddEvent ("OKTLIB_ON_SAVE_RESTORED", OnSaveRestored);
		}
	}
    #region Local testing

	/// <summary>
	/// When set, Init parses this node for every chapter instead of loading chapter data.
	/// </summary>
	SimpleJSON.JSONNode _testJsonNode = null;
    #endregion


	/// <summary>
	/// When a save restore is announced, refreshes the chosen chapter's details and the GUI of
	/// every non-null chapter.
	/// </summary>
	void OnSaveRestored(Solmevio.Trigger.RenrenorTriggerEvent pEvent)
	{
		if (chapterChosen != null) {
			chapterChosen.SetupChapterDetails ();
		}

		if (chapters != null) {
			for (int i = 0; i < chapters.Count; ++i) {
				if (chapters [i] != null) {
					chapters [i].UpdateChapterGUI ();
				}
			}
		}
	}

	/// <summary>
	/// Activates one open-book model in backgroundBooks and hides all the others. A custom model
	/// named by the book is reused if already present, otherwise loaded and instantiated; if there
	/// is none, the book's BookModelIndex is used.
	/// </summary>
	private void SelectBookBackground()
	{
		int bookModelIndex = -1;
		string customBookPrefab = bookSelectionScreenBook.GetCustomViewAssetName( "BookOpened" );
		
		// A null or empty custom name skips straight to the book's built-in index. An existing
		// copy is matched by name prefix, because instantiated objects get a suffix added to the
		// prefab name.
		if( string.IsNullOrEmpty( customBookPrefab ) == false )
		{
			// If custom model for this book is already instantiated then use it
			for( int i = 0; i < backgroundBooks.Count; ++i )
			{
				GameObject book = backgroundBooks[i];
				if( book.name.StartsWith( customBookPrefab ) == true )
				{
					bookModelIndex = i;
					break;
				}
			}
			
			// If custom book is not instantiated yet, load it and instantiate
			if( bookModelIndex == -1 )
			{
				// If the custom asset fails to load, bookModelIndex stays -1 and the built-in
				// index is used below.
				GameObject customBookObject = GameAssetBundles.LoadBook( customBookPrefab );
				if( customBookObject != null)
				{
					GameObject customBook = (GameObject)GameObject.Instantiate( customBookObject.gameObject );
					// Parented beside the built-in models so it shares their transform space. Its
					// index is the list count before it is added.
					customBook.transform.SetParent( backgroundBooks[0].transform.parent, false );
					bookModelIndex = backgroundBooks.Count;
					backgroundBooks.Add( customBook );
				}
			}
		}
		
		// If the book model is not set yet then get it from the book itself
		if( bookModelIndex == -1 )
		{
			bookModelIndex = bookSelectionScreenBook.BookModelIndex;
		}
		
		// Show the selected book model and hide other books
		for( int i = 0; i < backgroundBooks.Count; ++i )
		{
			// If the index is outside the list, no model stays active.
			backgroundBooks[i].SetActive( i == bookModelIndex );
		}
	}

	/// <summary>
	/// Records each detail element's local scale once, in list order.
	/// AnimateChapterDetailsElementsIn later scales element i back to entry i.
	/// </summary>
	private void InitScreenElementsOriginalScales()
    {
        if (chapterScreenElementsOriginalScales == null)
        {
            chapterScreenElementsOriginalScales = new List<Vector3>();
            for (int i = 0; i < chapterDetailsScreenElements.Count; i++)
            {
                GameObject screenElement = chapterDetailsScreenElements[i];
                chapterScreenElementsOriginalScales.Add(screenElement.transform.localScale);
            }
        }
	}

	/// <summary>
	/// Hides every detail element, lays out the two rows and slides each slot from
	/// CHAPTERS_OUT_POSITION to its row Y with a per-index stagger. The last real chapter's tween
	/// triggers AnimateChapterDetailsElementsIn(true) when it finishes.
	/// </summary>
	private void AnimateChaptersIn()
    {
		for (int i = 0; i < chapterDetailsScreenElements.Count; i++) {
			GameObject chapter = chapterDetailsScreenElements [i];
			chapter.transform.localScale = Vector3.zero;
		}

		// With more than six chapters, the 1–6 container takes the back line and 7–12 the front
		// line; otherwise 1–6 sits in front.
		if (iChapterCount > 6) {
			chapters1to6.localPosition = new Vector3 (BACK_LINE_X_POSITION, chapters1to6.localPosition.y, chapters1to6.localPosition.z);
			chapters7to12.localPosition = new Vector3 (FRONT_LINE_X_POSITION, chapters7to12.localPosition.y, chapters7to12.localPosition.z);
		} else {
			chapters1to6.localPosition = new Vector3 (FRONT_LINE_X_POSITION, chapters1to6.localPosition.y, chapters1to6.localPosition.z);
			chapters7to12.localPosition = new Vector3 (BACK_LINE_X_POSITION, chapters7to12.localPosition.y, chapters7to12.localPosition.z);
		}
        
		int yPos;
		int zPos;
		for (int i = 0; i < chapterList.Count; i++) {
			chapterList [i].gameObject.SetActive (true);
			// Slots beyond the chapter count stay visible but disabled when the book needs two
			// rows, and are hidden when one row is enough.
			if (i < iChapterCount) {
				chapterList [i].GetComponent<Chapter>().SetDisabledChapter (false);
			} else if (iChapterCount > 6) {
				chapterList [i].GetComponent<Chapter>().SetDisabledChapter (true);
			} else {
				chapterList [i].gameObject.SetActive (false);
			}

			GameObject chapter = chapterList[i];
			// Snapped to world Y = CHAPTERS_OUT_POSITION so every slide starts from the same
			// height.
			chapter.transform.position = new Vector3(chapter.transform.position.x, CHAPTERS_OUT_POSITION, chapter.transform.position.z);

			GetChapterObjectPos (i, out yPos, out zPos);
			
			chapter.transform.localPosition = new Vector3(chapter.transform.localPosition.x, chapter.transform.localPosition.y, zPos);

			// The last real chapter is tweened separately below so its tween can carry the
			// completion callback. Slots after it still get a plain tween.
			if (i != iChapterCount - 1)
            {	// All the chapters, exept the last one
				Hashtable parameters = iTween.Hash("y", yPos, "time", chapterInAnimationTime, "delay", chapterInAnimationDelay * i, "easetype", iTween.EaseType.easeOutBack);
				iTween.MoveTo (chapter, parameters);
			}
		}

		// Needs at least one chapter, since iChapterCount 0 would index −1. With 8 chapters and
		// the default 0.075 s stagger, this tween starts after 0.525 s.
		GameObject lastActiveChapter = chapterList[iChapterCount - 1].gameObject;

		GetChapterObjectPos (iChapterCount-1, out yPos, out zPos);
		lastActiveChapter.transform.localPosition = new Vector3(lastActiveChapter.transform.localPosition.x, lastActiveChapter.transform.localPosition.y, zPos);	
		lastActiveChapter.GetComponent<Chapter>().SetDisabledChapter (false);

		Hashtable lastRightChapterHashtable = iTween.Hash("y", yPos, "time", chapterInAnimationTime, "delay", chapterInAnimationDelay * (iChapterCount-1), "easetype", iTween.EaseType.easeOutBack, "oncompletetarget", gameObject, "oncomplete", "AnimateChapterDetailsElementsIn", "oncompleteparams", true);
		iTween.MoveTo(lastActiveChapter, lastRightChapterHashtable);
	}

	/// <summary>
	/// Maps a slot index to its row Y and Z. With 8 chapters, index 3 gets the upper row (370, back
	/// Z) and index 6 the bottom row (250, front Z). With 4 chapters, index 3 gets the bottom row
	/// (250, front Z).
	/// </summary>
	void GetChapterObjectPos(int index, out int yPos, out int zPos)
    {
		if (index < 6) {
			if (iChapterCount > 6) {
				yPos = UPPER_CHAPTERS_IN_POSITION;
				zPos = ORIGINAL_INDIVIDUAL_BACK_CHAPTER_Z_POS;
			} else {
				yPos = BOTTOM_CHAPTERS_IN_POSITION;
				zPos = ORIGINAL_INDIVIDUAL_FRONT_CHAPTER_Z_POS;
			}
		} else if (iChapterCount > 6) {
			yPos = BOTTOM_CHAPTERS_IN_POSITION;
			zPos = ORIGINAL_INDIVIDUAL_FRONT_CHAPTER_Z_POS;
		} else {
			yPos = UPPER_CHAPTERS_IN_POSITION;
			zPos = ORIGINAL_INDIVIDUAL_BACK_CHAPTER_Z_POS;
		}
	}

	/// <summary>
	/// Runs when the book's next-page animation ends. Restores the container depth and the Default
	/// layer, pops the details in without recomputing the chosen chapter, and swaps the animated
	/// book for the static background.
	/// </summary>
	private void AnimateChapterDetailsElementsInOnly()
    {
		chaptersContainer.transform.position =  new Vector3(chaptersContainer.transform.position.x, chaptersContainer.transform.position.y, CHAPTERS_ORIGINAL_Z_POSITION);
		MoveChaptersToLayer("Default");
		AnimateChapterDetailsElementsIn(false);
		backgroundBook.SetActive (true);
		bookSelectionScreenBook.gameObject.SetActive(false);
	}

	#region animations
	
	/// <summary>
	/// Optionally recomputes the chosen chapter, fills the detail panel and medals, then scales
	/// every element back to its recorded scale with a stagger. The loop stops one short so that
	/// the last element's tween can call CheckUnlockNextStage.
	/// </summary>
	private void AnimateChapterDetailsElementsIn(bool updateChosenChapters = true)
    {
        if (updateChosenChapters)
        {
			UpdateChapters ();
		}
		chapterChosen.SetupChapterDetails ();
		SetupChapterMedals ();

		for (int i = 0; i < chapterDetailsScreenElements.Count - 1; i++) {
			GameObject chapterDetailsScreenElement = chapterDetailsScreenElements [i];
			float animationDelay = elementsPopInAnimationDelay * i;
			// Element i plays its sound at the same delay as its pop; see m_sElementsAudioSettings
			// for how the match works.
			if (m_sElementsAudioSettings.Contains("" + i))
            {
				SoundManager.PlayObjectIn( animationDelay );
            }
			
			Hashtable parameters = iTween.Hash( "scale", chapterScreenElementsOriginalScales[i], "time", elementsPopInAnimationTime, "delay", animationDelay, "easetype", iTween.EaseType.easeOutBack);
			
			iTween.ScaleTo(chapterDetailsScreenElement, parameters);
		}

		// The last element starts after (Count − 1) × delay seconds; with 5 elements and a 0.075 s
		// stagger, that is 0.3 s.
		Hashtable lastBookHandlerParameters = iTween.Hash("scale", chapterScreenElementsOriginalScales[chapterDetailsScreenElements.Count-1], "time", elementsPopInAnimationTime, "delay", elementsPopInAnimationDelay * (chapterDetailsScreenElements.Count-1), "easetype", iTween.EaseType.easeOutBack, "oncomplete", "CheckUnlockNextStage", "oncompletetarget", gameObject);

		iTween.ScaleTo(chapterDetailsScreenElements[chapterDetailsScreenElements.Count-1], lastBookHandlerParameters);
	}

	/// <summary>
	/// Runs once the pop-in finishes. Input is enabled first, then the first matching case wins: a
	/// pending book unlock goes back one screen; a pending congratulations shows a popup, with
	/// input off until the popup calls EnableInput, and clears and saves the flag; otherwise a rate
	/// popup may open; if none of these apply, screen input is enabled and the daily-reward check
	/// fires.
	/// </summary>
	private void CheckUnlockNextStage()
    {
		EnableInput();
		RenrenorTriggerManager.TriggerEvent (PooksGameEvents.OnFinishBookOpen);

		// A nonzero value from GetBookToUnlock is treated as a pending unlock.
		if (PlayerStatus.Instance.GetBookToUnlock () != 0) {
			Singleton<Screens>.Instance.BackScreen ();
		}
		else if (PlayerStatus.Instance.IsCongratulations ()) {
			DisableInput (false);

			Singleton<PopUpManager>.Instance.ShowMessagePopup (StringTable.GetText("CONGRATS_TITLE"), StringTable.GetText("CONGRATS_DESC"), StringTable.GetText("confirm"), gameObject, "EnableInput");

			PlayerStatus.Instance.SetCongratulations (false);
			PlayerStatus.Instance.Save ();
		}
        else if(RenrenorTimerUtility.IsSynchronizedWithServer && !PlayerPrefsX.GetBool("PlayerRatedGame") && IsTimeToAskForRate())
        {
            // Show rate pop-up
            Singleton<PopUpManager>.Instance.ShowRateMePopUp();
        }
		else
		{
			Singleton<Screens>.Instance.EnableInput (true, string.Empty);
            PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.CheckForDailyReward);
		}
	}

    /// <summary>
    /// Three gates must all pass. First, the session must be at least AskForRateStartupCooldown
    /// minutes old: with a value of 5, at 3 minutes the result is false. Second, stage
    /// MinStageToAskForRate must be unlocked. Third, the player must never have been asked, or more
    /// than AskForRateCooldown minutes must have passed since the last ask, measured in server
    /// time.
    /// </summary>
    private bool IsTimeToAskForRate()
    {
        bool bShouldAskForRating = false;
        // Session length is taken from Time.realtimeSinceStartup, so it counts from application
        // start.
        double dCurrentSessionMinutes = TimeSpan.FromSeconds(Time.realtimeSinceStartup).TotalMinutes;
        int iSessionCooldownMinutes = GameManager.GetInstance().GameDefs.GetInt("AskForRateStartupCooldown", 0);

        // Don't ask until X minutes in the current session
        if (dCurrentSessionMinutes >= iSessionCooldownMinutes)
        {
            int iMinStageToAskForRate = GameManager.GetInstance().GameDefs.GetInt("MinStageToAskForRate", 0);
            // Don't ask until stage X is unblocked
            if (PlayerStatus.Instance.IsLevelUnblocked(iMinStageToAskForRate))
            {
                double dMinMinutesToAskForRate = GameManager.GetInstance().GameDefs.GetDouble("AskForRateCooldown", 0);
                // A stored value of zero or less counts as never asked.
                long iLastTimeAskedForRate = PlayerPrefsX.GetLong("AskForRateLastTime");
                // Has asked for rate before?
                if (iLastTimeAskedForRate > 0)
                {
                    // The stored long is read as DateTime ticks.
                    DateTime lastTimeDateTime = new DateTime(iLastTimeAskedForRate);
                    TimeSpan timeSinceLastAsking = RenrenorTimerUtility.GetServerTimeDate() - lastTimeDateTime;

                    // Ask for rate every X minutes
                    bShouldAskForRating = timeSinceLastAsking.TotalMinutes > dMinMinutesToAskForRate;
                }
                else
                {
                    bShouldAskForRating = true;
                }
            }
        }

        return bShouldAskForRating;
    }

	/// <summary>
	/// Turns to the next page: closes an open ranking (CloseRankingCallback then clears it), blocks
	/// screen input and pops the details out. NextPage runs when the last element has shrunk.
	/// </summary>
	public void MoveToChapterPage()
    {
		SmallRanking ranking = chapterDetails.Ranking;
        if (ranking.Touched)
        {
			ranking.CloseRanking(gameObject, "CloseRankingCallback");
        }

		Screens.Instance.EnableInput (false, string.Empty);

		AnimateChapterDetailsElementsOut(gameObject, "NextPage");
		SoundManager.PlayBookPageTurns (0f);

    }

	void CloseRankingCallback()
    {
		SmallRanking ranking = chapterDetails.Ranking;
		ranking.Clear();
    }

	/// <summary>
	/// Hands the view to the animated book. The chapters move to the page-turn Z and the Menu layer
	/// while the page turns, and AnimateChapterDetailsElementsInOnly runs when the animation ends.
	/// </summary>
	private void NextPage()
    {
		bookSelectionScreenBook.gameObject.SetActive(true);
		backgroundBook.SetActive (false);
		chaptersContainer.transform.position = new Vector3(chaptersContainer.transform.position.x, chaptersContainer.transform.position.y, ON_TURN_PAGE_CHAPTERS_Z_POSITION);
		MoveChaptersToLayer ("Menu");
        bookSelectionScreenBook.PlayNextPageAnimation(AnimateChapterDetailsElementsInOnly, false);
	}

	private void MoveChaptersToLayer(string layerName)
    {
		int i = 0;
		foreach (GameObject chapter in chapterList)
        {
			MoveGameObjectToLayer(chapter, layerName);
			i++;
		}
    }

	/// <summary>
	/// Sets the layer on the object, then recursively on every descendant, depth first.
	/// </summary>
	private void MoveGameObjectToLayer(GameObject gameObject, string layerName)
    {
		gameObject.layer = LayerMask.NameToLayer(layerName);

		if (gameObject.transform.childCount > 0)
        {
			for (int i = 0; i < gameObject.transform.childCount; i++)
            {
				MoveGameObjectToLayer(gameObject.transform.GetChild(i).gameObject, layerName);
			}
		}
	}

    /// <summary>
    /// Disables input with bPageTurned true, then shrinks all details to zero with the same delay
    /// (no stagger). Only the last element's tween carries the callback, which is sent to
    /// callbackTarget.
    /// </summary>
    private void AnimateChapterDetailsElementsOut(GameObject callbackTarget, string callback)
    {
		DisableInput(true);

		for (int i = 0; i < chapterDetailsScreenElements.Count - 1; i++) {
			GameObject chapterDetailsScreenElement = chapterDetailsScreenElements [i];

			// Every element uses the same fixed delay rather than i × delay, so they all shrink
			// together.
			Hashtable parameters = iTween.Hash("scale", Vector3.zero, "time", elementsPopInAnimationTime, "delay", elementsPopInAnimationDelay, "easetype", iTween.EaseType.easeInBack);
			iTween.ScaleTo(chapterDetailsScreenElement, parameters);
		}
        
		Hashtable lastBookHandlerParameters = iTween.Hash("scale", Vector3.zero, "time", elementsPopInAnimationTime, "delay", elementsPopInAnimationDelay, "easetype", iTween.EaseType.easeInBack, "oncomplete", callback, "oncompletetarget", callbackTarget);
		iTween.ScaleTo(chapterDetailsScreenElements[chapterDetailsScreenElements.Count-1], lastBookHandlerParameters);
	}

	/// <summary>
	/// Slides every chapter slot to CHAPTERS_OUT_POSITION and shrinks every detail element with no
	/// delay. The callback fires on callbackTarget when the last detail element finishes.
	/// </summary>
	private void AnimateAllElemetsOut(GameObject callbackTarget, string callback)
    {
		DisableInput();

		for (int i = 0; i < chapterList.Count; i++)
		{
			GameObject chapter = chapterList[i];

			if (i < chapterList.Count/2)
			{
				Hashtable parameters = iTween.Hash ("y", CHAPTERS_OUT_POSITION, "time", chapterInAnimationTime, "easetype", iTween.EaseType.easeOutBack);
				iTween.MoveTo (chapter, parameters);
			} else 
			{
				Hashtable parameters = iTween.Hash ("y", CHAPTERS_OUT_POSITION, "time", chapterInAnimationTime, "easetype", iTween.EaseType.easeOutBack);
				iTween.MoveTo (chapter, parameters);
			}
		}

		for (int i = 0; i < chapterDetailsScreenElements.Count - 1; i++)
		{
			GameObject chapterDetailsScreenElement = chapterDetailsScreenElements[i];
			
			Hashtable parameters = iTween.Hash("scale", Vector3.zero, "time", elementsPopInAnimationTime, "easetype", iTween.EaseType.easeInBack);
			iTween.ScaleTo(chapterDetailsScreenElement, parameters);
		}
		
		Hashtable lastBookHandlerParameters = iTween.Hash("scale", Vector3.zero, "time", elementsPopInAnimationTime, "easetype", iTween.EaseType.easeInBack, "oncomplete", callback, "oncompletetarget", callbackTarget);
		iTween.ScaleTo(chapterDetailsScreenElements[chapterDetailsScreenElements.Count-1], lastBookHandlerParameters);
	}
	#endregion

	#region input
	/// <summary>
	/// Turns on input for the menu, every chapter collider, the screens and the detail panel. It is
	/// also the target of the string callbacks named "EnableInput".
	/// </summary>
	private void EnableInput()
    {
		inputEnabled = true;
		Menu.Instance.EnableInput();
		
		foreach (GameObject chapter in this.chapterList) {
			chapter.GetComponent<Collider>().enabled = true;
		}
		Screens.Instance.EnableInput(true, string.Empty);
		chapterDetails.EnableInput();
	}

	/// <summary>
	/// Mirror of EnableInput; bPageTurned is only forwarded to chapterDetails.
	/// </summary>
	private void DisableInput(bool bPageTurned = false)
	{
		inputEnabled = false;
		Menu.Instance.DisableInput();
		
		foreach (GameObject chapter in chapterList)
        {
			chapter.GetComponent<Collider>().enabled = false;
		}
		Screens.Instance.EnableInput(false, string.Empty);
		chapterDetails.DisableInput( bPageTurned );
	}
	#endregion

	/// <summary>
	/// Chooses the chapter to highlight after the entry animation, based on the last level the
	/// player played.
	/// </summary>
	private void UpdateChapters()
	{
		// If user didnt play yet, chapter chosen wont be changed
		if (PlayerStatus.Instance.LastPlayedLevel <= 0) {
			// No level played yet, so the first slot is chosen.
			UpdateChapterChosen (chapterList [0].GetComponent<Chapter> ());
			return;
		}

		// Finding the book played
        // Just an easy way to check wich book was played
		int bookPlayed = bookSelectionScreenBook.BookId;
		int levelPlayed = PlayerStatus.Instance.LastPlayedLevel;

		int chapterReached = 0;
		int totalNumberOfBooks = LoadManager.Instance.GetNumberOfBooks ();

		int total = 0;
		// Converts the global level number into a chapter of this book by subtracting the chapter
		// counts of earlier books. For book 3 after two 12-chapter books, level 27 gives 27 − 24 =
		// 3.
		for (int i = 0; i < totalNumberOfBooks; i++)
		{
			if (bookPlayed - 1 == i)
			{
				chapterReached = levelPlayed - total;
				break;
			}
			total += LoadManager.Instance.GetNumberOfChapters ((i + 1).ToString ());
		}

		// If the result falls outside this book, for example because the last level played belongs
		// to another book, the same rule as in Init is used, except that the first match returns.
		if (chapterReached <= 0 || chapterReached > iChapterCount) {
			for (int i = 0; i < iChapterCount; i++) {
				if (PlayerStatus.Instance.IsLevelUnblocked (chapterList [i].GetComponent<Chapter> ().ChapterID)) {
					if (!PlayerStatus.Instance.IsLevelUnblocked (chapterList [i].GetComponent<Chapter> ().ChapterID + 1) || i + 1 == iChapterCount) {
						UpdateChapterChosen (chapterList [i].GetComponent<Chapter> ());
						return;
					}
				}
			}
		}
		
		UpdateChapterChosen (chapterList[chapterReached - 1].GetComponent<Chapter>());
	}

	private void AnimateChaptersOut()
    {
	}

	/// <summary>
	/// Rebuilds fresh game-mode and condition objects from the ids of the level just played, reuses
	/// that level's boards and settings, and stores the resulting Level as levelBeingPlayed.
	/// </summary>
	public void RetryLevel()
	{
		this.newGameMode = new GameMode(this.levelBeingPlayed.GameMode.Id);
		this.newCondition = new Condition(this.levelBeingPlayed.Condition.Id);
		this.lAdditionalConditions = new List<Condition>();

		// Only dark and bomb additional conditions are recreated; any other id is left out of the
		// new list.
		for (int i = 0; i < this.levelBeingPlayed.AdditionalConditions.Count; i++)
        {
			Condition cond = this.levelBeingPlayed.AdditionalConditions[i];
			switch (cond.Id)
            {
			case ConditionId.DARK_POTION_CONDITION:
				Condition newCondition = new DarkPotionCondition();
				this.lAdditionalConditions.Add(newCondition);
				break;
			case ConditionId.BOMB_POTION_CONDITION:
				newCondition = new BombPotionCondition();
				this.lAdditionalConditions.Add(newCondition);
				break;
			default:
				break;
			}
		}

		string missionText = string.Empty;
		switch (this.levelBeingPlayed.GameMode.Id) {
		case GameModeId.DECOMPOSITION:
			this.newGameMode = new Decomposition();
			missionText = "Eliminate all potions";
			break;
		case GameModeId.ELIMINATE_POTIONS:
			this.newGameMode = new EliminatePotions();
			missionText = "Eliminate all potions";
			break;
		case GameModeId.DOUBLE_COMBINATIONS:
			this.newGameMode = new DoubleCombination(levelBeingPlayed.WinningValue);
			missionText = "Combine a potion at every turn";
			break;
		case GameModeId.MADNESS:

			// ChapterNumber is parsed to reload this chapter's JSON, and int.Parse throws if it is
			// not numeric. The defaults below match Init.
			int chapterNumber = int.Parse(levelBeingPlayed.ChapterNumber);
			JSONNode pChapterData = LoadManager.Instance.GetChapterDataWithId(chapterNumber);
			int num_spawns;
			int num_spawns_no_comb;

			// Default values
			if (pChapterData ["level"] ["num_spawns"] == null || !int.TryParse((string)pChapterData ["level"] ["num_spawns"], out num_spawns))
			{
				num_spawns = 1;
			}

			if (pChapterData ["level"] ["num_spawns_no_comb"] == null || !int.TryParse((string)pChapterData ["level"] ["num_spawns_no_comb"], out num_spawns_no_comb))
			{
				num_spawns_no_comb = 3;
			}

			this.newGameMode = new Madness(levelBeingPlayed.WinningValue, num_spawns, num_spawns_no_comb);
			missionText = "Combine a potion at every turn";
			break;
		case GameModeId.GIVE_AND_TAKE:

			int chapterNumberGnT = int.Parse(levelBeingPlayed.ChapterNumber);
			JSONNode pChapterDataGnT = LoadManager.Instance.GetChapterDataWithId(chapterNumberGnT);
			
			int num_spawnsGnT;
			int num_removesGnT;
			int max_combinationsGnT;
			
			// Default values
			if (pChapterDataGnT ["level"] ["num_spawns"] == null || !int.TryParse((string)pChapterDataGnT ["level"] ["num_spawns"], out num_spawnsGnT))
			{
				num_spawnsGnT = 1;
			}
			
			if (pChapterDataGnT ["level"] ["num_removes"] == null || !int.TryParse((string)pChapterDataGnT ["level"] ["num_removes"], out num_removesGnT))
			{
				num_removesGnT = 1;
			}
			
			if (pChapterDataGnT ["level"] ["max_combinations"] == null || !int.TryParse((string)pChapterDataGnT ["level"] ["max_combinations"], out max_combinationsGnT))
			{
				max_combinationsGnT = 0;
			}
			
			this.newGameMode = new GiveAndTake(levelBeingPlayed.WinningValue, num_spawnsGnT, num_removesGnT, max_combinationsGnT);
			missionText = "Combine a potion at every turn";
			break;
		case GameModeId.COMBINATIONS:
			this.newGameMode = new Pooks.Combinations(levelBeingPlayed.Combinations);
			missionText = "To win, you need to achieve:\n";
			foreach (Vector2 comb in levelBeingPlayed.Combinations)
            {
				string missionText2 = missionText;
				missionText = string.Concat(new object[]
				                           {
					missionText2,
					comb.y,
					" potions of the value ",
					comb.x,
					"\n"
				});
			}
			break;
		case GameModeId.DELIVER_POTION:
			this.newGameMode = new Pooks.DeliverPotion(levelBeingPlayed.CoordinatesAndValues);
			missionText = "Deliver potions to the indicated game board cells";
			break;
		case GameModeId.ENDLESS:
			this.newGameMode = new Pooks.Endless();
			break;
		case GameModeId.PAINT_BOARD:
			this.newGameMode = new Pooks.PaintBoard(levelBeingPlayed.Coordinates);
			missionText = "Combine potions over market game board cells";
			break;
		case GameModeId.POTIONS_ON_BOARD:
			this.newGameMode = new Pooks.PotionBoard(levelBeingPlayed.PotionsOnBoard);
			missionText = "You need to keep:\n";
			foreach (KeyValuePair<PotionValue, int> item in this.potionsBoardWin)
            {
				missionText = string.Concat(new object[]
				                            {
					missionText,
					item.Value,
					" potions of value ",
					Math.Pow(2.0, (double)((int)item.Key + 1)),
					"\n"
				});
			}
			missionText += "on screen at same time to win.";
			break;
		case GameModeId.SCORE:
			this.newGameMode = new Pooks.Score(levelBeingPlayed.WinningValue);
			missionText = "Score " + winningCondition + " points";
			break;
        case GameModeId.UNFREEZE:
            this.newGameMode = new Pooks.Unfreeze();
            break;
		default:
			Debug.LogError ("Not founded Game Mode");
			break;
		}

		// Time and moves conditions are rebuilt with ConditionToLose. Any other id keeps the plain
		// Condition built from the id at the top of the method.
		switch (this.levelBeingPlayed.Condition.Id) {
		case ConditionId.TIME_CONDITION:
			this.newCondition = new TimeCondition(this.levelBeingPlayed.ConditionToLose);
			missionText = missionText + " in " + this.loseValue + " seconds";
			break;
		case ConditionId.MOVES_CONDITION:
			this.newCondition = new MovesCondition(this.levelBeingPlayed.ConditionToLose);
			missionText = missionText + " in " + this.loseValue + " moves";
			break;
		default:
			break;
		}

		// Everything except the mode, the conditions and orderOnBook is copied from the previous
		// Level.
		Level startLevel = new Level(this.levelBeingPlayed.LevelIndex, this.orderOnBook, this.newGameMode, this.newCondition, lAdditionalConditions, this.levelBeingPlayed.Boards, this.levelBeingPlayed.TilesToSpawnOnStart, this.levelBeingPlayed.SpecialTiles, this.levelBeingPlayed.GoalText, this.levelBeingPlayed.GameScreen, this.levelBeingPlayed.WinningValue, this.levelBeingPlayed.Combinations, this.levelBeingPlayed.Coordinates, this.levelBeingPlayed.CoordinatesAndValues, this.levelBeingPlayed.PotionsOnBoard, this.levelBeingPlayed.ConditionToLose, this.levelBeingPlayed.StarCondition, this.levelBeingPlayed.BookName, this.levelBeingPlayed.LevelID, this.levelBeingPlayed.CurrencyOnWin, this.levelBeingPlayed.CurrencyOnLose, this.levelBeingPlayed.BookBackground, this.LevelBeingPlayed.ChapterNumber, this.LevelBeingPlayed.SpawnRules);
		UpdateLevelBeingPlayed (startLevel);
	}

	/// <summary>
	/// Saves only a new best score: with 500 saved, a score of 450 keeps 500 and a score of 600
	/// replaces it.
	/// </summary>
	public void SaveLevelScore(int score)
    {
		if (score > PlayerStatus.Instance.GetScorePerLevel(levelBeingPlayed.LevelID))
        {
            PlayerStatus.Instance.SaveScorePerLevel(levelBeingPlayed.LevelID, score);
        }
	}
	
	/// <summary>
	/// Hardware back handler. It acts only while input is enabled and then unregisters itself, so
	/// it runs at most once per visit to the screen.
	/// </summary>
	protected void BackToBookSelectionScreenFromBackInput()
	{
		if (inputEnabled) {
			Screens.Instance.BackScreen ();
			RenrenorBackButton.Instance.RemoveCallback (BackToBookSelectionScreenFromBackInput);
		}
	}

	/// <summary>
	/// Leaves for book selection: updates the screen state, deselects every chapter, blocks input,
	/// fades the shadow out and closes the book. With an open ranking, the close animation waits
	/// for the ranking to close.
	/// </summary>
	public void BackToBookSelectionScreen()
    {
		if (inputEnabled) {
            Screens.Instance.UpdateActualScreen(Screens.ScreensEnum.BOOK);
			RenrenorBackButton.Instance.RemoveCallback(BackToBookSelectionScreenFromBackInput);

			foreach(var chapter in chapterList)
				chapter.GetComponent<Chapter>().DeselectChapter();

			DisableInput(false);
            // CloseRanking calls StartCloseBookAnimation by name on this object when it finishes.
            if (chapterDetails.Ranking.Touched)
            {                
				chapterDetails.Ranking.CloseRanking(gameObject, "StartCloseBookAnimation");
            }
            else
            {
                StartCloseBookAnimation();
            }
			HideShadowOverlay ();
			Menu.Instance.ShowOtherLabels(false);

			RenrenorTriggerManager.RemoveEvent ("OKTLIB_ON_SAVE_RESTORED", OnSaveRestored);
		}
	}

	/// <summary>
	/// Shrinks everything out, then BackToBookSelectionAnimationEnded reactivates the
	/// book-selection screen.
	/// </summary>
	void StartCloseBookAnimation()
	{
		AnimateAllElemetsOut(gameObject, "BackToBookSelectionAnimationEnded");
	}
	
	/// <summary>
	/// Reactivates book selection and hides this page. The !bookSelectionScreen test uses Unity's
	/// object check, so a destroyed reference also triggers the lookup through Screens.
	/// </summary>
	private void BackToBookSelectionAnimationEnded()
    {
		if (!bookSelectionScreen)
        {
			bookSelectionScreen = Screens.Instance.BookSelecionScreen.gameObject;
		}
		bookSelectionScreen.SetActive(true);
		gameObject.SetActive(false);

		bookSelectionScreen.GetComponent<BookSelectionScreen>().CloseBook();
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Makes the given chapter the chosen one and, outside network mode, animates the selection
	/// change.
	/// </summary>
	public void UpdateChapterChosen(Chapter chapterChosen)
    {
        // A null chapter is ignored and the current choice stays.
        if (chapterChosen == null)
        {
            return;
        }

		this.chapterChosen = chapterChosen;

		// In network mode only the reference is stored; there is no selection animation.
		if (m_bNetwork == true)
        {
			return;
        }

		// If the chapter is already selected, nothing is animated again.
		if (!this.chapterChosen.IsSelected)
        {
			int yPos;
			int zPos;

			// Any other selected chapter is deselected and eased back to its row Y over 0.2 s.
			for (int i = 0; i < iChapterCount; i++)
            {
				GetChapterObjectPos (i, out yPos, out zPos);
				Chapter chapter = chapterList[i].GetComponent<Chapter>();
				if (chapter.IsSelected)
                {
					chapter.DeselectChapter ();
					Hashtable hash = new Hashtable();
					hash.Add ("y", yPos);
					hash.Add ("time", 0.2f);
					iTween.MoveTo (chapterList [i].gameObject, hash);
				}
			}

			this.chapterChosen.SelectChapter ();
			Hashtable animationHash = new Hashtable();
			// The slot index is needed because row and depth depend on it.
			int chapterIndex = chapterList.IndexOf (this.chapterChosen.gameObject);

			GetChapterObjectPos (chapterIndex, out yPos, out zPos);
			// The chosen chapter moves to its row Y minus chapterAnimatonAmount: row 250 with an
			// amount of 30 tweens to 220.
			animationHash.Add ("y", yPos - this.chapterAnimatonAmount);
			animationHash.Add ("time", 0.2f);
			iTween.MoveTo (this.chapterChosen.gameObject, animationHash);
		}
	}

	/// <summary>
	/// The index is checked against the chapters list built by Init; out-of-range values are
	/// ignored.
	/// </summary>
	public void SetChapterChoosen(int iIndex)
	{
        if (iIndex < 0 || iIndex >= chapters.Count)
        {
            return;
        }
		UpdateChapterChosen (chapters [iIndex]);
	}
	
	public void UpdateLevelBeingPlayed(Level levelBeingPlayed)
    {
		this.levelBeingPlayed = levelBeingPlayed;
	}
	
	/// <summary>
	/// Starts the chosen chapter: saves it as the last level, checks energy and fires the start
	/// events, then animates out toward gameplay. Without enough energy, the get-more-lives screen
	/// opens instead.
	/// </summary>
	public void GoToGameplayScreen()
    {	
		PlayerStatus.Instance.SaveLastLevel(chapterChosen.ChapterID);
		
		// LivesPerPlay defaults to 1. When ConsumeOnlyWhenLose is set (default true), no energy is
		// taken at this point.
		int energyPerPlay = Solmevio.Patterns.SingletonClass<GameManager>.GetInstance().PlayerDefs.GetInt("LivesPerPlay", 1);
		bool bHasenoughEnergy = PlayerStatus.Instance.HasEnoughEnergy(energyPerPlay, false);
		if (bHasenoughEnergy)
		{
			bool bConsumeOnlyWhenLose = Solmevio.Patterns.SingletonClass<GameManager>.GetInstance().PlayerDefs.GetBool("ConsumeOnlyWhenLose", true);
            if(!bConsumeOnlyWhenLose)
            {
                PlayerStatus.Instance.ConsumeEnergy(energyPerPlay);
                string chapterName = RenrenorClassExtensions.toTitleCase(ChapterChosed.name);
                PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnEnergyConsumed, new object[] { energyPerPlay, chapterName });
            }
            int chapterNumber = chapterChosen.LevelIndex;
            int chapterId = chapterChosen.ChapterID;
            string bookName = RenrenorClassExtensions.toTitleCase(chapterChosen.BookName);
            PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnChapterStarted, new object[] { bookName, chapterNumber });
            PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnChapterStarted, new object[] { chapterId });

			// If energy is zero or less after that, both no-more-energy events fire, but the
			// chapter still starts.
			int currentEnergy = PlayerStatus.Instance.GetEnergy();
			if( currentEnergy <= 0 )
			{
				string screen = RenrenorClassExtensions.toTitleCase(Screens.Instance.ActualScreen.ToString());
				PooksRenrenorTriggerManager.TriggerEvent( PooksAnalyticsEvents.OnNoMoreEnergy, new object[] { screen } );
				PooksRenrenorTriggerManager.TriggerEvent( PooksGameEvents.OnNoMoreEnergy, new object[] { 1 } );
			}
    
			Screens.Instance.EnableInput (false, string.Empty);
			RenrenorTriggerManager.RemoveEvent ("OKTLIB_ON_SAVE_RESTORED", OnSaveRestored);

            // With the ranking open, the medals are shown again before leaving; otherwise
            // everything animates out and MoveToGameplayPage follows.
            if (chapterDetails.Ranking.Touched)
            {
				chapterDetails.Ranking.CloseRanking(gameObject, "ShowMedalsAndMoveToGameplayPage");
            }
            else
            {
				AnimateAllElemetsOut(gameObject, "MoveToGameplayPage");
			}
		}
		else
		{
			// The chapter is saved as the last level even on this branch.
			Singleton<Screens>.Instance.OpenGetMoreLives();
		}
	}

	/// <summary>
	/// Starts or reuses the additive gameplay-scene load with activation held back, so the scene
	/// loads while the book's move animation plays. ChangeToGameplayScreen runs when that animation
	/// ends.
	/// </summary>
	private void MoveToGameplayPage()
    {
		GetGameplaySceneOperation (false).allowSceneActivation = false;
		SoundManager.PlayTransitionGameplay ();

		backgroundBook.SetActive (false);
		bookSelectionScreenBook.gameObject.SetActive(true);
        bookSelectionScreenBook.PlayMoveToGameplayScreen(ChangeToGameplayScreen);

		HideShadowOverlay (0.25f);

    }

	/// <summary>
	/// Path taken after the ranking has closed: pops the medals back to full scale, then
	/// AnimateElementsOutAndGoToGameplay leaves. Only medals[0] carries the callback; all medals
	/// share one time and delay, so they finish together.
	/// </summary>
	private void ShowMedalsAndMoveToGameplayPage()
    {
		DisableInput(false);
		for (int i = 1; i < medals.Count; i++) {
			GameObject medal = medals [i];
			Hashtable parameters = iTween.Hash("scale", new Vector3(ORIGINAL_MEDAL_SCALE, ORIGINAL_MEDAL_SCALE, ORIGINAL_MEDAL_SCALE), "time", elementsPopInAnimationTime, "delay", elementsPopInAnimationDelay, "easetype", iTween.EaseType.easeOutBack);
			iTween.ScaleTo(medal, parameters);
		}

		Hashtable lastMedalParameters = iTween.Hash("scale",new Vector3(ORIGINAL_MEDAL_SCALE, ORIGINAL_MEDAL_SCALE, ORIGINAL_MEDAL_SCALE), "time", elementsPopInAnimationTime, "delay", elementsPopInAnimationDelay, "easetype", iTween.EaseType.easeOutBack, "oncomplete", "AnimateElementsOutAndGoToGameplay", "oncompletetarget", gameObject);
		iTween.ScaleTo(medals[0], lastMedalParameters);
	}

	private void AnimateElementsOutAndGoToGameplay()
    {
		AnimateAllElemetsOut(gameObject, "MoveToGameplayPage");
	}

	/// <summary>
	/// Hides the menu, records the screen change (outside network mode hides the intro instead) and
	/// starts the coroutine that activates the gameplay scene.
	/// </summary>
	public void ChangeToGameplayScreen()
	{
		Menu.Instance.gameObject.SetActive(false);

		if (m_bNetwork == true)
        {
			Screens.Instance.IntroScreen.gameObject.SetActive(false);
        }
		else
		{
			Screens.Instance.UpdateActualScreen(Screens.ScreensEnum.GAMEPLAY);
		}

		StartCoroutine( _LoadGameplayScreen() );
	}

	/// <summary>
	/// Shared by every instance because it is static. It holds the pending or finished
	/// gameplay-scene load and is cleared in OnDestroy.
	/// </summary>
	private static AsyncOperation m_pGameplayScene = null;
    /// <summary>
    /// Lets the preloaded scene activate and waits for it to finish loading. In network mode it
    /// then waits for a match, and finally builds the level and hides the book screens.
    /// </summary>
    private System.Collections.IEnumerator _LoadGameplayScreen()
    {
		// Reuses the operation MoveToGameplayPage started; a new load is started only if none
		// exists.
		GetGameplaySceneOperation( false ).allowSceneActivation = true;
        while( !m_pGameplayScene.isDone )
            yield return null;

		if( m_bNetwork == true )
		{
			GameNetworkController pNetworkController = SingletonComponent<GameNetworkController>.GetInstance();
			if (pNetworkController != null)
			{
				pNetworkController.FindMatchFree( ChapterChosed.ChapterID.ToString().ToString() );
	
				NETWORK_STATE eState;
				
				// Polls once per frame until the state is Connected. Leaving the game outside a
				// server transition ends the coroutine, which skips level creation and everything
				// below.
				do 
				{
					eState = pNetworkController.GetNetworkState();
	
					if (eState == NETWORK_STATE.LeavingGame)
					{
						if (!pNetworkController.IsServerTransition())
						{
							UnityEngine.Debug.Log("break LoadGameplayScreen");
							yield break;
						}
					}
	
					yield return null;
				}
				while( eState != NETWORK_STATE.Connected );
			}
		}
        
        RenrenorBackButton.Instance.AddCallback( Screens.Instance.OpenPause );

		Screens.Instance.EnableInput (true, string.Empty);

		// Background priority: the chapter JSON's book_background first, then the book's own
		// background, otherwise 0.
		int iBackground = 0;
		if (m_iBookBackground != null) {
			iBackground = (int)m_iBookBackground;
		} else if (bookSelectionScreenBook != null)
        {
			iBackground = bookSelectionScreenBook.BookBackground;
		}

		if( m_bNetwork == true)
        {
			ChapterChosed.CreateLevel (iBackground);
			
			if (tk2dUIManager.Instance != null && tk2dUIManager.Instance.UICamera != null)
            {
				tk2dUIManager.Instance.UICamera.gameObject.SetActive (false);
			}
        }
		else
		{
			bookSelectionScreenBook.gameObject.SetActive(false);
			bookSelectionScreenBook.EnableLoading(false);
			
			if (bookSelectionScreen == null) {
				bookSelectionScreen = Screens.Instance.BookSelecionScreen.gameObject;
			}

			bookSelectionScreen.GetComponent<BookSelectionScreen>().SetParameters();
			ChapterChosed.CreateLevel (iBackground);

			// The book-selection cameras and every renderer under both screens are turned off so
			// that only the gameplay scene draws. MoveFromGamplayPage turns them back on.
			Camera[] cameras = bookSelectionScreen.GetComponentsInChildren<Camera>();
			for (int i = 0; i < cameras.Length; i++)
			{
				cameras[i].gameObject.SetActive(false);
			}
			
			Renderer[] r1 = bookSelectionScreen.GetComponentsInChildren<Renderer>();
			Renderer[] r2 = GetComponentsInChildren<Renderer>();
			
			// Concatenates both renderer arrays: r1 first, then r2 starting at offset r1.Length.
			Renderer[] renderers = new Renderer[r1.Length + r2.Length];
			Array.Copy(r1, renderers, r1.Length);
			Array.Copy(r2, 0, renderers, r1.Length, r2.Length);
			
			for (int i = 0; i < renderers.Length; i++)
			{
				renderers[i].enabled = false;
			}

			if (tk2dUIManager.Instance.UICamera != null)
			{
				tk2dUIManager.Instance.UICamera.gameObject.SetActive (false);
			}
		}
	}
        
	/// <summary>
	/// Returns the shared load handle. A new additive load starts when none exists or when
	/// bForceNew is true; otherwise the existing pending or finished operation is returned
	/// unchanged.
	/// </summary>
	public static AsyncOperation GetGameplaySceneOperation(bool bForceNew)
    {
        bool bLoadNewRequest = false;
        
        if (m_pGameplayScene == null)
        {
            bLoadNewRequest = true;
        }

        if (bForceNew)
        {
            bLoadNewRequest = true;
        }

        if (bLoadNewRequest)
        {
            m_pGameplayScene = SceneManager.LoadSceneAsync("01_Gameplay", LoadSceneMode.Additive);
        }

        return m_pGameplayScene;
    }
        
	/// <summary>
	/// Returns from gameplay. Network plays and plays started from the intro go back to the intro;
	/// all others run the book's return animation and re-enable the cameras and renderers hidden in
	/// _LoadGameplayScreen.
	/// </summary>
	public void MoveFromGamplayPage()
    {
		RenrenorBackButton.Instance.RemoveCallback (Screens.Instance.OpenPause);
		PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.ExitStage);

		// A play started from the intro (the battle, the endless mode) goes back to the intro.
		if( m_bNetwork == true || Screens.Instance.PreviousScreen == Screens.ScreensEnum.INTRO )
        {
			// Stops coroutines such as _LoadGameplayScreen that may still be waiting on the
			// network.
			StopAllCoroutines();

			SceneManager.UnloadScene("01_Gameplay");
            // After the unload, a new load is requested and held back, so the next
            // GoToGameplayScreen finds the scene already loading.
            GetGameplaySceneOperation(true).allowSceneActivation = false;

            // The intro left by its door (the endless mode) is built again, as the way back from the shelf does.
            if (m_bNetwork == false)
            {
                Singleton<Screens>.Instance.BackToIntroScreen();
            }
            Singleton<Screens>.Instance.IntroScreen.gameObject.SetActive(true);
            
            if (tk2dUIManager.Instance.UICamera != null)
            {
				tk2dUIManager.Instance.UICamera.gameObject.SetActive (true);
			}

            Menu.Instance.gameObject.SetActive(true);
        }
        else
        {
            // Looked up through Screens when the serialized reference is empty.
            if (bookSelectionScreen == null)
            {
                bookSelectionScreen = Singleton<Screens>.Instance.BookSelecionScreen.gameObject;
            }
            bookSelectionScreenBook.gameObject.SetActive(true);

            bookSelectionScreenBook.PlayMoveFromGameplayScreen(MoveFromGaplayPageAnimationEnded );
			
			if (tk2dUIManager.Instance.UICamera != null)
			{
				tk2dUIManager.Instance.UICamera.gameObject.SetActive (true);
			}

            SceneManager.UnloadScene("01_Gameplay");
            GetGameplaySceneOperation(true).allowSceneActivation = false;

            // Passing true includes inactive children, which is needed because _LoadGameplayScreen
            // deactivated these cameras' objects.
            Camera[] cameras = bookSelectionScreen.GetComponentsInChildren<Camera>(true);
            for (int i = 0; i < cameras.Length; i++)
            {
                cameras[i].gameObject.SetActive(true);
            }
			
			Renderer[] r1 = bookSelectionScreen.GetComponentsInChildren<Renderer>();
			Renderer[] r2 = GetComponentsInChildren<Renderer>();
			
			Renderer[] renderers = new Renderer[r1.Length + r2.Length];
			Array.Copy(r1, renderers, r1.Length);
			Array.Copy(r2, 0, renderers, r1.Length, r2.Length);
			
			for (int i = 0; i < renderers.Length; i++)
			{
				renderers[i].enabled = true;
			}

			foreach (GameObject chapter in this.chapterList)
				chapter.GetComponent<Chapter>().DeselectChapter();
        }        
	}

    /// <summary>
    /// Runs when the book's return animation ends. Restores the menu and chapter state, then
    /// rebuilds this page.
    /// </summary>
    private void MoveFromGaplayPageAnimationEnded()
    {
		Menu.Instance.gameObject.SetActive (true);
        Screens.Instance.UpdateActualScreen(Screens.ScreensEnum.CHAPTER);

		// Init runs again with bBackFromGameplay true, so chapter data is read again and the entry
		// animations replay without a second back callback.
		Init(ScreenManager.Instance.BookName, bookSelectionScreenBook, true);

		if (bookSelectionScreen == null)
        {
			bookSelectionScreen = Screens.Instance.BookSelecionScreen.gameObject;
		}

		bookSelectionScreen.GetComponent<BookSelectionScreen>().AnimateMenuElementsOnScreen(false);

		bookSelectionScreenBook.gameObject.SetActive(false);
		backgroundBook.SetActive (true);

		Menu.Instance.HideOtherLabels(true);
	}

	/// <summary>
	/// Shrinks every medal to zero, then OnMedalsHidden re-enables input. Only medals[0] carries
	/// the callback, and since all share one duration, they finish together.
	/// </summary>
	public void HideMedals ()
	{
		DisableInput (false);
		for (int i = 1; i < medals.Count; i++) {
			GameObject medal = medals [i];
			Hashtable parameters = iTween.Hash ("scale", Vector3.zero, "time", elementsPopInAnimationTime, "easetype", iTween.EaseType.easeInBack);
			iTween.ScaleTo (medal, parameters);
		}
		
		Hashtable lastBookHandlerParameters = iTween.Hash ("scale", Vector3.zero, "time", elementsPopInAnimationTime, "easetype", iTween.EaseType.easeInBack, "oncomplete", "OnMedalsHidden", "oncompletetarget", gameObject);
		iTween.ScaleTo (medals [0], lastBookHandlerParameters);
	}

	private void OnMedalsHidden()
	{
		EnableInput();
	}

	/// <summary>
	/// Pops every medal to ORIGINAL_MEDAL_SCALE with input blocked; the tween on medals[0] calls
	/// EnableInput when it ends.
	/// </summary>
	public void ShowMedals()
    {
		DisableInput(false);
		for (int i = 1; i < medals.Count; i++)
        {
			GameObject medal = medals[i];
			Hashtable parameters = iTween.Hash("scale", new Vector3(ORIGINAL_MEDAL_SCALE, ORIGINAL_MEDAL_SCALE, ORIGINAL_MEDAL_SCALE), "time", elementsPopInAnimationTime, "delay", elementsPopInAnimationDelay, "easetype", iTween.EaseType.easeOutBack);
			iTween.ScaleTo(medal, parameters);
		}
		
		Hashtable lastBookHandlerParameters = iTween.Hash("scale",new Vector3(ORIGINAL_MEDAL_SCALE, ORIGINAL_MEDAL_SCALE, ORIGINAL_MEDAL_SCALE), "time", elementsPopInAnimationTime, "delay", elementsPopInAnimationDelay, "easetype", iTween.EaseType.easeOutBack, "oncomplete", "EnableInput", "oncompletetarget", gameObject);

        iTween.ScaleTo(medals[0], lastBookHandlerParameters);
	}

	/// <summary>
	/// Same pop-in as ShowMedals, but it ends by animating everything out and returning to book
	/// selection.
	/// </summary>
	private void ShowMedalsAndCloseBook()
    {
		DisableInput(false);
		for (int i = 1; i < medals.Count; i++)
		{
			GameObject medal = medals[i];
			Hashtable parameters = iTween.Hash("scale", new Vector3(ORIGINAL_MEDAL_SCALE, ORIGINAL_MEDAL_SCALE, ORIGINAL_MEDAL_SCALE), "time", elementsPopInAnimationTime, "delay", elementsPopInAnimationDelay, "easetype", iTween.EaseType.easeOutBack);
			iTween.ScaleTo(medal, parameters);
		}
		
		Hashtable lastBookHandlerParameters = iTween.Hash("scale",new Vector3(ORIGINAL_MEDAL_SCALE, ORIGINAL_MEDAL_SCALE, ORIGINAL_MEDAL_SCALE), "time", elementsPopInAnimationTime, "delay", elementsPopInAnimationDelay, "easetype", iTween.EaseType.easeOutBack, "oncomplete", "AnimateElementsOutAfterShowingMedals", "oncompletetarget", gameObject);

        iTween.ScaleTo(medals[0], lastBookHandlerParameters);
	}

	private void AnimateElementsOutAfterShowingMedals()
    {
		AnimateAllElemetsOut(gameObject, "BackToBookSelectionAnimationEnded");
	}

	/// <summary>
	/// Maps the lowercased gameMode to an index into gameModeMedalsTextures. Names that are not
	/// listed fall back to index 0, the same as score.
	/// </summary>
	private Texture GetGameModeTexture()
    {
		int textureIndex = 0;
		switch (gameMode.ToLower()) {
		case "score":
			textureIndex = 0;
			break;
		case "combination":
			textureIndex = 1;
			break;
		case "combinations":
			textureIndex = 1;
			break;
		case "potion_board":
			textureIndex = 2;
			break;
		case "deliver_potion":
			textureIndex = 3;
			break;
		case "paint_board":
			textureIndex = 4;
			break;
		case "madness":
			textureIndex = 5;
			break;
		case "give_and_take":
			textureIndex = 6;
			break;
		case "double_combinations":
			textureIndex = 7;
			break;
		case "decomposition":
			textureIndex = 8;
			break;
		case "eliminate_potions":
			textureIndex = 9;
			break;
		case "endless":
			textureIndex = 10;
			break;
        case "unfreeze":
            textureIndex = 11;
            break;
		default:
			break;
		}

		return gameModeMedalsTextures[textureIndex];
	}

	/// <summary>
	/// Also toggles medals[1]: an empty lose-condition string hides the medal and returns null.
	/// time, moves and cursed map to textures 0, 1 and 2; any other string returns null while the
	/// medal stays active.
	/// </summary>
	private Texture GetLoseConditionTexture()
    {
        if (string.IsNullOrEmpty(chapterChosen.LoseConditionString))
        {
            medals[1].SetActive(false);
            return null;
        }
        medals[1].SetActive(true);
		if (chapterChosen.LoseConditionString.ToLower() == "time")
        {
			return loseConditionMedalsTextures[0];
		}
		else if (chapterChosen.LoseConditionString.ToLower() == "moves")
        {
			return loseConditionMedalsTextures[1];
		}
		else if (chapterChosen.LoseConditionString.ToLower() == "cursed")
        {
			return loseConditionMedalsTextures[2];
		}

		return null;
	}
	
	/// <summary>
	/// Only one special-tile texture is shown, checked in priority order: candles, then bomb
	/// potions, then dark potions.
	/// </summary>
	private Texture GetSpecialTilesMedalsTextures()
    {
		if ( ChapterHasCandles() ) {
			return specialTilesMedalsTextures[0];
		} else if ( ChapterHasBombPotions() ) {
			return specialTilesMedalsTextures[1];
		} else if ( ChapterHasDarkPotions() ) {
			return specialTilesMedalsTextures[2];
		}
		
		return null;
	}

	/// <summary>
	/// True when any special-tile key, or any tile on any board, contains the candle code (compared
	/// in lowercase, as a substring). A board tile exactly equal to the immovable code does not
	/// count.
	/// </summary>
	private bool ChapterHasCandles()
    {
		foreach (string tileName in chapterChosen.SpecialTiles.Keys)
        {				
			if (tileName.ToLower().Contains(GameBoard.CANDLE_TILE_CODE))
            {
				return true;
			}
		}
		// Scans every board, the additional ones included.
		foreach (JSONNode board in chapterChosen.Boards)
        {
			foreach (JSONNode row in board.AsArray)
            {
				foreach (JSONNode tile in row.AsArray)
                {
					if (tile.Value.ToLower().Contains(GameBoard.CANDLE_TILE_CODE) && tile.Value.ToLower() != (GameBoard.IMMOVABLE_TILE_CODE))
                    {
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// True when BOMB is listed as an additional condition (exact, case-sensitive match) or any
	/// board tile contains either bomb code.
	/// </summary>
	private bool ChapterHasBombPotions()
    {		
		foreach (string conditionName in chapterChosen.AdditionalConditions)
        {
			if (conditionName == "BOMB")
            {
				return true;
			}
		}
		foreach (JSONNode board in chapterChosen.Boards)
        {
			foreach (JSONNode row in board.AsArray)
            {
				foreach (JSONNode tile in row.AsArray)
                {
					if (tile.Value.ToLower().Contains(GameBoard.BOMB_A_TILE_CODE) || tile.Value.ToLower().Contains(GameBoard.BOMB_B_TILE_CODE))
                    {
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Same test with DARK. Because Init always adds DARK for network chapters, this returns true
	/// for them.
	/// </summary>
	private bool ChapterHasDarkPotions()
    {
		foreach (string conditionName in chapterChosen.AdditionalConditions)
        {
			if (conditionName == "DARK")
            {
				return true;
			}
		}
		foreach (JSONNode board in chapterChosen.Boards)
        {
			foreach (JSONNode row in board.AsArray)
            {
				foreach (JSONNode tile in row.AsArray)
                {
					if (tile.Value.ToLower().Contains(GameBoard.DARK_TILE_CODE))
                    {
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Toggles a description popup for a medal identified by a substring of its name. Tapping a
	/// different medal shows its text at the medal's position; tapping the same medal again hides
	/// the popup and clears the selection. The lose-condition medal shows text only for time and
	/// moves.
	/// </summary>
	private void ShowMedalDetails(GameObject medal)
    {
		if (medal.name.ToLower().Contains("gamemode"))
        {
			if (currentSelectedMedal != medal)
            {
				this.currentSelectedMedal = medal;
				if (gameMode.ToLower() == "score")
                {
                    medalDetailsPopup.Show( StringTable.GetText("CHAPTER_MEDAL_SCORE"), medal.transform.position );
				}
				else if (gameMode.ToLower() == "combination" || gameMode.ToLower() == "combinations")
                {
                    medalDetailsPopup.Show( StringTable.GetText("CHAPTER_MEDAL_COMBINATIONS"), medal.transform.position );
				}
				else if (gameMode.ToLower() == "paint_board")
                {
                    medalDetailsPopup.Show( StringTable.GetText("CHAPTER_MEDAL_PAINT"), medal.transform.position );
				}
				else if (gameMode.ToLower() == "madness")
                {
                    medalDetailsPopup.Show( StringTable.GetText("CHAPTER_MEDAL_MADNESS"), medal.transform.position );
				}
				else if (gameMode.ToLower() == "give_and_take")
                {
                    medalDetailsPopup.Show( StringTable.GetText("CHAPTER_MEDAL_GIVEANDTAKE"), medal.transform.position );
				}
				else if (gameMode.ToLower() == "double_combinations")
                {
                    medalDetailsPopup.Show( StringTable.GetText("CHAPTER_MEDAL_DOUBLECOMBINATIONS"), medal.transform.position );
				}
				else if (gameMode.ToLower() == "decomposition")
                {
                    medalDetailsPopup.Show( StringTable.GetText("CHAPTER_MEDAL_DECOMPOSITION"), medal.transform.position );
				}
				else if (gameMode.ToLower() == "eliminate_potions")
                {
                    medalDetailsPopup.Show( StringTable.GetText("CHAPTER_MEDAL_ELIMINATE"), medal.transform.position );
				}
				else if (gameMode.ToLower() == "endless")
                {
                    medalDetailsPopup.Show( StringTable.GetText("CHAPTER_MEDAL_ENDLESS"), medal.transform.position );
				}
                else if (gameMode.ToLower() == "unfreeze")
                {
                    medalDetailsPopup.Show( StringTable.GetText("CHAPTER_MEDAL_UNFREEZE"), medal.transform.position );
                }
			}
			else
            {
				this.currentSelectedMedal = null;
                medalDetailsPopup.Hide( null, string.Empty, null );
			}
		}
		else if (medal.name.ToLower().Contains("losecondition"))
        {
			if (currentSelectedMedal != medal)
            {
				this.currentSelectedMedal = medal;
				if (chapterChosen.LoseConditionString.ToLower() == "time")
                {
                    medalDetailsPopup.Show( StringTable.GetText("CHAPTER_MEDAL_TIME"), medal.transform.position );
				}
				else if (chapterChosen.LoseConditionString.ToLower() == "moves")
                {
                    medalDetailsPopup.Show( StringTable.GetText("CHAPTER_MEDAL_MOVES"), medal.transform.position );
				}
			}
			else
            {
				this.currentSelectedMedal = null;
                medalDetailsPopup.Hide( null, string.Empty, null );
			}
		}
		else if (medal.name.ToLower().Contains("specialtile"))
        {
			if (currentSelectedMedal != medal)
            {
				this.currentSelectedMedal = medal;
				if (ChapterHasCandles())
                {
                    medalDetailsPopup.Show( StringTable.GetText("CHAPTER_MEDAL_CANDLE"), medal.transform.position );
				}
				else if (ChapterHasBombPotions())
                {
                    medalDetailsPopup.Show( StringTable.GetText("CHAPTER_MEDAL_BOMBPOTION"), medal.transform.position );
				}
				else if (ChapterHasDarkPotions())
                {
                    medalDetailsPopup.Show( StringTable.GetText("CHAPTER_MEDAL_DARKPOTION"), medal.transform.position );
				}
			}
			else
            {
				this.currentSelectedMedal = null;
                medalDetailsPopup.Hide( null, string.Empty, null );
			}
		}
	}

	/// <summary>
	/// Sets the texture on the first material of the medal's first child. Renderer.materials
	/// returns copies owned by this renderer, so other objects that share the material are
	/// unaffected.
	/// </summary>
	private void SetMedalTexture(GameObject medal, Texture texture)
    {	
		medal.transform.GetChild (0).GetComponent<Renderer> ().materials [0].mainTexture = texture;
	}

	/// <summary>
	/// Overwrites gameMode with the chosen chapter's enum name, replacing the JSON string that Init
	/// left there. The medal lookups compare it in lowercase.
	/// </summary>
	private void UpdateGameMode()
    {
		gameMode = this.chapterChosen.GameMode.Id.ToString ();
	}
	
	/// <summary>
	/// Fills the medal textures for the chosen chapter and lays them out, but only when the detail
	/// panel has medals.
	/// </summary>
	private void SetupChapterMedals()
    {
		UpdateGameMode ();
		currentSelectedMedal = null;
		if (chapterDetails.HasMedals ())
        {
			SetMedalTexture(medals[0], GetGameModeTexture());
			SetMedalTexture(medals[1], GetLoseConditionTexture());			
			Texture specialTile = GetSpecialTilesMedalsTextures();
			if (specialTile != null)
            {
				medals[2].SetActive(true);
				SetMedalTexture(medals[2], specialTile);
				for (int i = 0; i < threeMedalsLayoutHorizontalPositions.Count; i++) {
					medals[i].transform.localPosition = new Vector3(threeMedalsLayoutHorizontalPositions[i], medals[i].transform.localPosition.y, medals[i].transform.localPosition.z);
				}
			}
			else
            {
				for (int i = 0; i < twoMedalsLayoutHorizontalPositions.Count; i++) {
					medals[i].transform.localPosition = new Vector3(twoMedalsLayoutHorizontalPositions[i], medals[i].transform.localPosition.y, medals[i].transform.localPosition.z);
				}
				medals[2].SetActive(false);
			}

			// When the game-mode medal is the only one left, it is moved to the middle position of
			// the three-medal layout.
			if (GetLoseConditionTexture() == null && specialTile == null) {
				medals[0].transform.localPosition = new Vector3(threeMedalsLayoutHorizontalPositions[1], medals[0].transform.localPosition.y, medals[0].transform.localPosition.z);
			}
		}
	}

	private void OnMedalsShown()
    {
		EnableInput();
	}

	/// <summary>
	/// Fades the overlay children from transparent black to partly opaque black over 0.5 s. iTween
	/// runs the tween on the overlay object and sends each value to UpdateColor on this object.
	/// </summary>
	public void ShowShadowOverlay()
    {
		Hashtable parameters = iTween.Hash("from", new Color(0f, 0f, 0f, 0f), "to", new Color(0f, 0f, 0f, 0.549019635f), "time", 0.5f, "onupdate", "UpdateColor", "onupdatetarget", gameObject);
		iTween.ValueTo(bookShadowOverlay.gameObject, parameters);
	}

	public void HideShadowOverlay(float time = 0.5f)
    {
		Hashtable parameters = iTween.Hash("from", new Color(0f, 0f, 0f, 0.549019635f), "to", new Color(0f, 0f, 0f, 0f), "time", time, "onupdate", "UpdateColor", "onupdatetarget", gameObject);
		iTween.ValueTo(bookShadowOverlay.gameObject, parameters);
	}

	/// <summary>
	/// Every child of the overlay must have a SpriteRenderer, because each one is recoloured
	/// without a check.
	/// </summary>
	private void UpdateColor(Color color)
    {
		for (int i = 0; i < bookShadowOverlay.transform.childCount; i++) {
			bookShadowOverlay.transform.GetChild (i).GetComponent<SpriteRenderer> ().color = color;
		}
	}

	/// <summary>
	/// m_pGameplayScene is static and outlives this component; clearing it makes the next
	/// GetGameplaySceneOperation start a fresh load.
	/// </summary>
	protected void OnDestroy()
	{
		Solmevio.Trigger.RenrenorTriggerManager.RemoveEvent (this);
		m_pGameplayScene = null;
	}
}
