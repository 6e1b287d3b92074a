/*
 * Potion tile that starts blocked and becomes combinable after a set number of turns in which it
 * moved, showing the remaining count on a text label and encoding it in its descriptor.
 */
namespace Pooks
{
    using UnityEngine;

    public class ProtectedPotionTile : PotionTile
    {
        [SerializeField]
        int turnsToUnblock = 5;
        [SerializeField]
        TextMesh turnsToUnblockLabel;

        bool unblocked;
        
        public override void Start()
        {
            base.Start();

            unblocked = false;

            turnsToUnblockLabel.text = turnsToUnblock.ToString();
        }

        public override void OnTurnEnded(bool bUndoTurn)
        {
            // Turns in which the tile did not move, or any turn once it is unblocked, are ignored
            // entirely, including the base turn-end handling. Example: starting at 5, the fifth
            // qualifying turn drops the count to 0, unblocks the tile and hides the label.
            if(this.turnsToUnblock > 0 && !this.unblocked && this.movedLastTurn)
            {
                base.OnTurnEnded(bUndoTurn);

                this.turnsToUnblock--;

                if (this.turnsToUnblock <= 0)
                {
                    this.turnsToUnblock = 0;
                    this.unblocked = true;

                    this.turnsToUnblockLabel.gameObject.SetActive(false);
                }

                this.turnsToUnblockLabel.text = turnsToUnblock.ToString();
            }
        }

        public override bool IsCombinable
        {
            get
            {
                return this.unblocked;
            }
            // Setting this changes the unblocked flag directly, bypassing the countdown.
            set
            {
                this.unblocked = value;
            }
        }

        public int TurnsToUnblock
        {
            get
            {
                return turnsToUnblock;
            }

            set
            {
                turnsToUnblock = value;
            }
        }

        public override string GetTileDescriptor()
        {
            return base.GetTileDescriptor() + Pooks.GameBoard.PROTECTED_TILE_CODE + this.turnsToUnblock + Pooks.GameBoard.TURNS_PARAM_CODE;
        }
    }
}
