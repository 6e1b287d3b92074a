/*
 * Runs when a game is lost and decides whether the player is offered one more chance. If the board
 * still holds its second chance and the game is not already won, it asks PowerupsManager for a
 * powerup that fits the lose reason and opens the acquire screen for it. It then waits for either
 * the powerup-used event or the refused event. In every other case it goes straight to the
 * end-game state. Event handlers added in Enter are removed in Exit. While waiting, an UNDO_SPAWN
 * message starts the undo sequence.
 */
using LanteNo;
using Solmevio.Trigger;
namespace Pooks
{
    public class GameBoardAnotherChanceState : State
    {
        private GameBoard gameBoard;
        private AcquirePowerups acquirePowerups;
        /// <summary>
        /// Stays null in a fresh instance unless GetAnotherChance sets it, so a won game or a
        /// missing offer falls through to the end-game state.
        /// </summary>
        private Powerup expectedPowerup;

        public GameBoardAnotherChanceState()
        {
            
        }

        public override void Enter(BaseGameEntity entity)
        {
            this.gameBoard = entity as GameBoard;
            if (gameBoard.HasSecondChance)
            {
                // The flag is cleared before anything else, so the chance is used up even when no
                // powerup is offered or the screen fails to open.
                gameBoard.HasSecondChance = false;
                if (!gameBoard.GameIsAlreadyWon)
                {
                    expectedPowerup = PowerupsManager.Instance.GetAnotherChance(gameBoard.LoseReason);
                }
                if (expectedPowerup != null)
                {
                    if (expectedPowerup.Type == PowerupType.UNDO)
                    {
                        gameBoard.UpdateTilesHistory();
                    }
                    UnityEngine.Debug.Log("ANOTHER CHANCE: " + expectedPowerup.Type);
                    acquirePowerups = PowerupsManager.Instance.OpenAcquirePowerupGameOver(expectedPowerup, gameBoard.LoseReason);
                    // The offer counts only if the screen exists and is active and enabled;
                    // otherwise control drops out of both ifs to the end-game change below.
                    if (acquirePowerups != null && acquirePowerups.isActiveAndEnabled)
                    {
                        Screens.Instance.EnableInput(true, "GameLost");
                        acquirePowerups.gameObject.SetActive(true);
                        PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.EndActivatePowerup, OnPowerupUse);
                        PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.AcquisitionPowerupRefused, OnPowerupRefuse);
                        // Returning keeps this state in place, waiting on the two events
                        // registered just above.
                        return;
                    }
                }
            }
            gameBoard.ChangeState(new GameBoardEndGameState());
        }
        void OnPowerupUse(RenrenorTriggerEvent obj)
        {
            // Only a use event carrying the same powerup that was offered advances the game; any
            // other powerup-use event is ignored. Passing true tells the validation state that a
            // powerup was used.
            if (obj.HasParam<Powerup>() && expectedPowerup == obj.GetParam<Powerup>())
            {
                gameBoard.ChangeState(new GameBoardValidatingWinLoseConditionsState(true));
            }
        }

        void OnPowerupRefuse(RenrenorTriggerEvent obj)
        {
                gameBoard.ChangeState(new GameBoardEndGameState());
        }

        public override void Execute(BaseGameEntity entity)
        {
        }

        public override void ExecuteInFixedUpdate(BaseGameEntity entity)
        {
        }

        public override void Exit(BaseGameEntity entity)
        {
            // Both handlers are removed on exit, so later events can no longer change the board's
            // state from this object.
            PooksRenrenorTriggerManager.RemoveEvent(PooksGameEvents.EndActivatePowerup,OnPowerupUse);
            PooksRenrenorTriggerManager.RemoveEvent(PooksGameEvents.AcquisitionPowerupRefused, OnPowerupRefuse);
        }

        public override bool OnMessage(BaseGameEntity entity, Telegram message)
        {
            MessageType msg = message.Message;
            switch (msg)
            {
                case MessageType.UNDO_SPAWN:
                    // The focus overlay is hidden before the undo-spawn state takes over.
                    gameBoard.HideFocusPotionOverlay();
                    gameBoard.ChangeState(new GameBoardUndoingSpawnState());
                    return true;
            }
            // Every other message is reported as not handled.
            return false;
        }
    }
}
