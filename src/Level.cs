/*
 * Holds the settings of one level in private fields. Only the constructor sets them, and the
 * read-only properties expose them. The constructor hands the settings on in a fixed order: the
 * game mode and conditions to GameModeManager, this object to the chapter selection screen, then
 * the boards and spawn settings to GameBoard.SetupBoard. The goal text, winning value,
 * combinations, cell maps, potion counts, lose value and currencies go to none of these calls and
 * are only read back through the properties. The getters return the stored collections themselves,
 * so a caller that changes one changes this level's data.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using Pooks;
using Gartetec;

/// <summary>
/// The level being played. Creating one starts it: the game mode and lose conditions become the
/// current ones, the chapter screen records it as the level being played, and the game board is
/// set up from its boards.
/// </summary>
public class Level
{
	/// <summary>
	/// This is one of the identifiers passed to SetupBoard, along with orderOnBook, bookName,
	/// levelID and chapterNumber.
	/// </summary>
	private int levelIndex;
	private int orderOnBook;
	private GameMode gameMode;
	private Condition condition;
	/// <summary>
	/// These are handed, with condition, to GameModeManager.Init. The list is kept by reference and
	/// is not copied.
	/// </summary>
	private List<Condition> lAdditionalConditions;
	private List<JSONNode> lBoards;
	private int tilesToSpawnOnStart;
	private Dictionary<string, int> specialTiles;
	private string goalText;
	private GameScreen gameScreen;
	private int winningValue;
	private List<Vector2> combinations;
	/// <summary>
	/// Seal for each board cell, of the kinds SealType lists for paint board levels.
	/// </summary>
	private Dictionary<Coordinate, SealType> coordinates;
	private Dictionary<Coordinate, PotionValue> coordinatesAndValues;
	private Dictionary<PotionValue, int> potionsOnBoard;
	private int conditionToLose;
	private List<int> starCondition;
	private string bookName;
	private int levelID;
	private List<int> currencyOnWin;
	private int currencyOnLose;
	private int bookBackground;
	private string chapterNumber;
	private SpawnRules spawnRules;

	public Level(int levelIndex, int orderOnBook, GameMode gameMode, Condition condition, List<Condition> lAdditionalConditions, List<JSONNode> lBoards, int tilesToSpawnOnStart, Dictionary<string, int> specialTiles, string goalText, GameScreen gameScreen, int winningValue, List<Vector2> combinations, Dictionary<Coordinate, SealType> coordinates, Dictionary<Coordinate, PotionValue> coordinatesAndValues, Dictionary<PotionValue, int> potionsOnBoard, int conditionToLose, List<int> starCondition, string bookName, int levelID, List<int> currencyOnWin, int currencyOnLose, int bookBackground, string chapterNumber, SpawnRules spawnRules)
	{
		this.levelIndex = levelIndex;
		this.orderOnBook = orderOnBook;
		this.gameMode = gameMode;
		this.condition = condition;
		this.lAdditionalConditions = lAdditionalConditions;
		// The same list is later passed to SetupBoard, so the board and this level share one list.
		this.lBoards = lBoards;
		this.tilesToSpawnOnStart = tilesToSpawnOnStart;
		this.specialTiles = specialTiles;
		this.goalText = goalText;
		this.gameScreen = gameScreen;
		this.winningValue = winningValue;
		this.combinations = combinations;
		this.coordinates = coordinates;
		this.coordinatesAndValues = coordinatesAndValues;
		this.potionsOnBoard = potionsOnBoard;
		this.conditionToLose = conditionToLose;
		this.starCondition = starCondition;
		this.bookName = bookName;
		this.levelID = levelID;
		this.currencyOnWin = currencyOnWin;
		this.currencyOnLose = currencyOnLose;
		this.bookBackground = bookBackground;
		this.chapterNumber = chapterNumber;
		this.spawnRules = spawnRules;

		// The board reads the current game mode while it is set up, so the mode goes first.
		GameModeManager.Instance.Init(gameMode, condition, lAdditionalConditions);
		// Every field is assigned above this call, so the properties already hold the
		// constructor's values when the screen receives this object.
		Singleton<Screens>.Instance.ChapterSelectionScreen.UpdateLevelBeingPlayed(this);
		// Only the boards, the start spawn count, special tiles, star condition, identifiers, book
		// background and spawn rules reach the board here.
		GameBoard.Instance.SetupBoard(lBoards, tilesToSpawnOnStart, specialTiles, starCondition, levelIndex, bookName, levelID, orderOnBook, bookBackground, chapterNumber, spawnRules);
	}

	public int LevelIndex { get { return levelIndex; } }

	public GameMode GameMode { get { return gameMode; } }

	public Condition Condition { get { return condition; } }

	public List<Condition> AdditionalConditions { get { return lAdditionalConditions; } }

	public List<JSONNode> Boards { get { return lBoards; } }

	public int TilesToSpawnOnStart { get { return tilesToSpawnOnStart; } }

	public Dictionary<string, int> SpecialTiles { get { return specialTiles; } }

	public string GoalText { get { return goalText; } }

	public GameScreen GameScreen { get { return gameScreen; } }

	public int WinningValue { get { return winningValue; } }

	public List<Vector2> Combinations { get { return combinations; } }

	public Dictionary<Coordinate, SealType> Coordinates { get { return coordinates; } }

	public Dictionary<Coordinate, PotionValue> CoordinatesAndValues { get { return coordinatesAndValues; } }

	public Dictionary<PotionValue, int> PotionsOnBoard { get { return potionsOnBoard; } }

	/// <summary>
	/// The lose value: seconds for a time condition, moves for a moves condition.
	/// </summary>
	public int ConditionToLose { get { return conditionToLose; } }

	public List<int> StarCondition { get { return starCondition; } }

	public string BookName { get { return bookName; } }

	/// <summary>
	/// The chapter id.
	/// </summary>
	public int LevelID { get { return levelID; } }

	public List<int> CurrencyOnWin { get { return currencyOnWin; } }

	public int CurrencyOnLose { get { return currencyOnLose; } }

	public int BookBackground { get { return bookBackground; } }

	public string ChapterNumber { get { return chapterNumber; } }

	public SpawnRules SpawnRules { get { return spawnRules; } }
}
