/*
 * Drives one tile of a sliding, merge-by-doubling potion board: it holds the tile's value, queues
 * the move and combine steps the board gives it, and plays them as iTween slides and Animation
 * clips. Each finished slide calls ExecuteNextAction, which turns the next queued step into a
 * message to the tile's own ID, so a turn runs as a chain of tween callbacks and state changes. A
 * combine pairs two tiles through WillCombineWith; the moving tile slides one cell, plays its
 * intro clip, and that clip's animation event ends in OnEndedCombineAnimation, which spawns the
 * next-value tile, scores it and despawns both parents. Undo runs the same clips in reverse,
 * routed through OnAnimationEvent while UndoHistoryTempPotion is set. Tiles are pooled, so
 * ResetPrefab must put an instance back to prefab defaults before reuse, and Initialize must run
 * after GameBoard.Instance exists.
 */
using UnityEngine;
using Solmevio;
using System.Collections;
using System.Collections.Generic;
using Solmevio.Spawnpool;
using Solmevio.Localization;
using Solmevio.Patterns;
using Spine;
using Solmevio.NGUI;
using LanteNo;
using Solmevio.Utils;
using System;

namespace Pooks
{
    /// <summary>
    /// A pooled board entity; the pool calls the IPoolObject hooks and ResetPrefab, while the board
    /// sets GameBoard, Coordinates and PotionValue before Initialize.
    /// </summary>
    public class PotionTile : BaseGameEntity, IPoolObject
    {
        /// <summary>
        /// Degrees of tilt per unit of drag input in UpdatePotionDragRotation, so a drag value of 1
        /// tilts the model 10 degrees.
        /// </summary>
        private const float m_InputMoveRotation = 10f;

        /// <summary>
        /// Kind of tile as reported by GetPotionTileStatus; COMMON is the default, OBSTACLE is
        /// forced for NON_VALUE tiles, and the other kinds come from an attached PotionTileStatus
        /// component.
        /// </summary>
        public enum Status
        {
            COMMON,
            FROZEN,
            FIXED,
            BOMB_A,
            BOMB_B,
            DARK,
            CANDLE,
            OBSTACLE
        }

        [SerializeField]
        protected PotionValue potionValue;

        [SerializeField]
        protected GameObject particles;

        [SerializeField]
        protected PointsToFX pointsToFX;

        [SerializeField]
        protected PointsToSoundID pointsToSound;

        /// <summary>
        /// Children found by ScanChildren under the potion model; the lazy animation and liquid
        /// transform getters read them and fail if the scan did not find them.
        /// </summary>
        private GameObject glassGameObject;
        private GameObject liquidGameObject;

        protected MovementDirection currentMovementDirection;
        /// <summary>
        /// Steps queued by the board for this turn. OnStartMoving removes the leading run of moves,
        /// and NextAction then walks what is left using currentActionIndex.
        /// </summary>
        protected List<PotionTileActions> currentActionsList;
        protected Coordinate coordinates;
        protected int currentActionIndex;
        protected float tileSize;
        /// <summary>
        /// Set on the tile that moves into another; that partner is what gets hidden, recorded as
        /// destroyed and despawned when the combine ends.
        /// </summary>
        protected PotionTile targetToCombineWith;
        /// <summary>
        /// Set on the tile being moved into, pointing back at the mover; together with
        /// targetToCombineWith it makes AlreadyCombined true on both sides.
        /// </summary>
        protected PotionTile waitingToBeCombinedWith;
        /// <summary>
        /// True when OnStartMoving consumed at least one move; OnStopMoving plays the collision
        /// wobble only in that case.
        /// </summary>
        protected bool movedLastTurn;
        protected GameObject element;

        private GameObject potionModel;
        private PotionTileHistory tileHistory;
        protected PotionTileStatus m_pPotionTileStatus;

        /// <summary>
        /// Undo parameters stored by UndoMovement and UndoSpawn and read later when the undo
        /// animation events arrive.
        /// </summary>
        private MovementDirection undoMovementDirection;
        private int undoMovementAmount;
        private bool undoSpawnDueToCombination;
        /// <summary>
        /// Raised on both tiles of a pair with (partner, new tile), where the new tile is null when
        /// SpawnNewTile is false.
        /// </summary>
        public event Action<PotionTile, PotionTile> OnTileCombined;
        /// <summary>
        /// Maps a value to its face number, for example VALUE_64 to 64; NON_VALUE or any member not
        /// listed gives -1, which callers use as a "no such value" test.
        /// </summary>
        public static int GetTileScore(PotionValue potionValue)
        {
            int value = -1;
            switch (potionValue)
            {
                case PotionValue.VALUE_2:
                    value = 2;
                    break;
                case PotionValue.VALUE_4:
                    value = 4;
                    break;
                case PotionValue.VALUE_8:
                    value = 8;
                    break;
                case PotionValue.VALUE_16:
                    value = 16;
                    break;
                case PotionValue.VALUE_32:
                    value = 32;
                    break;
                case PotionValue.VALUE_64:
                    value = 64;
                    break;
                case PotionValue.VALUE_128:
                    value = 128;
                    break;
                case PotionValue.VALUE_256:
                    value = 256;
                    break;
                case PotionValue.VALUE_512:
                    value = 512;
                    break;
                case PotionValue.VALUE_1024:
                    value = 1024;
                    break;
                case PotionValue.VALUE_2048:
                    value = 2048;
                    break;
                case PotionValue.VALUE_4096:
                    value = 4096;
                    break;
                case PotionValue.VALUE_8192:
                    value = 8192;
                    break;
                case PotionValue.VALUE_16384:
                    value = 16384;
                    break;
                default:
                    break;
            }
            return value;
        }

        /// <summary>
        /// Inverse of GetTileScore: only exact powers of two from 2 to 16384 map to a value, so 48
        /// or 0 gives NON_VALUE.
        /// </summary>
        public static PotionValue GetPotionValuePerIntegerValue(int value)
        {
            PotionValue[] potionValues = { PotionValue.VALUE_2, PotionValue.VALUE_4, PotionValue.VALUE_8,
                                    PotionValue.VALUE_16, PotionValue.VALUE_32,
                                    PotionValue.VALUE_64, PotionValue.VALUE_128, PotionValue.VALUE_256,
                                    PotionValue.VALUE_512, PotionValue.VALUE_1024,
                                    PotionValue.VALUE_2048, PotionValue.VALUE_4096,
                                    PotionValue.VALUE_8192, PotionValue.VALUE_16384
                                  };

            switch (value)
            {
                case 2: return potionValues[0];
                case 4: return potionValues[1];
                case 8: return potionValues[2];
                case 16: return potionValues[3];
                case 32: return potionValues[4];
                case 64: return potionValues[5];
                case 128: return potionValues[6];
                case 256: return potionValues[7];
                case 512: return potionValues[8];
                case 1024: return potionValues[9];
                case 2048: return potionValues[10];
                case 4096: return potionValues[11];
                case 8192: return potionValues[12];
                case 16384: return potionValues[13];
            }
            // Reached for any integer that is not one of the listed powers of two.
            return PotionValue.NON_VALUE;
        }

        /// <summary>
        /// Builds the text shown on a tile straight from the enum's integer, as 2 raised to that
        /// integer plus one.
        /// </summary>
        public static string GetBaseDescriptor(PotionValue ePotionValue)
        {
            string strValue = "";
            // An enum integer of 3 yields 2^4 = 16, so this relies on the members being declared
            // in ascending order with no gaps.
            float fValue = Mathf.Pow(2f, (int)ePotionValue + 1);
            strValue = fValue.ToString();

            return strValue;
        }

        public PotionValue PotionValue
        {
            get { return potionValue; }
            set { potionValue = value; }
        }

        public Coordinate Coordinates
        {
            get { return coordinates; }
            set { coordinates = value; }
        }

        public bool RecentlySpawned { get; set; }

        public bool ResultOfCombination { get; set; }

        public bool RelevantToPotionOnBoard { get; set; }

        public PotionTile WaitingToBeCombinedWith
        {
            get { return waitingToBeCombinedWith; }
            set { waitingToBeCombinedWith = value; }
        }

        /// <summary>
        /// True once the tile is on either side of a pairing this turn; WillCombineWith refuses
        /// such tiles so no tile joins two merges.
        /// </summary>
        public bool AlreadyCombined
        {
            get { return waitingToBeCombinedWith != null || targetToCombineWith != null; }
        }

        public GameBoard GameBoard { get; set; }

        public virtual bool ForcedImmovable { get; set; }

        public bool Fixed { get; private set; }

        public PotionTileHistory TileHistory
        {
            get { return tileHistory; }
        }

        /// <summary>
        /// Marks a copy that exists only to replay an undo; it skips the spawning state in
        /// Initialize and sends animation events to HandleUndoAnimationEvents.
        /// </summary>
        public bool UndoHistoryTempPotion { get; set; }

        /// <summary>
        /// When false, a combine only adds score and despawns both tiles without placing a result
        /// tile.
        /// </summary>
        public bool SpawnNewTile { get; set; }

        /// <summary>
        /// Defaults set here are set again in ResetPrefab, which is what pooled instances go
        /// through on reuse.
        /// </summary>
        public override void Awake()
        {
            ForcedImmovable = false;
            IsCombinable = true;
            SpawnNewTile = true;

            // Setup runs the base Awake only on the first call, so it is safe here and again from
            // ResetPrefab.
            Setup();

            ScanChildren();
        }

        private static Vector3 vDefaultAngle = Vector3.zero;
        /// <summary>
        /// Deactivates the object even if Setup never ran, but unregisters and stops animation only
        /// after initialization, since before then nothing was registered.
        /// </summary>
        public void Disable()
        {
            AddActList("-- Disable!");
            CachedGameObject.SetActive(false);

            if (m_bInitialized)
            {
                EntityManager.Instance().UnregisterEntity(MessageChannel.POTION_TILES_CHANNEL, this);
                if (CachedAnimation)
                {
                    CachedAnimation.Stop();
                }
            }
        }

        /// <summary>
        /// Frame on which Setup last ran, kept only for inspection; -1 means never.
        /// </summary>
        private int m_iSetupFrame = -1;
        public override void Start()
        {
        }

        /// <summary>
        /// Guards base.Awake with m_bInitialized so a pooled tile is not re-awoken each time it is
        /// reset.
        /// </summary>
        public void Setup()
        {
            m_iSetupFrame = Time.frameCount;

            AddActList("-- Setup aqui");
            if (!m_bInitialized)
            {
                base.Awake();
            }
            m_bInitialized = true;
        }

        /// <summary>
        /// Must follow setting GameBoard and PotionValue; it registers the tile on the potion
        /// channel, which Disable undoes.
        /// </summary>
        public virtual void Initialize()
        {
            tileHistory = new PotionTileHistory();
            // A cell is 200 units times the board scale, so a scale of 0.5 gives 100-unit steps
            // for every move and placement.
            tileSize = (200f * GameBoard.Instance.BoardScale);

            EntityManager.Instance().RegisterEntity(MessageChannel.POTION_TILES_CHANNEL, this);

            ScanChildren();
            // Temporary undo copies skip the spawning state, so they neither play the spawn
            // animation nor report TILE_SPAWNED.
            if (!UndoHistoryTempPotion)
            {
                ChangeState(new PotionTileSpawningState());
            }
            // Outside undo the model starts at zero scale so the spawn or combine-end clip can
            // grow it from nothing.
            if (!GameBoard.Instance.IsUndoing &&
                potionModel != null)
            {
                potionModel.transform.localScale = new Vector3(0, 0, 0);
            }
        }

        /// <summary>
        /// Shared by every tile: ResetMoveIdx zeroes it and each AddMoveIdx hands out the next
        /// slot, which staggers the start of tile slides.
        /// </summary>
        private static int m_iMoveIdxCounter = 0;
        private int m_iMoveIdx = 0;
        /// <summary>
        /// Read lazily from GameDefs; the -1 sentinel below means not loaded yet, so a configured
        /// negative value would be fetched on every read.
        /// </summary>
        private float MoveDelayDiff
        {
            get
            {
                if (m_MoveDelayDiff < 0)
                {
                    m_MoveDelayDiff = SingletonClass<GameManager>.GetInstance().GameDefs.GetGameMoveDelayDiffSpeed();
                }
                return m_MoveDelayDiff;
            }
        }

        private float EndAnimationDelay
        {
            get
            {
                if (m_fEndAnimationDelay < 0)
                {
                    m_fEndAnimationDelay = SingletonClass<GameManager>.GetInstance().GameDefs.GetGameEndAnimationDelay();
                }
                return m_fEndAnimationDelay;
            }
        }
        /// <summary>
        /// Negative sentinels meaning "not read from GameDefs yet" for the lazy properties above
        /// and below.
        /// </summary>
        private float m_MoveDelayDiff = -1f;
        private float m_fEndAnimationDelay = -1f;

        private float PlayAnimationSpeed
        {
            get
            {
                if (m_fPlayAnimationSpeed < 0)
                {
                    m_fPlayAnimationSpeed = SingletonClass<GameManager>.GetInstance().GameDefs.GetGamePlayAnimationSpeed();
                }
                return m_fPlayAnimationSpeed;
            }
        }
        private float m_fPlayAnimationSpeed = -1f;

        /// <summary>
        /// Returns a pooled instance to the state of the prefab it came from: clears pairing,
        /// queued actions, undo data and history, and starts a fresh state machine.
        /// </summary>
        public virtual void ResetPrefab(PotionTile pPrefab)
        {            
            Setup();
            mTag = false;
            mReadyForTriggerUpdate = false;
            mAlive = true;
            mTime = 30f;
            CachedTransform.localScale = pPrefab.CachedTransform.localScale;
            this.undoMovementDirection = MovementDirection.NONE;
            if (CachedAnimation)
            {
                CachedAnimation.Stop();
            }

            this.waitingToBeCombinedWith = null;
            this.targetToCombineWith = null;
            this.currentActionIndex = 0;
            this.movedLastTurn = false;
            this.ForcedImmovable = false;
            this.IsCombinable = true;
            this.undoMovementAmount = 0;
            this.undoSpawnDueToCombination = false;
            this.UndoHistoryTempPotion = false;
            ResultOfCombination = false;
            RecentlySpawned = false;
            RelevantToPotionOnBoard = false;
            ResetActions();
            ClearHistory();
            // A new machine drops whatever state the tile was left in when despawned.
            mFSM = new StateMachine(this);

            // The prefab's own children are scanned on demand so its model transforms can serve as
            // the reference values below.
            if (pPrefab.PotionModelRootTransform == null)
            {
                pPrefab.ScanChildren();
            }
            if (this.PotionModelRootTransform == null || potionModel == null)
            {
                ScanChildren();
            }

            // If the model hierarchy cannot be found the reset stops here, leaving the model
            // transforms as they were.
            if (this.PotionModelRootTransform == null || potionModel == null)
            {
                return;
            }

            // Copying root, model and liquid transforms removes tilt, drag rotation or scale left
            // over from the previous use.
            this.CachedTransform.localScale = pPrefab.CachedTransform.localScale;
            this.PotionModelRootTransform.localRotation = pPrefab.PotionModelRootTransform.localRotation;
            this.potionModel.transform.localPosition = pPrefab.potionModel.transform.localPosition;
            this.potionModel.transform.localRotation = pPrefab.potionModel.transform.localRotation;
            this.potionModel.transform.localScale = pPrefab.potionModel.transform.localScale;

            this.PotionModelLiquidTransform.localRotation = pPrefab.PotionModelLiquidTransform.localRotation;
            this.PotionModelLiquidTransform.localScale = pPrefab.PotionModelLiquidTransform.localScale;
            this.PotionModelLiquidTransform.localPosition = pPrefab.PotionModelLiquidTransform.localPosition;
        }

        /// <summary>
        /// Parses "RRGGBB" or "RRGGBBAA", with an optional "#" or "0x" prefix; "#FF8000" gives
        /// (255, 128, 0, 255). Fewer than six hex digits make Substring throw.
        /// </summary>
        public static Color hexToColor(string hex)
        {
            // Both prefixes are removed wherever they appear in the string.
            hex = hex.Replace("0x", string.Empty);
            hex = hex.Replace("#", string.Empty);
            byte a = 255;
            byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
            // Alpha stays 255 unless exactly eight digits remain.
            if (hex.Length == 8)
            {
                a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
            }
            return new Color32(r, g, b, a);
        }

        /// <summary>
        /// Picks the liquid tint by using the enum integer of PotionValue as an index into a
        /// configured hex list.
        /// </summary>
        private Color GetPotionColor()
        {
            string[] hex = SingletonClass<GameManager>.Instance.GameDefs.GetStringArray("PotionColorSequence");
            
            int potionValue = (int)PotionValue;
            // Used only when GameDefs has no PotionColorSequence entry; it has twelve entries, so
            // values with a higher enum integer are out of range.
            if (hex == null)
            {
                Debug.Log("AEEEEEEEEEEEee");
                hex = new string[] {"FFFFFFFF","93E1F1FF","78EA9AFF","3EFF00FF","9C00FFFF","00E9FFFF","FF5800FF","FF00F7FF","290DFFFF","1D00FFFF","FF0000FF","FF0000FF"};
            }
            // A NON_VALUE tile indexes by whatever integer NON_VALUE has, so the list must cover
            // it or this throws.
            return hexToColor(hex[potionValue]);
        }

        /// <summary>
        /// Finds the model hierarchy under Element_test and caches it; once potionModel is set,
        /// later calls return at once.
        /// </summary>
        protected virtual void ScanChildren()
        {
            if (potionModel != null)
            {
                return;
            }

            // Tiles without Element_test keep a null potionModel, and the rest of the class then
            // skips animations and finishes combines immediately.
            if (CachedTransform.FindChild("Element_test"))
            {
                // FindChild returns null for a missing child, so .gameObject throws; the catch
                // swallows it and leaves whatever fields were set before the throw.
                try
                {
                    GameObject tilePiece = CachedTransform.FindChild("Element_test").gameObject;
                    element = tilePiece;
                    m_pPotionModelRoot = element.transform.FindChild("PotionModelRoot").gameObject;
                    potionModel = m_pPotionModelRoot.transform.FindChild("PotionModel").gameObject;
                    glassGameObject = potionModel.transform.FindChild("Glass").gameObject;

                    liquidGameObject = potionModel.transform.FindChild("Liquid").gameObject;
                    Transform txt = CachedTransform.FindChild("PotionValueText");

                    // The text scale and liquid tint are applied only when a PotionValueText child
                    // exists.
                    if (txt != null)
                    {
                        float fPotionValueTextSize = SingletonClass<GameManager>.Instance.GameDefs.GetFloat("PotionValueTextSize", 0.6f);
                        txt.GetComponent<tk2dTextMesh>().scale = new Vector3(fPotionValueTextSize, fPotionValueTextSize, fPotionValueTextSize);
                        MeshRenderer lR = liquidGameObject.GetComponent<MeshRenderer>();
                        // sharedMaterials are the material assets, so the tint reaches every
                        // renderer sharing the first material whose name starts with "Potion".
                        foreach (Material item in lR.sharedMaterials)
                        {
                            if (item.name.StartsWith("Potion"))
                            {
                                item.SetColor("_TintColor",GetPotionColor());
                                break;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// First half of a combine: slides this tile one cell toward its partner in the stored
        /// direction, then iTween calls OnCombine on the same object.
        /// </summary>
        public virtual void OnStartCombine()
        {
            string axis = "x";
            float direction = 1f;

            switch (currentMovementDirection)
            {
                case MovementDirection.UP:
                    axis = "y";
                    direction = 1f;
                    break;
                case MovementDirection.DOWN:
                    axis = "y";
                    direction = -1f;
                    break;
                case MovementDirection.LEFT:
                    axis = "x";
                    direction = -1f;
                    break;
                case MovementDirection.RIGHT:
                    axis = "x";
                    direction = 1f;
                    break;
            }

            float movementAmount = direction * tileSize;

            // Speed and easing come from the board, so changing them there changes how long every
            // combine slide takes.
            iTween.MoveBy(CachedGameObject, iTween.Hash(axis, movementAmount, "speed", GameBoard.Instance.MovementSpeed,
                                                        "easetype", GameBoard.Instance.MovementEaseType,
                                                        "oncompletetarget", CachedGameObject,
                                                        "oncomplete", "OnCombine"));
        }

        /// <summary>
        /// Called when the combine slide ends; with a model it hands off to the intro clip, whose
        /// animation event later calls OnEndedCombineAnimation.
        /// </summary>
        public virtual void OnCombine()
        {
            if (potionModel)
            {
                PotionTile.Status selfStatus = GetPotionTileStatus();
                bool bCreateParticle = true;
                // When both tiles are DARK the dark-potion particle replaces the normal combine
                // particles.
                if (selfStatus == PotionTile.Status.DARK
                    && targetToCombineWith != null)
                {
                    PotionTile.Status nextStatus = targetToCombineWith.GetPotionTileStatus();
                    if (nextStatus == PotionTile.Status.DARK)
                    {
                        bCreateParticle = false;
                        PlayParticleDark();
                    }
                }
                PlayInitCombineAnimation(false, bCreateParticle);
                // Hides the partner at once so only the moving tile's intro clip is seen.
                targetToCombineWith.CachedTransform.localScale = Vector3.zero;
            }
            else
            {
                // With no model there is no clip to raise the ending event, so the combine
                // finishes now.
                OnEndedCombineAnimation();
            }
        }

        /// <summary>
        /// Ends a merge in a set order: free the partner's cell, record its destruction, place the
        /// result (or just score), raise events, then record and despawn both parents.
        /// </summary>
        public void OnEndedCombineAnimation()
        {            
            if (targetToCombineWith != null)
            {
                PlaySound();
                // Clearing the partner's cell first lets SetTile below put the result in this
                // tile's cell without clashing.
                GameBoard.SetTile(targetToCombineWith.Coordinates, null);
                targetToCombineWith.AddHistoryEvent(PotionTileHistoryEvent.DESTROYED);
                GameBoard.UpdateTileHistory(targetToCombineWith.TileHistory);
                targetToCombineWith.AddActList("will combine2");
                
                // The result takes this tile's position and coordinates, which already sit on the
                // partner's cell after the combine slide.
                if (SpawnNewTile)
                {
                    PotionValue newPotionValue;
                    // With the powerup on the result skips two values; it falls back to one step
                    // when the value two members past that jump has no score.
                    if (GameBoard.bLevelUpPowerupEnabled) //powerup is on
                    {
                        newPotionValue = PotionValue + 2;
                        if (PotionTile.GetTileScore(newPotionValue+2) < 0)
                            newPotionValue = PotionValue + 1; //force the combination result to go up one level anyway.
                    }
                    else
                        newPotionValue = PotionValue + 1;

                    // Marking ResultOfCombination makes StartSpawning play the combine-end clip
                    // instead of the spawn clip for this tile.
                    PotionTile newTile = GameBoard.InstantiateTile(newPotionValue);
                    newTile.ResultOfCombination = true;
                    newTile.CachedTransform.position = this.CachedTransform.position;
                    newTile.Coordinates = this.Coordinates;
                    GameBoard.SetTile(Coordinates, newTile);
                    newTile.RecentlySpawned = true;
                    GameBoard.UpdateScore(newTile.PotionValue, newTile.CachedTransform.position);
                    GameBoard.AddCurrentTurnCombination(newTile);
                    newTile.AddHistoryEvent(PotionTileHistoryEvent.SPAWNED_DUE_TO_COMBINATION);
                    // A result the board counts as delivered is locked at once by OnDeliver.
                    if (GameBoard.WasTileDelivered(newTile))
                    {
                        newTile.OnDeliver();
                    }

                    // The global trigger gets both parents and the result; each parent's own event
                    // gets its partner and the result.
                    PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnTileCombine, new object[] { this, targetToCombineWith, newTile });
                    if (OnTileCombined != null)
                        OnTileCombined(targetToCombineWith, newTile);
                    if (targetToCombineWith.OnTileCombined != null)
                        targetToCombineWith.OnTileCombined(this, newTile);
                }
                else
                {
                    // Without a result tile the score still counts one value up, the same as a
                    // normal combine result.
                    GameBoard.UpdateScore((PotionValue)((int)PotionValue + 1), CachedTransform.position);
                    PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnTileCombine, new object[] { this, targetToCombineWith });
                    if (OnTileCombined != null)
                        OnTileCombined(targetToCombineWith, null);
                    if (targetToCombineWith.OnTileCombined != null)
                        targetToCombineWith.OnTileCombined(this, null);
                }

                // This tile's destruction is recorded after the result, so its history closes once
                // the board already holds the new tile.
                AddHistoryEvent(PotionTileHistoryEvent.DESTROYED);
                GameBoard.UpdateTileHistory(TileHistory);
                AddActList("will combine1");
                // Both parents go back to the pool; ResetPrefab is what clears their pairing
                // fields on reuse.
                GameBoard.Despawn(targetToCombineWith);
                GameBoard.Despawn(this);

            }
        }
        /// <summary>
        /// Entering idle empties the action queue so the next turn starts clean.
        /// </summary>
        public virtual void OnEnterIdle(bool bUndoTurn)
        {
            ResetActions();
        }

        /// <summary>
        /// Stores the direction that OnStartMoving, the tilt and the collision clips read, then
        /// switches to the moving state.
        /// </summary>
        public void StartMove(MovementDirection direction)
        {
            this.currentMovementDirection = direction;
            ChangeState(new PotionTileMovingState());
        }

        /// <summary>
        /// Consumes every queued action equal to the first one if it is a move, counts them and
        /// slides that many cells in one tween; [LEFT, LEFT, COMBINE_LEFT] gives 2 cells and leaves
        /// [COMBINE_LEFT].
        /// </summary>
        public virtual void OnStartMoving()
        {
            int timesToMove = 0;
            movedLastTurn = false;

            if (currentActionsList.Count > 0)
            {
                // If the first action is a combine, nothing matches and timesToMove stays 0.
                PotionTileActions actionToCompare = currentActionsList[0];

                for (int i = 0; i < currentActionsList.Count; i++)
                {
                    PotionTileActions action = currentActionsList[i];

                    // Matches are removed in place, so i is stepped back to re-check the item that
                    // slid into the removed slot.
                    if (action.Equals(actionToCompare) &&
                        IsMoveAction(action))
                    {
                        timesToMove++;
                        currentActionsList.RemoveAt(i);
                        i--;
                        movedLastTurn = true;
                    }
                }
            }

            if (timesToMove>0 && potionModel) //Only tilt if we're actually doing moves. Joining colliding moves means timesToMove can be 0.
            {
                PlayTiltAnimation(false);
            }

            // Called even with zero moves, so the tween's completion still reaches
            // ExecuteNextAction and the remaining queue runs.
            Move(currentMovementDirection, timesToMove);
        }

        protected bool IsMoveAction(PotionTileActions action)
        {
            return action == PotionTileActions.MOVE_DOWN_ACTION ||
                         action == PotionTileActions.MOVE_LEFT_ACTION ||
                         action == PotionTileActions.MOVE_RIGHT_ACTION ||
                         action == PotionTileActions.MOVE_UP_ACTION;
        }

        protected bool IsCombineAction(PotionTileActions action)
        {
            return action == PotionTileActions.COMBINE_DOWN_ACTION ||
                         action == PotionTileActions.COMBINE_LEFT_ACTION ||
                         action == PotionTileActions.COMBINE_RIGHT_ACTION ||
                         action == PotionTileActions.COMBINE_UP_ACTION;
        }

        public virtual void OnUpdateMoving()
        {

        }

        /// <summary>
        /// Plays the landing wobble only after a real move and only on tiles that have a model.
        /// </summary>
        public virtual void OnStopMoving()
        {
            if (movedLastTurn && potionModel)
            {
                PlayCollisionAnimation(false);
            }
        }

		/// <summary>
		/// Slides the tile timesToMove cells and chains ExecuteNextAction on completion; a stagger
		/// delay is added once any tile has taken a move slot.
		/// </summary>
		protected void Move(MovementDirection direction, int timesToMove)
		{
			string axis = "x";
			float direction_time = 1f;
			float delay_time_idx = 0;
			

			switch (direction)
			{
			case MovementDirection.UP:
				axis = "y";
				direction_time = 1f;
				break;
			case MovementDirection.DOWN:
				axis = "y";
				direction_time = -1f;
                break;
			case MovementDirection.LEFT:
				axis = "x";
				direction_time = -1f;
                break;
			case MovementDirection.RIGHT:
				axis = "x";
				direction_time = 1f;
                break;
			}


			// With tileSize 200, moving LEFT three cells is a MoveBy of -600 on x.
			float movementAmount = direction_time * tileSize * timesToMove;
			// Delay is slot times MoveDelayDiff, so slot 2 with a diff of 0.05 waits 0.1 seconds.
			if (m_iMoveIdxCounter > 0)
			{
				delay_time_idx = m_iMoveIdx * MoveDelayDiff;
			}
				iTween.MoveBy(CachedGameObject, iTween.Hash(axis, movementAmount, "speed", GameBoard.Instance.MovementSpeed,
																	"easetype", GameBoard.Instance.MovementEaseType,
																	"oncompletetarget", CachedGameObject,
																	"oncomplete", "ExecuteNextAction",
																	"delay", delay_time_idx));
        }

		/// <summary>
		/// Slot 0 and the -1 reset value both count as having no slot.
		/// </summary>
		public bool HasMoveIdx()
		{
			return m_iMoveIdx > 0;
		}
		/// <summary>
		/// Clears this tile's slot and the shared counter together; the counter reset affects every
		/// tile.
		/// </summary>
		public void ResetMoveIdx()
		{
			m_iMoveIdx = -1;
			m_iMoveIdxCounter = 0;
		}
		/// <summary>
		/// Takes the next shared slot when the tile has none, so the first caller after a reset
		/// gets 0 and moves the counter to 1.
		/// </summary>
		public void AddMoveIdx()
		{
			if( !HasMoveIdx() )
			{
				m_iMoveIdx = m_iMoveIdxCounter++;
			}
		}

        /// <summary>
        /// Undo counterpart of Move: same direction-to-axis mapping, but undo speed and easing and
        /// a completion callback chosen by the caller.
        /// </summary>
        public void AnimateMove(MovementDirection direction, int timesToMove, GameObject callbackTarget, string callback)
        {
            string axis = "x";
            float direction_time = 1f;

            switch (direction)
            {
                case MovementDirection.UP:
                    axis = "y";
                    direction_time = 1f;
                    break;
                case MovementDirection.DOWN:
                    axis = "y";
                    direction_time = -1f;
                    break;
                case MovementDirection.LEFT:
                    axis = "x";
                    direction_time = -1f;
                    break;
                case MovementDirection.RIGHT:
                    axis = "x";
                    direction_time = 1f;
                    break;
            }

            float movementAmount = direction_time * tileSize * timesToMove;

            iTween.MoveBy(CachedGameObject, iTween.Hash(axis, movementAmount, "speed", GameBoard.Instance.UndoMovementSpeed,
                                                        "easetype", GameBoard.Instance.UndoMovementEaseType,
                                                        "oncompletetarget", callbackTarget,
                                                        "oncomplete", callback));
        }

        public virtual void OnTurnStarted(bool bUndoTurn)
        {

        }

        public virtual void OnTurnEnded(bool bUndoTurn)
        {

        }

        public virtual void ExecuteIdleFeedback()
        {
        }

        /// <summary>
        /// Shows the on-board feedback particles; nothing here turns them off again.
        /// </summary>
        public virtual void ExecutePotionOnBoardFeedback()
        {
            particles.SetActive(true);
            return;
        }

        /// <summary>
        /// Appended steps are run in order by NextAction after OnStartMoving removes the leading
        /// moves.
        /// </summary>
        public void AddAction(PotionTileActions action)
        {
            currentActionsList.Add(action);

        }

        /// <summary>
        /// Returns NO_ACTION once the index passes the end, which ExecuteNextAction turns into a
        /// TILE_IDLE message.
        /// </summary>
        protected PotionTileActions NextAction()
        {
            PotionTileActions action = PotionTileActions.NO_ACTION;
            if (currentActionIndex < currentActionsList.Count)
            {
                action = currentActionsList[currentActionIndex];
                currentActionIndex++;
            }
            return action;
        }

        /// <summary>
        /// Turns one queued step into a message to this tile's own ID with no delay; the handlers
        /// of those messages drive the next move or combine.
        /// </summary>
        public void ExecuteNextAction()
        {
            PotionTileActions action = NextAction();
            if (action == PotionTileActions.MOVE_UP_ACTION)
            {
                MessageDispatcher.Instance().DispatchMessage(0, -1, ID, MessageType.TILE_MOVE, MovementDirection.UP);
            }
            else if (action == PotionTileActions.MOVE_DOWN_ACTION)
            {
                MessageDispatcher.Instance().DispatchMessage(0, -1, ID, MessageType.TILE_MOVE, MovementDirection.DOWN);
            }
            else if (action == PotionTileActions.MOVE_LEFT_ACTION)
            {
                MessageDispatcher.Instance().DispatchMessage(0, -1, ID, MessageType.TILE_MOVE, MovementDirection.LEFT);
            }
            else if (action == PotionTileActions.MOVE_RIGHT_ACTION)
            {
                MessageDispatcher.Instance().DispatchMessage(0, -1, ID, MessageType.TILE_MOVE, MovementDirection.RIGHT);
            }
            else if (action == PotionTileActions.COMBINE_UP_ACTION)
            {
                MessageDispatcher.Instance().DispatchMessage(0, -1, ID, MessageType.TILE_COMBINE, MovementDirection.UP);
            }
            else if (action == PotionTileActions.COMBINE_DOWN_ACTION)
            {
                MessageDispatcher.Instance().DispatchMessage(0, -1, ID, MessageType.TILE_COMBINE, MovementDirection.DOWN);
            }
            else if (action == PotionTileActions.COMBINE_LEFT_ACTION)
            {
                MessageDispatcher.Instance().DispatchMessage(0, -1, ID, MessageType.TILE_COMBINE, MovementDirection.LEFT);
            }
            else if (action == PotionTileActions.COMBINE_RIGHT_ACTION)
            {
                MessageDispatcher.Instance().DispatchMessage(0, -1, ID, MessageType.TILE_COMBINE, MovementDirection.RIGHT);
            }
            else if (action == PotionTileActions.NO_ACTION)
            {
                // No step left, so the tile reports idle.
                MessageDispatcher.Instance().DispatchMessage(0, -1, ID, MessageType.TILE_IDLE, null);
            }

        }

        /// <summary>
        /// Replaces the list rather than clearing it, and restarts the read index.
        /// </summary>
        public void ResetActions()
        {
            currentActionsList = new List<PotionTileActions>();
            currentActionIndex = 0;
        }

        public void UpdatePosition(Vector3 referencePosition)
        {
            this.referencePosition = referencePosition;
            Vector3 newPosition = referencePosition;
            newPosition.x += (this.Coordinates.Column * tileSize);
            newPosition.y -= (this.Coordinates.Line * tileSize);
            // Every tile is put at the same fixed depth.
            newPosition.z = -62;
            this.CachedTransform.position = newPosition;
        }

        /// <summary>
        /// Pairs this tile as the mover with tile as the one moved into; fails if either is already
        /// paired or tile refuses combines.
        /// </summary>
        public bool WillCombineWith(PotionTile tile)
        {
            if (this.AlreadyCombined || tile.AlreadyCombined || !tile.IsCombinable)
            {
                return false;
            }

            // Links are set on both sides so AlreadyCombined blocks each of them from pairing
            // again this turn.
            this.targetToCombineWith = tile;
            tile.waitingToBeCombinedWith = this;

            return true;
        }

        /// <summary>
        /// Plays the first sound from pointsToSound whose key is at or above this value, raising
        /// pitch by up to 0.6 by how far the value sits between the previous and next keys in log2
        /// steps.
        /// </summary>
        private void PlaySound()
        {
            float range = 0.6f;
            float paramAdjustment = -1; //failsafe;

            // Exponents: VALUE_2 gives 1 and VALUE_16384 gives 14, the lower and upper bounds used
            // until real keys replace them.
            float paramMaxExp = Mathf.Log(GetTileScore(PotionValue.VALUE_2), 2);
            float paramCurrentExp = Mathf.Log(GetTileScore(this.PotionValue), 2);
            float paramMaxExpPossible = Mathf.Log(GetTileScore(PotionValue.VALUE_16384), 2);

            string soundName = String.Empty;
            // Search order is the dictionary's enumeration order, so entries need ascending keys
            // for the range logic to hold.
            var enumerator = pointsToSound.Dict.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var soundPair = enumerator.Current;
                float keyExp = Mathf.Log(GetTileScore(soundPair.Key), 2);
                soundName = soundPair.Value;
                if (paramCurrentExp <= keyExp && !string.IsNullOrEmpty(soundName)) // porque eu quero basicamente o primeiro valor depois do meu potion value.
                {
                    // With keys 8, 64 and 1024 and a value of 32: lower exp 3, next exp 10, so
                    // pitch = 1 + 0.6 * (5 - 3) / (10 - 3), about 1.17.
                    AudioObject sound = AudioController.Play(soundName);
                    if (sound != null)
                    {
                        // If no key follows, the upper bound stays at exponent 14.
                        float currentMaxInRange = paramMaxExpPossible - paramMaxExp;
                        if (enumerator.MoveNext())
                        {
                            var nextSoundPair = enumerator.Current;
                            paramMaxExpPossible = Mathf.Log(GetTileScore(nextSoundPair.Key), 2);
                            currentMaxInRange = paramMaxExpPossible - paramMaxExp;
                        }

                        paramCurrentExp -= paramMaxExp;
                        paramAdjustment = range * (paramCurrentExp / currentMaxInRange);
                        sound.pitch = 1 + paramAdjustment;
                    }
                    break;
                }
                // Each skipped key becomes the lower bound for the next one.
                paramMaxExp = Mathf.Log(GetTileScore(soundPair.Key), 2);
            }

            // Still -1 here when no key was at or above the value, so the last entry's sound plays
            // using the last key as lower bound and 14 as upper.
            if (paramAdjustment == -1)
            {
                AudioObject sound = AudioController.Play(soundName);
                if (sound != null)
                {
                    float currentMaxInRange = paramMaxExpPossible - paramMaxExp;

                    paramCurrentExp -= paramMaxExp;
                    paramAdjustment = range * (paramCurrentExp / currentMaxInRange);
                    sound.pitch = 1 + paramAdjustment;

                }
            }
        }

        /// <summary>
        /// Plays the combine-end clip for merge results, otherwise the spawn sound and clip; the
        /// idle and spawned messages follow even without a model.
        /// </summary>
        public void StartSpawning()
        {
            if (potionModel)
            {
                if (ResultOfCombination)
                {
                    PlayEndCombineAnimation(false);
                }
                else
                {
                    SoundManager.PlaySpawn();
                    PlaySpawnAnimation(false);
                }
            }
            // The coroutine waits EndAnimationDelay, independent of the clip's real length.
            this.StartCoroutine(EndAnimation());
        }

        /// <summary>
        /// Sends TILE_IDLE to this tile, then TILE_SPAWNED from this tile to the board.
        /// </summary>
        protected IEnumerator EndAnimation()
        {
            yield return new WaitForSeconds(EndAnimationDelay);
            MessageDispatcher.Instance().DispatchMessage(0, -1, ID, MessageType.TILE_IDLE, null);
            MessageDispatcher.Instance().DispatchMessage(0, ID, this.GameBoard.ID, MessageType.TILE_SPAWNED, null);
        }

        public virtual bool IsCombinable
        {
            get;
            set;
        }

        /// <summary>
        /// Forced immovability wins; a paired mover takes the answer of its partner, so a merge
        /// cannot go into a tile that cannot move.
        /// </summary>
        public virtual bool IsMovable()
        {
            if (ForcedImmovable)
            {
                return false;
            }

            if (targetToCombineWith != null)
            {
                return targetToCombineWith.IsMovable();
            }

            if (this.GetComponent<PotionTileFrozenStatus>() != null || this.GetComponent<PotionTileFixedStatus>() != null)
            {
                return true;
            }

            return true;
        }

        public int GetTileScore()
        {
            return GetTileScore(potionValue);
        }

        /// <summary>
        /// A delivered tile is locked in place and can no longer merge.
        /// </summary>
        public void OnDeliver()
        {
            ForcedImmovable = true;
            IsCombinable = false;
            SoundManager.PlayPotionDeliver();
        }

        /// <summary>
        /// The base number text, passed through an attached status component when one exists so it
        /// can decorate it.
        /// </summary>
        public virtual string GetTileDescriptor()
        {
            string descriptor = GetBaseDescriptor(PotionValue);
            PotionTileStatus status = this.GetComponent<PotionTileStatus>();
            if (status != null)
            {
                return status.GetStatusDescriptor(descriptor);
            }

            return descriptor;
        }

        /// <summary>
        /// Obstacles are identified by NON_VALUE alone; other tiles report the attached status
        /// component's kind, or COMMON.
        /// </summary>
        public PotionTile.Status GetPotionTileStatus()
        {
            Status status = Status.COMMON;

            if (this.PotionValue == PotionValue.NON_VALUE)
            {
                status = Status.OBSTACLE;
            }
            else
            {
                // The cached component is fetched again if it was never found or has been
                // disabled, so a status swapped at runtime is picked up.
                if (m_pPotionTileStatus == null || !m_pPotionTileStatus.enabled)
                {
                    m_pPotionTileStatus = this.GetComponent<PotionTileStatus>();
                }

                if (m_pPotionTileStatus != null)
                {
                    status = m_pPotionTileStatus.Status;
                }
            }

            return status;
        }

        /// <summary>
        /// Gives the listed events fixed names for the action log; any other event falls back to
        /// the enum's own name.
        /// </summary>
        public string PotionTileHistoryEventToString(PotionTileHistoryEvent historyEvent)
        {
            switch (historyEvent)
            {
                case PotionTileHistoryEvent.IDLE:
                    return "IDLE";
                case PotionTileHistoryEvent.MOVED_LEFT:
                    return "MOVED_LEFT";
                case PotionTileHistoryEvent.MOVED_RIGHT:
                    return "MOVED_RIGHT";
                case PotionTileHistoryEvent.MOVED_UP:
                    return "MOVED_UP";
                case PotionTileHistoryEvent.MOVED_DOWN:
                    return "MOVED_DOWN";
                case PotionTileHistoryEvent.DESTROYED:
                    return "DESTROYED";
                case PotionTileHistoryEvent.SPAWNED_RANDOMLY:
                    return "SPAWNED_RANDOMLY";
                case PotionTileHistoryEvent.SPAWNED_DUE_TO_COMBINATION:
                    return "SPAWNED_DUE_TO_COMBINATION";
                default:
                    return historyEvent.ToString();
            }
        }

        /// <summary>
        /// Writes to the debug action list and then to the history; tileHistory is created in
        /// Initialize and ClearHistory, so calls before that fail.
        /// </summary>
        public void AddHistoryEvent(PotionTileHistoryEvent historyEvent)
        {
            AddActList(PotionTileHistoryEventToString(historyEvent));
            tileHistory.AddEvent(historyEvent, this);
        }

        /// <summary>
        /// Starts a new history object, so a reference handed to the board earlier keeps the old
        /// events.
        /// </summary>
        public void ClearHistory()
        {
            tileHistory = new PotionTileHistory();
        }

        private GameObject m_pPotionModelRoot;

        protected bool m_bInitialized = false;


        private Transform m_pCachedTransform;

        /// <summary>
        /// Cached on first use; the Unity null check stops a destroyed object from caching its
        /// transform.
        /// </summary>
        public Transform CachedTransform
        {
            get
            {
                if (m_pCachedTransform == null && this != null)
                {
                    m_pCachedTransform = transform;
                }
                return m_pCachedTransform;
            }
        }
        
        private GameObject m_pCachedGameObject;
        public GameObject CachedGameObject
        {
            get
            {
                if( m_pCachedGameObject == null)
                {
                    m_pCachedGameObject = gameObject;
                }
                return m_pCachedGameObject;
            }
        }

        public GameObject PotionModelRootGO
        {
            get
            {
                return m_pPotionModelRoot;
            }
        }

        private Transform m_pPotionModelRootTransform;
        /// <summary>
        /// Resolves only after ScanChildren found the root; until then it stays null and is retried
        /// on each read.
        /// </summary>
        public Transform PotionModelRootTransform
        {
            get
            {
                if (m_pPotionModelRootTransform == null && m_pPotionModelRoot != null)
                {
                    m_pPotionModelRootTransform = m_pPotionModelRoot.transform;
                }
                return m_pPotionModelRootTransform;
            }
        }

        private Transform m_pPotionModelLiquidTransform;
        /// <summary>
        /// Reads liquidGameObject without a null check, so ScanChildren must have found the liquid
        /// child first.
        /// </summary>
        public Transform PotionModelLiquidTransform
        {
            get
            {
                if (m_pPotionModelLiquidTransform == null)
                {
                    m_pPotionModelLiquidTransform = liquidGameObject.transform;
                }
                return m_pPotionModelLiquidTransform;
            }
        }

        /// <summary>
        /// Returns the model root, the same object as PotionModelRootGO, not the inner potion
        /// model.
        /// </summary>
        public GameObject PotionModelGameObject
        {
            get
            {
                return m_pPotionModelRoot;
            }
        }


        private string m_sCurrentAnimation = string.Empty;
        /// <summary>
        /// Plays a clip on the model's Animation; a missing clip is ignored. Reversed play starts
        /// at the end with negative speed, so speed 2 becomes -2.
        /// </summary>
        public void PlayAnimation(string sAnimName, bool bReversed, float fSpeedMultiplier)
        {
            AnimationClip pClip = CachedAnimation.GetClip(sAnimName);
            if (pClip == null)
            {
                return;
            }
            m_sCurrentAnimation = sAnimName;
            // The sign comes only from bReversed; a negative multiplier is made positive first.
            CachedAnimation[sAnimName].speed = (bReversed ? -1 : 1) * Mathf.Abs(fSpeedMultiplier);
            CachedAnimation[sAnimName].normalizedTime = bReversed ? 1 : 0;
            CachedAnimation.Play(sAnimName);
        }

        private Animation m_pCachedAnimation;
        /// <summary>
        /// Null while the tile has no model, so callers check potionModel before playing clips.
        /// </summary>
        public Animation CachedAnimation
        {
            get
            {
                if (m_pCachedAnimation == null && potionModel != null)
                {
                    m_pCachedAnimation = potionModel.GetComponent<Animation>();
                }
                return m_pCachedAnimation;
            }
        }

        private Animation m_pLiquidAnimation;
        private Animation CachedLiquidAnimation
        {
            get
            {
                if (m_pLiquidAnimation == null)
                {
                    m_pLiquidAnimation = liquidGameObject.GetComponent<Animation>();
                }
                return m_pLiquidAnimation;
            }
        }

        private Animation m_pGlassAnimation;
        private Animation CachedGlassAnimation
        {
            get
            {
                if (m_pGlassAnimation == null)
                {
                    m_pGlassAnimation = glassGameObject.GetComponent<Animation>();
                }
                return m_pGlassAnimation;
            }
        }

        /// <summary>
        /// Obstacles scale in (or out when reversed) with an EZAnimation tween, since they use no
        /// enter clip; other tiles play anim_enter_group.
        /// </summary>
        public void PlaySpawnAnimation(bool reversed, float speedMultiplier)
        {
            if (this.PotionValue == PotionValue.NON_VALUE)
            {
                // Forward play records the current scale as the target and snaps to zero so the
                // tween grows back to it.
                Vector3 vScaleFinish = CachedTransform.localScale;
                if( reversed )
                {
                    vScaleFinish = Vector3.zero;
                }
                else
                {
                    CachedTransform.localScale = Vector3.zero;
                }

                float fPlayAnimationSpeed = PlayAnimationSpeed;

                AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.To, vScaleFinish, EZAnimation.backIn, fPlayAnimationSpeed, 0);
            }
            else
            {
                    PlayAnimation("anim_enter_group", reversed, speedMultiplier);
            }
        }
        /// <summary>
        /// Every overload that takes no speed uses this, so all clips play at speed 1.
        /// </summary>
        public float GetAnimSped()
        {
            return 1;
        }

        public void PlaySpawnAnimation(bool reversed)
        {
            PlaySpawnAnimation(reversed, GetAnimSped());
        }

        public void PlayInitCombineAnimation(bool reversed, float speedMultiplier)
        {
            PlayAnimation("anim_combination_intro_group", reversed, speedMultiplier);
        }

        /// <summary>
        /// A delay of zero or more goes through the scheduler; only a negative delay spawns the
        /// effect at once.
        /// </summary>
        public void PlayParticleCombineMode()
        {
            ParticleSystem ps = pointsToFX.m_pCombineMode;
            if (ps != null)
            {
                float fParticleDelay = pointsToFX.m_fCombineModeDelay;
                if (fParticleDelay >= 0f)
                {
                    Scheduler.Execute(() =>
                    {
                        // The tile may have been despawned or destroyed while waiting, so the
                        // spawn is skipped then.
                        if( this != null && CachedTransform != null )
                        {
                            _PlayParticleCombineMode();
                        }
                    }, fParticleDelay);
                }
                else
                {
                    _PlayParticleCombineMode();
                }
            }
        }
        protected void _PlayParticleCombineMode()
        {
            ParticleSystem ps = pointsToFX.m_pCombineMode;
            if (ps != null)
            {
                Vector3 vPos = GetForwardPosition(false);
                ObjectPool.Spawn(ps.gameObject, CachedTransform, vPos);
            }
        }

        public void PlayParticleBomb()
        {
            ParticleSystem ps = pointsToFX.m_pCombineBombA;
            if (ps != null)
            {
                Vector3 vPos = GetForwardPosition(true);
                ObjectPool.Spawn(ps.gameObject, vPos);
            }
        }

        public void PlayParticleDark()
        {
            ParticleSystem ps = pointsToFX.m_pCombineDarkPotion;
            if (ps != null)
            {
                Vector3 vPos = GetForwardPosition(true);
                ObjectPool.Spawn(ps.gameObject, vPos);
            }
        }

        /// <summary>
        /// Returns a point 250 units toward the camera-facing side of the tile, local to this tile
        /// or in world space.
        /// </summary>
        public Vector3 GetForwardPosition(bool bGlobal)
        {
            Vector3 vPos = CachedTransform.forward * -250f;
            if (bGlobal)
            {
                // The offset is transformed by the parent's matrix and then shifted by the tile's
                // own position.
                vPos = CachedTransform.parent.TransformPoint(vPos);
                vPos += CachedTransform.position;
            }

            return vPos;
        }


        /// <summary>
        /// Plays the intro clip, then spawns the first particle from pointsToFX.Dict whose key is
        /// at or above this value; with no such key no particle spawns.
        /// </summary>
        public void PlayInitCombineAnimation(bool reversed, bool playParticles = true)
        {
            // The float argument picks the clip-only overload, not this one, so there is no
            // recursion.
            PlayInitCombineAnimation(reversed, GetAnimSped());
            if (!playParticles)
            {
                return;
            }


            // Relies on the dictionary's enumeration order, as PlaySound does, to find the nearest
            // key.
            foreach (KeyValuePair<PotionValue, ParticleSystem> pair in pointsToFX.Dict)
            {
                PotionValue key = pair.Key;
                ParticleSystem ps = pair.Value;
                if (this.PotionValue <= key)
                {
                    ObjectPool.Spawn(ps.gameObject, this.transform.position, ps.transform.rotation);
                    break;
                }
            }
        }

        public void PlayEndCombineAnimation(bool reversed, float speedMultiplier)
        {
            PlayAnimation("anim_combination_end_group", reversed, speedMultiplier);
        }

        public void PlayEndCombineAnimation(bool reversed)
        {
            PlayEndCombineAnimation(reversed, GetAnimSped());
        }

        /// <summary>
        /// Tilts the glass toward the move direction; the reversed and speed arguments are not
        /// used, and NONE plays nothing.
        /// </summary>
        public void PlayTiltAnimation(bool reversed, float speedMultiplier)
        {
            if (currentMovementDirection == MovementDirection.UP)
            {
                CachedGlassAnimation.Play("anim_tilt_glass_up");
            }
            else if (currentMovementDirection == MovementDirection.DOWN)
            {
                CachedGlassAnimation.Play("anim_tilt_glass_down");
            }
            else if (currentMovementDirection == MovementDirection.LEFT)
            {
                CachedGlassAnimation.Play("anim_tilt_glass_left");
            }
            else if (currentMovementDirection == MovementDirection.RIGHT)
            {
                CachedGlassAnimation.Play("anim_tilt_glass_right");
            }
        }

        public void PlayTiltAnimation(bool reversed)
        {
            PlayTiltAnimation(reversed, GetAnimSped());
        }

        /// <summary>
        /// Resets speed and start time on all three collision clips, then plays the glass clip and
        /// the liquid clip matching the move axis.
        /// </summary>
        public void PlayCollisionAnimation(bool reversed, float speedMultiplier)
        {
            if (!potionModel)
            {
                Debug.Log("Erro! " + GetTileDescriptor());
            }
            CachedGlassAnimation["anim_collision_glass"].speed = (reversed ? -1 : 1) * Mathf.Abs(speedMultiplier);
            CachedLiquidAnimation["anim_collision_liquid"].speed = (reversed ? -1 : 1) * Mathf.Abs(speedMultiplier);
            CachedLiquidAnimation["anim_collision_liquid_vertical"].speed = (reversed ? -1 : 1) * Mathf.Abs(speedMultiplier);
            CachedGlassAnimation["anim_collision_glass"].normalizedTime = reversed ? 1 : 0;
            CachedLiquidAnimation["anim_collision_liquid"].normalizedTime = reversed ? 1 : 0;
            CachedLiquidAnimation["anim_collision_liquid_vertical"].normalizedTime = reversed ? 1 : 0;
            CachedGlassAnimation.Play("anim_collision_glass");

            // Vertical moves use the vertical liquid clip, horizontal ones the default.
            if (currentMovementDirection == MovementDirection.UP || currentMovementDirection == MovementDirection.DOWN)
            {
                CachedLiquidAnimation.Play("anim_collision_liquid_vertical");
            }
            else
            {
                CachedLiquidAnimation.Play("anim_collision_liquid");
            }
        }

        public void PlayCollisionAnimation(bool reversed)
        {
            PlayCollisionAnimation(reversed, GetAnimSped());
        }

        /// <summary>
        /// Only the glass wobble, with no liquid clip and no speed or time reset.
        /// </summary>
        public void PlayFalseMove()
        {
            CachedGlassAnimation.Play("anim_collision_glass");
        }

        /// <summary>
        /// Remembers how the tile appeared so StartUndoSpawn can reverse the right clip, then
        /// messages this tile.
        /// </summary>
        public void UndoSpawn(bool spawnedDueToCombination)
        {
            undoSpawnDueToCombination = spawnedDueToCombination;
            MessageDispatcher.Instance().DispatchMessage(0, -1, ID, MessageType.UNDO_SPAWN, null);
        }

        /// <summary>
        /// Reverses the combine-end clip for merge results and the spawn clip otherwise; the
        /// UndoSpawnEnded event then removes the tile.
        /// </summary>
        public void StartUndoSpawn()
        {
            if (undoSpawnDueToCombination)
            {
                PlayEndCombineAnimation(true);
            }
            else
            {
                PlaySpawnAnimation(true);
            }
        }

        /// <summary>
        /// Messages this tile; StartUndoCombinations reverses the combine intro.
        /// </summary>
        public void UndoCombine()
        {
            MessageDispatcher.Instance().DispatchMessage(0, -1, ID, MessageType.UNDO_COMBINATIONS, null);
        }

        public void StartUndoCombinations()
        {
            PlayInitCombineAnimation(true);
        }

        /// <summary>
        /// Stores distance and direction for the reverse slide, which starts only when the
        /// UndoCollisionEnded event arrives.
        /// </summary>
        public void UndoMovement(MovementDirection direction, int amountToMove)
        {
            undoMovementAmount = amountToMove;
            undoMovementDirection = direction;
            this.ChangeState(new PotionTileUndoingMovementState());
        }

        /// <summary>
        /// Reversed collision clip; its ending event starts the reverse slide in
        /// HandleUndoAnimationEvents.
        /// </summary>
        public void StartUndoMovement()
        {
            PlayCollisionAnimation(true);
        }

        public void OnEndUndoMovement()
        {
            ChangeState(new PotionTileIdleUndoingState());
        }

        /// <summary>
        /// Receives events placed on animation clips; temporary undo copies and normal tiles use
        /// separate tables of event names.
        /// </summary>
        protected void OnAnimationEvent(string eventName)
        {
            if (UndoHistoryTempPotion)
            {
                HandleUndoAnimationEvents(eventName);
            }
            else
            {
                HandleAnimationEvents(eventName);
            }

        }

        /// <summary>
        /// Both intro clip endings finish the merge; the reversed intro only clears feedback.
        /// </summary>
        private void HandleAnimationEvents(string eventName)
        {
            if (eventName == "CombinationIntroEnded" ||
                eventName == "CombinationIntroEpicEnded")
            {
                OnEndedCombineAnimation();
            }
            else if (eventName == "CombinationIntroReversedEnded")
            {
                DisableInitCombineFeedback();
            }
        }

        /// <summary>
        /// Undo event chain: spawn reversal despawns the copy, the collision reversal starts the
        /// slide back, and the combine reversal sends the tile idle.
        /// </summary>
        private void HandleUndoAnimationEvents(string eventName)
        {
            if (eventName == "UndoSpawnEnded")
            {
                GameBoard.RemoveUndoingActionTile(this);
                GameBoard.Despawn(this);
            }
            else if (eventName == "UndoCollisionEnded")
            {
                // Slides back with undo speed and calls OnEndUndoMovement on this object when
                // done.
                AnimateMove(undoMovementDirection, undoMovementAmount, CachedGameObject, "OnEndUndoMovement");
            }
            else if (eventName == "UndoCombinationIntroEnded")
            {
                MessageDispatcher.Instance().DispatchMessage(0, -1, ID, MessageType.TILE_IDLE, null);
            }
            else if (eventName == "CombinationIntroReversedEnded")
            {
                DisableInitCombineFeedback();
            }
        }

        public void DisableInitCombineFeedback()
        {
        }

        private Vector3 referencePosition;

        public Coordinate GetTileCoordinatesFromPosition()
        {
            Vector3 offset = CachedTransform.position - referencePosition;
            float column = Mathf.Round(Mathf.Abs(offset.x / tileSize));
            float line = Mathf.Round(Mathf.Abs(offset.y / tileSize));
            // Coordinate takes line first, then column.
            return new Coordinate((int)line, (int)column);
        }

        /// <summary>
        /// Clicks are ignored while the pointer is over NGUI widgets.
        /// </summary>
        public virtual void OnMouseUpAsButton()
        {
            if (this.MayContinueInput())
            {
                PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.PotionClicked, new object[] { this });
            }
        }

        protected virtual bool MayContinueInput()
        {
            return !UICamera.isOverUI;
        }

        #region IPoolObject implementation
        /// <summary>
        /// Pool hooks do nothing here; reuse setup lives in ResetPrefab.
        /// </summary>
        public virtual void OnSpawn()
        {
        }
        public virtual void OnDespawn()
        {
        }

        public virtual void OnDespawnIn(float fTime)
        {
        }

        public IPool PoolOwner { get; set; }
        #endregion
        /// <summary>
        /// Seconds taken by DoAnimRotationBack to return the model to its rest angle.
        /// </summary>
        private const float m_fAnimationDuration = 0.2f;
        /// <summary>
        /// Sets the model and liquid tilt from zero on every call, so values do not add up; LEFT
        /// with fValue 0.5 gives root y +5 and liquid z +5.
        /// </summary>
        public virtual void UpdatePotionDragRotation(MovementDirection eMoveDir, float fValue)
        {
            Vector3 slope = vDefaultAngle;
            Vector3 liquidSlope = vDefaultAngle;
            float valueSlope = fValue * m_InputMoveRotation;
            switch (eMoveDir)
            {
                case MovementDirection.LEFT:
                    slope.y += valueSlope;
                    liquidSlope.z += valueSlope;
                    break;
                case MovementDirection.RIGHT:
                    slope.y -= valueSlope;
                    liquidSlope.z -= valueSlope;
                    break;
                case MovementDirection.UP:
                    slope.x += valueSlope;
                    liquidSlope.x += valueSlope;
                    break;
                case MovementDirection.DOWN:
                    slope.x -= valueSlope;
                    liquidSlope.x -= valueSlope;
                    break;
                default:
                    break;
            }
            // Both rotations are absolute local values, replacing any earlier tilt.
            PotionModelRootTransform.localRotation = Quaternion.Euler(slope);
            PotionModelLiquidTransform.localRotation = Quaternion.Euler(liquidSlope);
        }

        /// <summary>
        /// Starts the smooth return to the given angle; the parameter shadows the static default
        /// angle.
        /// </summary>
        public virtual void MoveBackRotation(Vector3 vDefaultAngle)
        {
            this.StartCoroutine(DoAnimRotationBack(vDefaultAngle));
        }

        /// <summary>
        /// Eases both transforms from their current angles to the target over m_fAnimationDuration
        /// using SmoothStep, one step per frame.
        /// </summary>
        private IEnumerator DoAnimRotationBack(Vector3 vDefaultAngle)
        {
            float fStartTime = Time.time;
            float fAnimTime = m_fAnimationDuration;
            // Unity reports small negative angles as values near 360; mapping them back to
            // negatives makes the lerp take the short way.
            Vector3 vScaleLiquidInit = FixDegrees(PotionModelLiquidTransform.localEulerAngles);
            Vector3 vScaleInit = FixDegrees(PotionModelRootTransform.localEulerAngles);
            Vector3 vScaleFinish = vDefaultAngle;
            while (true)
            {
                float fInterpolation = (Time.time - fStartTime) / fAnimTime;
                // Clamped so the last frame lands exactly on the target.
                fInterpolation = fInterpolation > 1 ? 1 : fInterpolation; // force range [0, 1]
                PotionModelRootTransform.localEulerAngles = Vector3.Lerp(vScaleInit, vScaleFinish, Mathf.SmoothStep(0, 1, fInterpolation));
                PotionModelLiquidTransform.localEulerAngles = Vector3.Lerp(vScaleLiquidInit, vScaleFinish, Mathf.SmoothStep(0, 1, fInterpolation));
                if (fInterpolation >= 1)
                {
                    break;
                }
                yield return null;
            }
            // The root is snapped to the exact target at the end; the liquid already reached it on
            // the last step.
            PotionModelRootTransform.localEulerAngles = vDefaultAngle;
        }

        private Vector3 FixDegrees(Vector3 vValue)
        {
            return new Vector3(FixDegrees(vValue.x), FixDegrees(vValue.y), FixDegrees(vValue.z));
        }

        /// <summary>
        /// Angles above 270 become negative, so 355 becomes -5; lower values are returned
        /// unchanged.
        /// </summary>
        private float FixDegrees(float fValue)
        {
            if (fValue > 270)
            {
                return fValue - 360;
            }
            return fValue;
        }
    }
}
