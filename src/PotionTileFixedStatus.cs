/*
 * Fixed status for a potion tile: it pins the tile in place while leaving it combinable, pushes
 * the tile 50 units back along Z, shows a fixed effect and hands the status on to whatever tile a
 * combination produces. Disabling undoes the offset and the immobility and hides the effect. The
 * memento keeps only the base status state.
 */
using LanteNo;
using UnityEngine;

public class PotionTileFixedStatus : PotionTileStatus
{
    private const string FX_FIXED_PATH = "Particles/FX_Fixed";
    
    public class PotionTileFixedStatusMemento : PotionTileStatus.PotionTileStatusMemento, IMemento<PotionTileFixedStatus>
    {
        public PotionTileFixedStatusMemento(Pooks.GameBoard pGameboard) : base(pGameboard)
        {
            
        }

        public PotionTileFixedStatus Restore(PotionTileFixedStatus target)
        {
            return (PotionTileFixedStatus)base.Restore(target);
        }

        public IMemento<PotionTileFixedStatus> Save(PotionTileFixedStatus target)
        {
            return (IMemento<PotionTileFixedStatus>)base.Save(target);
        }
    }

    static GameObject m_pFixedPrefab;
    GameObject m_pFixedInstance;

    PotionTileFixedStatusMemento m_pLastMemento;

    public override Pooks.PotionTile.Status Status
    {
        get
        {
            return Pooks.PotionTile.Status.FIXED;
        }
    }

    protected override void OnStatusEnable()
    {
        SetOffset(true);

        // A fresh memento is made on each enable, so any earlier memento object is no longer
        // updated by this status.
        m_pLastMemento = new PotionTileFixedStatusMemento(m_pGameboard);

        m_pPotionTile.ForcedImmovable = true;
        m_pPotionTile.IsCombinable = true;
        m_pPotionTile.OnTileCombined += OnTileCombined;

        if(m_pFixedInstance != null)
        {
            m_pFixedInstance.gameObject.SetActive(true);
        }
        else
        {
            if(m_pFixedPrefab == null)
            {
                m_pFixedPrefab = Resources.Load(FX_FIXED_PATH) as GameObject;
            }
            
            if(m_pFixedPrefab != null)
            {
                // Uses the prefab's local position and rotation, then copies the prefab's local
                // scale onto the spawned instance.
                m_pFixedInstance = ObjectPool.Spawn(m_pFixedPrefab, transform, m_pFixedPrefab.transform.localPosition, m_pFixedPrefab.transform.rotation);

                if(m_pFixedInstance != null)
                {
                    m_pFixedInstance.transform.localScale = m_pFixedPrefab.transform.localScale;
                }
            }
        }
    }

    protected override void OnStatusDisable()
    {
        SetOffset(false);

        if(m_pFixedInstance != null)
        {
            m_pFixedInstance.gameObject.SetActive(false);
        }
        
        if(m_pPotionTile != null)
        {
            m_pPotionTile.OnTileCombined -= OnTileCombined;
            m_pPotionTile.ForcedImmovable = false;
        }
    }

    /// <summary>
    /// Gives the combined tile its own fixed status, so the combination result stays fixed too;
    /// Initialize has no effect if that status is already initialized.
    /// </summary>
    void OnTileCombined(Pooks.PotionTile pTargetToCombine, Pooks.PotionTile pResult)
    {
        if(pResult != null)
        {
            PotionTileFixedStatus pStatus = pResult.GetOrAddComponent<PotionTileFixedStatus>();
            pStatus.Initialize(m_pGameboard);
        }
    }

    /// <summary>
    /// Runs at each board turn end and overwrites the one memento object.
    /// </summary>
    protected override void OnSaveMemento()
    {
        if(m_pLastMemento == null)
        {
            m_pLastMemento = new PotionTileFixedStatusMemento(m_pGameboard);
        }

        m_pLastMemento.Save(this);
    }

    public override PotionTileStatusMemento GetSavedMemento()
    {
        if(m_pLastMemento == null)
        {
            if(m_pLastMemento == null)
            {
                m_pLastMemento = new PotionTileFixedStatusMemento(m_pGameboard);
            }

            m_pLastMemento.Save(this);
        }

        return m_pLastMemento;
    }

    /// <summary>
    /// Each call moves the tile by 50 units, so calls must come in enable and disable pairs:
    /// enabling at z 0 gives z -50 and disabling returns it to 0, while two enables in a row leave
    /// it at -100.
    /// </summary>
    public void SetOffset(bool bEnable)
    {
        if(bEnable)
        {
            transform.position -= Vector3.forward * 50.0f;
        }
        else
        {
            transform.position += Vector3.forward * 50.0f;
        }
    }
}
