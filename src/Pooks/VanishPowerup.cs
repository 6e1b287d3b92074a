/*
 * Powerup that removes one obstacle tile picked by the player. Activation subscribes to
 * PotionClicked, shows the FX, then polls every frame until the click handler has stored an
 * obstacle or the powerup is cancelled, in which case one charge is refunded. Once an obstacle is
 * chosen, its board slot is cleared and the tile shrinks to nothing before it is despawned.
 * Availability and CanUse both require at least one immovable tile on the board.
 */
using System.Collections;
using UnityEngine;

using Solmevio.Trigger;

namespace Pooks
{
    public class VanishPowerup : Powerup
    {
        [SerializeField] private EaseType m_eDestroyAnimEaseType;
        [SerializeField] private GameObject m_pFX;

        /// <summary>
        /// Set by OnPotionClicked; the activation loop ends once it is non-null. Cleared on enable,
        /// on cancel and after despawn.
        /// </summary>
        private PotionTile m_pObstacle;

        public override void OnEnable()
        {
            base.OnEnable();
            m_pObstacle = null;
        }

        public override bool IsAvailable(GameModeId eGameModeId)
        {
            return base.IsAvailable(eGameModeId)
                   && HasObstacles();
        }

        protected override IEnumerator OnPowerupActivation()
        {
            PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.PotionClicked, OnPotionClicked, 0);

            if (SpriteRenderer.enabled)
                m_pFX.gameObject.SetActive(true);

            while (m_pObstacle == null)
            {
                // CancelPowerup has already hidden the FX and removed the click handler, so only
                // the refund is left to do here.
                if (Canceled)
                {
                    ++Quantity.Value;
                    yield break;
                }

                yield return null;
            }

            m_pFX.gameObject.SetActive(false);
            PooksRenrenorTriggerManager.RemoveEvent(PooksGameEvents.PotionClicked, OnPotionClicked);

            Coordinate coord = m_pObstacle.Coordinates;

            // The logical slot is emptied before the shrink animation, so board logic sees the
            // cell as free while the tile is still visible.
            GameBoard.Instance.SetTilePosition(coord.Line, coord.Column, null);

            SoundManager.PlaySpecialMove();
            yield return StartCoroutine(Auto.ScaleTo(m_pObstacle.transform, Vector3.zero, 0.5f, m_eDestroyAnimEaseType));

            GameBoard.Instance.Despawn(m_pObstacle, false);
            m_pObstacle = null;
        }

        private void OnPotionClicked(RenrenorTriggerEvent renrenorTriggerEvent)
        {
            // Events without a PotionTile first parameter and clicks on non-obstacle tiles are
            // ignored, so the activation loop keeps waiting.
            if (!renrenorTriggerEvent.HasParam<PotionTile>(0))
                return;

            PotionTile PotionTile = renrenorTriggerEvent.GetParam<PotionTile>(0);

            PotionTile.Status eStatus = PotionTile.GetPotionTileStatus();
            if (eStatus == PotionTile.Status.OBSTACLE)
                m_pObstacle = PotionTile;
        }


        public override void CancelPowerup()
        {
            // The guard makes repeated cancels no-ops and keeps the handler from being removed
            // twice.
            if (!Canceled)
            {
                m_pFX.gameObject.SetActive(false);
                PooksRenrenorTriggerManager.RemoveEvent(PooksGameEvents.PotionClicked, OnPotionClicked);
                m_pObstacle = null;
                Canceled = true;
            }
        }

        public override bool CanUse()
        {
            return HasObstacles();
        }

        /// <summary>
        /// Scans the board row by row and returns on the first occupied, immovable tile; an empty
        /// board yields false.
        /// </summary>
        private bool HasObstacles()
        {
            for (int i = 0; i < GameBoard.Instance.NumLines; ++i)
            {
                for (int j = 0; j < GameBoard.Instance.NumColumns; ++j)
                {
                    PotionTile PotionTile = GameBoard.Instance.LogicalTilesPosition[i, j];
                    if (PotionTile != null && !PotionTile.IsMovable())
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A second chance, like the highscore rush below, is granted only for the
        /// "LOSE_BY_NO_MORE_ROOM" loss reason.
        /// </summary>
        public override bool GrantsAnotherChance(string loseReason, GameModeId eGameModeId)
        {
            return (loseReason == "LOSE_BY_NO_MORE_ROOM");
        }

        public override bool GrantsHighscoreRush(string loseReason, GameModeId eGameModeId)
        {
            return (loseReason == "LOSE_BY_NO_MORE_ROOM");
        }
    }
}
