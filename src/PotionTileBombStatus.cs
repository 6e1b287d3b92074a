/*
 * Bomb status for a potion tile: while enabled it shows a bomb effect and sparkles, counts down
 * once per finished turn and raises OnBombExploded when the count reaches zero. The board's
 * turn-end event drives the count through OnSaveMemento, which first saves the pre-turn values
 * into the cached memento and then decrements, skipping turns in which the tile was just spawned.
 * With SpawnBomb set, a combination passes the bomb on to the resulting tile, and the nested
 * memento carries the countdowns and SpawnBomb so they can be restored.
 */
using LanteNo;
using UnityEngine;

public class PotionTileBombStatus : PotionTileStatus
{
    private const string FX_SPARKLES_PATH = "Particles/FX_Sparkles";
    private const int DEFAULT_COUNTDOWN = 5;
    private const string FX_BOMB_PATH = "Particles/FX_Bomb";

    /// <summary>
    /// Restore and Save read and write the outer status's private start countdown directly, which
    /// C# allows for nested classes.
    /// </summary>
    public class PotionTileBombStatusMemento : PotionTileStatus.PotionTileStatusMemento, IMemento<PotionTileBombStatus>
    {
        private int m_iStartCountdown;
        private int m_iCountdown;
        private bool m_bSpawnBomb;

        public PotionTileBombStatusMemento(Pooks.GameBoard pGameboard) : base(pGameboard)
        {
        }

        public PotionTileBombStatus Restore(PotionTileBombStatus target)
        {
            // Fields are written before base.Restore so that, if it re-initializes the status,
            // OnStatusEnable already sees the restored countdown; listeners hear of the new count
            // first.
            target.m_iStartCountdown = m_iStartCountdown;
            target.Countdown = m_iCountdown;
            target.SpawnBomb = m_bSpawnBomb;
            
            if(target.OnCountdownUpdated != null)
            {
                target.OnCountdownUpdated();
            }

            return (PotionTileBombStatus)base.Restore(target);
        }

        public IMemento<PotionTileBombStatus> Save(PotionTileBombStatus target)
        {
            m_iStartCountdown = target.m_iStartCountdown;
            m_iCountdown = target.Countdown;
            m_bSpawnBomb = target.SpawnBomb;
            return (IMemento<PotionTileBombStatus>)base.Save(target);
        }
    }

    /// <summary>
    /// Prefabs are static, so Resources.Load succeeds at most once per class and the result is
    /// shared; each status keeps its own spawned instance.
    /// </summary>
    static ParticleSystem m_pSparkesPrefab;
    ParticleSystem m_pSparkesInstance;
    
    static GameObject m_pBombPrefab;
    GameObject m_pBombInstance;

    public event System.Action OnBombExploded;
    public event System.Action OnCountdownStart;
    public event System.Action OnCountdownUpdated;

    /// <summary>
    /// The countdown the bomb first started with; set only while unset in OnStatusEnable and used
    /// when a combination passes the bomb on.
    /// </summary>
    private int m_iStartCountdown;

    public int Countdown { get; set; }
    public bool SpawnBomb { get; set; }

    public override Pooks.PotionTile.Status Status
    {
        get
        {
            return SpawnBomb ? Pooks.PotionTile.Status.BOMB_A : Pooks.PotionTile.Status.BOMB_B;
        }
    }

    PotionTileBombStatusMemento m_pLastMemento;

    tk2dTextMesh m_pCountdownText;

    protected override void OnStatusEnable()
    {
        if(m_pBombInstance != null)
        {
            m_pBombInstance.SetActive(true);
        }
        else
        {
            if(m_pBombPrefab == null)
            {
                m_pBombPrefab = Resources.Load(FX_BOMB_PATH) as GameObject;
            }

            if(m_pBombPrefab != null)
            {
                m_pBombInstance = ObjectPool.Spawn<GameObject>(m_pBombPrefab, transform, m_pBombPrefab.transform.position, m_pBombPrefab.transform.rotation);
            }
        }

        if(m_pSparkesInstance != null)
        {
            m_pSparkesInstance.gameObject.SetActive(true);
            
            var psemission = m_pSparkesInstance.emission;
            psemission.enabled = true;
        }
        else
        {
            if(m_pSparkesPrefab == null)
            {
                m_pSparkesPrefab = Resources.Load<ParticleSystem>(FX_SPARKLES_PATH);
            }

            if(m_pSparkesPrefab != null)
            {
                m_pSparkesInstance = ObjectPool.Spawn<ParticleSystem>(m_pSparkesPrefab, transform, m_pSparkesPrefab.transform.position, m_pSparkesPrefab.transform.rotation);
                var psemission = m_pSparkesInstance.emission;
                psemission.enabled = true;
            }
        }

        if(m_pCountdownText == null)
        {
            m_pCountdownText = m_pBombInstance.GetComponent<tk2dTextMesh>();
        }

        if(m_pCountdownText != null)
        {
            // The label is written before the zero default is applied, so it shows the default
            // itself when the count was never set.
            m_pCountdownText.text = (Countdown <= 0 ? DEFAULT_COUNTDOWN : Countdown).ToString();
        }

        // A zero or negative countdown means none was set, so it becomes DEFAULT_COUNTDOWN; the
        // start value is then taken from it only while it is still unset.
        if(Countdown <= 0)
        {
            Countdown = DEFAULT_COUNTDOWN;
        }

        if(m_iStartCountdown <= 0)
        {
            m_iStartCountdown = Countdown;
        }

        if(SpawnBomb)
        {
            m_pPotionTile.OnTileCombined += OnTileCombined;
        }

        if(OnCountdownUpdated != null)
        {
            OnCountdownUpdated();
        }
    }

    void OnTileCombined(Pooks.PotionTile pTargetToCombine, Pooks.PotionTile pResult)
    {
        if(pResult != null)
        {
            PotionTileBombStatus pStatus = pResult.GetOrAddComponent<PotionTileBombStatus>();
            pStatus.SpawnBomb = true;
            // The result inherits the larger start value: a fresh result with start 0, combined
            // from a bomb that started at 7, counts down from 7. Initialize enables it only if it
            // is not already initialized.
            pStatus.Countdown = Mathf.Max(pStatus.m_iStartCountdown, m_iStartCountdown);
            pStatus.Initialize(m_pGameboard);
        }
    }

    protected override void OnStatusDisable()
    {
        if(m_pPotionTile != null)
        {
            m_pPotionTile.OnTileCombined -= OnTileCombined;
        }

        if(m_pBombInstance != null)
        {
            m_pBombInstance.SetActive(false);
        }

        if(m_pSparkesInstance != null)
        {
            m_pSparkesInstance.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// True when the tile's latest history event is a spawn, or when no history is available, so
    /// the countdown is not decremented on such a turn.
    /// </summary>
    bool SpawnedThisTurn()
    {
        if(m_pPotionTile != null && m_pPotionTile.TileHistory != null && m_pPotionTile.TileHistory.TileHistory != null)
        {
            if(m_pPotionTile.TileHistory.TileHistory.Count > 0)
            {
                var pEvent = m_pPotionTile.TileHistory.TileHistory[m_pPotionTile.TileHistory.TileHistory.Count - 1];
                return pEvent == Pooks.PotionTileHistoryEvent.SPAWNED_DUE_TO_COMBINATION || pEvent == Pooks.PotionTileHistoryEvent.SPAWNED_RANDOMLY;
            }
        }

        return true;
    }

    public override string GetStatusDescriptor(string sDescriptor)
    {
        return sDescriptor + (SpawnBomb ? Pooks.GameBoard.BOMB_A_TILE_CODE : Pooks.GameBoard.BOMB_B_TILE_CODE) + Countdown + Pooks.GameBoard.TURNS_PARAM_CODE;
    }

    protected override void OnSaveMemento()
    {
        // Saving comes first so the memento holds the values from before this turn's decrement;
        // nothing is saved until GetSavedMemento has created the memento.
        if(m_pLastMemento != null)
        {
            m_pLastMemento.Save(this);
        }

        if(!SpawnedThisTurn())
        {
            Countdown--;

            // Example: a count of 1 drops to 0, sparkle emission stops and OnBombExploded fires
            // instead of OnCountdownUpdated; counts still above zero only notify listeners.
            if(Countdown <= 0)
            {
                if(m_pSparkesInstance != null)
                {
                    var psemission = m_pSparkesInstance.emission;
                    psemission.enabled = false;
                }

                if(OnBombExploded != null)
                {   
                    OnBombExploded();
                }
            }
            else
            {
                if(OnCountdownUpdated != null)
                {
                    OnCountdownUpdated();
                }
            }
            
            if(m_pCountdownText != null)
            {
                m_pCountdownText.text = Countdown.ToString();
            }
        }
    }

    /// <summary>
    /// Creates and fills the memento only on the first call; later calls return that same object,
    /// which OnSaveMemento refreshes in place at every turn end.
    /// </summary>
    public override PotionTileStatusMemento GetSavedMemento()
    {
        if(m_pLastMemento == null)
        {
            if(m_pLastMemento == null)
            {
                m_pLastMemento = new PotionTileBombStatusMemento(m_pGameboard);
            }

            m_pLastMemento.Save(this);
        }

        return m_pLastMemento;
    }
}
