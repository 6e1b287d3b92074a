/*
 * Dark status for a potion tile: enabling shows a dark effect placed at the tile's forward
 * position, disabling hides it, and each board turn end saves its state into a memento. The
 * memento carries only the base status state, so restoring it just re-initializes the status when
 * it was initialized at save time.
 */
using UnityEngine;
using LanteNo;

public class PotionTileDarkStatus : PotionTileStatus
{
    private const string FX_DARK_PATH = "Particles/FX_Dark";

    public class PotionTileDarkStatusMemento : PotionTileStatus.PotionTileStatusMemento, IMemento<PotionTileDarkStatus>
    {
        public PotionTileDarkStatusMemento(Pooks.GameBoard pGameboard) : base(pGameboard)
        {
        }

        public PotionTileDarkStatus Restore(PotionTileDarkStatus target)
        {
            return (PotionTileDarkStatus)base.Restore(target);
        }

        public IMemento<PotionTileDarkStatus> Save(PotionTileDarkStatus target)
        {
            return (IMemento<PotionTileDarkStatus>)base.Save(target);
        }
    }

    /// <summary>
    /// Static so the prefab is loaded once and shared by all dark statuses; each status keeps its
    /// own spawned instance.
    /// </summary>
    static GameObject m_pDarkPrefab;
    GameObject m_pDarkInstance;

    PotionTileDarkStatusMemento m_pLastMemento;

    public override Pooks.PotionTile.Status Status
    {
        get
        {
            return Pooks.PotionTile.Status.DARK;
        }
    }

    protected override void OnStatusEnable()
    {
        if(m_pDarkInstance != null)
        {
            m_pDarkInstance.gameObject.SetActive(true);
        }
        else
        {
            if(m_pDarkPrefab == null)
            {
                m_pDarkPrefab = Resources.Load(FX_DARK_PATH) as GameObject;
            }
            
            if(m_pDarkPrefab != null)
            {
                m_pDarkInstance = ObjectPool.Spawn(m_pDarkPrefab, transform);
                // Placed in local space at the tile's GetForwardPosition(false) point rather than
                // at the prefab's own position.
                m_pDarkInstance.transform.localPosition = GetPotionTile().GetForwardPosition(false);
            }
        }
    }

    protected override void OnStatusDisable()
    {
        if(m_pDarkInstance != null)
        {
            m_pDarkInstance.gameObject.SetActive(false);
        }
    }

    protected override void OnSaveMemento()
    {
        // The memento is created lazily and then overwritten at each turn end, so GetSavedMemento
        // returns the latest saved state.
        if(m_pLastMemento == null)
        {
            m_pLastMemento = new PotionTileDarkStatusMemento(m_pGameboard);
        }

        m_pLastMemento.Save(this);
    }
    
    public override PotionTileStatusMemento GetSavedMemento()
    {
        if(m_pLastMemento == null)
        {
            if(m_pLastMemento == null)
            {
                m_pLastMemento = new PotionTileDarkStatusMemento(m_pGameboard);
            }

            m_pLastMemento.Save(this);
        }

        return m_pLastMemento;
    }
}
