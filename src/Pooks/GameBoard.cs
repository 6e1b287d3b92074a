/*
 * Runs one level of a sliding-merge puzzle on a grid of potion tiles. It fills the grid from JSON
 * stages, turns swipes into slides and merges, checks the game mode's win and lose rules, spawns
 * tiles and rewinds turns for undo. The array logicalTilesPosition records which tile is where,
 * and SetTilePosition writes to it and raises a board-changed event. Phases end by dispatching a
 * message to the board's ID instead of calling the next phase; after a merge a new move is
 * dispatched, so slides and merges alternate. Tiles come from spawn pools built in Start, and each
 * counted turn's tile histories are pushed for undo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SimpleJSON;
using CodeStage.AntiCheat.ObscuredTypes;
using LanteNo;
using Solmevio;
using Solmevio.Trigger;
using Solmevio.Patterns;
using Solmevio.Spawnpool;
using Solmevio.Utils;
using Solmevio.Networking;
using Gartetec;
using Gartetec.Networking;

namespace Pooks {
    using Networking;

    /// <summary>
    /// Instance finds this component on the scene object named GameBoard. One board runs one level
    /// at a time, and SetupBoard and ResetParams reset its fields for each level.
    /// </summary>
    public class GameBoard : BaseGameEntity {
        /// <summary>
        /// A 4x4 board of 200-unit tiles is the reference size. SetupBoard divides 4 by the longer
        /// side's count, so a board 5 lines tall gets BoardScale 0.8 and 160-unit tiles.
        /// </summary>
        private const int  REFERENCE_TILE_SIZE              = 200;
        private const int  REFERENCE_NUMBER_OF_ROWS         = 4;
        private const int  REFERENCE_NUMBER_OF_COLUMNS      = 4;

        [SerializeField] private Infometer                      infometer               = null;
        [SerializeField] private ScoreObject                    scoreObject             = null;
        [SerializeField] private ProgressBar                    progressBar             = null;
        [SerializeField] private List<PotionTile>               potionTilesPrefabs      = null;
        [SerializeField] private Cell                           cellPrefab              = null;
        /// <summary>
        /// When the spawn rules give no value, SpawnRandomTile picks one of these two with even
        /// odds: a draw of 0.5 or more gives the highest value, a lower draw gives the lowest.
        /// </summary>
        [SerializeField] private PotionValue                    lowestNewTileValue;
        [SerializeField] private PotionValue                    highestNewTileValue     = PotionValue.VALUE_4;
        [SerializeField] private Transform                      tilesContainer          = null;
        [SerializeField] private Transform                      cellsContainer          = null;
        /// <summary>
        /// Seconds of play that OnConfirmUndo hands back to the history when asking how many turns
        /// were done in that window.
        /// </summary>
        [SerializeField] private float                          amountOfTimeToUndo;
        [SerializeField] private GameObject                     youWonLabel             = null;
        /// <summary>
        /// Every score gain is multiplied by this: 1 normally, 2 after OnFrenzyModeStarted, and
        /// back to 1 in ResetParams. Example: merging into a 16 tile during frenzy adds 32.
        /// </summary>
        private int                                             frenzyModeScoreMultiplier = 1;
        [SerializeField] private TimeObject                     timeObject              = null;
        [SerializeField] private MovesObject                    movesObject             = null;
        [SerializeField] private Clock                          clock                   = null;
        [SerializeField] private GameObject                     point                   = null;
        /// <summary>
        /// Its OnDragFinish event reaches OnSwipe through m_InputController_OnDragFinish.
        /// ResetParams and EnableInput subscribe that handler and DisableInput removes it.
        /// </summary>
        [SerializeField] private InputGameplayController        m_InputController;
        /// <summary>
        /// Bounds of the slide speed. A zero here makes MinMovementSpeed or MaxMovementSpeed load
        /// the value from the game definitions on first read and keep it.
        /// </summary>
        [SerializeField] private float                          minMovementSpeed        = 4500.0f;
        [SerializeField] private float                          maxMovementSpeed        = 9000.0f;
        /// <summary>
        /// SetupBoard and ResetParams copy this into movementEaseType, and MovementEaseType returns
        /// the copy.
        /// </summary>
        [SerializeField] private iTween.EaseType                pMovementEaseType       = iTween.EaseType.linear;
        [SerializeField] private float                          undoMovementSpeed       = 2000.0f;
        [SerializeField] private iTween.EaseType                undoMovementEaseType    = iTween.EaseType.linear;
        /// <summary>
        /// Length in seconds and easing of the shrink that AnimateEndCoroutine plays on the
        /// non-immovable tiles when the game ends.
        /// </summary>
        [SerializeField] private float                          endAnimationDuration    = 0.5f;
        [SerializeField] private EaseType                       endAnimationEaseType    = EaseType.QuintOut;
        /// <summary>
        /// Its active flag also guards EnableWonTheGameFeedback, so frenzy and the objective sound
        /// start once per level. ResetParams switches it off.
        /// </summary>
        [SerializeField] private GameObject                     frenzyModeFeedback      = null;

        /// <summary>
        /// Undos used this level. StartUndo and OnConfirmUndo each add one, SetupBoard resets it,
        /// and the final screen receives it.
        /// </summary>
        public int                                              undoTimesUsed;

        /// <summary>
        /// Lowercase codes that GetTilePrefabIndexPerTileString looks for inside a cell descriptor.
        /// The checks there run in a fixed order and the first code found decides the tile kind, so
        /// a descriptor holding two codes is read by the earlier check.
        /// </summary>
        public static readonly string NORMAL_TILE_CODE    = "n";
        public static readonly string CANDLE_TILE_CODE    = "b";
        public static readonly string IMMOVABLE_TILE_CODE = "blck";
        public static readonly string CRESCENT_TILE_CODE  = "c";
        public static readonly string PROTECTED_TILE_CODE = "p";

        public static readonly string UNBLOCKABLE_TILE_CODE   = "t";
        public static readonly string LOCKED_TILE_CODE        = "u";
        public static readonly string FROZEN_TILE_CODE        = "w";
        public static readonly string FIXED_TILE_CODE         = "f";
        public static readonly string BOMB_A_TILE_CODE        = "xa";
        public static readonly string BOMB_B_TILE_CODE        = "xe";
        public static readonly string DARK_TILE_CODE          = "d";

        /// <summary>
        /// Ends the turn count in timed descriptors: the digits between the kind code and the first
        /// occurrence of this letter are the count. It is the same letter as UNBLOCKABLE_TILE_CODE,
        /// which is why the unblockable check runs after the timed kinds.
        /// </summary>
        public static readonly string TURNS_PARAM_CODE        = "t";

        /// <summary>
        /// Seal letters, tested against the uppercased cell string. In InstantiateBoard a cell with
        /// a seal letter and no '/' gets no tile, and a cell containing any seal letter gets no
        /// delivery mark.
        /// </summary>
        public static readonly char[] SPECIAL_TILES = { 'M', 'O', 'R' };
        public static readonly string BLUE_SEAL = "M";
        public static readonly string ORANGE_SEAL = "O";
        public static readonly string CRIMSON_SEAL = "R";

        /// <summary>
        /// Positions in potionTilesPrefabs where each tile family starts. A family's prefab for a
        /// value sits at the start plus the value's enum position, so the inspector list has to
        /// keep this layout. The immovable tile uses its start index alone.
        /// </summary>
        private const int IMMOVABLE_TILES_START_INDEX    = 14;
        private const int LOCKED_TILES_START_INDEX       = 15;
        private const int EXPLOSIVE_TILES_START_INDEX    = 29;
        private const int PROTECTED_TILES_START_INDEX    = 43;
        private const int CRESCENT_TILES_START_INDEX     = 57;

        /// <summary>
        /// How many instances StartPool pre-creates for the plain PotionTile prefab of each value.
        /// Prefabs of other tile classes, and values missing from this table, get zero.
        /// </summary>
        private static Dictionary<PotionValue, int>             m_PoolAmountTable = new Dictionary<PotionValue, int>()
        {
            { PotionValue.NON_VALUE,    1   },
            { PotionValue.VALUE_2,      10  },
            { PotionValue.VALUE_4,      10  },
            { PotionValue.VALUE_8,      8   },
            { PotionValue.VALUE_16,     8   },
            { PotionValue.VALUE_32,     5   },
            { PotionValue.VALUE_64,     4   },
            { PotionValue.VALUE_128,    3   },
            { PotionValue.VALUE_256,    3   },
            { PotionValue.VALUE_512,    2   },
            { PotionValue.VALUE_1024,   1   },
            { PotionValue.VALUE_2048,   1   },
            { PotionValue.VALUE_4096,   1   },
            { PotionValue.VALUE_8192,   1   },
            { PotionValue.VALUE_16384,  1   }
        };

        /// <summary>
        /// Logical grid indexed [line, column]; null is an empty cell. Moves and merges change this
        /// array first and the tiles animate afterwards, so the array can be ahead of what is on
        /// screen.
        /// </summary>
        private PotionTile[,]                                   logicalTilesPosition;
        /// <summary>
        /// Background cells indexed [line][column]. SetupBoardFormat fills the table with nulls and
        /// InstantiateBoard creates the missing cells on first use.
        /// </summary>
        private List<List<Cell>>                                gameboardBGCells = null;

        /// <summary>
        /// World-space centre of cell [0,0], computed by CalcRefPos. Tiles and cells are positioned
        /// relative to it using tileSize.
        /// </summary>
        private Vector3                                         referencePosition;

        /// <summary>
        /// Direction of the move being processed. IsTileMovable, WillTileCombine and the move,
        /// combine and split passes read it, so GoToMovingTilesState must set it before those run.
        /// </summary>
        private MovementDirection                               currentMovementDirection    = MovementDirection.UP;

        /// <summary>
        /// Result string passed to WonTheGame or LostTheGame. EndGame compares it with the
        /// GameConstants win and lose results.
        /// </summary>
        private string                                          gameResult;
        private string                                          bookName;
        private string                                          chapterNumber;
        private int                                             levelID;

        /// <summary>
        /// Set when any tile can slide or a merge happens this turn. It decides whether a turn
        /// counts (move counter, special tile counters, OnTurnEnded, history); the spawn paths and
        /// UpdateTilesHistory clear it.
        /// </summary>
        private bool                                            hadMovementLastTurn         = false;
        /// <summary>
        /// Set by a merge inside the current combine pass. CombineTilesOnLogicalBoard reads and
        /// clears it to decide whether another slide follows.
        /// </summary>
        private bool                                            hadCombinationThisMove      = false;

        /// <summary>
        /// Apart from the resets to zero, this changes only through SetCurrentScore, so listeners
        /// get the new and old values with each change.
        /// </summary>
        private int                                             currentScore;
        private int                                             frenzyScore;
        /// <summary>
        /// Counted turns. It rises only for a turn in which something moved and drops by one for
        /// each rewound turn.
        /// </summary>
        private int                                             numberOfMoves               = 0;
        private int                                             levelIndex;
        /// <summary>
        /// Seconds played. UpdateTime advances it each frame while the board is not paused, and an
        /// undo by time can restore it from history.
        /// </summary>
        private float                                           currentTime                 = 0.0f;
        /// <summary>
        /// Current slide speed. It starts at MinMovementSpeed and rises only after a win, in
        /// UpdateMovementSpeed.
        /// </summary>
        private float                                           movementSpeed;
        private iTween.EaseType                                 movementEaseType;

        /// <summary>
        /// Cells where merged tiles landed. Paint-board progress reads this set, undo trims it, and
        /// ResetParams clears it.
        /// </summary>
        private HashSet<Coordinate>                             combinationsCoordinates;
        /// <summary>
        /// Values merged during the current turn. AddCurrentTurnCombination adds them, and they are
        /// cleared after a counted turn has been validated.
        /// </summary>
        public List<PotionValue>                                CurrentTurnCombinations { get; private set; }
        public List<PotionTile>                                 CurrentTurnCombinationsPotion { get; private set; }

        /// <summary>
        /// Maps each special tile descriptor to the number of counted turns between its spawns;
        /// turnsToSpawnSpecialTile holds the turns counted so far for each descriptor. Example:
        /// with an interval of 5, that tile spawns on the first SpawnTile after its counter reaches
        /// 5, and the counter goes back to 0.
        /// </summary>
        private Dictionary<string,int>                          specialTiles;
        private Dictionary<string,int>                          turnsToSpawnSpecialTile;
        /// <summary>
        /// Score thresholds. The first one is the target used by the win check and the info panel;
        /// an empty list drops the score requirement.
        /// </summary>
        private List<int>                                       starCondition;

        private bool                                            firstTileSpawn              = false;
        /// <summary>
        /// Tiles spawned when the level starts. A value of -1 stands for the default of two, which
        /// GoToInitialState applies.
        /// </summary>
        private int                                             tilesToSpawnOnStart         = 0;

        /// <summary>
        /// Side of one cell in world units: REFERENCE_TILE_SIZE times BoardScale.
        /// </summary>
        private float                                           tileSize                    = 0.0f;
        /// <summary>
        /// Key of the last lose cause, such as LOSE_BY_CANDLE or the string returned by the game
        /// mode. The final screen shows it.
        /// </summary>
        private string                                          loseReason                  = string.Empty;

        /// <summary>
        /// Per-turn snapshots for undo. During a turn, the histories of destroyed tiles collect in
        /// currentTurnTilesHistory; UpdateTilesHistory adds the surviving tiles and pushes the
        /// whole list as one turn.
        /// </summary>
        private GameBoardHistory                                gameBoardHistory;
        private List<PotionTileHistory>                         currentTurnTilesHistory;

        /// <summary>
        /// One JSON grid per stage of the level. CurrentBoardIndex selects the stage being played,
        /// and RenovateBoard moves it forward.
        /// </summary>
        public List<JSONNode>                                   BoardDescriptions { get; private set; }
        public int                                              CurrentBoardIndex { get; private set; }

        /// <summary>
        /// Cached result of the Instance lookup.
        /// </summary>
        private static GameBoard                                instance;

        /// <summary>
        /// Tiles recreated for the turn being undone, and that turn's histories. UndoSpawn,
        /// UndoCombinations and UndoMovement read both lists at the same index, and
        /// RemoveUndoingActionTile removes from both at one index.
        /// </summary>
        private List<PotionTile>                                undoingActionsTiles;
        private List<PotionTileHistory>                         undoingActionsTileHistories;

        /// <summary>
        /// Live tiles handed out by Instantiate and not yet despawned. Tiles made for a remote
        /// board and prefabs whose score is -1 are left out, except that obstacle-status tiles are
        /// always added.
        /// </summary>
        private List<PotionTile>                                m_pActiveTiles = new List<PotionTile>();
        public List<PotionTile>                                 ActiveTiles { get { return m_pActiveTiles; } }

        /// <summary>
        /// Used only in UNFREEZE mode. ApplyStatus counts each frozen tile created and Despawn
        /// counts each frozen tile removed; GetGamePercentage divides the second count by the
        /// first.
        /// </summary>
        private int                                             totalNumberOfFrozenPotions;
        private int                                             unfrozenPotionCount;

        /// <summary>
        /// An undo may span several calls to ExecuteUndo. The first counter holds the turns rewound
        /// so far, the second the turns requested.
        /// </summary>
        private int                                             currentNumberOfUndoneTurns;
        private int                                             currentNumberOfTurnsToUndo;
        /// <summary>
        /// True after an undo finishes, until something sets it false through
        /// RecentlyUndoneActions. While it is true, finishing another undo does not pop the score
        /// and board index from history again.
        /// </summary>
        private bool                                            recentlyUndoneActions       = false;

        /// <summary>
        /// When true, each undo step also restores the clock from history. SetupBoard sets it to
        /// false.
        /// </summary>
        private bool                                            isCurrentUndoByTime;
        private int                                             orderOnBook;

        /// <summary>
        /// Powerup flags set by the Enable...Mode methods. Raining potion changes how
        /// SpawnRandomTile picks tiles, and silence stops the bot from using powerups.
        /// </summary>
        public bool                                             bLevelUpPowerupEnabled { get; private set; }
        public bool                                             m_bRainingPotionPowerupEnabled { get; private set; }
        public bool                                             bSilencePowerupEnabled { get; private set; }
        public bool                                             bBlockingPowerupEnabled { get; private set; }
        private int                                             backgroundID;
        private bool                                            wonTheGame                  = false;
        /// <summary>
        /// Frenzy state, started by OnFrenzyModeStarted (which EnableWonTheGameFeedback calls
        /// outside network play). While active it doubles score gains and keeps paint progress
        /// updating during lose checks; AnimateEnd clears it.
        /// </summary>
        private bool                                            m_bFrenzyModeActive;
        /// <summary>
        /// While true the clock stands still and swipes are ignored. ResetParams sets it and
        /// SetPause changes it.
        /// </summary>
        [SerializeField] private bool                           timerPaused;
        /// <summary>
        /// Score value of the largest potion produced by a merge this level: a power of two that
        /// starts at 2.
        /// </summary>
        private float                                           highestPotionCombined       = 2;
        private GameScreen                                      gameScreen                  = null;
        /// <summary>
        /// Filled on the first read of CachedTransform and returned as is afterwards.
        /// </summary>
        Transform                                               m_pCachedTransform          = null;
        public Transform                                        CachedTransform { 
            get {
                if (m_pCachedTransform == null) {
                    m_pCachedTransform = transform;
                }

                return m_pCachedTransform;
            }
        }
        GameObject                                              m_pCachedGameObject         = null;
        public GameObject                                       CachedGameObject { 
            get {
                if (m_pCachedGameObject == null) {
                    m_pCachedGameObject = gameObject;
                }

                return m_pCachedGameObject;
            }
        }

        /// <summary>
        /// The last candle and bomb that ConfirmBombOrCandleExplosion found past their countdown.
        /// They are used to focus the overlay and to play the blast at the end.
        /// </summary>
        private ExplosivePotionTile                             explodedCandle              = null;
        private PotionTileBombStatus                            explodedBomb                = null;
        /// <summary>
        /// Becomes true only when the objective popup closes, and false again in ResetGameBoard.
        /// </summary>
        private bool                                            canReset                    = false;

        /// <summary>
        /// ResetParams sets it back to true for each level; otherwise it is read and written only
        /// through HasSecondChance.
        /// </summary>
        private bool                                            hasSecondChance             = true;
        /// <summary>
        /// Swipe waiting to be applied. OnSwipe or the bot stores it and CheckInput consumes it, so
        /// a later swipe made before CheckInput replaces an earlier one. NONE means nothing is
        /// waiting.
        /// </summary>
        private MovementDirection                               m_pInputDirection           = MovementDirection.NONE;
        public bool                                             HasCachedMove { get { return m_pInputDirection != MovementDirection.NONE; } }
        /// <summary>
        /// Optional scripted spawn sequence. When it is null, or returns NON_VALUE, SpawnRandomTile
        /// falls back to the random pick.
        /// </summary>
        private SpawnRules                                      m_pSpawnRules               = null;

        private bool                                            shownObjective;
        /// <summary>
        /// Seconds a split takes: the old tile shrinks, the second half slides out of the first,
        /// and DecomposeTilesCoroutine waits this long before the next move.
        /// </summary>
        private float                                           m_fDecompositionDuration    = 0.25f;
        private int                                             m_iMoveIdxNow;

        //Network helpers
        private float                                           remainingTime               = 0;
        private int                                             movesExecuted               = 0;
        public float                                            MovementSpeed { get { return movementSpeed; } }
        /// <summary>
        /// Zero means unset: the value is then loaded from the game definitions and stored back, so
        /// the lookup happens once.
        /// </summary>
        public float                                            MinMovementSpeed { get {
                if (minMovementSpeed == 0) {
                    minMovementSpeed = GameManager.GetInstance().GameDefs.GetGameInputMinMovementSpeed();
                }

                return minMovementSpeed;
            } }
        public float                                            MaxMovementSpeed { get {
                if (maxMovementSpeed == 0) {
                    maxMovementSpeed = GameManager.GetInstance().GameDefs.GetGameInputMaxMovementSpeed();
                }

                return maxMovementSpeed;
            } }
        public iTween.EaseType                                  MovementEaseType { get { return movementEaseType; } }
        public float                                            UndoMovementSpeed { get { return undoMovementSpeed; } }
        public iTween.EaseType                                  UndoMovementEaseType { get { return undoMovementEaseType; } }
        public InputGameplayController                          InputController { get { return m_InputController; } }

        public bool                                             FrenzyModeActive { get { return m_bFrenzyModeActive; } }
        public MovesObject                                      MovesObject { get { return movesObject; } set { movesObject = value; } }
        public TimeObject                                       TimeObject { get { return timeObject; } set { timeObject = value; } }
        public PotionTile[,]                                    LogicalTilesPosition { get { return logicalTilesPosition; } }
        public int                                              NumLines { get; set; }
        public int                                              NumColumns { get; set; }
        public string                                           GameResult { get { return gameResult; } }
        public int                                              LevelID { get { return levelID; } }
        public string                                           BookName { get { return bookName; } }
        public string                                           ChapterNumber { get { return chapterNumber; } }
        /// <summary>
        /// Both this and NumberOfLines are read from the grid array, so they need SetupBoardFormat
        /// to have run. NumLines and NumColumns are counted from the JSON and match these after
        /// SetupBoard.
        /// </summary>
        public int                                              NumberOfColumns
        {
            get { return logicalTilesPosition.GetUpperBound(1) + 1; }
        }
        public int                                              NumberOfLines
        {
            get { return logicalTilesPosition.GetUpperBound(0) + 1; }
        }
        public int                                              CurrentScore  { get { return currentScore; } }
        public ProgressBar                                      ProgressBar { get { return progressBar; } }
        public int                                              FrenzyScore { get { return frenzyScore; } }
        /// <summary>
        /// Setting the time also refreshes the time display.
        /// </summary>
        public float                                            CurrentTime { get { return currentTime; } set { currentTime = value; timeObject.UpdateTime(currentTime);} }
        public float                                            BoardScale { get; set; }
        public int                                              LevelIndex { get { return levelIndex; } }
        /// <summary>
        /// Setting the moves also refreshes the moves display.
        /// </summary>
        public int                                              CurrentMoves { get { return numberOfMoves; } set { numberOfMoves = value; movesObject.UpdateNumberOfMoves(numberOfMoves); } }
        public bool                                             BombExploded { get; set; }
        public bool                                             CandleExploded { get; set; }
        /// <summary>
        /// True from the start of an undo until ExecuteUndo reaches its finishing branch.
        /// </summary>
        public bool                                             IsUndoing { get; private set; }
        public string                                           LoseReason { get { return loseReason; } }
        public List<int>                                        StarCondition { get { return starCondition; } }
        public bool                                             RecentlyUndoneActions { get { return recentlyUndoneActions; } set { recentlyUndoneActions = value; } }
        public bool                                             GameIsAlreadyWon { get { return wonTheGame; } }
        public bool                                             TimerPaused { get { return timerPaused; } set { timerPaused = value; } }

        private bool                                            m_bInputEnabled;
        /// <summary>
        /// Changed only by EnableInput and DisableInput, which also add or remove the drag handler
        /// to match.
        /// </summary>
        public bool                                             InputEnabled { get { return m_bInputEnabled; } private set { m_bInputEnabled = value; } }

        public float                                            HighestPotionCombined { get { return highestPotionCombined; } set { highestPotionCombined = value; } }
        public int                                              BackgroundID { get { return backgroundID; } }
        public List<PotionTile>                                 PotionTilePrefabs { get { return potionTilesPrefabs; } }
        public bool                                             CanReset { get { return canReset; } }

        /// <summary>
        /// Raised by GoToValidationState, and only after a turn in which something moved or merged.
        /// </summary>
        public event Action                                     OnTurnEnded;

        /// <summary>
        /// Each enable wipes the previous level and rewires the handlers, so a re-enabled board
        /// stays empty until SetupBoard runs.
        /// </summary>
        private void OnEnable() {
            ResetGameBoard();
        }

        /// <summary>
        /// Builds the spawn pools. Instantiate looks tiles up in them, so no tile can be created
        /// before this has run.
        /// </summary>
        public override void Start() {
            base.Start();
            StartPool();
        }

        /// <summary>
        /// AnimateEnd only raises a flag. The coroutine starts here on the next Update, and the
        /// flag is cleared so it starts once per request.
        /// </summary>
        public override void Update() {
            base.Update();
            if (m_bStartAnimateEnd) {
                StartCoroutine(AnimateEndCoroutine());
                m_bStartAnimateEnd = false;
            }
        }

        /// <summary>
        /// With bOverride set, the current game mode may substitute its own state for the requested
        /// one before the change.
        /// </summary>
        public void ChangeState(State newState, bool bOverride) {
            if (bOverride) {
                newState = GameModeManager.Instance.CurrentGameMode.OverridesState(newState);
            }

            ChangeState(newState);
        }

        /// <summary>
        /// False while no state machine exists yet.
        /// </summary>
        public bool IsWaitingInput() {
            bool bIsWaitingInput = false;
            if (mFSM != null) {
                bIsWaitingInput = mFSM.CurrentState as GameBoardWaitingInputState != null;
            }
            return bIsWaitingInput;
        }

        /// <summary>
        /// Null while no state machine exists yet.
        /// </summary>
        public State GetState() {
            if (mFSM != null) {
                return mFSM.CurrentState;
            }
            return null;
        }

        /// <summary>
        /// Only a completed drag becomes a swipe; OnSwipe still applies its own input, pause and
        /// powerup-lock checks.
        /// </summary>
        private void m_InputController_OnDragFinish(MovementDirection eMovementDirection, bool bIsCompleted, InputGameplayController.InputMethod eMethod) {
            if (bIsCompleted) {
                this.OnSwipe(eMovementDirection);
            }
        }
       
        /// <summary>
        /// Looked up by the scene object name on first read. It stays null while no such object
        /// exists, and later reads try again.
        /// </summary>
        public static GameBoard Instance {
            get {
                if (instance == null) {
                    GameObject objGameboard = GameObject.Find("GameBoard");
                    if (objGameboard != null) {
                        instance = GameObject.Find("GameBoard").GetComponent<GameBoard>();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Starts a level: clears score, moves, time, undo and frenzy state, sizes the grid from
        /// the stage at CurrentBoardIndex, builds cells and tiles, sets up the info panel and, 0.1
        /// s later, enters the initial state. ResetParams must have set CurrentBoardIndex back to 0
        /// for the level to start from its first stage.
        /// </summary>
        public void SetupBoard(List<JSONNode> lBoardDescriptions, int tilesToSpawnOnStart, Dictionary<string, int> specialTiles
            , List<int> starCondition, int levelIndex, string bookName, int levelID, int orderOnBook, int backgroundID
            , string chapterNumber, SpawnRules pSpawnRules) {
            this.BoardDescriptions = lBoardDescriptions;
            this.bookName = bookName;
            this.chapterNumber = chapterNumber;
            this.levelID = levelID;
            this.levelIndex = levelIndex;
            this.specialTiles = specialTiles;

            currentScore = 0;
            frenzyScore = 0;
            // Adding zero pushes the cleared score to the score display, the info panel and the
            // score-changed listeners.
            UpdateScore(currentScore);

            numberOfMoves = 0;

            currentTime = 0.0f;

            CurrentTurnCombinations = new List<PotionValue>();
            CurrentTurnCombinationsPotion = new List<PotionTile>();
            combinationsCoordinates = new HashSet<Coordinate>();

            firstTileSpawn = false;
            this.tilesToSpawnOnStart = tilesToSpawnOnStart;
            turnsToSpawnSpecialTile = new Dictionary<string, int>();

            BombExploded = false;
            CandleExploded = false;

            this.starCondition = starCondition;

            currentNumberOfUndoneTurns = 0;
            recentlyUndoneActions = false;
            isCurrentUndoByTime = false;

            this.orderOnBook = orderOnBook;
            this.backgroundID = backgroundID;

            wonTheGame = false;
            m_bFrenzyModeActive = false;

            undoTimesUsed = 0;
            highestPotionCombined = 2;

            // Each level starts at the slowest slide speed.
            movementSpeed = MinMovementSpeed;
            movementEaseType = pMovementEaseType;

            m_pSpawnRules = pSpawnRules;

            AudioController.StopAll();
            SoundManager.PlayStageStart();

            movesObject.UpdateNumberOfMoves(numberOfMoves);

            DisableWonTheGameFeedback();

            // Stops a bot coroutine left running from the previous level.
            SetAutoPlayStatus(false);

            GameScreen.SetGameBackground(backgroundID);

            // Input stays off until the objective popup closes and turns it back on.
            Screens.Instance.EnableInput(false, string.Empty);

            //Setting the special tiles to spawn
            foreach (string tile in specialTiles.Keys) {
                turnsToSpawnSpecialTile.Add(tile, 0);
            }

            if (tilesToSpawnOnStart > 0) {
                firstTileSpawn = true;
            }
            
            // The line count is the number of JSON rows and the column count is the length of the
            // first row; the grid is allocated from these two numbers.
            NumLines = 0;
            NumColumns = 0;
            JSONNode board = BoardDescriptions[CurrentBoardIndex];
            foreach (JSONNode line in board.AsArray) {
                NumLines++;
            }

            foreach (JSONNode column in board.AsArray[0].AsArray) {
                NumColumns++;
            }

            // The longer side is fitted to four tiles. A 6-line by 4-column board gives 4/6, about
            // 0.667; a 4-line by 5-column board gives 0.8; a square 4x4 board gives 1.
            if (NumLines > NumColumns) {
                BoardScale = (((float)REFERENCE_NUMBER_OF_ROWS) / ((float)NumLines));
            } else {
                BoardScale = (((float)REFERENCE_NUMBER_OF_COLUMNS) / ((float)NumColumns));
            }
            // The focus overlay is matched to the board scale and faded out over half a second,
            // before any tile exists.
            GameScreen.SetFocusPotionOverlayScale(BoardScale);
            GameScreen.HideFocusPotionTileOverlay(0.5f);

            tileSize = REFERENCE_TILE_SIZE * BoardScale;
            
            // The arrays must exist before InstantiateBoard indexes them; CalcRefPos reads
            // NumLines and NumColumns.
            SetupBoardFormat(NumLines, NumColumns);
            referencePosition = CalcRefPos(CachedTransform.position, tileSize);

            RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnGameBoardInit);

            // Builds the cells and tiles of the first stage; bFirstBoard keeps these tiles out of
            // the undo spawn history.
            InstantiateBoard(board);

            // In combination mode the panel also receives the mode's list of value and amount
            // pairs.
            if (GameModeManager.Instance.CurrentGameMode.Id == GameModeId.COMBINATIONS) {
                infometer.Setup(starCondition, GameModeManager.Instance.CurrentGameMode.Id, GameModeManager.Instance.CurrentLoseConditionId,
                    ((Combinations)GameModeManager.Instance.CurrentGameMode).CombinationAmountPairs);
            } else {
                infometer.Setup(starCondition, GameModeManager.Instance.CurrentGameMode.Id, GameModeManager.Instance.CurrentLoseConditionId);
            }

            // The first star threshold becomes the panel's target score; with no thresholds, no
            // target is set.
            int level_target = 0;
            if (starCondition.Count > 0) {
                level_target = starCondition[0];
                infometer.SetTargetScore(level_target);
            }

            // Building the board must not count as a turn.
            hadMovementLastTurn = false;

            // Called by name after 0.1 s, so GoToInitialState must keep that name.
            Invoke("GoToInitialState", 0.1f);
        }

        /// <summary>
        /// Returns the centre of the top-left cell for a board centred on vStartPos. Square 4x4
        /// with fSize 200: the start moves by (-400, +400), then by (+100, -100), giving (-300,
        /// +300). A 5-line by 4-column board with fSize 160 first moves by (-400, +320); then x
        /// gains (5-4+1)*160/2 = 160 and y gains 80-80 = 0, giving (-240, +320), half a tile in
        /// from the left and top of a board 640 wide and 800 tall.
        /// </summary>
        public Vector3 CalcRefPos(Vector3 vStartPos, float fSize) {
            Vector3 vRefPos = vStartPos;
            vRefPos += Vector3.left * ((float)NumLines * fSize / 2.0f);
            vRefPos += Vector3.up * ((float)NumColumns * fSize / 2.0f);

            //Offset para calcular as posições baseado no canto esquerdo da tela
            if (NumLines > NumColumns) {
                vRefPos.x += ((NumLines - NumColumns + 1) * fSize) / 2.0f;
                vRefPos.y += ((NumLines - NumColumns) * fSize) / 2.0f - fSize / 2.0f;
            } else if (NumColumns > NumLines) {
                vRefPos.x -= ((NumColumns - NumLines) * fSize) / 2.0f - fSize / 2.0f;
                vRefPos.y -= ((NumColumns - NumLines + 1) * fSize) / 2.0f;
            } else {
                vRefPos.x += fSize / 2.0f;
                vRefPos.y -= fSize / 2.0f;
            }

            return vRefPos;
        }

        /// <summary>
        /// True when no cell holds a movable tile; empty and immovable cells do not count. It walks
        /// the NumLines by NumColumns area set by SetupBoard.
        /// </summary>
        public bool HasNoPotionLeft() {
            for (int i = 0; i < NumLines; ++i) {
                for (int j = 0; j < NumColumns; ++j) {
                    PotionTile potion = LogicalTilesPosition[i, j];
                    if (potion != null && potion.IsMovable()) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Moves on to the next stage and returns true once no movable tile is left and another
        /// stage exists; otherwise returns false and changes nothing. The new stage is written into
        /// the existing arrays, so it has to fit the first stage's size.
        /// </summary>
        public bool RenovateBoard() {
            if (HasNoPotionLeft() && BoardDescriptions.Count > CurrentBoardIndex + 1) {
                CurrentBoardIndex = Mathf.Min(BoardDescriptions.Count - 1, CurrentBoardIndex + 1);
                JSONNode board = BoardDescriptions[CurrentBoardIndex];

                InstantiateBoard(board, false);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Walks the JSON cells of a stage. For each slot it creates a background cell the first
        /// time the slot is seen, resets and re-applies the seal and delivery marks, then fills the
        /// grid slot with a new tile or null.
        /// </summary>
        private void InstantiateBoard(JSONNode boardDescription, bool bFirstBoard = true) {
            for (int line = 0; line < boardDescription.AsArray.Count; line++) {
                JSONNode jsonLine = boardDescription.AsArray[line];
                for (int col = 0; col < jsonLine.AsArray.Count; col++) {
                    Cell bg = gameboardBGCells[line][col];
                    // Later stages reuse the cells made for the first stage and only reset their
                    // marks.
                    if (bg == null) {
                        bg = Instantiate(cellPrefab);
                        bg.CachedTransform.parent = cellsContainer;
                        bg.SetPosition(new Coordinate(line, col), referencePosition, tileSize);
                        // Moved 100 units along -z from the board position, which puts the cells
                        // at a different depth from the tiles.
                        bg.CachedTransform.position -= 100f * Vector3.forward;
                        // Scaled to 10 times BoardScale in x and y. The z scale becomes 0 because
                        // the axis vector has no z part.
                        bg.CachedTransform.localScale = 10 * (Vector3.right + Vector3.up) * BoardScale;
                        gameboardBGCells[line][col] = bg;
                    }

                    // Marks from a previous stage are cleared before this stage's string is read.
                    bg.SealType = SealType.NONE;
                    bg.Marked = false;
                    bg.DisableHighlight();

                    // Only one seal applies per cell, checked in the order blue, orange, crimson.
                    string boardString = jsonLine[col].Value.ToUpper();
                    // O inicio do tabuleiro verifica se existe alguma casa com Sela Azul (M), Laranja (O) ou Crimson (R) assim marcando as casas atraves do Value no json
                    // Ps: Mágico é azul, marinheiro é laranja, Russo é Crimson 
                    if (boardString.Contains(BLUE_SEAL)) {
                        bg.SealType = SealType.BLUE;
                        bg.Marked = true;
                        bg.EnableHighlight();
                    }else if (boardString.Contains(ORANGE_SEAL)) {
                        bg.SealType = SealType.ORANGE;
                        bg.Marked = true;
                        bg.EnableHighlight();
                    }else if (boardString.Contains(CRIMSON_SEAL)) {
                        bg.SealType = SealType.CRIMSON;
                        bg.Marked = true;
                        bg.EnableHighlight();
                    }

                    var testValue = jsonLine[col].Value.ToUpper();
                    // A "tile/value" entry with no seal letter marks the cell as a delivery target
                    // for the value after the slash. Seal entries that also contain "/" are handled
                    // by the seal branch instead.
                    if (testValue.Contains('/') && testValue.IndexOfAny(SPECIAL_TILES) == -1) {
                        // The part after the last '/' is parsed as an integer score and mapped to
                        // its PotionValue. Text that is not a number makes int.Parse throw
                        // FormatException.
                        var s = testValue.Split('/').LastOrDefault();
                        bg.EnableDeliveryMark(PotionTile.GetPotionValuePerIntegerValue(int.Parse(s)));
                    }

                    // Decides whether the cell gets a tile. With a '/', the part before the first
                    // slash must not be "0"; without one, any string other than "0" that has no
                    // seal letter. Example: "0/16" leaves the cell empty with a delivery target,
                    // "16/32" places a tile and the target, and a seal-only cell stays empty.
                    var strOptions = jsonLine[col].Value;
                    bool contains = false;
                    if (strOptions.Contains('/')) {
                        contains = strOptions.Split('/')[0] != "0";
                    } else if (strOptions.ToUpper().IndexOfAny(SPECIAL_TILES) == -1) {
                        contains = strOptions != "0";
                    }

                    // verifica se possui technical status de fixed ou fronzen

                    if (contains) {
                        // Filled by the descriptor parser: turnsParam for timed kinds, and the
                        // status given to the tile, such as fixed, frozen or a bomb.
                        int turnsParam = 0;
                        PotionTile.Status eStatus =  PotionTile.Status.COMMON;
                        PotionTile potionTile = Instantiate(potionTilesPrefabs[GetTilePrefabIndexPerTileString(jsonLine[col].Value, out turnsParam, ref eStatus)], eStatus, turnsParam);
                        potionTile.GameBoard = this;
                        // The grid slot is written before Coordinates is set, so the board-changed
                        // event already sees the new tile.
                        SetTilePosition(line, col, potionTile);
                        potionTile.Coordinates = new Coordinate(line, col);
                        potionTile.Initialize();
                        potionTile.UpdatePosition(referencePosition);
                        // Fixed tiles have their status component's offset turned on after
                        // positioning.
                        if (eStatus == PotionTile.Status.FIXED)
                        {
                            potionTile.GetComponent<PotionTileFixedStatus>().SetOffset(true);
                        }
                        // The scale is multiplied rather than set, so this relies on the tile
                        // arriving at its prefab scale.
                        potionTile.CachedTransform.localScale *= BoardScale;
                        // Tiles of later stages are recorded as random spawns so that undo can
                        // remove them.
                        if (!bFirstBoard) {
                            potionTile.AddHistoryEvent(PotionTileHistoryEvent.SPAWNED_RANDOMLY);
                        }
                    }
                    else {
                        SetTilePosition(line, col, null);
                    }
                }
            }
        }

        /// <summary>
        /// While a tutorial is open the board is paused. Once it closes, the objective popup is
        /// shown if it has not been shown yet; otherwise the board unpauses.
        /// </summary>
        public void OnTutorialUpdateState() {
            if (!GameScreen.IsTutorialOpen()) {
                if (!shownObjective) {
                    ShowPopupObjective();
                } else {
                    SetPause(false);
                }
            } else {
                SetPause(true);
            }
        }

        /// <summary>
        /// This write path informs listeners. The board-changed event carries line, column, the old
        /// and new tiles' scores (0 for an empty side) and the new tile's status (COMMON when
        /// clearing). It does not change the tile's own Coordinates; callers do that.
        /// </summary>
        public void SetTilePosition(int iLine, int iColumn, PotionTile pPotion) {
            PotionTile       pOldPotion   = logicalTilesPosition[iLine, iColumn];
            int              iOldScore    = 0;

            logicalTilesPosition[iLine, iColumn] = pPotion;

            int                     iNewPotionScore = 0;
            PotionTile.Status       eStatus         = PotionTile.Status.COMMON;
            if (pOldPotion != null) {
                iOldScore = pOldPotion.GetTileScore();
            }

            if (pPotion != null) {
                iNewPotionScore = pPotion.GetTileScore();
                eStatus         = pPotion.GetPotionTileStatus();
            }
            
            RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnGameBoardChanged, false, iLine, iColumn,
                iOldScore, iNewPotionScore, eStatus);
        }

        /// <summary>
        /// Snapshot of the occupied cells, row by row, as change records holding id, line, column,
        /// value and status. It is empty when the grid has not been built.
        /// </summary>
        public BoardChangeData[] GetNonNullTiles() {
            List<BoardChangeData> lTiles = new List<BoardChangeData>();
            if (logicalTilesPosition != null) {
                for (int y = 0; y < NumberOfLines; y++) {
                    for (int x = 0; x < NumberOfColumns; x++) {
                        //Gets the tile.
                        PotionTile pPotion = logicalTilesPosition[y, x];
                        
                        //Skip any null case.
                        if (pPotion == null) {
                           continue;
                        }


                        BoardChangeData data = new BoardChangeData();
                        data.m_iId = pPotion.ID;
                        data.SetColumn(x);
                        data.SetLine(y);
                        data.SetValue(pPotion.PotionValue);
                        data.SetNewStatus(pPotion.GetPotionTileStatus());

                        lTiles.Add(data);
                    }
                }

            }

            return lTiles.ToArray();
        }

        /// <summary>
        /// Pauses, locks input under the PopupObjective key, and shows the mode's objective with
        /// OnClosePopupObjective as the close callback. It also marks the popup as shown so
        /// OnTutorialUpdateState does not show it again.
        /// </summary>
        public void ShowPopupObjective() {
            SetPause(true);
            Screens.Instance.EnableInput(false, "PopupObjective");
            GameScreen.ShowPopupObjective(GameModeManager.Instance.CurrentGameMode, OnClosePopupObjective);
            PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnObjectivePopupOpened);
            shownObjective = true;
        }

        /// <summary>
        /// Closing the objective popup starts play: energy is handled, the board unpauses, input
        /// comes back on under the same key, and resetting is allowed.
        /// </summary>
        private void OnClosePopupObjective()
        {
            PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnObjectivePopupClosed);
            if (!PooksUtility.IsNetworkMode()) {
                // Outside network mode, with ConsumeOnlyWhenLose on (default true), LivesPerPlay
                // energy (default 1) is spent here. WonTheGame adds the same amount back under the
                // same setting, so the cost stays only on a loss.
                int iLevelPerRound = GameManager.GetInstance().PlayerDefs.GetInt("LivesPerPlay", 1);
                bool bConsumeOnLose = GameManager.GetInstance().PlayerDefs.GetBool("ConsumeOnlyWhenLose", true);
                if (bConsumeOnLose) {
                    PlayerStatus.Instance.ConsumeEnergy(iLevelPerRound);
                    string sName = Screens.Instance.ChapterSelectionScreen.ChapterChosed.name.toTitleCase();
                    PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnEnergyConsumed, iLevelPerRound, sName);
                }
            }

            SetPause(false);
            Screens.Instance.EnableInput(true, "PopupObjective");
            canReset = true;
        }

        /// <summary>
        /// Trigger-event handlers for pausing and resuming; ResetParams removes them from the shop
        /// open and close events.
        /// </summary>
        private void Pause(RenrenorTriggerEvent renrenorTriggerEvent) {
            SetPause(true);
        }

        private void Unpause(RenrenorTriggerEvent renrenorTriggerEvent) {
            SetPause(false);
        }

        /// <summary>
        /// Runs 0.1 s after SetupBoard. It shows the powerups, the tutorial manager and the
        /// currency, shows the objective popup unless a tutorial is open, spawns the starting
        /// tiles, and 0.1 s later waits for input.
        /// </summary>
        private void GoToInitialState() {
            PowerupsManager.Instance.SetVisibleAll(true);
            GameScreen.TutorialManager.gameObject.SetActive(true);

            // -1 means the default of two starting tiles.
            if (tilesToSpawnOnStart == -1) {
                tilesToSpawnOnStart = 2;
            }

            GameScreen.ShowTotalCurrencyLabel();
            GameScreen.UpdateTotalCurrency();

            if(!GameScreen.IsTutorialOpen())
            {
                ShowPopupObjective();
            }

            // The starting tiles appear even while the objective popup is still open.
            SpawnRandomTile(tilesToSpawnOnStart);

            Invoke("GoToWaitingInputState", 0.1f);
        }

        /// <summary>
        /// Invoked by name from GoToInitialState.
        /// </summary>
        public void GoToWaitingInputState() {
            ChangeState(new GameBoardWaitingInputState());
        }

        /// <summary>
        /// Allocates an empty grid and a table of null background cells of the given size.
        /// </summary>
        private void SetupBoardFormat(int lines, int columns) {
            logicalTilesPosition = new PotionTile[lines, columns];

            gameboardBGCells = new List<List<Cell>>();
            for (int line = 0; line < lines; ++line) {
                gameboardBGCells.Add(new List<Cell>());
                for (int col = 0; col < columns; ++col) {
                    gameboardBGCells[line].Add(null);
                }
            }
        }

        /// <summary>
        /// The direction is stored before the move message goes out, because the move pass reads
        /// it.
        /// </summary>
        public void GoToMovingTilesState(MovementDirection direction) {
            currentMovementDirection = direction;
            MessageDispatcher.Instance().DispatchMessage(0.0, -1, ID, MessageType.GAME_BOARD_MOVE, null);
        }

        /// <summary>
        /// Win and lose are signalled by a message to the board's ID rather than handled here.
        /// </summary>
        public void GoToWinningState() {
            MessageDispatcher.Instance().DispatchMessage(0.0, -1, ID, MessageType.WIN_CONDITIONS_MET, null);
        }

        public void GoToLosingState() {
            MessageDispatcher.Instance().DispatchMessage(0.0, -1, ID, MessageType.LOSE_CONDITIONS_MET, null);
        }

        /// <summary>
        /// Only DELIVER_POTION mode checks anything: true when the background cell under the tile's
        /// current coordinates has a delivery value matching the tile's. The move passes call it
        /// right after updating Coordinates, so it tests the new cell.
        /// </summary>
        public bool WasTileDelivered(PotionTile tile) {
            if (GameModeManager.Instance.CurrentGameMode.Id == GameModeId.DELIVER_POTION) {
                //Checa se eh o mesmo valor
                if (gameboardBGCells[tile.Coordinates.Line][tile.Coordinates.Column].PotionMatchDeliveryValue(tile.PotionValue)) {
                    return true;
                } else {
                    return false;
                }
            }

            return false;
        }

        public void DecomposeTiles() {
            StartCoroutine(DecomposeTilesCoroutine());
        }

        /// <summary>
        /// Splits the movable tiles along the move axis, one column or line at a time, waits
        /// m_fDecompositionDuration for the split animation, then dispatches a move so the halves
        /// slide.
        /// </summary>
        public IEnumerator DecomposeTilesCoroutine() {
            if (currentMovementDirection == MovementDirection.DOWN || currentMovementDirection == MovementDirection.UP) {
                for (int col = 0; col < NumberOfColumns; ++col) {
                    DecomposeTilesColumn(col);
                }
            } else if (currentMovementDirection == MovementDirection.LEFT || currentMovementDirection == MovementDirection.RIGHT) {
                for (int line = 0; line < NumberOfLines; ++line) {
                    DecomposeTilesLine(line);
                }
            }

            yield return new WaitForSeconds(m_fDecompositionDuration);

            MessageDispatcher.Instance().DispatchMessage(0.0, -1, ID, MessageType.GAME_BOARD_MOVE, null);
        }

        /// <summary>
        /// Splits each tile in the column that could slide one cell UP or DOWN into two tiles of
        /// the next lower value, the second going into the empty neighbour cell. The scan starts at
        /// the edge the tiles move toward, so each second half lands in a cell already visited and
        /// is not split again.
        /// </summary>
        public void DecomposeTilesColumn(int iColumn) {
            int iDirection = -1;
            int iStart = 0;
            int iEnd = NumberOfLines;
            if (currentMovementDirection == MovementDirection.DOWN) {
                iDirection = 1;
                iStart = NumberOfLines - 1;
                iEnd = -1;
            }


            // Steps one cell toward iEnd: 0, 1, 2, 3 for 4 lines moving UP; 3, 2, 1, 0 moving
            // DOWN, where iEnd is -1.
            for (int iLine = iStart; iLine != iEnd; iLine = (int) Mathf.MoveTowards(iLine, iEnd, 1.0f)) {
                PotionTile pPotion = logicalTilesPosition[iLine, iColumn];
                if (pPotion == null)
                    continue;
                // IsTileMovable has already checked that the neighbour in the move direction is on
                // the board and empty.
                if (IsTileMovable(pPotion)) {
                    PotionValue eValue       = pPotion.PotionValue;
                    Coordinate  pCoordinates = pPotion.Coordinates;

                    // Update Score
                    UpdateScore(eValue, pPotion.transform.position);

                    // Remove current potion
                    StartCoroutine(RemoveTile(pPotion, m_fDecompositionDuration));
                    // A tile above NON_VALUE becomes two tiles of the next lower enum value;
                    // otherwise it is only removed. RemoveTile clears the cell as soon as it
                    // starts, so the first new tile can take that cell.
                    if (eValue > PotionValue.NON_VALUE) {
                        PotionValue eNewValue = (PotionValue) (pPotion.PotionValue - 1);

                        // Instantiate first new potion
                        PotionTile pNewPotion = InstantiateTile(eNewValue, pCoordinates);
                        pNewPotion.AddHistoryEvent(PotionTileHistoryEvent.SPAWNED_RANDOMLY);
                        SetTilePosition(iLine, iColumn, pNewPotion);

                        // Instantiate second new potion
                        Coordinate pNewCoordinate = pCoordinates;
                        // iDirection is -1 for UP and +1 for DOWN, pointing at the empty neighbour
                        // that IsTileMovable found.
                        pNewCoordinate.Line += iDirection;
                        PotionTile pSecondPotion   = InstantiateTile(eNewValue, pNewCoordinate);
                        pSecondPotion.AddHistoryEvent(PotionTileHistoryEvent.SPAWNED_RANDOMLY);
                        SetTilePosition(iLine + iDirection, iColumn, pSecondPotion);

                        // The second half animates out from the first half's position into its own
                        // cell.
                        StartCoroutine(Auto.MoveFrom(pSecondPotion.CachedTransform, pNewPotion.CachedTransform.position, m_fDecompositionDuration));
                    }

                    // A split counts as movement for the turn.
                    hadMovementLastTurn = true;
                }
            }
        }

        /// <summary>
        /// The same split for LEFT and RIGHT along a line, scanning from the edge the tiles move
        /// toward.
        /// </summary>
        public void DecomposeTilesLine(int iLine) {
            int iDirection = -1;
            int iStart = 0;
            int iEnd = NumberOfColumns;
            if (currentMovementDirection == MovementDirection.RIGHT) {
                iDirection = 1;
                iStart = NumberOfColumns - 1;
                iEnd = -1;
            }

            for (int iColumn = iStart; iColumn != iEnd; iColumn = (int) Mathf.MoveTowards(iColumn, iEnd, 1.0f)) {
                PotionTile pPotion = logicalTilesPosition[iLine, iColumn];
                if (pPotion == null)
                    continue;
                if (IsTileMovable(pPotion)) {
                    PotionValue eValue       = pPotion.PotionValue;
                    Coordinate  pCoordinates = pPotion.Coordinates;

                    // Update Score
                    UpdateScore(eValue, pPotion.CachedTransform.position);

                    // Remove current potion
                    StartCoroutine(RemoveTile(pPotion, m_fDecompositionDuration));
                    if (eValue > PotionValue.NON_VALUE) {
                        PotionValue eNewValue = (PotionValue) (pPotion.PotionValue - 1);

                        // Instantiate first new potion
                        PotionTile pNewPotion = InstantiateTile(eNewValue, pCoordinates);
                        // Halves from a line split are recorded as spawned by combination;
                        // UndoSpawn passes this on to the tile when rewinding.
                        pNewPotion.AddHistoryEvent(PotionTileHistoryEvent.SPAWNED_DUE_TO_COMBINATION);  

                        // Instantiate second new potion
                        Coordinate pNewCoordinate = pCoordinates;
                        pNewCoordinate.Column += iDirection;
                        PotionTile pSecondPotion   = InstantiateTile(eNewValue, pNewCoordinate);
                        pSecondPotion.AddHistoryEvent(PotionTileHistoryEvent.SPAWNED_DUE_TO_COMBINATION);

                        StartCoroutine(Auto.MoveFrom(pSecondPotion.CachedTransform, pNewPotion.CachedTransform.position, m_fDecompositionDuration));
                    }

                    hadMovementLastTurn = true;
                }
            }
        }

        /// <summary>
        /// True when at least one tile can slide one cell in the current direction; merges are not
        /// considered. As a side effect, IsTileMovable sets hadMovementLastTurn when it finds such
        /// a tile.
        /// </summary>
        public bool CanMoveTilesOnLogicalBoard() {
            for (int i = 0; i < NumberOfLines; ++i) {
                for (int j = 0; j < NumberOfColumns; ++j) {
                    PotionTile potion = logicalTilesPosition[i, j];
                    if (potion != null && IsTileMovable(potion)) {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Slides movable tiles as far as they go in the current direction on the logical grid,
        /// recording actions and history for the animation step. It then dispatches a combine
        /// message, or the waiting-tiles-actions message when bWillCombine is false.
        /// </summary>
        public void MoveTilesOnLogicalBoard(bool bWillCombine = true) {
            for (int i = 0; i < NumberOfLines; i++) {
                for (int j = 0; j < NumberOfColumns; j++) {
                    PotionTile potion = logicalTilesPosition[i, j];
                    // Movable tiles lose their recently-spawned mark before the slide starts.
                    if (potion != null) {

                        //Only moveables
                        if (potion.IsMovable()) {
                            //Makes the spawn effect stop, I know, I know.
                            potion.RecentlySpawned = false;
                        }
                    }
                }
            }

            // Listeners receive the board before any tile has moved.
            PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.BeginTileMovement, this);

            m_iMoveIdxNow = 0;

            if (currentMovementDirection == MovementDirection.DOWN || currentMovementDirection == MovementDirection.UP) {
                for (int col = 0; col < NumberOfColumns; col++) {
                    MoveTilesColumn(col);
                }
            } else if (currentMovementDirection == MovementDirection.LEFT || currentMovementDirection == MovementDirection.RIGHT) {
                for (int line = 0; line < NumberOfLines; line++)
                {
                    MoveTilesLine(line);
                }
            }

            // CombineTilesOnLogicalBoard dispatches a move after a merge, so together with this
            // the slides and merges alternate until a pass merges nothing.
            if (bWillCombine)
                MessageDispatcher.Instance().DispatchMessage(0.0, -1, ID, MessageType.GAME_BOARD_COMBINE, null);
            else
                MessageDispatcher.Instance().DispatchMessage(0.0, -1, ID, MessageType.GAME_BOARD_WAITING_TILES_ACTIONS, null);
        }

        /// <summary>
        /// LEFT scans from column 1 upward and RIGHT from the second-last column downward. The edge
        /// column cannot move further, so the scan leaves it out.
        /// </summary>
        private void MoveTilesLine(int line) {
            bool moved = false;
            if (currentMovementDirection == MovementDirection.LEFT) {
                int countTilesMoved = 0;
                // Each pass moves a tile at most one cell, and passes repeat until none moves.
                // Example: [_, _, A, B] going left: the first pass gives [_, A, B, _], the second
                // [A, B, _, _], and the third moves nothing and ends the loop, with two steps
                // queued for each tile.
                do {
                    moved = false;
                    for (int col = 1; col < NumberOfColumns; col++) {
                        PotionTile potion = logicalTilesPosition[line, col];
                        if (potion == null)
                            continue;
                        if (IsTileMovable(potion)) {
                            // A tile with no recorded coordinates gets a history event before its
                            // first step, while Coordinates still holds its starting cell.
                            // UndoMovement reads the first recorded coordinate as the place to
                            // return to.
                            if (potion.TileHistory.TileCoordinates.Count == 0) {
                                potion.AddHistoryEvent(PotionTileHistoryEvent.MOVED_LEFT);
                            }
                            
                            // One action per one-cell step, so a tile sliding three cells queues
                            // three moves.
                            potion.AddAction(PotionTileActions.MOVE_LEFT_ACTION);
                            // The old slot is cleared before the new one is filled, so the event
                            // for the vacated cell goes out first.
                            SetTilePosition(line, col, null);
                            SetTilePosition(line, col - 1, potion);
                            moved = true;
                            countTilesMoved++;

                            // Coordinates are updated after the grid and before the delivery check
                            // reads them.
                            potion.Coordinates = new Coordinate(potion.Coordinates.Line, potion.Coordinates.Column - 1);
                            potion.AddHistoryEvent(PotionTileHistoryEvent.MOVED_LEFT);
                            potion.AddMoveIdx();

                            // Checked after every step, so a tile passing over a matching delivery
                            // cell is told so even if it keeps sliding.
                            if (WasTileDelivered(potion)) {
                                potion.OnDeliver();
                            }
                        } else {
                            // A blocked tile is recorded as idle on each pass that reaches it.
                            potion.AddHistoryEvent(PotionTileHistoryEvent.IDLE);
                        }
                    }
                } while (moved);

                // When nothing in the line moved, the edge tile, which the scan skips, is also
                // recorded as idle. The test relies on Unity's object-to-bool conversion being
                // false for an empty slot.
                if (countTilesMoved == 0 && logicalTilesPosition[line, 0]) {
                    logicalTilesPosition[line, 0].AddHistoryEvent(PotionTileHistoryEvent.IDLE);
                }
            } else if (currentMovementDirection == MovementDirection.RIGHT) {
                int countTilesMoved = 0;
                do {
                    moved = false;
                    // Mirror of the LEFT case, walking from the second-last column back to 0.
                    for (int col = NumberOfColumns - 2; col >= 0; col--) {
                        PotionTile potion = logicalTilesPosition[line, col];
                        if (potion == null)
                            continue;
                        if (IsTileMovable(potion)) {
                            if (potion.TileHistory.TileCoordinates.Count == 0) {
                                potion.AddHistoryEvent(PotionTileHistoryEvent.MOVED_RIGHT);
                            }
                            
                            potion.AddAction(PotionTileActions.MOVE_RIGHT_ACTION);
                            SetTilePosition(line, col, null);
                            SetTilePosition(line, col + 1, potion);

                            potion.Coordinates = new Coordinate(potion.Coordinates.Line, potion.Coordinates.Column + 1);
                            moved = true;
                            countTilesMoved++;

                            potion.AddHistoryEvent(PotionTileHistoryEvent.MOVED_RIGHT);
                            potion.AddMoveIdx();

                            if (WasTileDelivered(potion)) {
                                potion.OnDeliver();
                            }
                        } else {
                            potion.AddHistoryEvent(PotionTileHistoryEvent.IDLE);
                        }
                    }
                } while (moved);

                // The rightmost tile gets the idle record when nothing moved.
                if (countTilesMoved == 0 && logicalTilesPosition[line, NumberOfColumns - 1]) {
                    logicalTilesPosition[line, NumberOfColumns - 1].AddHistoryEvent(PotionTileHistoryEvent.IDLE);
                }
            }
        }

        private void MoveTilesColumn(int column) {
            bool moved = false;
            if (currentMovementDirection == MovementDirection.UP) {
                int countTilesMoved = 0;
                do {
                    moved = false;
                    for (int line = 1; line < NumberOfLines; line++) {
                        PotionTile potion = logicalTilesPosition[line, column];
                        if (potion == null)
                            continue;

                        if (potion.IsMovable()) {
                            //Makes the spawn effect stop, I know, I know.
                            potion.RecentlySpawned = false;
                        }

                        if (IsTileMovable(potion)) {
                            if (potion.TileHistory.TileCoordinates.Count == 0) {
                                potion.AddHistoryEvent(PotionTileHistoryEvent.MOVED_UP);
                            }
                            potion.AddAction(PotionTileActions.MOVE_UP_ACTION);
                            
                            SetTilePosition(line, column, null);
                            SetTilePosition(line - 1, column, potion); 

                            potion.Coordinates = new Coordinate(potion.Coordinates.Line - 1, potion.Coordinates.Column);
                            potion.AddHistoryEvent(PotionTileHistoryEvent.MOVED_UP);

                            moved = true;
                            countTilesMoved++;

                            potion.AddMoveIdx();

                            if (WasTileDelivered(potion)) {
                                potion.OnDeliver();
                            }
                        } else {
                            potion.AddHistoryEvent(PotionTileHistoryEvent.IDLE);
                        }
                    }
                } while (moved);

                if (countTilesMoved == 0 && logicalTilesPosition[0, column]) {
                    logicalTilesPosition[0, column].AddHistoryEvent(PotionTileHistoryEvent.IDLE);
                }
            } else if (currentMovementDirection == MovementDirection.DOWN) {
                int countTilesMoved = 0;
                do {
                    moved = false;
                    for (int line = NumberOfLines - 2; line >= 0; line--) {
                        PotionTile potion = logicalTilesPosition[line, column];
                        if (potion == null)
                            continue;
                        if (potion.IsMovable()) {
                            //Makes the spawn effect stop, I know, I know.
                            potion.RecentlySpawned = false;
                        }

                        if (IsTileMovable(potion)) {
                            if (potion.TileHistory.TileCoordinates.Count == 0) {
                                potion.AddHistoryEvent(PotionTileHistoryEvent.MOVED_DOWN);
                            }

                            potion.AddAction(PotionTileActions.MOVE_DOWN_ACTION);
                            SetTilePosition(line, column, null);
                            SetTilePosition(line + 1, column, potion);

                            potion.Coordinates = new Coordinate(potion.Coordinates.Line + 1, potion.Coordinates.Column);
                            potion.AddHistoryEvent(PotionTileHistoryEvent.MOVED_DOWN);
                            moved = true;
                            countTilesMoved++;

                            potion.AddMoveIdx();

                            if (WasTileDelivered(potion)) {
                                potion.OnDeliver();
                            }
                        } else {
                            potion.AddHistoryEvent(PotionTileHistoryEvent.IDLE);
                        }
                    }
                } while (moved);

                if (countTilesMoved == 0 && logicalTilesPosition[NumberOfLines - 1, column]) {
                    logicalTilesPosition[NumberOfLines - 1, column].AddHistoryEvent(PotionTileHistoryEvent.IDLE);
                }
            }

        }
     
        /// <summary>
        /// A tile can slide when it is movable and the next cell in the current direction is on the
        /// board and empty. With a direction of NONE only IsMovable is tested.
        /// </summary>
        private bool IsTileMovable(PotionTile tile) {
            if (!tile.IsMovable()) {
                return false;
            }

            if (currentMovementDirection == MovementDirection.UP) {
                if (tile.Coordinates.Line == 0) {
                    return false;
                }

                if (logicalTilesPosition[tile.Coordinates.Line - 1, tile.Coordinates.Column] != null) {
                    return false;
                }
            } else if (currentMovementDirection == MovementDirection.DOWN) {
                if (tile.Coordinates.Line == NumberOfLines - 1) {
                    return false;
                }

                if (logicalTilesPosition[tile.Coordinates.Line + 1, tile.Coordinates.Column] != null) {
                    return false;
                }
            } else if (currentMovementDirection == MovementDirection.LEFT) {
                if (tile.Coordinates.Column == 0) {
                    return false;
                }

                if (logicalTilesPosition[tile.Coordinates.Line, tile.Coordinates.Column - 1] != null) {
                    return false;
                }
            } else if (currentMovementDirection == MovementDirection.RIGHT) {
                if (tile.Coordinates.Column == NumberOfColumns - 1) {
                    return false;
                }

                if (logicalTilesPosition[tile.Coordinates.Line, tile.Coordinates.Column + 1] != null) {
                    return false;
                }
            }

            //A tile was movable, so we are confident here in saying that there was indeed a movement "hadMovementLastTurn"
            hadMovementLastTurn = true;

            return true;
        }

        /// <summary>
        /// Plays the failed-move reaction on each movable tile.
        /// </summary>
        private void PlayFalseMoveFeedback() {
            for (int i = 0; i < NumberOfLines; ++i) {
                for (int j = 0; j < NumberOfColumns; ++j) {
                    PotionTile potion = logicalTilesPosition[i, j];
                    if (potion != null && potion.IsMovable()) {
                        logicalTilesPosition[i, j].PlayFalseMove();
                    }
                }
            }
        }

        /// <summary>
        /// One combine pass: each column (UP/DOWN) or line (LEFT/RIGHT) merges at most one pair. If
        /// a merge happened, the flag is reset, the turn is marked as having moved, and a move is
        /// dispatched to close the gap; otherwise the waiting-tiles-actions message is dispatched.
        /// </summary>
        public void CombineTilesOnLogicalBoard() {
            if (currentMovementDirection == MovementDirection.DOWN || currentMovementDirection == MovementDirection.UP) {
                for (int col = 0; col < NumberOfColumns; col++) {
                    CombineTilesColumn(col);
                }
            } else if (currentMovementDirection == MovementDirection.LEFT || currentMovementDirection == MovementDirection.RIGHT) {
                for (int line = 0; line < NumberOfLines; line++) {
                    CombineTilesLine(line);
                }
            }

            if (hadCombinationThisMove) {
                hadCombinationThisMove = false;
                hadMovementLastTurn = true;

                MessageDispatcher.Instance().DispatchMessage(0.0, -1, ID, MessageType.GAME_BOARD_MOVE, null);
            } else {
                MessageDispatcher.Instance().DispatchMessage(0.0, -1, ID, MessageType.GAME_BOARD_WAITING_TILES_ACTIONS, null);
            }
        }

        /// <summary>
        /// Scans from the edge the tiles move toward and stops at the first merge in the line;
        /// further pairs wait for the next pass after the slide.
        /// </summary>
        private void CombineTilesLine(int line) {
            if (currentMovementDirection == MovementDirection.LEFT) {
                for (int col = 1; col < NumberOfColumns; col++) {
                    if (CombineWithLine(line, col, -1, PotionTileHistoryEvent.MOVED_LEFT, PotionTileActions.COMBINE_LEFT_ACTION)) {
                        break;
                    }
                }
            } else if (currentMovementDirection == MovementDirection.RIGHT) {
                for (int col = NumberOfColumns - 2; col >= 0; col--) {
                    if (CombineWithLine(line, col, 1, PotionTileHistoryEvent.MOVED_RIGHT, PotionTileActions.COMBINE_RIGHT_ACTION)) {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// iValue is the step toward the neighbour: -1 for left, +1 for right. On a merge the
        /// moving tile takes the neighbour's grid slot, replacing that reference, its coordinates
        /// follow, and the landing cell is added to combinationsCoordinates.
        /// </summary>
        private bool CombineWithLine(int iLine, int iColumn, int iValue, PotionTileHistoryEvent eHistory, PotionTileActions eAction) {
            PotionTile potion = logicalTilesPosition[iLine, iColumn];
            if (potion == null)
                return false;
            // Both the board's check (movable, combinable, equal value next to it) and the tile's
            // own WillCombineWith must agree.
            if (WillTileCombine(potion) && potion.WillCombineWith(logicalTilesPosition[iLine, iColumn + iValue])) {

                potion.AddAction(eAction);
                SetTilePosition(iLine, iColumn, null);
                SetTilePosition(iLine, iColumn + iValue, potion);

                potion.Coordinates = new Coordinate(potion.Coordinates.Line, potion.Coordinates.Column + iValue);
                potion.AddHistoryEvent(eHistory);

                hadCombinationThisMove = true;

                combinationsCoordinates.Add(potion.Coordinates);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Column counterpart of CombineWithLine, stepping by iValue along the lines: -1 for up, +1
        /// for down.
        /// </summary>
        private bool CombineWithColumn(int iLine, int iColumn, int iValue, PotionTileHistoryEvent eHistory, PotionTileActions eAction) {
            PotionTile potion = logicalTilesPosition[iLine, iColumn];
            if (potion == null)
                return false;
            if (WillTileCombine(potion) && potion.WillCombineWith(logicalTilesPosition[iLine + iValue, iColumn])) {
                potion.AddAction(eAction);
                SetTilePosition(iLine, iColumn, null);
                SetTilePosition(iLine + iValue, iColumn, potion);

                potion.Coordinates = new Coordinate(potion.Coordinates.Line + iValue, potion.Coordinates.Column);
                potion.AddHistoryEvent(eHistory);

                hadCombinationThisMove = true;

                combinationsCoordinates.Add(potion.Coordinates);
                return true;
            }
            return false;
        }

        private void CombineTilesColumn(int column) {
            if (currentMovementDirection == MovementDirection.UP) {
                for (int line = 1; line < NumberOfLines; line++) {
                    if (CombineWithColumn(line, column, -1, PotionTileHistoryEvent.MOVED_UP, PotionTileActions.COMBINE_UP_ACTION)) {
                        break;
                    }
                }
            } else if (currentMovementDirection == MovementDirection.DOWN) {
                for (int line = NumberOfLines - 2; line >= 0; line--) {
                    if (line < 0)
                        break;
                    if (CombineWithColumn(line, column, 1, PotionTileHistoryEvent.MOVED_DOWN, PotionTileActions.COMBINE_DOWN_ACTION)) {
                        break;
                    }
                }
            }

        }

        /// <summary>
        /// True when the tile is combinable and movable and the next cell in the current direction
        /// holds a tile of equal value. Whether that neighbour can take part is left to the tile's
        /// WillCombineWith.
        /// </summary>
        private bool WillTileCombine(PotionTile tile) {
            if (!tile.IsCombinable || !tile.IsMovable()) {
                return false;
            }
            if (currentMovementDirection == MovementDirection.UP) {

                if (tile.Coordinates.Line == 0) {
                    return false;
                }
                if (logicalTilesPosition[tile.Coordinates.Line - 1, tile.Coordinates.Column] != null) {
                    if (logicalTilesPosition[tile.Coordinates.Line - 1, tile.Coordinates.Column].PotionValue == tile.PotionValue) {
                        return true;
                    }
                }
            } else if (currentMovementDirection == MovementDirection.DOWN) {
                if (tile.Coordinates.Line == NumberOfLines - 1) {
                    return false;
                }
                if (logicalTilesPosition[tile.Coordinates.Line + 1, tile.Coordinates.Column] != null) {
                    if (logicalTilesPosition[tile.Coordinates.Line + 1, tile.Coordinates.Column].PotionValue == tile.PotionValue) {
                        return true;
                    }
                }
            } else if (currentMovementDirection == MovementDirection.LEFT) {
                if (tile.Coordinates.Column == 0) {
                    return false;
                }
                if (logicalTilesPosition[tile.Coordinates.Line, tile.Coordinates.Column - 1] != null) {
                    if (logicalTilesPosition[tile.Coordinates.Line, tile.Coordinates.Column - 1].PotionValue == tile.PotionValue) {
                        return true;
                    }
                }
            } else if (currentMovementDirection == MovementDirection.RIGHT) {
                if (tile.Coordinates.Column == NumberOfColumns - 1) {
                    return false;
                }
                if (logicalTilesPosition[tile.Coordinates.Line, tile.Coordinates.Column + 1] != null) {
                    if (logicalTilesPosition[tile.Coordinates.Line, tile.Coordinates.Column + 1].PotionValue == tile.PotionValue) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Tells whether a combinable tile still has a play in some direction; used by
        /// AreThereMovementsLeft. Non-combinable tiles give false. Each direction walks outward:
        /// for a tile that is not an obstacle, an empty neighbour already returns true; for a
        /// fixed, frozen or obstacle tile, empty cells are passed over and the first tile met must
        /// match.
        /// </summary>
        private bool CanTileBeMovedInAnyDirection(PotionTile tile) {
            if (tile.IsCombinable) {
                PotionTile otherTile;

                // Checking Up
                if (tile.Coordinates.Line > 0) {
                    for (int i = tile.Coordinates.Line - 1; i >= 0; i--) {
                        otherTile = logicalTilesPosition[i, tile.Coordinates.Column];

                        if (IsCombinable(tile, otherTile)) {
                            return true;
                        }

                        // The first tile met ends the search in that direction, whether or not it
                        // matched.
                        if (otherTile != null)
                            break;
                    }
                }

                // Checking Down
                if (tile.Coordinates.Line < NumberOfLines - 1) {
                    for (int i = tile.Coordinates.Line + 1; i < NumberOfLines; i++) {
                        otherTile = logicalTilesPosition[i, tile.Coordinates.Column];

                        if (IsCombinable(tile, otherTile)) {
                            return true;
                        }

                        if (otherTile != null)
                            break;
                    }
                }

                // Checking Left
                if (tile.Coordinates.Column > 0) {
                    for (int i = tile.Coordinates.Column - 1; i >= 0; i--) {
                        otherTile = logicalTilesPosition[tile.Coordinates.Line, i];

                        if (IsCombinable(tile, otherTile)) {
                            return true;
                        }

                        if (otherTile != null)
                            break;
                    }
                }

                // Checking Right
                if (tile.Coordinates.Column < NumberOfColumns - 1) {
                    for (int i = tile.Coordinates.Column + 1; i < NumberOfColumns; i++) {
                        otherTile = logicalTilesPosition[tile.Coordinates.Line, i];

                        if (IsCombinable(tile, otherTile)) {
                            return true;
                        }

                        if (otherTile != null)
                            break;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// With no B, an empty cell counts unless A is fixed, frozen or an obstacle. With a B, the
        /// values must match, both tiles must be combinable, and they may not both be obstacles.
        /// </summary>
        private bool IsCombinable(PotionTile pTileA, PotionTile pTileB) {
            if (pTileA == null)
                return false;

            bool bIsAObstacle = pTileA.GetPotionTileStatus() == PotionTile.Status.FIXED ||
                pTileA.GetPotionTileStatus() == PotionTile.Status.FROZEN ||
                pTileA.GetPotionTileStatus() == PotionTile.Status.OBSTACLE;
            if (pTileB == null) {
                if (!bIsAObstacle) {
                    return true;
                }
                else
                    return false;
            }

            // B is judged by its fixed or frozen status components, A by its reported status.
            bool bIsBObstacle = pTileB.GetComponent<PotionTileFixedStatus>() != null ||
                pTileB.GetComponent<PotionTileFrozenStatus>() != null;

            if (pTileA.PotionValue == pTileB.PotionValue && pTileA.IsCombinable && pTileB.IsCombinable) {

                if (!bIsAObstacle || !bIsBObstacle) {
                    return true;
                }
                
            }
            return false;
        }

        /// <summary>
        /// Sends the move direction on the potion-tile channel so the tiles play the actions queued
        /// in the move and combine passes.
        /// </summary>
        public void ExecuteTilesActions() {
            MessageDispatcher.Instance().DispatchMessage(0.0, -1, MessageType.TILE_MOVE, currentMovementDirection, false, MessageChannel.POTION_TILES_CHANNEL);
        }

        /// <summary>
        /// True when every tile that has a current state is in its idle state; a tile without a
        /// state counts as idle.
        /// </summary>
        public bool TilesAreIdle() {
            for (int i = 0; i < NumberOfLines; i++) {
                for (int j = 0; j < NumberOfColumns; j++) {
                    PotionTile potion = logicalTilesPosition[i, j];
                    if (potion != null) {
                        State currentState = potion.FSM.CurrentState;
                        if (currentState != null) {
                            if (!potion.FSM.IsInState(typeof(PotionTileIdleState))) {
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Writes through SetTilePosition without touching the tile's Coordinates or its position.
        /// </summary>
        public void SetTile(Coordinate coordinate, PotionTile tile) {
            SetTilePosition(coordinate.Line, coordinate.Column, tile);
        }

        /// <summary>
        /// Makes a tile for a remote player's board. The prefab is looked up by the value's enum
        /// position, and bRemote keeps the tile out of status setup and the spawn event and, unless
        /// it is an obstacle, out of the active list. Returns null when the position is past the
        /// end of the prefab list.
        /// </summary>
        public PotionTile InstantiateRemote(PotionValue eValue, PotionTile.Status eStatus = PotionTile.Status.COMMON) {
            PotionTile pTile = null;
            int iIndex = (int)eValue;
            if (iIndex < PotionTilePrefabs.Count)
            {
                PotionTile pPrefab = PotionTilePrefabs[iIndex];
                pTile = Instantiate(pPrefab, eStatus, 0, true);
            }

            return pTile;
        }

        /// <summary>
        /// Creates a plain tile for a value, scaled and initialised but with no coordinates or grid
        /// slot; the caller places it.
        /// </summary>
        public PotionTile InstantiateTile(PotionValue value) {
            PotionTile potion = Instantiate(potionTilesPrefabs[(int) value]);
            potion.GameBoard = this;
            potion.CachedTransform.localScale *= BoardScale;

            potion.Initialize();

            return potion;
        }

        /// <summary>
        /// NON_VALUE maps to the last enum position, so the prefab at that index serves for it;
        /// other values use their own enum position.
        /// </summary>
        public PotionTile InstantiateTile(PotionValue value, Coordinate coordinate) {
            int iValue = 0;
            if (value == PotionValue.NON_VALUE)
            {
                iValue = Enum.GetValues(typeof(PotionValue)).Length - 1;
            }
            else
            {
                iValue = (int)value;
            }

            return InstantiateTile(iValue, coordinate);
        }

        /// <summary>
        /// Creates the tile at the prefab index and puts it in the grid through SetTile. A tile
        /// already in that cell is replaced in the grid, not despawned.
        /// </summary>
        public PotionTile InstantiateTile(int value, Coordinate coordinate) {
            PotionTile potion = Instantiate(potionTilesPrefabs[value]);
            potion.GameBoard = this;

            potion.Coordinates = coordinate;

            potion.Initialize();
            potion.UpdatePosition(referencePosition);
            SetTile(coordinate, potion);

            potion.CachedTransform.localScale *= BoardScale;

            return potion;
        }

        /// <summary>
        /// Creates a tile from a descriptor at a cell. bUndoHistoryTempPotion marks tiles recreated
        /// by undo; ResetTilesAfterUndo clears the mark.
        /// </summary>
        public PotionTile InstantiateTile(string descriptor, Coordinate coordinates, bool bUndoHistoryTempPotion = false) {
            int                     turnsParam  = 0;
            PotionTile.Status       eStatus     = PotionTile.Status.COMMON;
            PotionTile              potion      = Instantiate(potionTilesPrefabs[GetTilePrefabIndexPerTileString(descriptor, out turnsParam, ref eStatus)], eStatus, turnsParam);
            potion.GameBoard = this;
            potion.UndoHistoryTempPotion = bUndoHistoryTempPotion;

            SetTilePosition(coordinates.Line, coordinates.Column, potion);
            potion.Coordinates = new Coordinate(coordinates.Line, coordinates.Column);

            potion.Initialize();
            potion.UpdatePosition(referencePosition);

            potion.CachedTransform.localScale *= BoardScale;

            return potion;
        }

        /// <summary>
        /// Raises OnTurnEnded for a counted turn before dispatching the win/lose validation
        /// message.
        /// </summary>
        public void GoToValidationState() {
            if (hadMovementLastTurn && OnTurnEnded != null) {
                OnTurnEnded();
            }

            MessageDispatcher.Instance().DispatchMessage(0.0, -1, ID, MessageType.GAME_BOARD_VALIDATE_WIN_LOSE_CONDITIONS, null);
        }

        /// <summary>
        /// Snapshot for UpdateMovementSpeed: the clock in time mode, otherwise the number of moves
        /// made.
        /// </summary>
        void SetRemaining() {
            if (GameModeManager.Instance.CurrentLoseConditionId == ConditionId.TIME_CONDITION) {
                remainingTime = timeObject.Time;
            } else {
                movesExecuted = numberOfMoves;
            }
        }

        /// <summary>
        /// After a win, the slide speed rises with how far the player has gone from the winning
        /// moment toward the target. Example with moves: won at 20 moves, target 30, now at 25:
        /// InverseLerp gives 0.5, so with the default bounds the speed is 4500 + 0.5 × 4500 = 6750.
        /// InverseLerp returns 0 when the snapshot equals the target.
        /// </summary>
        void UpdateMovementSpeed() {
            if (GameModeManager.Instance.CurrentLoseConditionId == ConditionId.TIME_CONDITION) {
                var percentage = Mathf.InverseLerp(remainingTime, timeObject.TimeTarget, timeObject.Time);
                movementSpeed = Mathf.Lerp(MinMovementSpeed, MaxMovementSpeed, percentage);
            } else {
                var percentage = Mathf.InverseLerp(movesExecuted, movesObject.MovesTarget, numberOfMoves);
                movementSpeed = Mathf.Lerp(MinMovementSpeed, MaxMovementSpeed, percentage);
            }
        }

        /// <summary>
        /// Validates a finished turn. A counted turn (something moved) plays the move sound and
        /// advances the special tile counters and the move count. Until the game is won it runs the
        /// win check; after that it only raises the slide speed. It then checks loss: a met lose
        /// condition leads to winning if already won, else to losing; otherwise tiles spawn. A turn
        /// without movement goes to StartLoseConditionValidation.
        /// </summary>
        public void StartWinLoseConditionValidation(bool bPowerupUsed = false) {
            if (hadMovementLastTurn) {
                SoundManager.PlayMoveOver();

                // Special tile intervals count only turns in which something moved.
                UpdateSpecialTilesTurnCount();

                numberOfMoves++;
                movesObject.UpdateNumberOfMoves(numberOfMoves);

                // On the turn the win check succeeds, the win snapshot is taken and
                // ObjectiveComplete is raised.
                if (!wonTheGame) {
                    wonTheGame = ValidateWinConditions();

                    if (wonTheGame) {
                        SetRemaining();

                        PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.ObjectiveComplete, this);
                    }
                }
                else
                {
                    UpdateMovementSpeed();
                }

                // Once the game is won, a met lose condition ends the game as a win.
                if (ValidateLoseConditions()) {
                    if (wonTheGame) {
                        GoToWinningState();
                    } else {
                        GoToLosingState();
                    }
                } else {
                    MessageDispatcher.Instance().DispatchMessage(0.0, -1, ID, MessageType.GAME_BOARD_SPAWNING_TILES, null);
                }

                // The turn's merge lists are cleared after validation has used them.
                CurrentTurnCombinations.Clear();
                CurrentTurnCombinationsPotion.Clear();
            } else {
                StartLoseConditionValidation(bPowerupUsed);
            }
        }

        /// <summary>
        /// Validates a turn without movement. Unless a powerup caused it, it plays the failed-move
        /// sound and reaction, then checks loss or goes back to waiting for input.
        /// </summary>
        public void StartLoseConditionValidation(bool bPowerupUsed = false) {
            if (!bPowerupUsed) {
                SoundManager.PlayFalseMove();
                PlayFalseMoveFeedback();
            }

            if (ValidateLoseConditions()) {
                if (wonTheGame) {
                    GoToWinningState();
                } else {
                    GoToLosingState();
                }
            } else {
                MessageDispatcher.Instance().DispatchMessage(0.0, -1, ID, MessageType.GAME_BOARD_WAITING_INPUT_STATE, null);
            }
        }

        /// <summary>
        /// Starts frenzy mode and its feedback once per level outside network play; the
        /// still-inactive feedback object is the guard.
        /// </summary>
        public void EnableWonTheGameFeedback() {
            if (PooksUtility.IsNetworkMode()) {
                return;
            }

            if(!frenzyModeFeedback.activeSelf) {
                OnFrenzyModeStarted();

                PlayBGMFrenzyMode();

                frenzyModeFeedback.SetActive(true);
                SoundManager.PlayObjectiveAchieved();

                youWonLabel.SetActive(true);

                GameScreen.HideTotalCurrencyLabel();

                PowerupsManager.Instance.SetVisibleAll(false);
            } 
        }

        public void SetWonLabelVisible() {
            youWonLabel.SetActive(true);
        }

        /// <summary>
        /// Picks the frenzy music by the background's world; other backgrounds log a warning and
        /// play nothing.
        /// </summary>
        protected void PlayBGMFrenzyMode() {
            switch ((BackgroundType)backgroundID) {
                case BackgroundType.WORLD1_1BOOK1_FLOWERS:
                case BackgroundType.WORLD1_2BOOK1_FIRE:
                case BackgroundType.WORLD1_3BOOK1_LEAVES:
                    SoundManager.PlayBGMFrenzyModeWorld1();
                break;

                case BackgroundType.WORLD2_1BOOK2_MAGIC:
                case BackgroundType.WORLD2_2BOOK2_WATER:
                case BackgroundType.WORLD2_3BOOK2_SLIME:
                    SoundManager.PlayBGMFrenzyModeWorld2();
                break;

                default:
                    Debug.LogWarning("#BGM NOT SELECTED: PLEASE SELECT A BGM TO PLAY FOR " + ((BackgroundType)backgroundID));
                break;
            }
        }

        public void DisableWonTheGameFeedback() {
            youWonLabel.SetActive(false);
        }


        /// <summary>
        /// Clears per-level state for a new level. Handlers are removed before being added, so
        /// repeated calls of ResetParams do not stack subscriptions.
        /// </summary>
        public void ResetParams() {
            if (m_pSpawnRules != null) {
                m_pSpawnRules.Reset();
            }

            CurrentBoardIndex = 0;
            m_pInputDirection = MovementDirection.NONE;
            hasSecondChance = true;
            shownObjective = false;
            movementSpeed = MinMovementSpeed;
            movementEaseType = pMovementEaseType;
            currentNumberOfUndoneTurns = 0;
            currentScore = 0;
            frenzyScore = 0;
            numberOfMoves = 0;
            currentTime = 0.0f;
            gameResult = string.Empty;

            // Fresh history stacks, so no undo can reach into the previous level.
            gameBoardHistory = new GameBoardHistory();
            currentTurnTilesHistory = new List<PotionTileHistory>();
            if (CurrentTurnCombinations != null) {
                CurrentTurnCombinations.Clear();
                CurrentTurnCombinationsPotion.Clear();
            }

            if (combinationsCoordinates != null) {
                combinationsCoordinates.Clear();
            }

            frenzyModeFeedback.SetActive(false);

            m_InputController.OnDragFinish -= m_InputController_OnDragFinish;
            m_InputController.OnDragFinish += m_InputController_OnDragFinish;

            // The clock and swipes stay off until the objective popup closes.
            TimerPaused = true;

            frenzyModeScoreMultiplier = 1;

            PooksRenrenorTriggerManager.RemoveEvent(PooksGameEvents.ShopOpen, Pause);
            PooksRenrenorTriggerManager.RemoveEvent(PooksGameEvents.ShopClosed, Unpause);

            RenrenorTriggerManager.RemoveEvent(PooksGameEvents.OnGamePowerupActived, OnGamePowerupActived);
            RenrenorTriggerManager.AddEvent(PooksGameEvents.OnGamePowerupActived, OnGamePowerupActived);
        }

        /// <summary>
        /// On a powerup activation, the current state is passed back to ChangeState.
        /// </summary>
        void OnGamePowerupActived(RenrenorTriggerEvent vParams) {
            if (mFSM.CurrentState != null) {
                ChangeState(mFSM.CurrentState);
            }
        }

        /// <summary>
        /// Updates the current game mode with this turn's data, records the progress for undo, and
        /// returns whether the mode is won. Apart from SCORE, which leaves the score to the mode,
        /// and ENDLESS, which is never won, the result also needs the first star score.
        /// </summary>
        public bool ValidateWinConditions() {
            bool bScoreReached = false;
            // Example: with a first star score of 500 and 480 points, the score part fails; with
            // no star scores it passes.
            if (starCondition.Count > 0) {
                bScoreReached = currentScore >= starCondition[0];
            } else {
                bScoreReached = true;
            }

            GameModeId eID = GameModeManager.Instance.CurrentGameMode.Id;
            switch (eID) {
                case GameModeId.COMBINATIONS:
                    ((Combinations)GameModeManager.Instance.CurrentGameMode).UpdateGameMode(CurrentTurnCombinations);
                    infometer.UpdateCombinations(((Combinations)GameModeManager.Instance.CurrentGameMode).CombinationAmountMatches);
                    gameBoardHistory.UpdateCombinationsGameModeProgress(CurrentTurnCombinations);

                    return GameModeManager.Instance.PlayerWinTheGame() && bScoreReached;

                case GameModeId.SCORE:
                    ((Score)GameModeManager.Instance.CurrentGameMode).UpdateGameMode(currentScore);
                    gameBoardHistory.UpdateScoreGameModeProgress(currentScore);
                    return GameModeManager.Instance.PlayerWinTheGame();

                case GameModeId.PAINT_BOARD:
                    ((PaintBoard)GameModeManager.Instance.CurrentGameMode).UpdateGameMode(combinationsCoordinates);
                    gameBoardHistory.UpdatePaintBoardGameModeProgress(combinationsCoordinates);

                    return GameModeManager.Instance.PlayerWinTheGame() && bScoreReached;

                // Progress here is the full list of values and tiles on the board after the turn.
                case GameModeId.POTIONS_ON_BOARD:
                    List<PotionValue> lBoardValues = new List<PotionValue>();
                    List<PotionTile> lBoardTiles = new List<PotionTile>();
                    foreach (PotionTile pTile in logicalTilesPosition) {
                        if (pTile != null) {
                            lBoardValues.Add(pTile.PotionValue);
                            lBoardTiles.Add(pTile);
                        }
                    }
                    ((PotionBoard)GameModeManager.Instance.CurrentGameMode).UpdateGameMode(lBoardValues, lBoardTiles);
                    gameBoardHistory.UpdatePotionsOnBoardGameModeProgress(lBoardValues, lBoardTiles);

                    return GameModeManager.Instance.PlayerWinTheGame() && bScoreReached;

                // Progress is the whole grid as values, with NON_VALUE for empty cells.
                case GameModeId.DELIVER_POTION:
                    List<List<PotionValue>> lBoardPotions = new List<List<PotionValue>>();
                    for (int line = 0; line < NumberOfLines; line++) {
                        lBoardPotions.Add(new List<PotionValue>());
                        for (int col = 0; col < NumberOfColumns; col++) {
                            lBoardPotions[line].Add(logicalTilesPosition[line, col] != null ? logicalTilesPosition[line, col].PotionValue : PotionValue.NON_VALUE);
                        }
                    }
                    ((DeliverPotion)GameModeManager.Instance.CurrentGameMode).UpdateGameMode(lBoardPotions);
                    gameBoardHistory.UpdateDeliverPotionGameModeProgress(lBoardPotions);

                    return GameModeManager.Instance.PlayerWinTheGame() && bScoreReached;
                case GameModeId.ENDLESS:
                    //Intended.
                    return false;
                default:
                    return GameModeManager.Instance.PlayerWinTheGame() && bScoreReached;
            }
        }

        /// <summary>
        /// Rescans the grid. A candle is an ExplosivePotionTile with no turns left; a bomb is a
        /// tile whose bomb status countdown is at or below zero. If several are found, the last in
        /// row order is kept.
        /// </summary>
        private void ConfirmBombOrCandleExplosion() {
            bool thereIsABomb = false;
            bool thereIsACandle = false;
            for (int line = 0; line < NumberOfLines; line++) {
                for (int col = 0; col < NumberOfColumns; col++) {
                    PotionTile potion = logicalTilesPosition[line, col];

                    if (potion != null && potion is ExplosivePotionTile) {
                        if (((ExplosivePotionTile)potion).TurnsToExplode <= 0) {
                            explodedCandle = (ExplosivePotionTile)potion;
                            thereIsACandle = true;
                        }
                    } else if (potion != null && potion.gameObject.GetComponent<PotionTileBombStatus>() != null && potion.gameObject.GetComponent<PotionTileBombStatus>().Countdown <= 0) {
                        explodedBomb = potion.gameObject.GetComponent<PotionTileBombStatus>();
                        thereIsABomb = true;
                    }
                }
            }
            // Both flags reflect only the current board.
            BombExploded = thereIsABomb;
            CandleExploded = thereIsACandle;
        }

        /// <summary>
        /// Checks loss in a fixed order: an exploded candle, then an exploded bomb, then the game
        /// mode's own rule. Each sets loseReason and raises a matching event. During frenzy, paint
        /// progress is refreshed first so the mode sees the latest cells.
        /// </summary>
        private bool ValidateLoseConditions() {
            ConfirmBombOrCandleExplosion();

            //If a candle explodes, the player loses
            if (CandleExploded) {
                Debug.Log("CANDLE exploded");

                loseReason = "LOSE_BY_CANDLE";
                ShowFocusPotionTileOverlay(explodedCandle);
                PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.CandleExplodedLose, this);
                return true;
            }

            //If a bomb explodes, the player loses
            if (BombExploded) {
                Debug.Log("BOMB exploded");

                loseReason = "LOSE_BY_BOMB";
                ShowFocusPotionTileOverlay(explodedBomb.GetPotionTile());
                PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.BombExplodedLose, this);
                return true;
            }

            if (FrenzyModeActive) {
                GameModeId eID = GameModeManager.Instance.CurrentGameMode.Id;
                switch (eID) {
                    case GameModeId.PAINT_BOARD:
                        ((PaintBoard)GameModeManager.Instance.CurrentGameMode).UpdateGameMode(combinationsCoordinates);
                        gameBoardHistory.UpdatePaintBoardGameModeProgress(combinationsCoordinates);
                        break;
                    default:
                        break;
                }
            }

            string sResult;
            // The game mode fills sResult; known keys map to their own events, and any other key
            // is reported as no more movements.
            if (GameModeManager.Instance.PlayerLostTheGame(combinationsCoordinates, CurrentTurnCombinations, numberOfMoves, currentTime, out sResult)) {
                loseReason = sResult;
                switch (sResult) {
                    case "LOSE_BY_TIME": PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.NoMoreTimeLose, this); break;
                    case "LOSE_BY_SEAL": PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.WrongSealActivatedLose, this); break;
                    case "LOSE_BY_DARK_POTION": PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.DarkPotionCombined, this); break;
                    case "LOSE_BY_NO_MORE_COMBINATIONS": PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.NoMoreCombinationsLose, this); break;
                    default: PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.NoMoreMovementsLose, this); break;
                }
                
                return true;
            }

            return false;
        }

        /// <summary>
        /// True as soon as one tile passes CanTileBeMovedInAnyDirection. When none does, it records
        /// LOSE_BY_NO_MORE_ROOM and raises the no-room event before returning false.
        /// </summary>
        public bool AreThereMovementsLeft() {
            for (int line = 0; line < NumberOfLines; line++) {
                for (int col = 0; col < NumberOfColumns; col++) {
                    PotionTile potion = logicalTilesPosition[line, col];

                    if (potion != null && CanTileBeMovedInAnyDirection(potion)) {
                        return true;
                    }
                }
            }

            loseReason = "LOSE_BY_NO_MORE_ROOM";
            PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.NoMoreRoomLose, this);
            return false;
        }

        /// <summary>
        /// Removes up to iNumRemoves movable tiles, lowest values first, then returns to waiting
        /// for input. Example: asked for 2 with movable tiles of 2, 8 and 4, it removes the 2 and
        /// the 4; asked for 5 with 3 candidates, it removes 3. Equal values have no set order,
        /// because List.Sort is not stable.
        /// </summary>
        public void RemoveTiles(int iNumRemoves, float fDuration = 0.5f) {
            if (iNumRemoves < 1) {
                return;
            }

            List<Coordinate>    lCandidates = new List<Coordinate>();

            //Get all candidates
            for (int y = 0; y < NumberOfLines; ++y) {
                for (int x = 0; x < NumberOfColumns; ++x) {
                    PotionTile pTile = LogicalTilesPosition[y, x];
                    if (pTile != null && pTile.IsMovable()) {
                        lCandidates.Add(pTile.Coordinates);
                    }
                }
            }

            //Updates the amount of removes accordingly
            iNumRemoves          = Mathf.Min(lCandidates.Count, iNumRemoves);

            //Precopy tiles in case of longer routines.
            PotionTile[]         vCachedTiles       = new PotionTile[iNumRemoves];
            Coordinate[]         vCachedCoordinates = new Coordinate[iNumRemoves];

            //Sorts from lower values to higher values
            lCandidates.Sort(delegate (Coordinate c1, Coordinate c2) {
                PotionTile pPotion1 = LogicalTilesPosition[c1.Line, c1.Column];
                PotionTile pPotion2 = LogicalTilesPosition[c2.Line, c2.Column];

                // Orders by PotionValue enum order, lowest first.
                return pPotion1.PotionValue.CompareTo(pPotion2.PotionValue);
            });

            //Gets the first N simblings (lowest values).
            for (int i = 0; i < iNumRemoves; ++i) {
                // Tiles are copied out before any removal starts, because removal clears their
                // grid cells.
                Coordinate pCoordinates = lCandidates[i];
                PotionTile pPotion      = logicalTilesPosition[pCoordinates.Line, pCoordinates.Column];

                vCachedTiles[i]         = pPotion;
                vCachedCoordinates[i]   = pCoordinates;
            }


            StartCoroutine(RemoveTilesCoroutine(vCachedTiles, vCachedCoordinates, fDuration));
        }

        /// <summary>
        /// Shrinks the chosen tiles in parallel, waits out the duration, switches to waiting for
        /// input, then announces the removed tiles.
        /// </summary>
        private IEnumerator RemoveTilesCoroutine(PotionTile[] lTiles, Coordinate[] lCoordinates, float fDuration) {
            int         iMinIndex = Mathf.Min(lTiles.Length, lCoordinates.Length);
            for (int i = 0; i < iMinIndex; ++i) {
                StartCoroutine(RemoveTile(lTiles[i], fDuration));
            }

            yield return new WaitForSeconds(fDuration);

            ChangeState(new GameBoardWaitingInputState());

            RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnTileRemove, RenrenorTriggerUtility.MakeParam((object)lTiles));
        }

        public void DestroyPotion(PotionTile pPotion, float fDuration = 0.5f) {
            StartCoroutine(RemoveTile(pPotion, fDuration));
        }

        /// <summary>
        /// Clears the tile's grid cell at once (this part runs inside StartCoroutine) and shrinks
        /// the tile to zero. It then adds the tile's DESTROYED history to this turn's record, so
        /// undo can restore it, and returns the tile to its pool.
        /// </summary>
        IEnumerator RemoveTile(PotionTile pTile, float fDuration) {
            Coordinate pCoordinate = pTile.Coordinates;
            SetTilePosition(pCoordinate.Line, pCoordinate.Column, null);

            //Reduces the scale of the tile from the actual scale to zero scale.
            yield return StartCoroutine(Auto.ScaleTo(pTile.CachedTransform, Vector3.zero, fDuration));

            //Start sequence tile history event.
            pTile.AddHistoryEvent(PotionTileHistoryEvent.DESTROYED);
            UpdateTileHistory(pTile.TileHistory);
            Despawn(pTile);
        }

        /// <summary>
        /// Spawns a potion tile on the board.
        /// </summary>
        /// <param name="iNumSpawns">Amount of potions to spawn</param>
        public void SpawnTile(int iNumSpawns = 1) {
            // When one or more special tiles are due, all of them spawn and their counters restart
            // instead of the random spawn, and iNumSpawns is not used.
            if (IsTimeToSpawnSpecialTile().Count > 0) {
                List<string> specialTiles = IsTimeToSpawnSpecialTile();
                foreach (string tile in specialTiles) {
                    SpawnSpecificTile(tile);
                    ResetSpecialTileTurnCount(tile);
                }
            }
            else {
                SpawnRandomTile(iNumSpawns);
            }
        }

        /// <summary>
        /// Collects the empty cells and places the described tile in one of them.
        /// </summary>
        PotionTile SpawnSpecificTile(string tileDescription) {
            List<Coordinate> freePositions = new List<Coordinate>();
            for (int i = 0; i < NumberOfLines; i++) {
                for (int j = 0; j < NumberOfColumns; j++) {
                    if (logicalTilesPosition[i, j] == null) {
                        freePositions.Add(new Coordinate(i, j));
                    }
                }
            }
            return SpawnSpecificTile(tileDescription, freePositions);
        }

        /// <summary>
        /// Places the described tile on a random cell from availablePositions and returns null when
        /// the list is empty. It clears hadMovementLastTurn even when nothing spawns.
        /// </summary>
        private PotionTile SpawnSpecificTile (string tileDescription, List<Coordinate> availablePositions) {
            int turnsParam = 0;

            hadMovementLastTurn = false;

            if (availablePositions.Count > 0) {
                Coordinate randomPosition = availablePositions[UnityEngine.Random.Range(0, availablePositions.Count)];

                PotionTile.Status eStatus = PotionTile.Status.COMMON;
                PotionTile potion = Instantiate(potionTilesPrefabs[GetTilePrefabIndexPerTileString(tileDescription, out turnsParam, ref eStatus)], eStatus, turnsParam);
                potion.GameBoard = this;
                SetTilePosition(randomPosition.Line, randomPosition.Column, potion);

                potion.Coordinates = new Coordinate(randomPosition.Line, randomPosition.Column);
                
                potion.Initialize();
                potion.UpdatePosition(referencePosition);

                potion.CachedTransform.localScale *= BoardScale;
                potion.AddHistoryEvent(PotionTileHistoryEvent.SPAWNED_RANDOMLY);

                return potion;
            }

            return null;
        }

        /// <summary>
        /// Spawns numberOfTilesToSpawn tiles, re-reading the free cells for each so earlier spawns
        /// are seen, and returns the first tile made, or null. Values come from the spawn rules
        /// (move count on the first request, -1 after that) or from a 50/50 pick. A rule may also
        /// return a descriptor, which is spawned as that kind of tile.
        /// </summary>
        public PotionTile SpawnRandomTile(int numberOfTilesToSpawn) {
            PotionTile spawnedPotion = null;
            bool bForceRandomIfMissing = false;
            
            //Here it is possible to change the spawn rate.
            if (m_bRainingPotionPowerupEnabled) {
                // With the raining-potion powerup on, the pick places a tile matching an existing
                // one next to it, unless the powerup being cast is SpawnPotion.
                bForceRandomIfMissing = true;
                if (PowerupsManager.Instance.CastingPowerupType.HasValue) {
                    if (PowerupsManager.Instance.CastingPowerupType == PowerupType.SpawnPotion) {
                        bForceRandomIfMissing = false;
                    }
                }
            }
            
            for (int i = 0; i < numberOfTilesToSpawn; i++) {
                PotionValue         value       = PotionValue.NON_VALUE;
                string              scoreStr    = string.Empty;

                //Checa-se os spawns pre-definidos.

                if (bForceRandomIfMissing) {
                    //Pula porque ira fazer spawn especifico.
                } else {
                    if (m_pSpawnRules != null) {
                        if (i == 0) {
                            value = m_pSpawnRules.GetNextPotion(numberOfMoves, out scoreStr);
                        } else {
                            value = m_pSpawnRules.GetNextPotion(-1, out scoreStr);
                        }
                    }

                    // When the rules give no value, a coin flip chooses between the configured
                    // highest and lowest values.
                    if (value == PotionValue.NON_VALUE) {
                        float random = UnityEngine.Random.Range(0.0f, 1.0f);
                        hadMovementLastTurn = false;
                        if (random >= 0.5f) {
                            value = highestNewTileValue;
                        } else {
                            value = lowestNewTileValue;
                        }
                    }
                }
                

                List<Coordinate> freePositions = GetAvailablePositions();

                if (freePositions.Count > 0) {
                    PotionTile newTile;

                    //Forces the spawn of a tile if low chance was picked.
                    if (bForceRandomIfMissing) {
                        // Walks the active tiles in the order the random helper gives. The first
                        // one with a free neighbouring cell wins: the free cells are narrowed to
                        // that one, and the tile's score becomes the descriptor, so
                        // SpawnSpecificTile creates a tile of the same value there.
                        PotionTile[] vPotions = m_pActiveTiles.ToArray();

                        //Creates a random order list.
                        RenrenorRandom<PotionTile> random = new RenrenorRandom<PotionTile>(vPotions); 
                        for (int i2 = 0; i2 < random.Length; ++i2) {
                            PotionTile pPotion = random.Next(true);
                            //Skip any nulled value.
                            if(pPotion.PotionValue == PotionValue.NON_VALUE) continue;

                            Coordinate rCoordinates = pPotion.Coordinates;

                            Coordinate? pBestMatch = null;
                            
                            //Searches all free positions for a match.
                            for (int i3 = 0; i3 < freePositions.Count; ++i3) {
                                Coordinate pFreeCoordinate  = freePositions[i3];
                                // The first free cell for which GetNeighbor reports a direction is
                                // taken.
                                MovementDirection eDir      = rCoordinates.GetNeighbor(pFreeCoordinate);
                                if (eDir != MovementDirection.NONE) {
                                    //Got a match.
                                    pBestMatch = pFreeCoordinate;
                                    break;
                                }
                            }

                            if (pBestMatch.HasValue) {
                                //Remove any other match.
                                freePositions.Clear();
                                freePositions.Add(pBestMatch.Value);

                                //Gets the value in string
                                int iScore  = pPotion.GetTileScore();
                                scoreStr    = iScore.ToString();

                                //Reached all conditions.
                                break;
                            }
                        }
                    }

                    // An empty descriptor or the normal tile code means a plain tile of value at a
                    // random free cell. In the raining case, when no tile has a free neighbour,
                    // value is still NON_VALUE at this point.
                    if (scoreStr == "n" || string.IsNullOrEmpty(scoreStr)) {
                        newTile = InstantiateTile(value, freePositions[UnityEngine.Random.Range(0, freePositions.Count)]);
                        newTile.AddHistoryEvent(PotionTileHistoryEvent.SPAWNED_RANDOMLY);
                        if (spawnedPotion == null) {
                            spawnedPotion = newTile;
                        }
                    } else {
                        newTile = SpawnSpecificTile(scoreStr, freePositions);
                        if (spawnedPotion == null) {
                            spawnedPotion = newTile;
                        }
                    }
                }
            }

            return spawnedPotion;
        }

        /// <summary>
        /// Empty cells in row order.
        /// </summary>
        public List<Coordinate> GetAvailablePositions() {
            List<Coordinate> availablePositions = new List<Coordinate>();

            int numLines = NumberOfLines;
            int numColumns = NumberOfColumns;

            for (int i = 0; i < numLines; i++) {
                for (int j = 0; j < numColumns; j++) {
                    if (logicalTilesPosition[i, j] == null) {
                        availablePositions.Add(new Coordinate(i, j));
                    }
                }
            }

            return availablePositions;
        }

        /// <summary>
        /// Starts a level-up on each movable tile in parallel, waits the duration plus 0.25 s, then
        /// dispatches INCREASED_POTIONS.
        /// </summary>
        public IEnumerator IncreaseAllPotionLevels(float fDuration) {
            for (int line = 0; line < NumberOfLines; line++) {
                for (int col = 0; col < NumberOfColumns; col++) {
                    PotionTile pTile = LogicalTilesPosition[line, col];
                    if (pTile != null && pTile.IsMovable()) {
                        StartCoroutine(IncreasePotionLevel(pTile, fDuration));
                    }
                }
            }

            yield return new WaitForSeconds(fDuration + 0.25f);

            MessageDispatcher.Instance().DispatchMessage(0.0, -1, ID, MessageType.INCREASED_POTIONS, null);
        }

        /// <summary>
        /// The same as the increase but one level down; it raises OnDecreaseAllPotionLevels before
        /// dispatching DECREASED_POTIONS.
        /// </summary>
        public IEnumerator DecreaseAllPotionLevels(float fDuration) {
            for (int line = 0; line < NumberOfLines; line++) {
                for (int col = 0; col < NumberOfColumns; col++) {
                    PotionTile pTile = LogicalTilesPosition[line, col];
                    if (pTile != null && pTile.IsMovable()) {
                        StartCoroutine(DecreasePotionLevel(pTile, fDuration));
                    }
                }
            }

            yield return new WaitForSeconds(fDuration + 0.25f);
            RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnDecreaseAllPotionLevels);


            MessageDispatcher.Instance().DispatchMessage(0.0, -1, ID, MessageType.DECREASED_POTIONS, null);
        }

        /// <summary>
        /// Replaces a tile with one of the next enum value. The old tile is removed first; the new
        /// one takes its coordinates and world position and enters the grid through SetTile.
        /// </summary>
        IEnumerator IncreasePotionLevel(PotionTile pTile, float fDuration) {
            PotionValue eNewPotionValue = (PotionValue)(pTile.PotionValue + 1);
            Coordinate pCoordinates     = pTile.Coordinates;
            Vector3 vPosition           = pTile.CachedTransform.position;
            //Destroy the old potion
            yield return StartCoroutine(RemoveTile(pTile, fDuration));
            
            //Instantiate new potion
            PotionTile pNewTile = InstantiateTile(eNewPotionValue);
            // Marked as not coming from a merge.
            pNewTile.ResultOfCombination = false;
            pNewTile.Coordinates = pCoordinates;
            pNewTile.CachedTransform.position = vPosition;
            SetTile(pCoordinates, pNewTile);

            //Tracks for the new potion that it has been recently spawned, so it can play the spawn effect
            pNewTile.RecentlySpawned = true;
            pNewTile.AddHistoryEvent(PotionTileHistoryEvent.SPAWNED_RANDOMLY);
        }

        /// <summary>
        /// One level down; a tile whose lower value would be NON_VALUE is only removed.
        /// </summary>
        IEnumerator DecreasePotionLevel(PotionTile pTile, float fDuration) {
            PotionValue eNewPotionValue = (PotionValue)(pTile.PotionValue - 1);
            Coordinate pCoordinates     = pTile.Coordinates;
            Vector3 vPosition           = pTile.CachedTransform.position;

            //Destroy the old potion
            yield return StartCoroutine(RemoveTile(pTile, fDuration));

            //Instantiate new potion
            if (eNewPotionValue != PotionValue.NON_VALUE) {
                PotionTile pNewTile = InstantiateTile(eNewPotionValue);
                pNewTile.ResultOfCombination = false;
                pNewTile.Coordinates = pCoordinates;
                pNewTile.CachedTransform.position = vPosition;
                SetTile(pCoordinates, pNewTile);

                //Tracks for the new potion that it has been recently spawned, so it can play the spawn effect
                pNewTile.RecentlySpawned = true;
                pNewTile.AddHistoryEvent(PotionTileHistoryEvent.SPAWNED_RANDOMLY);
            }
        }

        /// <summary>
        /// Prefab index for a tile's class and value: the family start plus the value. Example: a
        /// CrescentPotionTile at value position 3 gives 60. Types are compared exactly, so
        /// subclasses fall through to the plain index.
        /// </summary>
        public int GetTilePrefabIndexPerValueAndType(PotionTile tile, int value) {
            if (tile.GetType() == typeof(CrescentPotionTile)) {
                return value + CRESCENT_TILES_START_INDEX;
            } else if (tile.GetType() == typeof(ExplosivePotionTile)) {
                return value + EXPLOSIVE_TILES_START_INDEX;
            } else if (tile.GetType() == typeof(ImmovablePotionTile)) {
                return value + IMMOVABLE_TILES_START_INDEX;
            } else if (tile.GetType() == typeof(LockedPotionTile)) {
                return value + LOCKED_TILES_START_INDEX;
            } else if (tile.GetType() == typeof(ProtectedPotionTile)) {
                return value + PROTECTED_TILES_START_INDEX;
            } else {
                return value;
            }
        }

        public int GetTilePrefabIndexPerValueAndType(PotionTile tile) {
            return GetTilePrefabIndexPerValueAndType(tile, (int)tile.PotionValue);
        }

        /// <summary>
        /// Parses a cell descriptor into a prefab index, a turn count and a status. The text is
        /// lowercased and checked for kind codes in this order: immovable, candle, crescent,
        /// protected, fixed, frozen, dark, the two bombs, unblockable, then plain values. A number
        /// that int.Parse cannot read throws FormatException.
        /// </summary>
        public int GetTilePrefabIndexPerTileString(string tileDescription, out int turnsParam, ref PotionTile.Status eStatus) {
            var tileCode = tileDescription.ToLower();
            int scoreValue = 0;
            int startIndex = 0;
            int count = 0;
            turnsParam = 0;
            eStatus = PotionTile.Status.COMMON;

            // Compared as a whole string and first, because this code also contains the candle and
            // crescent codes.
            if (tileCode == IMMOVABLE_TILE_CODE) {
                SetOffensiveTilesChanged();
                return IMMOVABLE_TILES_START_INDEX;
            }

            // The digits before the code are the score, and the digits between the code and the
            // turns letter are the count. Example: "8b3t" gives score 8, count 3, status CANDLE
            // and the explosive prefab for 8.
            if (tileCode.Contains(CANDLE_TILE_CODE)) {
                scoreValue = int.Parse(tileCode.Substring(0, tileCode.IndexOf(CANDLE_TILE_CODE)));
                startIndex = tileCode.IndexOf(CANDLE_TILE_CODE) + 1;
                count = tileCode.IndexOf(TURNS_PARAM_CODE) - 1 - tileCode.IndexOf(CANDLE_TILE_CODE);
                turnsParam = int.Parse(tileCode.Substring(startIndex, count));
                
                eStatus = PotionTile.Status.CANDLE;

                if (count < 0) {
                    throw new Exception("Failed parsing turnsParam. Check if it's missing some character (please refer to the documentation)");
                }

                return EXPLOSIVE_TILES_START_INDEX + (int)PotionTile.GetPotionValuePerIntegerValue(scoreValue);
            }

            else if (tileCode.Contains(CRESCENT_TILE_CODE)) {
                // Same layout as the candle, pointing into the crescent range; the status stays
                // COMMON.
                scoreValue = int.Parse(tileCode.Substring(0, tileCode.IndexOf(CRESCENT_TILE_CODE)));
                startIndex = tileCode.IndexOf(CRESCENT_TILE_CODE) + 1;
                count = tileCode.IndexOf(TURNS_PARAM_CODE) - 1 - tileCode.IndexOf(CRESCENT_TILE_CODE);
                turnsParam = int.Parse(tileCode.Substring(startIndex, count));
                if (count < 0) {
                    throw new Exception("Failed parsing turnsParam. Check if it's missing some character (please refer to the documentation)");
                }

                return CRESCENT_TILES_START_INDEX + (int)PotionTile.GetPotionValuePerIntegerValue(scoreValue);
            }

            else if (tileCode.Contains(PROTECTED_TILE_CODE)) {
                // Same layout, pointing into the protected range.
                scoreValue = int.Parse(tileCode.Substring(0, tileCode.IndexOf(PROTECTED_TILE_CODE)));
                startIndex  = tileCode.IndexOf(PROTECTED_TILE_CODE) + 1;

                count = tileCode.IndexOf(TURNS_PARAM_CODE) - 1 - tileCode.IndexOf(PROTECTED_TILE_CODE);
                turnsParam = int.Parse(tileCode.Substring(startIndex, count));
                if (count < 0) {
                    throw new Exception("Failed parsing turnsParam. Check if it's missing some character (please refer to the documentation)");
                }

                return PROTECTED_TILES_START_INDEX + (int)PotionTile.GetPotionValuePerIntegerValue(scoreValue);
            }

            else if (tileCode.Contains(FIXED_TILE_CODE)) {
                // Value then code, with no count: the plain prefab with FIXED status. Frozen and
                // dark follow the same pattern.
                scoreValue = int.Parse(tileCode.Substring(0, tileCode.IndexOf(FIXED_TILE_CODE)));
                eStatus = PotionTile.Status.FIXED;

                return (int)PotionTile.GetPotionValuePerIntegerValue(scoreValue);
            }

            else if (tileCode.Contains(FROZEN_TILE_CODE)) {
                scoreValue = int.Parse(tileCode.Substring(0, tileCode.IndexOf(FROZEN_TILE_CODE)));
                eStatus = PotionTile.Status.FROZEN;

                return (int)PotionTile.GetPotionValuePerIntegerValue(scoreValue);
            } else if (tileCode.Contains(DARK_TILE_CODE))
            {
                scoreValue = int.Parse(tileCode.Substring(0, tileCode.IndexOf(DARK_TILE_CODE)));
                eStatus = PotionTile.Status.DARK;

                return (int)PotionTile.GetPotionValuePerIntegerValue(scoreValue);
            }
            else if (tileCode.Contains(BOMB_A_TILE_CODE)) {
                // The code has two letters, so the count starts two characters after it. Example:
                // "16xa4t" gives score 16 and countdown 4; a count that is not a number becomes 0.
                // The prefab is the plain one for the value.
                scoreValue = int.Parse(tileCode.Substring(0, tileCode.IndexOf(BOMB_A_TILE_CODE)));
                eStatus = PotionTile.Status.BOMB_A;

                startIndex = tileCode.IndexOf(BOMB_A_TILE_CODE) + 2;
                count = tileCode.IndexOf(TURNS_PARAM_CODE) - 2 - tileCode.IndexOf(BOMB_A_TILE_CODE);

                string countdown = tileCode.Substring(startIndex, count);
                if(!int.TryParse(countdown, out turnsParam)) {
                    turnsParam = 0;
                }

                return (int)PotionTile.GetPotionValuePerIntegerValue(scoreValue);
            }

            else if (tileCode.Contains(BOMB_B_TILE_CODE)) {
                scoreValue = int.Parse(tileCode.Substring(0, tileCode.IndexOf(BOMB_B_TILE_CODE)));
                eStatus = PotionTile.Status.BOMB_B;

                startIndex = tileCode.IndexOf(BOMB_B_TILE_CODE) + 2;
                count = tileCode.IndexOf(TURNS_PARAM_CODE) - 2 - tileCode.IndexOf(BOMB_B_TILE_CODE);

                string countdown = tileCode.Substring(startIndex, count);
                if (!int.TryParse(countdown, out turnsParam)) {
                    turnsParam = 0;
                }

                return (int)PotionTile.GetPotionValuePerIntegerValue(scoreValue);
            }

            else if (tileCode.Contains(UNBLOCKABLE_TILE_CODE)) {
                // Checked after the timed kinds, which also contain this letter; the prefab comes
                // from the locked range.
                scoreValue = int.Parse(tileCode.Substring(0, tileCode.IndexOf(UNBLOCKABLE_TILE_CODE)));

                return LOCKED_TILES_START_INDEX + (int)PotionTile.GetPotionValuePerIntegerValue(scoreValue);
            }
            else {
                // Plain value: a "value/target" string uses the part before the slash; otherwise
                // the whole string goes through TryParse, and a failure leaves 0.
                if (tileDescription.Contains("/")) {
                    scoreValue = int.Parse(tileDescription.Split('/')[0]);
                } else if (tileCode.IndexOfAny(SPECIAL_TILES) == -1) {
                    int value = 0;
                    int.TryParse(tileDescription, out value);
                    scoreValue = value;
                    if (scoreValue == 0) {
                        Debug.Log("Damn!");
                    }
                }
                return (int)PotionTile.GetPotionValuePerIntegerValue(scoreValue);
            }
        }

        /// <summary>
        /// Runs once per level: it raises FrenzyModeStarted and doubles score gains.
        /// </summary>
        public void OnFrenzyModeStarted() {
            if (!m_bFrenzyModeActive) {
                PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.FrenzyModeStarted, this);
                m_bFrenzyModeActive = true;
                frenzyModeScoreMultiplier = 2;
            }
        }

        /// <summary>
        /// The swipe is stored only while input is on, the timer runs and no powerup locks
        /// movement; CheckInput applies it.
        /// </summary>
        public void OnSwipe(MovementDirection eDirection) {
            if (InputEnabled && !TimerPaused && !PowerupsManager.Instance.LockBoardMovement) {
                m_pInputDirection = eDirection;
            }
        }

        /// <summary>
        /// Maps a finger swipe to a direction under the same checks; any other swipe direction
        /// clears the waiting swipe.
        /// </summary>
        public void OnSwipe(SwipeGesture gesture) {
            if (InputEnabled && !TimerPaused && !PowerupsManager.Instance.LockBoardMovement) {
                switch (gesture.Direction) {
                    case FingerGestures.SwipeDirection.Right:
                        m_pInputDirection = MovementDirection.RIGHT;
                        break;
                    case FingerGestures.SwipeDirection.Left:
                        m_pInputDirection = MovementDirection.LEFT;
                        break;
                    case FingerGestures.SwipeDirection.Up:
                        m_pInputDirection = MovementDirection.UP;
                        break;
                    case FingerGestures.SwipeDirection.Down:
                        m_pInputDirection = MovementDirection.DOWN;
                        break;
                    default:
                        m_pInputDirection = MovementDirection.NONE;
                        break;
                }
            }
        }

        /// <summary>
        /// No input is taken while the pointer is over the UI.
        /// </summary>
        protected virtual bool MayContinueInput() {
            bool bResult = true;
            if (bResult) {
                if (UICamera.isOverUI) {
                    bResult = false;
                }
            }

            return bResult;
        }

        /// <summary>
        /// Applies the waiting swipe: starts a move, raises OnMoveBoard with its direction, and
        /// clears it.
        /// </summary>
        public void CheckInput() {
            if (!MayContinueInput())
                return;
            if (InputEnabled) {
                if (m_pInputDirection != MovementDirection.NONE) {
                    GoToMovingTilesState(m_pInputDirection);
                    RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnMoveBoard, m_pInputDirection);
                    m_pInputDirection = MovementDirection.NONE;
                }
            }
        }

        /// <summary>
        /// Shows a pooled floating-points object at the merge position, at the prefab's depth,
        /// carrying the tile's score and the current multiplier, then adds the score.
        /// </summary>
        public void UpdateScore(PotionValue ePotionValue, Vector3 vPosition) {
            vPosition.z = this.point.transform.position.z;

            GameObject pPoint = ObjectPool.Spawn(point, vPosition, Quaternion.identity);
            AnimatePoints animatePoints = pPoint.GetComponent<AnimatePoints>();
            animatePoints.Value      = PotionTile.GetTileScore(ePotionValue);
            animatePoints.Multiplier = frenzyModeScoreMultiplier;

            UpdateScore(PotionTile.GetTileScore(ePotionValue));
        }

        /// <summary>
        /// Adds amount times the frenzy multiplier and refreshes the display and the panel.
        /// Example: 16 with frenzy on adds 32.
        /// </summary>
        public void UpdateScore(int amount) {
            SetCurrentScore(currentScore + (amount * frenzyModeScoreMultiplier));
            scoreObject.UpdateScore(currentScore);
            infometer.currentPontuation = currentScore;
        }

        /// <summary>
        /// Raises OnGameScoreChanged with the new score, then the old one.
        /// </summary>
        protected void SetCurrentScore(int iNewScore) {
            int iOldScore = currentScore;
            currentScore = iNewScore;

            RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnGameScoreChanged, iNewScore, iOldScore, false);
        }

        /// <summary>
        /// Per-frame clock step, skipped while paused and, in network play, while reconnecting. In
        /// time mode it also checks loss each frame, and it lets a bot that has stopped restart.
        /// </summary>
        public void UpdateTime() {
            if (TimerPaused) {
                return;
            }

            //If we are in multiplayer, only add the time if we are not reconnecting
            if (PooksUtility.IsNetworkMode() && RenrenorLobbyController.GetInstance().IsReconnecting()) {
                return;
            }

            currentTime += Time.deltaTime;
            
            timeObject.UpdateTime(currentTime);
            // Only the time lose condition is checked every frame; the other conditions are
            // checked after each turn.
            if (GameModeManager.Instance.CurrentLoseConditionId == ConditionId.TIME_CONDITION) {
                if (ValidateLoseConditions()) {
                    if (wonTheGame) {
                        GoToWinningState();
                    } else {
                        GoToLosingState();
                    }
                }
            }

            Bot_UpdateTime();
        }

        /// <summary>
        /// Records a merge for the win checks. The largest merged value grows to 2 to the power of
        /// the enum position plus one; for example, position 3 gives 16.
        /// </summary>
        public void AddCurrentTurnCombination(PotionTile pPotion) {
            PotionValue eValue  = pPotion.PotionValue;
            float tileExp       = ((int) eValue + 1);       // This is used because it has to be known the next tile to be generated
            float tileValue     = Mathf.Pow(2, tileExp);
            if (tileValue > highestPotionCombined) {
                highestPotionCombined = tileValue;
            }

            CurrentTurnCombinations.Add(eValue);
            CurrentTurnCombinationsPotion.Add(pPotion);
        }

        /// <summary>
        /// Marks a background cell as highlighted and plays a sound; IsCellHighlighted reads the
        /// mark.
        /// </summary>
        public void HighlightCell(Coordinate coordinate) {
            SoundManager.PlayActivateRune();
            gameboardBGCells[coordinate.Line][coordinate.Column].Highlighted = true;
            gameboardBGCells[coordinate.Line][coordinate.Column].EnableHighlight();
        }

        /// <summary>
        /// Plays the rune sound and turns the cell's highlight off.
        /// </summary>
        public void DisableCellHighlight(Coordinate coordinate) {
            SoundManager.PlayActivateRune();
            gameboardBGCells[coordinate.Line][coordinate.Column].DisableHighlight();
        }

        public bool IsCellHighlighted(Coordinate coordinate) {
            return gameboardBGCells[coordinate.Line][coordinate.Column].Highlighted;
        }

        /// <summary>
        /// Adds one counted turn to each special tile's counter.
        /// </summary>
        void UpdateSpecialTilesTurnCount() {
            foreach (string tile in specialTiles.Keys) {
                turnsToSpawnSpecialTile[tile]++;
            }
        }

        /// <summary>
        /// Returns the descriptors whose counter has reached their interval; the list is empty when
        /// none is due.
        /// </summary>
        List<string> IsTimeToSpawnSpecialTile() {
            List<string> specialTiles = new List<string>();
            foreach (string tile in this.specialTiles.Keys) {
                if (this.specialTiles[tile] <= turnsToSpawnSpecialTile[tile]) {
                    specialTiles.Add(tile);
                }
            }
            return specialTiles;
        }

        void ResetSpecialTileTurnCount(string tile) {
            turnsToSpawnSpecialTile[tile] = 0;
        }

        /// <summary>
        /// Ends a level: resets parameters and progress, despawns all pooled tiles, destroys the
        /// background cells, clears both grids, and hides the tutorial manager.
        /// </summary>
        public void ResetGameBoard() {
            canReset = false;

            ResetParams();

            progressBar.UpdateActualProgress(0);

            //Call despawn pool before destroying potion tiles.
            DespawnPool();

            // Destroy takes effect at the end of the frame, so childCount does not shrink during
            // this loop and each child is visited.
            for (int i = 0; i < cellsContainer.childCount; i++) {
                Destroy(cellsContainer.GetChild(i).gameObject);
            }
            if (logicalTilesPosition != null) {
                // The length covers the whole array. The cell table is emptied, so
                // SetupBoardFormat must rebuild it before InstantiateBoard runs again.
                Array.Clear(logicalTilesPosition, 0, NumberOfColumns * NumberOfLines);
                gameboardBGCells.Clear();
            }

            GameScreen.TutorialManager.gameObject.SetActive(false);
        }

        protected virtual void OnDestroy() {
            //Must clear events + the event manager fails on this pool manner.
            RenrenorTriggerManager.RemoveEvent(this);
        }

        /// <summary>
        /// Progress as a whole percentage for the final screen. Example: UNFREEZE with 3 of 4
        /// frozen tiles cleared gives 75; progress above 1 in the first three modes is capped at
        /// 100. Other modes, or no frozen tiles, give 0.
        /// </summary>
        public int GetGamePercentage() {
            switch (GameModeManager.Instance.CurrentGameMode.Id) {
                case GameModeId.COMBINATIONS:
                case GameModeId.PAINT_BOARD:
                case GameModeId.SCORE:
                    float percentage = GameModeManager.Instance.CurrentGameMode.GetProgress();
                    return Mathf.RoundToInt(Mathf.Min(percentage, 1) * 100);

                case GameModeId.UNFREEZE:
                    if (totalNumberOfFrozenPotions != 0) {
                        int iFrozenPercentage = Mathf.RoundToInt(((float)unfrozenPotionCount / (float)totalNumberOfFrozenPotions) * 100);
                        return iFrozenPercentage;
                    }
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Adds a destroyed tile's history to the turn being recorded; RemoveTile calls this before
        /// despawning.
        /// </summary>
        public void UpdateTileHistory(PotionTileHistory tileHistory) {
            currentTurnTilesHistory.Add(tileHistory.GetCopy());
        }

        /// <summary>
        /// Closes a turn's record. It does nothing when no movement was flagged and the last event
        /// of each non-immovable tile is IDLE. Otherwise each non-immovable tile's history goes
        /// into the turn and is cleared, and the turn is pushed with score, time, stage and win
        /// state.
        /// </summary>
        public void UpdateTilesHistory() {
            bool idle = true;
            for (int line = 0; line < NumberOfLines; line++) {
                for (int col = 0; col < NumberOfColumns; col++) {
                    PotionTile potion = logicalTilesPosition[line, col];
                    if (potion != null && !(potion is ImmovablePotionTile) && potion.TileHistory.GetLastEvent() != PotionTileHistoryEvent.IDLE) {
                        idle = false;
                        break;
                    }
                }
            }

            if (idle && hadMovementLastTurn == false) {
                return;
            }

            hadMovementLastTurn = false;

            for (int line = 0; line < NumberOfLines; line++) {
                for (int col = 0; col < NumberOfColumns; col++) {
                    PotionTile potion = logicalTilesPosition[line, col];

                    if (potion != null && !(potion is ImmovablePotionTile)) {
                        // A tile with no descriptor yet gets an IDLE event first, so undo can
                        // recreate it.
                        if (potion.TileHistory.GetFirstTileDescriptor() == string.Empty) {
                            potion.TileHistory.AddEvent(PotionTileHistoryEvent.IDLE, potion);
                        }
                        currentTurnTilesHistory.Add(potion.TileHistory.GetCopy());
                        potion.ClearHistory();
                    }
                }
            }

            // After the push, the turn list is emptied for the next turn.
            gameBoardHistory.UpdateGameBoardHistory(currentTurnTilesHistory, currentScore, currentTime, CurrentBoardIndex, wonTheGame);
            DumpHistory(currentTurnTilesHistory);
            currentTurnTilesHistory.Clear();
        }

        /// <summary>
        /// Locks input, pauses, stores the result and enters win feedback. With ConsumeOnlyWhenLose
        /// on, LivesPerPlay energy is added back, matching what OnClosePopupObjective spends
        /// outside network play.
        /// </summary>
        public void WonTheGame(string result) {
            Screens.Instance.EnableInput(false, "GameWon");
            SetPause(true);

            gameResult = result;
            EndGame(true);

            int iLevelPerRound = GameManager.GetInstance().PlayerDefs.GetInt("LivesPerPlay", 1);
            bool bConsumeOnLose = GameManager.GetInstance().PlayerDefs.GetBool("ConsumeOnlyWhenLose", true);
            if (bConsumeOnLose) {
                PlayerStatus.Instance.AddEnergy(iLevelPerRound);
            }
        }

        /// <summary>
        /// Locks input, pauses, stores the result and enters lose feedback.
        /// </summary>
        public void LostTheGame(string result) {
            Screens.Instance.EnableInput(false, "GameLost");
            SetPause(true);

            gameResult = result;
            EndGame(false);
        }

        public void EndGame(bool won) {
            if (won) {
                ChangeState(new GameBoardWinFeedbackState());
            } else {
                ChangeState(new GameBoardLoseFeedbackState());
            }
        }

        bool m_bStartAnimateEnd = false;
        /// <summary>
        /// Ends frenzy and asks Update to start the end animation on the next frame.
        /// </summary>
        public void AnimateEnd() {

            m_bFrenzyModeActive = false;
            PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.FrenzyModeEnded, this);

            m_bStartAnimateEnd = true;
        }

        /// <summary>
        /// End-of-game sequence. It waits for a running tutorial after a win, shrinks the tiles to
        /// zero with easing, and reports the objective result. If a bomb or candle exploded it
        /// plays the blast and waits a second, then hands over to the network or single-player
        /// ending.
        /// </summary>
        IEnumerator AnimateEndCoroutine() {
            while (GameIsAlreadyWon && !GameScreen.TutorialManager.IsTutorialFinished) {
                yield return null;
            }
            // The scale runs from BoardScale down to zero along the ease curve over
            // endAnimationDuration.
            Vector3 vStart  = Vector3.one * BoardScale;
            Vector3 vRange  = Vector3.zero - vStart;
            float fElapsed  = 0.0f;
            Easer pEase     = null;
            while (fElapsed < endAnimationDuration) {
                fElapsed = Mathf.MoveTowards(fElapsed, endAnimationDuration, Time.deltaTime);

                pEase = Ease.FromType(endAnimationEaseType);
                
                for (int line = 0; line < NumberOfLines; line++) {
                    for (int column = 0; column < NumberOfColumns; column++) {
                        PotionTile pPotionTile = logicalTilesPosition[line, column];
                        if (pPotionTile != null && !(pPotionTile is ImmovablePotionTile)) {
                            // Immovable tiles keep their size.
                            pPotionTile.CachedTransform.localScale = vStart + vRange * pEase(fElapsed/endAnimationDuration);
                        }
                    }
                }

                yield return new WaitForSeconds(Time.deltaTime);
            }

            // In network play the result comes from comparing the two players' scores; outside it,
            // OnObjectiveFail is raised here.
            if (PooksUtility.IsNetworkMode()) {
                int iEnemyScore = GameNetworkPlayer.GetEnemyPlayer().GetScore();
                int iMyScore = GameNetworkPlayer.GetLocalPlayer().GetScore();
                if (iMyScore > iEnemyScore){
                    RenrenorTriggerManager.TriggerEvent(PooksGameEvents.ObjectiveComplete);
                } else {
                    RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnObjectiveFail);
                }
            } else {
                RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnObjectiveFail);
            }

            //Can explode in both.
            if (BombExploded || CandleExploded) {
                // A candle takes precedence when both exploded.
                PotionTile pBomb = null;
                if (CandleExploded) {
                    pBomb = explodedCandle;
                }
                else if (BombExploded) {
                    pBomb = explodedBomb.GetPotionTile();
                }

                if (pBomb != null) {
                    pBomb.PlayParticleBomb();
                }
                
                //Wait explosion for small amount of time.
                yield return new WaitForSeconds(1.0f);
            }

            //Network or not:
            if (PooksUtility.IsNetworkMode()) {
                Network_EndGame();
            } else {
                EndGame();
            }

            yield break;
        }

        /// <summary>
        /// Single-player ending: shows the game over screen and reports the chapter as failed or
        /// completed to analytics. It then fills the final screen with the level's results and its
        /// win or lose currency, and resets the board.
        /// </summary>
        private void EndGame() {
            PowerupsManager.Instance.SetVisibleAll(false);

            Screens.Instance.ActiveGameOverScreen();

            int iCurrentTime = (int) currentTime;

            ChapterSelectionScreen csScreen = Screens.Instance.ChapterSelectionScreen;
            Chapter chosenChapter           = csScreen.ChapterChosed;

            int iLevelIndex                 = chosenChapter.LevelIndex;
            string sBookName                = chosenChapter.BookName.toTitleCase();
            if (gameResult == GameConstants.LOSE_RESULT) {
                PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnChapterFail, sBookName, iLevelIndex, false, currentScore);
            } else {
                int iNumBooks       = Singleton<LoadManager>.Instance.GetNumberOfBooks();
                int iTotalChapters  = 0;
                for (int i = 0; i < iNumBooks; ++i) {
                    iTotalChapters += Singleton<LoadManager>.Instance.GetNumberOfChapters((i + 1).ToString());
                }
                PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnChapterCompleted, sBookName, iLevelIndex, true, currentScore);
            }

            // The final screen is found by the scene object name GameOverScreen.
            GameObject pPrefab          = GameObject.Find("GameOverScreen");
            FinalScreen pFinalScreen    = pPrefab.GetComponent<FinalScreen>();
            pFinalScreen.Init(GameResult, currentScore.ToString(), frenzyScore.ToString(), iCurrentTime.ToString(),
                CurrentMoves.ToString(), GetGamePercentage(), GameModeManager.Instance.CurrentGameMode, StarCondition, 
                LoseReason, BookName, LevelID, GameResult == GameConstants.WIN_RESULT ? csScreen.ChapterChosed.CurrencyOnWin : new List<int>() { csScreen.ChapterChosed.CurrencyOnLose }, ProgressBar, undoTimesUsed, 
                HighestPotionCombined, ChapterNumber);
            // The board is cleared after the final screen has read its values.
            ResetGameBoard();
        }

        /// <summary>
        /// The network ending hides the powerups and the focus overlay and clears the board without
        /// showing the final screen.
        /// </summary>
        protected void Network_EndGame() {
            PowerupsManager.Instance.SetVisibleAll(false);
            HideFocusPotionOverlay();

            ResetGameBoard();
        }

        /// <summary>
        /// Exchanges two cells' contents unless either holds an immovable tile; empty cells may
        /// take part.
        /// </summary>
        public void Swap(Coordinate c1, Coordinate c2) {
            PotionTile potion1 = logicalTilesPosition[c1.Line, c1.Column];
            if (potion1 != null && !potion1.IsMovable()) {
                return;
            }

            PotionTile potion2 = logicalTilesPosition[c2.Line, c2.Column];
            if (potion2 != null && !potion2.IsMovable()) {
                return;
            }

            InsertTileInPosition(potion1, c2);
            InsertTileInPosition(potion2, c1);
        }

        /// <summary>
        /// Writes the grid slot and, for a tile, updates its coordinates and moves it to that cell
        /// at once.
        /// </summary>
        public void InsertTileInPosition(PotionTile tile, Coordinate coordinate) {
            SetTilePosition(coordinate.Line, coordinate.Column, tile);
            if (tile != null) {
                tile.Coordinates = coordinate;
                tile.UpdatePosition(referencePosition);
            }
        }

        /// <summary>
        /// Starts rewinding iUndoMovements turns: counts the undo, marks undoing, lets the game
        /// mode prepare, and takes the first step.
        /// </summary>
        public void StartUndo(int iUndoMovements) {
            currentNumberOfUndoneTurns = 0;
            currentNumberOfTurnsToUndo = iUndoMovements;
            undoTimesUsed++;

            IsUndoing = true;
            InitGameModesUndo();
            ExecuteUndo();
        }

        private void OnCancelUndo() {
            SetPause(false);
        }

        /// <summary>
        /// Paid undo of a single turn. It unpauses, pops the score and stage now unless an undo has
        /// just finished, rewinds, and charges UNDO_PRICE.
        /// </summary>
        private void OnConfirmUndo() {
            int playerCurrency = PlayerStatus.Instance.GetPlayerCurrency();

            SetPause(false);
            currentNumberOfTurnsToUndo = gameBoardHistory.NumberOfActionsDoneOnTime(currentTime - amountOfTimeToUndo);
            currentNumberOfUndoneTurns = 0;
            currentNumberOfTurnsToUndo = 1;

            undoTimesUsed++;

            IsUndoing = true;
            if (!recentlyUndoneActions) {
                SetCurrentScore(gameBoardHistory.PopLastScore());
                CurrentBoardIndex = gameBoardHistory.PopLastBoardIndex();
                infometer.currentPontuation = currentScore;
            }

            InitGameModesUndo();
            ExecuteUndo();

            PlayerStatus.Instance.SubtractCurrency(GameConstants.UNDO_PRICE, false);

            GameScreen.UpdateTotalCurrency();
        }

        /// <summary>
        /// Paint-board mode drops its latest progress entry before rewinding; the other modes do
        /// nothing here.
        /// </summary>
        private void InitGameModesUndo() {
            GameModeId eID = GameModeManager.Instance.CurrentGameMode.Id;
            switch (eID) {
                case GameModeId.COMBINATIONS:
                    break;
                case GameModeId.SCORE:
                    break;
                case GameModeId.DELIVER_POTION:
                    break;
                case GameModeId.PAINT_BOARD:
                    gameBoardHistory.PopLastPaintBoardModeProgressHistory();
                    break;
                case GameModeId.POTIONS_ON_BOARD:
                    break;
                case GameModeId.ENDLESS:
                    break;
            }
        }

        /// <summary>
        /// Paint-board mode records the trimmed paint cells again after rewinding; the other modes
        /// do nothing here.
        /// </summary>
        private void FinishGameModesUndo() {
            GameModeId eID = GameModeManager.Instance.CurrentGameMode.Id;
            switch (eID) {
                case GameModeId.COMBINATIONS:
                    break;
                case GameModeId.SCORE:
                    break;
                case GameModeId.DELIVER_POTION:
                    break;
                case GameModeId.PAINT_BOARD:
                    gameBoardHistory.UpdatePaintBoardGameModeProgress(combinationsCoordinates);
                    break;
                case GameModeId.POTIONS_ON_BOARD:
                    break;
                case GameModeId.ENDLESS:
                    break;
            }
        }

        /// <summary>
        /// Opens the shop when the screens exist.
        /// </summary>
        private void InitCurrencyPurchase() {
            int iAmount = GameConstants.UNDO_PRICE - PlayerStatus.Instance.GetPlayerCurrency();
            
            if (Screens.Instance != null) {
                Screens.Instance.OpenShop();
            }
        }

        /// <summary>
        /// One undo step. While turns remain to rewind and moves exist, it pops the last turn's
        /// tile histories, restores the win state, rewinds the game mode, lowers the move count and
        /// dispatches UNDO_SPAWN. Once the requested turns are done, or no move is left, it
        /// restores score and stage unless an undo has just finished, and returns to waiting for
        /// input. Example: StartUndo(1) rewinds on the first call and finishes on the next.
        /// </summary>
        public void ExecuteUndo() {
            if (numberOfMoves == 0 || currentNumberOfUndoneTurns == currentNumberOfTurnsToUndo) {
                if (isCurrentUndoByTime) {
                    currentTime = gameBoardHistory.PopLastTime();
                    timeObject.UpdateTime(currentTime);
                }
                if (!recentlyUndoneActions) {
                    SetCurrentScore(gameBoardHistory.PopLastScore());
                    CurrentBoardIndex = gameBoardHistory.PopLastBoardIndex();
                    scoreObject.UpdateScore(currentScore);
                    infometer.currentPontuation = currentScore;
                }

                // If the victory state changed, the won label is hidden.
                bool bChanged = wonTheGame;
                wonTheGame = gameBoardHistory.PopLastVictoryState();

                if (bChanged != wonTheGame) {
                    DisableWonTheGameFeedback();
                }

                // At move zero the game mode state is also rewound here.
                if (numberOfMoves == 0) {
                    UndoGameModeState();
                }

                FinishGameModesUndo();
                
                currentNumberOfUndoneTurns = 0;
                recentlyUndoneActions = true;
                movesObject.UpdateNumberOfMoves(numberOfMoves);

                MessageDispatcher.Instance().DispatchMessage(0.0, -1, ID, MessageType.GAME_BOARD_WAITING_INPUT_STATE, null);

                IsUndoing = false;
                return;
            }

            // This turn's tile histories drive the respawn, spawn, combine and movement rewinds.
            undoingActionsTileHistories = gameBoardHistory.PopLastTurnTilesHistory();
            if (isCurrentUndoByTime) {
                currentTime = gameBoardHistory.PopLastTime();
                timeObject.UpdateTime(currentTime);
            }

            // The displays are refreshed with the current score; the score itself changes only in
            // the finishing branch or in OnConfirmUndo.
            scoreObject.UpdateScore(currentScore);
            infometer.currentPontuation = currentScore;

            bool boardChanged = wonTheGame;
            wonTheGame = gameBoardHistory.PopLastVictoryState();
            if (boardChanged != wonTheGame) {
                DisableWonTheGameFeedback();
            }

            UndoGameModeState();

            numberOfMoves--;
            movesObject.UpdateNumberOfMoves(numberOfMoves);

            currentNumberOfUndoneTurns++;
            undoingActionsTiles = new List<PotionTile>();

            // Returns after dispatching; ExecuteUndo has to be called again after this step for
            // the finishing branch to run.
            MessageDispatcher.Instance().DispatchMessage(0.0, -1, ID, MessageType.UNDO_SPAWN, null);
        }

        /// <summary>
        /// Pops the paint, combination and score progress for one turn and hands them to the game
        /// mode with the current moves and time. In combination mode it refreshes the panel, and it
        /// trims the paint cells to the restored set.
        /// </summary>
        private void UndoGameModeState() {
            HashSet<Coordinate>      paintBoardModeProgressHistory  = gameBoardHistory.PopLastPaintBoardModeProgressHistory();
            List<PotionValue>        combinationModeProgressHistory = gameBoardHistory.PopLastCombinationsModeProgressHistory();
            int                      scoreModeProgressHistory       = gameBoardHistory.PopLastScoreModeProgressHistory();
            GameModeManager.Instance.UndoGameMode(paintBoardModeProgressHistory, combinationModeProgressHistory, CurrentMoves, CurrentTime, scoreModeProgressHistory);
            if (GameModeManager.Instance.CurrentGameMode.Id == GameModeId.COMBINATIONS) {
                ((Combinations)GameModeManager.Instance.CurrentGameMode).UndoProgress(combinationModeProgressHistory);
                infometer.UpdateCombinations(((Combinations)GameModeManager.Instance.CurrentGameMode).CombinationAmountMatches);
            }

            // IntersectWith keeps only the cells present in the restored set.
            combinationsCoordinates.IntersectWith(paintBoardModeProgressHistory);
        }

        /// <summary>
        /// Tiles whose turn began with a spawn are told to undo it, with a flag saying whether they
        /// came from a merge.
        /// </summary>
        public void UndoSpawn() {
            for (int i = 0; i < undoingActionsTiles.Count; i++) {
                PotionTile currentTile = undoingActionsTiles[i];
                PotionTileHistory                           tileHistory     = undoingActionsTileHistories[i];

                if (tileHistory.GetFirstEvent() == PotionTileHistoryEvent.SPAWNED_RANDOMLY || tileHistory.GetFirstEvent() == PotionTileHistoryEvent.SPAWNED_DUE_TO_COMBINATION) {
                    currentTile.UndoSpawn(tileHistory.GetFirstEvent() == PotionTileHistoryEvent.SPAWNED_DUE_TO_COMBINATION);
                }
            }
        }

        public void DestroyCurrentTiles() {
            DespawnNotMuvables();
        }

        /// <summary>
        /// Recreates each tile from its first descriptor at its last recorded cell, marked as
        /// undo-temporary, restores its status mementos, and puts it in the idle-undoing state. A
        /// failed restore is logged and the tile is kept; a history without a descriptor is
        /// skipped.
        /// </summary>
        public void RespawnTilesForUndoingAction() {
            DumpHistory(undoingActionsTileHistories);
            foreach (PotionTileHistory tileHistory in undoingActionsTileHistories) {
                if (!string.IsNullOrEmpty(tileHistory.GetFirstTileDescriptor())) {
                    PotionTile potion = InstantiateTile(tileHistory.GetFirstTileDescriptor(), tileHistory.GetLastCoordinate(), true);
                    try {
                        PotionTileStatus.PotionTileStatusMemento[] Statuses = tileHistory.PopLastStatuses<PotionTileStatus.PotionTileStatusMemento>();
                        if (Statuses != null) {

                            for (int i = 0; i < Statuses.Length; i++) {
                                switch (Statuses[i].Status) {
                                    case PotionTile.Status.DARK:
                                        PotionTileDarkStatus darkStatus = potion.GetOrAddComponent<PotionTileDarkStatus>();
                                        PotionTileDarkStatus.PotionTileDarkStatusMemento darkMemento =
                                            (PotionTileDarkStatus.PotionTileDarkStatusMemento)Statuses[i];

                                        darkMemento.Restore(darkStatus);

                                        break;
                                    case PotionTile.Status.FIXED:
                                        PotionTileFixedStatus fixedStatus = potion.GetOrAddComponent<PotionTileFixedStatus>();
                                        PotionTileFixedStatus.PotionTileFixedStatusMemento fixedMemento =
                                            (PotionTileFixedStatus.PotionTileFixedStatusMemento) Statuses[i];

                                        fixedMemento.Restore(fixedStatus);

                                        break;
                                    case PotionTile.Status.FROZEN:
                                        PotionTileFrozenStatus frozenStatus = potion.GetOrAddComponent<PotionTileFrozenStatus>();
                                        PotionTileFrozenStatus.PotionTileFrozenStatusMemento frozenMemento =
                                            (PotionTileFrozenStatus.PotionTileFrozenStatusMemento) Statuses[i];

                                        frozenMemento.Restore(frozenStatus);

                                        break;
                                    // Any status other than dark, fixed or frozen is read as a
                                    // bomb memento; a memento of another type makes the cast
                                    // throw, and the catch logs it.
                                    default:
                                        PotionTileBombStatus bombStatus = potion.GetOrAddComponent<PotionTileBombStatus>();
                                        PotionTileBombStatus.PotionTileBombStatusMemento bombMemento =
                                            (PotionTileBombStatus.PotionTileBombStatusMemento)Statuses[i];

                                        bombMemento.Restore(bombStatus);

                                        break;
                                }
                            }
                        }
                    } catch (Exception e) {
                        Debug.LogException(e);
                    }

                    potion.ChangeState(new PotionTileIdleUndoingState());
                    undoingActionsTiles.Add(potion);
                } else {
                    Debug.Log("Tile doesn't have tiledescriptor");
                }
            }
        }

        /// <summary>
        /// Empties every grid cell except those holding a NON_VALUE tile, then places each active
        /// tile at the cell its world position falls in and tells it to go idle.
        /// </summary>
        public void ResetTilesAfterUndo() {
            for (int line = 0; line < NumberOfLines; line++) {
                for (int col = 0; col < NumberOfColumns; col++) {
                    PotionTile potion = logicalTilesPosition[line, col];
                    if (potion != null && potion.PotionValue == PotionValue.NON_VALUE) {
                        continue;
                    }
                    logicalTilesPosition[line, col] = null;
                }
            }

            //Resets the potions in the board
            foreach (PotionTile potion in m_pActiveTiles) {
                potion.UndoHistoryTempPotion = false;
                potion.Coordinates = potion.GetTileCoordinatesFromPosition();
                SetTilePosition(potion.Coordinates.Line, potion.Coordinates.Column, potion);
                MessageDispatcher.Instance().DispatchMessage(0.0, -1, potion.ID, MessageType.TILE_IDLE, null);
            }
        }

        /// <summary>
        /// True when no undone tile is still in the undoing-spawn state.
        /// </summary>
        public bool UndoingSpawnEnded() {
            for (int i = 0; i < undoingActionsTiles.Count; i++) {
                if (undoingActionsTiles[i].FSM.CurrentState.GetType() == typeof(PotionTileUndoingSpawnState)) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Tiles whose history includes DESTROYED are told to undo their merge.
        /// </summary>
        public void UndoCombinations() {
            for (int i = 0; i < undoingActionsTiles.Count; i++) {
                PotionTile currentTile = undoingActionsTiles[i];
                PotionTileHistory tileHistory = undoingActionsTileHistories[i];

                if (tileHistory.TileHistory.Contains(PotionTileHistoryEvent.DESTROYED)) {
                    currentTile.UndoCombine();
                }
            }
        }

        /// <summary>
        /// True when no undone tile is still undoing a merge.
        /// </summary>
        public bool UndoingCombinationEnded() {
            for (int i = 0; i < undoingActionsTiles.Count; i++) {
                if (undoingActionsTiles[i].FSM.CurrentState as PotionTileUndoingCombinationState != null) {
                    return false;
                }
            }

            return true;
        }

        public void UndoMovement() {
            for (int i = 0; i < undoingActionsTiles.Count; i++) {
                PotionTile                      currentTile = undoingActionsTiles[i];
                PotionTileHistory               tileHistory = undoingActionsTileHistories[i];

                if (tileHistory.TileHistory.Contains(PotionTileHistoryEvent.MOVED_DOWN)) {
                    currentTile.UndoMovement(MovementDirection.UP, Mathf.Abs(tileHistory.TileCoordinates[0].Line - currentTile.Coordinates.Line));
                } else if (tileHistory.TileHistory.Contains(PotionTileHistoryEvent.MOVED_UP)) {
                    currentTile.UndoMovement(MovementDirection.DOWN, Mathf.Abs(tileHistory.TileCoordinates[0].Line - currentTile.Coordinates.Line));
                } else if (tileHistory.TileHistory.Contains(PotionTileHistoryEvent.MOVED_LEFT)) {
                    currentTile.UndoMovement(MovementDirection.RIGHT, Mathf.Abs(tileHistory.TileCoordinates[0].Column - currentTile.Coordinates.Column));
                } else if (tileHistory.TileHistory.Contains(PotionTileHistoryEvent.MOVED_RIGHT)) {
                    currentTile.UndoMovement(MovementDirection.LEFT, Mathf.Abs(tileHistory.TileCoordinates[0].Column - currentTile.Coordinates.Column));
                }
            }
        }

        /// <summary>
        /// True when no undone tile is still moving back.
        /// </summary>
        public bool UndoingMovementEnded() {
            for (int i = 0; i < undoingActionsTiles.Count; i++) {
                if (undoingActionsTiles[i].FSM.CurrentState as PotionTileUndoingMovementState != null) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The tile has to be in the list: IndexOf gives -1 otherwise and RemoveAt throws.
        /// </summary>
        public void RemoveUndoingActionTile(PotionTile tile) {
            int index = undoingActionsTiles.IndexOf(tile);
            undoingActionsTiles.RemoveAt(index);
            undoingActionsTileHistories.RemoveAt(index);
        }

        /// <summary>
        /// Pausing turns input off and stops the clock; unpausing does the reverse.
        /// </summary>
        public void SetPause(bool pause) {
            if (pause) {
                DisableInput();
            }
            else {
                EnableInput();
            }
            TimerPaused = pause;
        }

        /// <summary>
        /// The InputEnabled check keeps EnableInput and DisableInput from adding or removing the
        /// drag handler twice in a row.
        /// </summary>
        public void EnableInput() {
            if (!InputEnabled) {
                m_InputController.OnDragFinish += m_InputController_OnDragFinish;
                InputEnabled = true;
            }
        }

        public void DisableInput() {
            if (InputEnabled) {
                m_InputController.OnDragFinish -= m_InputController_OnDragFinish;
                InputEnabled = false;
                // A swipe still waiting from before the pause is dropped.
                m_pInputDirection = MovementDirection.NONE;
            }
        }

        /// <summary>
        /// Moves the focus overlay onto a tile; does nothing for null.
        /// </summary>
        public void ShowFocusPotionTileOverlay(PotionTile tile) {
            if (tile == null) {
                return;
            }

            if (tile == null) {
                Debug.Log("null tile");
            }
            if (tile.CachedTransform == null) {
                Debug.Log("null tile.CachedTransform");
            }
            if (GameScreen == null) {
                Debug.Log("null GameScreen");
            }

            GameScreen.ShowFocusPotionTileOverlay(tile.CachedTransform.position);
        }

        public void HideFocusPotionOverlay() {
            GameScreen.HideFocusPotionTileOverlay(0.5f);
        }

        /// <summary>
        /// Taken from the parent object's GameScreen component on the first successful read. It
        /// stays null, and the lookup is retried, while the parent has none.
        /// </summary>
        public GameScreen GameScreen {
            get {
                if (gameScreen == null) {
                    try {
                        if (this.CachedTransform != null && this.CachedTransform.parent != null)
                        {
                            GameScreen tempGameScreen = this.CachedTransform.parent.GetComponent<GameScreen>();
                            if (tempGameScreen)
                            {
                                gameScreen = tempGameScreen;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        Debug.LogError("getting error her!");
                    }
                }
                return gameScreen;
            }
            set {
                gameScreen = value;
            }
        }

        public void EnableLevelUpMode(bool bValue) {
            bLevelUpPowerupEnabled = bValue;
        }

        public void EnableRainingPotionMode(bool bValue) {
            m_bRainingPotionPowerupEnabled = bValue;
        }

        public void EnableSilenceMode(bool bValue) {
            bSilencePowerupEnabled = bValue;
        }

        public void EnableBlockingMode(bool bValue) {
            bBlockingPowerupEnabled = bValue;
        }

        public bool HasSecondChance {
            get { return hasSecondChance; }
            set { hasSecondChance = value; }
        }

        /// <summary>
        /// One spawn pool per prefab in potionTilesPrefabs, keyed by the prefab.
        /// </summary>
        private Dictionary<PotionTile, SpawnPool>           m_Pool                      = null;
        /// <summary>
        /// Runs once: creates a PotionTilePool child and a pool for each prefab, pre-filled for
        /// plain tiles from the amount table. A prefab listed twice would make Dictionary.Add
        /// throw.
        /// </summary>
        public void StartPool() {
            if (m_Pool != null)
                return;

            m_pActiveTiles.Clear();

            GameObject              pContainer  = new GameObject("PotionTilePool");
            Transform               pTransform  = pContainer.transform;
            pTransform.SetParent(CachedTransform);
            m_Pool = new Dictionary<PotionTile, SpawnPool>();
            foreach (PotionTile pPotionTile in potionTilesPrefabs) {
                int         iAmount = 0;
                if (pPotionTile.GetType() == typeof(PotionTile)) {
                    m_PoolAmountTable.TryGetValue(pPotionTile.PotionValue, out iAmount);
                }
                
                
                SpawnPool   pPool   = SpawnPool.Create(pPotionTile.gameObject, pPotionTile.name + "_Pool", true, iAmount, 0);
                pPool.transform.SetParent(pTransform);
                m_Pool.Add(pPotionTile, pPool);
            }
        }

        /// <summary>
        /// Central tile factory. It reuses a pooled instance or creates a new one and resets it to
        /// the prefab. Unless the tile is remote or scoreless, it applies the status and adds the
        /// tile to the active list. It also sets the turn counter for timed kinds, reruns Start on
        /// a pooled tile, and raises OnPotionSpawn for local tiles.
        /// </summary>
        public PotionTile Instantiate(PotionTile pPrefab, PotionTile.Status eStatus = PotionTile.Status.COMMON, int iTurnsParam = 0, bool bRemote = false) {
            PotionTile      pPotionTile = null;
            bool            bFromPool   = false;

            bool            bAddToList  = true;
            if (bRemote) {
                bAddToList = false;
            }

            //Tiles that don't have score value should not be sent to the remote.
            if (pPrefab.GetTileScore() == -1) {
                // A score of -1 marks a prefab that is kept out of the active list and status
                // setup.
                bAddToList = false;
            }

            if (m_Pool.ContainsKey(pPrefab)) {
                SpawnPool   pSpawnpool  = null;
                m_Pool.TryGetValue(pPrefab, out pSpawnpool);
                // The cast uses Unity's object-to-bool conversion, which is false for a missing or
                // destroyed pool.
                if ((bool) pSpawnpool) {
                    pPotionTile = pSpawnpool.Spawn<PotionTile>();
                    if (pPotionTile != null) {
                        pPotionTile.ResetPrefab(pPrefab);
                        if (bAddToList) {
                            ApplyStatus(ref pPotionTile, eStatus, iTurnsParam);
                            m_pActiveTiles.Add(pPotionTile);
                        }

                        bFromPool = true;
                    }
                }
            }
            
            // Falls back to a fresh instance when the prefab has no pool or the pool gave nothing.
            if (!bFromPool) {
                pPotionTile = GameObject.Instantiate(pPrefab);
                pPotionTile.ResetPrefab(pPrefab);
                if (bAddToList) {
                    ApplyStatus(ref pPotionTile, eStatus, iTurnsParam);
                    m_pActiveTiles.Add(pPotionTile);
                }
            }

            // The turn counters are set on a new and a pooled tile alike.
            if (iTurnsParam > 0) {
                // Only a positive count is written here; exact type checks pick the counter field.
                if (pPotionTile.GetType() == typeof(ExplosivePotionTile)) {
                    ((ExplosivePotionTile)pPotionTile).TurnsToExplode = iTurnsParam;
                }
                else if (pPotionTile.GetType() == typeof(ProtectedPotionTile)) {
                    ((ProtectedPotionTile)pPotionTile).TurnsToUnblock = iTurnsParam;
                }
                else if (pPotionTile.GetType() == typeof(CrescentPotionTile)) {
                    ((CrescentPotionTile)pPotionTile).TurnsToIncreaseValue = iTurnsParam;
                }
            }

            // A pooled tile started in its first use: its own start (the turn labels, a protected
            // tile's lock) runs again, as it does for a new tile.
            if (bFromPool) {
                pPotionTile.Start();
            }

            // Obstacle-status tiles join the active list here, whatever the earlier branches
            // decided.
            if (pPotionTile.GetPotionTileStatus() == PotionTile.Status.OBSTACLE) {
                m_pActiveTiles.Add(pPotionTile);
            }

            // The spawn event goes out for local tiles only.
            if (!bRemote && pPotionTile != null) {
                RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnPotionSpawn, pPotionTile);
            }

            return pPotionTile;
        }

        /// <summary>
        /// Adds and initialises the status component for the given status; bombs also get their
        /// countdown and whether they spawn a bomb. CANDLE expects the tile to be an
        /// ExplosivePotionTile already. The offensive-tile count cache is invalidated.
        /// </summary>
        public void ApplyStatus(ref PotionTile pPotion, PotionTile.Status eStatus, int iTurnsParam = 0) {
            SetOffensiveTilesChanged();

            switch (eStatus) {
                case PotionTile.Status.FROZEN:
                    if (GameModeManager.Instance.CurrentGameMode.Id == GameModeId.UNFREEZE) {
                        totalNumberOfFrozenPotions++;
                    }
                    
                    PotionTileFrozenStatus     pFrozenStatus     = pPotion.GetOrAddComponent<PotionTileFrozenStatus>();
                    pFrozenStatus.Initialize(this);
                    break;
                case PotionTile.Status.FIXED:
                    PotionTileFixedStatus pFixedStatus = pPotion.GetOrAddComponent<PotionTileFixedStatus>();
                    pFixedStatus.Initialize(this);
                    break;
                case PotionTile.Status.DARK:
                    PotionTileDarkStatus pDarkStatus = pPotion.GetOrAddComponent<PotionTileDarkStatus>();
                    pDarkStatus.Initialize(this);
                    break;
                case PotionTile.Status.BOMB_A:
                    PotionTileBombStatus pBombStatusA       = pPotion.GetOrAddComponent<PotionTileBombStatus>();
                    pBombStatusA.SpawnBomb  = true;
                    pBombStatusA.Countdown  = iTurnsParam;
                    pBombStatusA.Initialize(this);
                    break;
                case PotionTile.Status.BOMB_B:
                    PotionTileBombStatus pBombStatusB = pPotion.GetOrAddComponent<PotionTileBombStatus>();
                    pBombStatusB.SpawnBomb = false;
                    pBombStatusB.Countdown = iTurnsParam;
                    pBombStatusB.Initialize(this);
                    break;
                case PotionTile.Status.CANDLE:
                    pPotion.GetComponent<ExplosivePotionTile>().TurnsToExplode = iTurnsParam;
                    break;
                default:
                    SetOffensiveTilesChanged();
                    break;
            }
        }

        /// <summary>
        /// Returns a tile to its pool. Status or immovable tiles invalidate the offensive count,
        /// frozen tiles count as unfrozen in UNFREEZE mode, and the tile leaves the active list.
        /// bResetParent moves a pooled tile back under its pool.
        /// </summary>
        public void Despawn(PotionTile pPotion, bool bResetParent = false) {
            if (pPotion.GetComponent<PotionTileStatus>() != null 
                || pPotion.GetComponent<ImmovablePotionTile>() != null) {

                SetOffensiveTilesChanged();

                if (GameModeManager.Instance.CurrentGameMode.Id == GameModeId.UNFREEZE && pPotion.GetComponent<PotionTileFrozenStatus>() != null) {
                    unfrozenPotionCount++;
                }
            }

            pPotion.Disable();
            m_pActiveTiles.Remove(pPotion);

            if (bResetParent && pPotion as IPoolObject != null) {
                IPoolObject pObject = (IPoolObject)pPotion;
                if (pObject.PoolOwner as SpawnPool != null) {
                    ((SpawnPool)pObject.PoolOwner).ResetParent(pPotion.gameObject);
                }
            }
        }

        /// <summary>
        /// Empties the active list and despawns every pooled instance; the pools are left alone
        /// before StartPool has run.
        /// </summary>
        public void DespawnPool() {
            m_pActiveTiles.Clear();

            if (m_Pool == null) {
                return;
            }
            
            foreach (KeyValuePair<PotionTile, SpawnPool> pair in m_Pool) {
                pair.Value.DespawnAll();
            }
        }

        //Don't despawn the particle explosion bomb.
        public void DespawnNotMuvables() {
            if (m_Pool == null)
                return;
            // Walks backward because Despawn removes from the list being walked.
            for (int i = m_pActiveTiles.Count - 1; i >= 0; --i) {
                if (!(m_pActiveTiles[i] is ImmovablePotionTile)) {
                    Despawn(m_pActiveTiles[i]);
                }
            }
        }

        public void DumpTilesState() {
        }

        public void DumpHistory(List<PotionTileHistory> pHistory) {
        }

        /// <summary>
        /// Bots are tried in the order they were added.
        /// </summary>
        public void AddPowerupBot(PowerupBot pPowerupBot) {
            if (m_lPowerupBot == null) {
                m_lPowerupBot = new List<PowerupBot>(4);
            }
            m_lPowerupBot.Add(pPowerupBot);
        }

        /// <summary>
        /// Calling SetAutoPlayStatus again restarts the bot coroutine if it has ended while
        /// autoplay is still on.
        /// </summary>
        private void Bot_UpdateTime() {
            if (m_bAutoPlayModeEnabled) {
                SetAutoPlayStatus(m_bAutoPlayModeEnabled);
            }
        }

        /// <summary>
        /// Uses the first bot that reports itself usable and returns true; nothing happens under
        /// the silence powerup or when there are no bots.
        /// </summary>
        private bool ProcessNextPowerup() {
            bool bSomethingUsed = false;
            if (m_lPowerupBot != null) {

                if (bSilencePowerupEnabled)
                {
                    return false;
                }

                for (int i = 0; i < m_lPowerupBot.Count; ++i) {
                    if (m_lPowerupBot[i].IsUsable()) {
                        bSomethingUsed = true;
                        m_lPowerupBot[i].DoAction();
                        break;
                    }
                }
            }

            return bSomethingUsed;
        }
        /// <summary>
        /// Picks a move for the bot; when no direction scores, a random one of the four is used.
        /// </summary>
        private void ProcessNextAutoMove() {
            m_pInputDirection = FindBestMovement(logicalTilesPosition);

            if (m_pInputDirection == MovementDirection.NONE) {
                MovementDirection[] eDir = new MovementDirection[] { MovementDirection.LEFT, MovementDirection.RIGHT, MovementDirection.UP, MovementDirection.DOWN };
                m_pInputDirection = eDir[UnityEngine.Random.Range(0, eDir.Length)];
            }
        }

        /// <summary>
        /// Autoplay flag, held as an ObscuredBool.
        /// </summary>
        public ObscuredBool m_bAutoPlayModeEnabled = false;
        private IEnumerator m_pAutoPlayHandler = null;
        protected float m_fAutoPlaySpeed;

        /// <summary>
        /// Scores each axis by the tile pairs GetMatch finds: a pair in different lines adds both
        /// scores to liningLine, a pair in one line adds them to liningCol. The higher axis wins
        /// and the side is a coin flip; a tie, including no pairs at all, gives NONE. Example: one
        /// vertical pair of 8s and nothing else gives UP or DOWN.
        /// </summary>
        private MovementDirection FindBestMovement(PotionTile[,] tiles) {
            int liningCol                                   = 0;
            int liningLine                                  = 0;

            for (int i = 0; i < NumberOfLines; ++i) {
                for (int j = 0; j < NumberOfColumns; ++j) {
                    PotionTile currentPotion = tiles[i, j];

                    if (currentPotion != null && currentPotion.IsMovable()) {
                        PotionTile matchingPot = currentPotion;
                        PotionTile movingPot = GetMatch(tiles, currentPotion, i, j);
                        if (movingPot != null) {
                            if (matchingPot.Coordinates.Line != movingPot.Coordinates.Line) {
                                liningLine += matchingPot.GetTileScore() + movingPot.GetTileScore();
                            } else {
                                liningCol += matchingPot.GetTileScore() + movingPot.GetTileScore();
                            }
                        }
                    }
                }
            }

            if (liningCol > liningLine) {
                return UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f ? MovementDirection.LEFT : MovementDirection.RIGHT;
            } else if (liningLine > liningCol) {
                return UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f ? MovementDirection.UP : MovementDirection.DOWN;
            }
            
            return MovementDirection.NONE;
        }

        /// <summary>
        /// Looks down the column and then right along the line at the first tile in each direction.
        /// It returns that tile if it is movable and of equal value; otherwise that direction
        /// stops. Down is checked first.
        /// </summary>
        private PotionTile GetMatch(PotionTile[,] tiles, PotionTile tile, int line, int col) {
            PotionValue value = tile.PotionValue;
            for (int l = line + 1; l < NumberOfLines; l++) {
                if (tiles[l, col] != null) {
                    PotionTile otherTile = tiles[l, col];
                    if (otherTile.IsMovable() && value == otherTile.PotionValue) {
                        return otherTile;
                    }

                    break;
                }
            }

            for (int c = col + 1; c < NumColumns; c++) {
                if (tiles[line, c] != null) {
                    PotionTile otherTile = tiles[line, c];
                    if (otherTile.IsMovable() && value == otherTile.PotionValue) {
                        return otherTile;
                    }

                    break;
                }
            }

            return null;
        }

        /// <summary>
        /// Bot loop. When the board waits for input, it waits fSpeed seconds, then either uses a
        /// powerup (and waits for its cast to end) or sets the next move. It checks again each
        /// frame until autoplay is off, then clears the handle.
        /// </summary>
        private IEnumerator ProcessAutoPlay(float fSpeed) {
            while (m_bAutoPlayModeEnabled) {
                if (mFSM.CurrentState as GameBoardWaitingInputState != null) {
                    if (fSpeed > 0) {
                        yield return new WaitForSeconds(fSpeed);
                    }

                    bool bPowerupUsed = ProcessNextPowerup();
                    if (bPowerupUsed) {
                        //Wait circa 1.5 sec powerup usage.
                        yield return new WaitForSeconds(1.5f);

                        //Wait while it is rolling powerup.
                        while (PowerupsManager.Instance.CastingPowerupType != null) {
                            yield return new WaitForSeconds(0.5f);
                        }
                    }
                    else {
                        ProcessNextAutoMove();
                    }
                }

                yield return null;
            }

            m_pAutoPlayHandler = null;
        }

        /// <summary>
        /// Starts the bot coroutine when enabling if none is running, and stops and forgets it when
        /// disabling.
        /// </summary>
        public void SetAutoPlayStatus(bool bEnable) {
            m_bAutoPlayModeEnabled = bEnable;

            if (bEnable && m_pAutoPlayHandler == null) {
                m_pAutoPlayHandler = ProcessAutoPlay(m_fAutoPlaySpeed);
                StartCoroutine(m_pAutoPlayHandler);
            }

            if (!(bool)m_bAutoPlayModeEnabled && m_pAutoPlayHandler != null) {
                StopCoroutine(m_pAutoPlayHandler);
                m_pAutoPlayHandler = null;
            }
        }

        /// <summary>
        /// Delay that a newly started bot loop waits before each action; a loop already running
        /// keeps the value it started with.
        /// </summary>
        public void SetAutoPlayDelay(float fDelay) {
            m_fAutoPlaySpeed = fDelay;
        }

        //Test-Case.
        public int[] GetPotionUniqueValues() {
            // Distinct tile scores on the board, in row order.
            BoardChangeData[]   vPotions    = GetNonNullTiles();
            List<int>           vResults    = new List<int>(4);

            for (int i = 0; i < vPotions.Length; ++i) {
                PotionValue value = vPotions[i].GetValue();
                int iValue = PotionTile.GetTileScore(value);
                if (!vResults.Contains(iValue)) {
                    vResults.Add(iValue);
                }
            }

            return vResults.ToArray();
        }

        /// <summary>
        /// Distinct statuses on the board, in row order.
        /// </summary>
        public PotionTile.Status[] GetPotionUniqueState() {
            BoardChangeData[]   vPotions    = GetNonNullTiles();
            List<PotionTile.Status> vResults    = new List<PotionTile.Status>(4);

            for (int i = 0; i < vPotions.Length; ++i) {
                PotionTile.Status eStatus = vPotions[i].GetNewStatus();
                if (!vResults.Contains(eStatus)) {
                    vResults.Add(eStatus);
                }
            }

            return vResults.ToArray();
        }

        /// <summary>
        /// Tiles whose status is one of the filters, in row order; no filters gives an empty array.
        /// </summary>
        public PotionTile[] GetPotionsWithState(params PotionTile.Status[] vFilterStatus) {
            List<PotionTile> vResults = new List<PotionTile>();
            if (vFilterStatus == null || vFilterStatus.Length == 0) {
            } else {
                PotionTile[,]       vTiles          = LogicalTilesPosition;
                int                 iNumLines       = NumberOfLines;
                int                 iNumColumns     = NumberOfColumns;

                for (int l = 0; l < iNumLines; ++l) {
                    for (int c = 0; c < iNumColumns; ++c) {
                        PotionTile pPotion = vTiles[l, c];
                        if (pPotion != null) {
                            bool                    bValid = false;
                            PotionTile.Status       eStatus = pPotion.GetPotionTileStatus();
                            for (int i = 0; i < vFilterStatus.Length; ++i) {
                                if (eStatus == vFilterStatus[i]) {
                                    bValid = true;
                                    break;
                                }
                            }

                            if (bValid) {
                                vResults.Add(pPotion);
                            }
                        }
                    }
                }
            }

            return vResults.ToArray();
        }

        /// <summary>
        /// The newest iAmount active tiles, newest first. Example: with 5 active tiles and 2 asked
        /// for, it returns the tiles at positions 4 and 3.
        /// </summary>
        public PotionTile[] GetRecentlySpawnedPotions(int iAmount) {
            PotionTile[] vResults = null;
            if (m_pActiveTiles != null) {
                int iMinIndex   = Mathf.Min(iAmount, m_pActiveTiles.Count);
                vResults        = new PotionTile[iMinIndex];
                for (int i = 0; i < iMinIndex; ++i) {
                    int iTileIdx = (m_pActiveTiles.Count - i - 1);
                    vResults[i] = m_pActiveTiles[iTileIdx];
                }
            }

            return vResults;
        }

        /// <summary>
        /// Active tiles without NON_VALUE, highest value first, or lowest first with bInverse.
        /// </summary>
        public PotionTile[] GetPotionsOrderByValue(bool bInverse = false) {
            List<PotionTile> vTiles = new List<PotionTile>(m_pActiveTiles);
            for (int i = vTiles.Count - 1; i >= 0; --i) {
                if (vTiles[i].PotionValue == PotionValue.NON_VALUE) {
                    vTiles.RemoveAt(i);
                }
            }

            if (bInverse) {
                vTiles.Sort(delegate (PotionTile x, PotionTile y) {
                    return x.PotionValue.CompareTo(y.PotionValue);
                });
            } else {
                vTiles.Sort(delegate (PotionTile x, PotionTile y) {
                    return y.PotionValue.CompareTo(x.PotionValue);
                });
            }

            
            return vTiles.ToArray();
        }

        #region PERFORMANCE
        /// <summary>
        /// Cached count of offensive tiles; null means it must be recounted.
        /// </summary>
        protected int?          m_iOffensiveTilesCount = null;
        protected List<PowerupBot>  m_lPowerupBot = null; 
        /// <summary>
        /// Called wherever statuses or tiles change, so the next count is fresh.
        /// </summary>
        public void SetOffensiveTilesChanged() {
            m_iOffensiveTilesCount = null;
        }

        /// <summary>
        /// Returns the cached count, or counts the tiles whose status is in the offensive status
        /// list and stores the result.
        /// </summary>
        public int GetOffensiveTilesCount() {
            int iResult = 0;
            if (m_iOffensiveTilesCount != null) {
                iResult = m_iOffensiveTilesCount.Value;
            } else {
                PotionTile.Status[]     vFilterStatus   = PooksUtility.GetOffensiveStatus();
                iResult                                 = GetPotionsWithState(vFilterStatus).Length;
                m_iOffensiveTilesCount                  = iResult;
            }
            
            return iResult;
        }
        #endregion
    }
}
