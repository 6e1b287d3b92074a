/*
 * A level-selection node that stores one level's setup, shows its stars and locked state from
 * PlayerStatus, and on click asks ChapterSelectionScreen to make it the chosen chapter. Every Init
 * overload funnels into the base Init, which stores the shared data and refreshes the GUI; each
 * extra overload then sets one more win-data collection. CreateLevel turns the stored condition
 * strings into Condition objects and builds a Level tied to the game screen. Init must run before
 * CreateLevel or SetupChapterDetails, since both read fields only Init fills.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;
using Hive;
using Pooks;

namespace Gartetec
{
public class Chapter : MonoBehaviour
{
	/// <summary>
	/// Shown in place of the three-star holder once a threshold at index three or higher is met.
	/// </summary>
	[SerializeField] GameObject starAced
    = null;
	[SerializeField] tk2dTextMesh chapterText
    = null;
	[SerializeField] ChapterDetails chapterDetail
    = null;
	[SerializeField] List<ChapterStar> starList
    = null;
	[SerializeField] SpriteRenderer chapterSelected
    = null;
	[SerializeField] Sprite blockedChapter
    = null;
	[SerializeField] Sprite regularChapter
    = null;
	[SerializeField] GameObject selectionGlow
    = null;
	
	/// <summary>
	/// Score thresholds per star: entries 0 to 2 drive starList, any later entry drives starAced.
	/// Replaced wholesale by Init.
	/// </summary>
	List<int> starCondition 
    = new List<int>();
    /// <summary>
    /// This and the three collections below start empty and reach Level as they stand; each is
    /// filled only by its matching Init overload.
    /// </summary>
    Dictionary<PotionValue,int> potionsBoardWin 
    = new Dictionary<PotionValue, int>();
    Dictionary<string, int> specialTiles 
    = new Dictionary<string, int>();
	List<Vector2> combinationsWin 
    = new List<Vector2>();
	Dictionary<Coordinate, SealType> coordinates 
    = new Dictionary<Coordinate, SealType>();
	Dictionary<Coordinate, PotionValue> coordinatesAndValues 
    = new Dictionary<Coordinate, PotionValue>();
    Condition loseCondition
    = null;
    List<Condition> lAdditionalConditions 
    = null;
    Level levelToBePlayed
    = null;
    List<JSONNode> m_lBoards
    = null;
	string bookName 
    = null;
	/// <summary>
	/// One-based position in the book, derived from orderOnBook in Init and handed to Level.
	/// </summary>
	string chapterNumber 
    = null;
	string level 
    = null;
    GameMode m_pGameMode
    = null;
	string loseConditionString 
    = null;
    List<string> lAdditionalConditionsString 
    = null;
    string tutorialPrefabName 
    = null;
	int chapterID 
    = 0;
	int winningCondition 
    = 0;
    int tilesToSpawnOnStart 
    = 0;	
	int loseValue 
    = 0;
	/// <summary>
	/// Stays -1 until Init runs; this is the number written on the chapter label.
	/// </summary>
	int levelIndex 
    = -1;
    int orderOnBook 
    = 0;
    /// <summary>
    /// Null until Init; passed to Level unchanged.
    /// </summary>
    List<int> currencyOnWin 
    = null;
	int currencyOnLose
    = 0;
	bool isSelected 
    = false;
    SpawnRules m_pSpawnRules
    = null;
	
    public GameMode GameMode
    { 
        get 
        { 
            return m_pGameMode;
        }
    }
    public List<int> StarCriterion
    {
        get
        {
            return starCondition;
        }
    }
    public string Text
    {
        get
        {
            return level;
        }
    }
    public int LevelIndex
    {
        get
        {
            return levelIndex;
        }
    }
    public List<int> CurrencyOnWin
    {
        get
        {
            return currencyOnWin;
        }
    }
    public int CurrencyOnLose
    {
        get
        {
            return currencyOnLose;
        }
    }
	
    public int ChapterID
    {
        get
        {
            return chapterID;
        }
    }
    public int OrderOnBook
    {
        get
        {
            return orderOnBook;
        }
    }
    public string BookName
    {
        get
        {
            return bookName;
        }
    }
    
    public string TutorialPrefabName
    {
        get 
        { 
            return tutorialPrefabName; 
        }

        set
        {
            tutorialPrefabName = value;
        }
    }

    public bool IsSelected
    {
        get
        {
            return isSelected;
        }
        set
        {
            isSelected = value;
        }
    }
    public string LoseConditionString
    {
        get
        {
            return loseConditionString;
        }
    }
    /// <summary>
    /// Builds a new list on each call, so callers cannot change the stored one; the constructor
    /// throws if Init has not set the source list.
    /// </summary>
    public List<string> AdditionalConditions
    {
        get
        {
            return new List<string>(lAdditionalConditionsString);
        }
    }

    /// <summary>
    /// Unlike AdditionalConditions, this and Boards return the stored collection itself, so a
    /// caller's changes carry into CreateLevel.
    /// </summary>
    public Dictionary<string, int> SpecialTiles
    {
        get
        {
            return specialTiles;
        }
    }

    public List<JSONNode> Boards
    {
        get
        {
            return m_lBoards;
        }
    }

    /// <summary>
    /// Base initializer that the other four overloads call. It stores every argument, labels the
    /// node and refreshes stars and lock state. orderOnBook must be a numeric string, or int.Parse
    /// throws after the fields above it have already been assigned.
    /// </summary>
    public void Init(int chapterID, string bookName, string level, string orderOnBook, GameMode gameMode, string loseCondition, List<string> lAdditionalConditionsString, int loseValue, int winningCondition, List<int> currencyOnWin, int currencyOnLose, int tilesToSpawnOnStart, List<JSONNode> lBoards, List<int> starCondition, Dictionary<string, int> specialTiles, int levelIndex, SpawnRules pSpawnRules)
    {
        this.bookName = bookName;
        // Example: orderOnBook "0" gives chapterNumber "1" and, further down, orderOnBook 0.
        this.chapterNumber = (int.Parse(orderOnBook) + 1).ToString();
        this.level = level;
        this.m_pGameMode = gameMode;
        this.loseConditionString = loseCondition;
        this.lAdditionalConditionsString = lAdditionalConditionsString;
        this.winningCondition = winningCondition;
        this.loseValue = loseValue;
        this.m_lBoards = lBoards;
        this.starCondition = starCondition;
        this.tilesToSpawnOnStart = tilesToSpawnOnStart;
        this.specialTiles = specialTiles;
        this.levelIndex = levelIndex;
        this.currencyOnWin = currencyOnWin;
        this.currencyOnLose = currencyOnLose;
        
        if (chapterText != null)
        {
            // The label shows levelIndex, not chapterNumber; Commit applies the new text to the
            // tk2d mesh.
            chapterText.text = levelIndex.ToString();
            chapterText.Commit();
        }

        this.orderOnBook = int.Parse(orderOnBook);
        this.chapterID = chapterID;
        this.m_pSpawnRules = pSpawnRules;

        // Runs last so that starCondition and chapterID, which it reads, are already set.
        this.UpdateChapterGUI();
    }

    /// <summary>
    /// True shows the locked sprite and hides the label, the aced star and the star holder. False
    /// shows the label and restores the regular sprite only for unlocked levels. The aced star and
    /// holder are changed only while active, so passing false never brings them back;
    /// UpdateChapterGUI does that.
    /// </summary>
    public void SetDisabledChapter(bool value)
    {
        if (value)
        {
            gameObject.GetComponent<SpriteRenderer>().sprite = blockedChapter;
        }
        else
        {
            // A level that is still locked keeps whatever sprite it already has.
            if (PlayerStatus.Instance.IsLevelUnblocked(this.chapterID))
            {
                gameObject.GetComponent<SpriteRenderer>().sprite = regularChapter;
            }
        } 
        chapterText.gameObject.SetActive(!value);

        if (starAced.activeSelf)
        {
            this.starAced.SetActive(!value);
        }

        if (this.starList != null && this.starList.Count > 0 && this.starList[0].transform.parent.gameObject.activeSelf)
        {
            this.starList[0].transform.parent.gameObject.SetActive(!value);
        }
    }
    /// <summary>
    /// Redraws stars and lock state from PlayerStatus. It returns at once when starList is empty,
    /// which also skips the lock check below. starList needs an entry for each of the first three
    /// thresholds.
    /// </summary>
    public void UpdateChapterGUI()
    {
        if (this.starList == null || this.starList.Count <= 0)
        {
            return;
        }

        // Resets to the empty-star state: holder shown, first three stars off; the aced star is
        // hidden only when there are more than three thresholds.
        this.starList[0].transform.parent.gameObject.SetActive(true);

        for (int i = 0; i < this.starCondition.Count; ++i)
        {
            if (i < 3)
            {
                this.starList[i].DisableStar();
            }
            else
            {
                if (i == starCondition.Count - 1)
                {
                    this.starAced.SetActive(false);
                }
            }
        }

        int score = PlayerStatus.Instance.GetScorePerLevel(this.chapterID);

        // Example: thresholds 100, 200, 300, 400 and score 250 light stars 0 and 1; score 450
        // lights all three and then swaps the holder for the aced star. A score of 0 lights
        // nothing, even against a threshold of 0.
        for (int i = 0; i < this.starCondition.Count; ++i)
        {
            if (score >= this.starCondition[i] && score > 0)
            {
                if (i < 3)
                {
                    this.starList[i].EnableStar();
                }
                else
                {
                    // Enable the aced star ablove de blue star
                    this.starAced.SetActive(true);

                    // Disable the other three empty stars in the placeholder
                    starList[0].transform.parent.gameObject.SetActive(false);
                }
            }
        }
        
        // Locked when PlayerStatus does not list the level as unblocked and LoadCheat returns 0;
        // any nonzero LoadCheat value treats every level as open.
        if (!PlayerStatus.Instance.IsLevelUnblocked(this.chapterID) && PlayerStatus.Instance.LoadCheat() == 0)
        {
            gameObject.GetComponent<SpriteRenderer>().sprite = blockedChapter;
            for (int i = 0; i < this.starList.Count; ++i)
            {
                this.starList[i].EnableBlockedStar();
            }
        }
        else
        {
            // Only a locked sprite is replaced, so any other sprite already set is left alone.
            if (gameObject.GetComponent<SpriteRenderer>().sprite == blockedChapter)
            {
				gameObject.GetComponent<SpriteRenderer>().sprite = regularChapter;
            }
        }
    }

    /// <summary>
    /// Same as the base Init, then also stores the potion counts that Level receives as
    /// potionsBoardWin.
    /// </summary>
    public void Init(int chapterID, string bookName, string level, string orderOnBook, GameMode gameMode, string loseCondition, List<string> lAdditionalConditionsString, int loseValue, int winningCondition, List<int> currencyOnWin, int currencyOnLose, int tilesToSpawnOnStart, List<JSONNode> lBoards, List<int> starCondition, Dictionary<string, int> specialTiles, Dictionary<PotionValue,int> potionsBoardWin, int levelIndex, SpawnRules pSpawnRules)
    {
        Init(chapterID, bookName, level, orderOnBook, gameMode, loseCondition, lAdditionalConditionsString, loseValue, winningCondition, currencyOnWin, currencyOnLose, tilesToSpawnOnStart, lBoards, starCondition, specialTiles, levelIndex, pSpawnRules);
        this.potionsBoardWin = potionsBoardWin;
    }
    
    /// <summary>
    /// Same as the base Init, then also stores the winning combinations for Level.
    /// </summary>
    public void Init(int chapterID, string bookName, string level, string orderOnBook, GameMode gameMode, string loseCondition, List<string> lAdditionalConditionsString, int loseValue, int winningCondition, List<int> currencyOnWin, int currencyOnLose, int tilesToSpawnOnStart, List<JSONNode> lBoards, List<int> starCondition, Dictionary<string, int> specialTiles, List<Vector2> combinationsWin, int levelIndex, SpawnRules pSpawnRules)
    {
        Init(chapterID, bookName, level, orderOnBook, gameMode, loseCondition, lAdditionalConditionsString, loseValue, winningCondition, currencyOnWin, currencyOnLose, tilesToSpawnOnStart, lBoards, starCondition, specialTiles, levelIndex, pSpawnRules);
        this.combinationsWin = combinationsWin;
    }
    
    /// <summary>
    /// Same as the base Init, then also stores the seal coordinates for Level.
    /// </summary>
    public void Init(int chapterID, string bookName, string level, string orderOnBook, GameMode gameMode, string loseCondition, List<string> lAdditionalConditionsString, int loseValue, int winningCondition, List<int> currencyOnWin, int currencyOnLose, int tilesToSpawnOnStart, List<JSONNode> lBoards, List<int> starCondition, Dictionary<string, int> specialTiles, Dictionary<Coordinate, SealType> coordinates, int levelIndex, SpawnRules pSpawnRules)
    {
        Init(chapterID, bookName, level, orderOnBook, gameMode, loseCondition, lAdditionalConditionsString, loseValue, winningCondition, currencyOnWin, currencyOnLose, tilesToSpawnOnStart, lBoards, starCondition, specialTiles, levelIndex, pSpawnRules);
        this.coordinates = coordinates;
    }
    
    /// <summary>
    /// Takes the additional-conditions list before the lose-condition string, unlike the other
    /// overloads; the base call puts them back in order, then the coordinate-to-potion map is
    /// stored.
    /// </summary>
    public void Init(int chapterID, string bookName, string level, string orderOnBook, GameMode gameMode, List<string> lAdditionalConditionsString, string loseCondition, int loseValue, int winningCondition, List<int> currencyOnWin, int currencyOnLose, int tilesToSpawnOnStart, List<JSONNode> lBoards, List<int> starCondition, Dictionary<string, int> specialTiles, Dictionary<Coordinate, PotionValue> coordinatesAndValues, int levelIndex, SpawnRules pSpawnRules)
    {
        Init(chapterID, bookName, level, orderOnBook, gameMode, loseCondition, lAdditionalConditionsString, loseValue, winningCondition, currencyOnWin, currencyOnLose, tilesToSpawnOnStart, lBoards, starCondition, specialTiles, levelIndex, pSpawnRules);
        this.coordinatesAndValues = coordinatesAndValues;
    }
    
    /// <summary>
    /// Unity calls this when the mouse is released over the same collider it was pressed on.
    /// </summary>
    void OnMouseUpAsButton()
    {
        if (!this.MayContinueInput())
        {
            return;
        }

        // A hidden label marks a chapter disabled by SetDisabledChapter, so clicks on it are
        // ignored.
        if (chapterText.gameObject.activeSelf)
        {
            if (PlayerStatus.Instance.IsLevelUnblocked(this.chapterID) || PlayerStatus.Instance.LoadCheat() != 0)
            {
                GameObject goChapterSelection = Screens.Instance.ChapterSelectionScreen.gameObject;
                ChapterSelectionScreen script = goChapterSelection.GetComponent<ChapterSelectionScreen>();

                // Reads the detail panel of the currently chosen chapter, not this one, so
                // ChapterChosed must already be set.
                ChapterDetails chapterDetail = script.ChapterChosed.chapterDetail;
                bool interactions = (chapterDetail.InputEnabled && chapterDetail.Ranking.IsInputEnabled());

                // Switches only while that panel and its ranking accept input and this chapter is
                // not already chosen; the chosen chapter is updated before the page moves.
                if (interactions && script.ChapterChosed != this)
                {                
                    script.UpdateChapterChosen(this);                   
                    
                    script.MoveToChapterPage();
                }
            }
        }
    }

    /// <summary>
    /// Blocks clicks that land over the UI layer; protected virtual so a subclass can change the
    /// rule.
    /// </summary>
    protected virtual bool MayContinueInput()
    {
        return !UICamera.isOverUI;
    }

    /// <summary>
    /// Passes the level text, ID, game-mode Id and star thresholds; GameMode is null until Init, so
    /// this must come after it.
    /// </summary>
    public void SetupChapterDetails()
    {
        this.chapterDetail.Init(this.level, this.chapterID, this.GameMode.Id, this.starCondition);
    }

    /// <summary>
    /// Hides the node's own sprite and shows the selected sprite and the glow in its place.
    /// </summary>
    public void SelectChapter()
    {
        isSelected = true;
        gameObject.GetComponent<SpriteRenderer>().enabled = false;

        ((Component)chapterSelected).gameObject.SetActive(true);
        selectionGlow.gameObject.SetActive(true);
    }

    public void DeselectChapter()
    {
        isSelected = false;
        // Also clears the detail panel's ranking-requested flag before the regular sprite returns.
        chapterDetail.isRankingAlreadyRequested = false;

        gameObject.GetComponent<SpriteRenderer>().enabled = true;

        ((Component)chapterSelected).gameObject.SetActive(false);
        selectionGlow.gameObject.SetActive(false);
    }

    /// <summary>
    /// Plays the selection sound, builds fresh Condition objects from the stored strings, and
    /// stores the result in levelToBePlayed instead of returning it.
    /// </summary>
    public void CreateLevel(int bookBackground)
    {
        SoundManager.PlayLevelSelectionSFX();
        
        string postGameText = string.Empty;                
        
        // GameObject.Find matches only active objects, so the game screen must be active or
        // GetComponent below fails on null.
        GameObject goGameScreen = GameObject.Find(ScreensIds.GAME_SCREEN);

        // Only "TIME" and "MOVES" carry loseValue; any other string, null included, falls to the
        // default case and means no lose condition.
        switch (this.loseConditionString)
        {
            case "TIME":
                this.loseCondition = new TimeCondition(this.loseValue);
                break;
            case "MOVES":
                this.loseCondition = new MovesCondition(this.loseValue);
                break;
            default:
                this.loseCondition = new Condition(ConditionId.NO_CONDITION);
                break;
        }

        // Rebuilt on every call, so each Level gets its own condition instances. Unknown strings
        // are skipped and repeated ones add repeated conditions.
        this.lAdditionalConditions = new List<Condition>();

        for (int i=0; i < this.lAdditionalConditionsString.Count; ++i)
        {
            string sAdditionalCondition = this.lAdditionalConditionsString[i];
            switch(sAdditionalCondition)
            {
                case "DARK":
                    {
                        Condition pCondition = new DarkPotionCondition();
                        lAdditionalConditions.Add(pCondition);
                    }
                    break;  
                case "BOMB":
                    {
                        Condition pCondition = new BombPotionCondition();
                        lAdditionalConditions.Add(pCondition);
                    }
                    break;
                default:
                    break;
            }
        }

        // postGameText stays empty; chapterNumber comes from Init and bookBackground from the
        // caller.
        this.levelToBePlayed = new Level(levelIndex, orderOnBook, this.m_pGameMode, loseCondition, lAdditionalConditions, this.m_lBoards, this.tilesToSpawnOnStart,this.specialTiles, postGameText, goGameScreen.GetComponent<GameScreen>(), this.winningCondition, this.combinationsWin, this.coordinates, this.coordinatesAndValues, this.potionsBoardWin, this.loseValue, this.starCondition, this.bookName, this.chapterID, this.currencyOnWin, this.currencyOnLose, bookBackground, this.chapterNumber, this.m_pSpawnRules);
    }
    
    /// <summary>
    /// Builds a Level entirely from the arguments, except chapterNumber, which still comes from
    /// this chapter's Init. None of the stored fields change except levelToBePlayed.
    /// </summary>
    public void CreateLevel(int levelIndex, int orderOnBook, GameMode gameMode, Condition loseCondition, List<Condition> lAdditionalConditions, List<JSONNode> lBoards, int tilesToSpawnOnStart, Dictionary<string,int> specialTies, string goalText, int winningCondition, List<Vector2> combinationsWin, Dictionary<Coordinate, SealType> seals, Dictionary<Coordinate, PotionValue> coordinatesAndValues, Dictionary<PotionValue, int> potionsBoardWin, int loseValeu, List<int> starCondition, string bookName, int chapterID, List<int> currencyOnWin, int currencyOnLose, int bookBackground, SpawnRules m_pSpawnRules)
    {
        SoundManager.PlayLevelSelectionSFX();
        
        GameObject goGameScreen = GameObject.Find(ScreensIds.GAME_SCREEN);
        levelToBePlayed = new Level(levelIndex, orderOnBook, gameMode, loseCondition, lAdditionalConditions, lBoards, tilesToSpawnOnStart,specialTies, goalText, goGameScreen.GetComponent<GameScreen>(), winningCondition, combinationsWin, seals, coordinatesAndValues, potionsBoardWin, loseValeu, starCondition, bookName, chapterID, currencyOnWin, currencyOnLose, bookBackground, chapterNumber, m_pSpawnRules);
    }
}
}
