/*
 * Base component for potion tile statuses. Initialize links the status to the PotionTile on the
 * same object and to the board, subscribes OnSaveMemento to the board's turn-end event, then calls
 * OnStatusEnable; disabling the component reverses this and destroys it. Subclasses supply memento
 * types that extend the base Save and Restore.
 */
using UnityEngine;
using LanteNo;

public abstract class PotionTileStatus : MonoBehaviour
{
    public abstract class PotionTileStatusMemento : IMemento<PotionTileStatus>
    {
        protected bool m_bInitialized;
        protected Pooks.GameBoard m_pGameboard;

        /// <summary>
        /// Kept private so every memento is built with a board to re-initialize statuses on
        /// restore.
        /// </summary>
        private PotionTileStatusMemento()
        {
        }

        public PotionTileStatusMemento(Pooks.GameBoard pGameboard)
        {
            m_pGameboard = pGameboard;
        }

        public Pooks.PotionTile.Status Status
        {
            get;
            protected set;
        }

        public PotionTileStatus Restore(PotionTileStatus target)
        {
            // Only a status that was initialized at save time is re-initialized; Initialize itself
            // does nothing if the target already is.
            if(m_bInitialized)
            {
                target.Initialize(m_pGameboard);
            }
            return (PotionTileStatus)target;
        }

        public IMemento<PotionTileStatus> Save(PotionTileStatus target)
        {
            m_bInitialized = target.m_bInitialized;
            Status = target.Status;
            return (IMemento<PotionTileStatus>)this;
        }
    }

    protected Pooks.PotionTile m_pPotionTile;
    protected Pooks.GameBoard m_pGameboard;

    protected bool m_bInitialized;

    public abstract Pooks.PotionTile.Status Status
    {
        get;
    }

    public void Initialize(Pooks.GameBoard pGameBoard)
    {
        // Runs once until OnDisable clears the flag; if the tile component or the board is
        // missing, nothing is subscribed and a later call can retry.
        if(!m_bInitialized)
        {
            if(m_pPotionTile == null)
            {
                m_pPotionTile = GetComponent<Pooks.PotionTile>();
            }

            if(m_pPotionTile != null && pGameBoard != null)
            {
                m_pGameboard = pGameBoard;
                m_pGameboard.OnTurnEnded += OnSaveMemento;
                OnStatusEnable();

                m_bInitialized = true;
            }
        }
    }

    /// <summary>
    /// Order matters: subclasses tear down while m_pPotionTile is still set, and Dispose destroys
    /// the component, so a disabled status is removed rather than paused.
    /// </summary>
    protected void OnDisable()
    {
        OnStatusDisable();

        if(m_pGameboard != null)
        {
            m_pGameboard.OnTurnEnded -= OnSaveMemento;
        }

        m_pPotionTile = null;
        m_bInitialized = false;
        Dispose();
    }

    protected virtual void Dispose()
    {
        Destroy(this);
    }

    protected abstract void OnSaveMemento();

    protected virtual void OnStatusEnable()
    {
        
    }

    protected virtual void OnStatusDisable()
    {

    }

    public virtual string GetStatusDescriptor(string sDescriptor)
    {
        return sDescriptor;
    }

    public Pooks.PotionTile GetPotionTile()
    {
        return m_pPotionTile;
    }

    public abstract PotionTileStatusMemento GetSavedMemento();
}
