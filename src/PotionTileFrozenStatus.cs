/*
 * Frozen status pins its tile with ForcedImmovable and marks it combinable on enable, and shows a
 * frozen effect spawned from the object pool under the tile. Disabling clears the pin and hides
 * the effect. Its memento holds only the base status snapshot, refreshed by OnSaveMemento or
 * filled lazily by GetSavedMemento.
 */
using LanteNo;
using UnityEngine;

/// <summary>
/// Status that makes the tile immovable but still combinable. Unlike the fixed status, it does not
/// pass to merged tiles.
/// </summary>
public class PotionTileFrozenStatus : PotionTileStatus
{
    private const string FX_FROZEN_PATH = "Particles/FX_Frozen";

    /// <summary>
    /// The frozen status keeps no fields of its own, so Save and Restore only pass through to the
    /// base snapshot.
    /// </summary>
    public class PotionTileFrozenStatusMemento : PotionTileStatus.PotionTileStatusMemento, IMemento<PotionTileFrozenStatus>
    {
        public PotionTileFrozenStatusMemento(Pooks.GameBoard pGameboard) : base(pGameboard)
        {
        }

        public PotionTileFrozenStatus Restore(PotionTileFrozenStatus target)
        {
            return (PotionTileFrozenStatus)base.Restore(target);
        }

        public IMemento<PotionTileFrozenStatus> Save(PotionTileFrozenStatus target)
        {
            return (IMemento<PotionTileFrozenStatus>)base.Save(target);
        }
    }

    /// <summary>
    /// The prefab is static, so it is loaded once and shared by every frozen status, while each
    /// status keeps its own spawned instance.
    /// </summary>
    static GameObject m_pFrozenPrefab;
    GameObject m_pFrozenInstance;

    PotionTileFrozenStatusMemento m_pLastMemento;

    public override Pooks.PotionTile.Status Status
    {
        get
        {
            return Pooks.PotionTile.Status.FROZEN;
        }
    }

    /// <summary>
    /// The memento is created on first use and then rewritten on every call.
    /// </summary>
    protected override void OnSaveMemento()
    {
        if(m_pLastMemento == null)
        {
            m_pLastMemento = new PotionTileFrozenStatusMemento(m_pGameboard);
        }

        m_pLastMemento.Save(this);
    }
    
    /// <summary>
    /// Filled only when no memento exists yet; later calls return whatever OnSaveMemento last
    /// wrote.
    /// </summary>
    public override PotionTileStatusMemento GetSavedMemento()
    {
        if(m_pLastMemento == null)
        {
            if(m_pLastMemento == null)
            {
                m_pLastMemento = new PotionTileFrozenStatusMemento(m_pGameboard);
            }

            m_pLastMemento.Save(this);
        }

        return m_pLastMemento;
    }

    /// <summary>
    /// OnStatusDisable resets ForcedImmovable but not IsCombinable, so IsCombinable stays set after the
    /// status goes away.
    /// </summary>
    protected override void OnStatusEnable()
    {
        m_pPotionTile.ForcedImmovable = true;
        m_pPotionTile.IsCombinable = true;

        // An existing effect is reactivated rather than spawned again; if the prefab fails to
        // load, the status still works with no effect shown.
        if(m_pFrozenInstance != null)
        {
            m_pFrozenInstance.SetActive(true);
        }
        else
        {
            if(m_pFrozenPrefab == null)
            {
                m_pFrozenPrefab = Resources.Load(FX_FROZEN_PATH) as GameObject;
            }

            if(m_pFrozenPrefab != null)
            {
                m_pFrozenInstance = ObjectPool.Spawn(m_pFrozenPrefab, transform);
            }
        }
    }

    protected override void OnStatusDisable()
    {
        m_pPotionTile.ForcedImmovable = false;

        if(m_pFrozenInstance != null)
        {
            m_pFrozenInstance.SetActive(false);
        }
    }
}
