/*
 * Merges tiles on the logical board as soon as the state is entered. It then advances the board
 * time on each fixed update until a message selects the next state: GAME_BOARD_MOVE goes back to
 * moving tiles, and GAME_BOARD_WAITING_TILES_ACTIONS goes to waiting for tile actions.
 */
using LanteNo;

namespace Pooks
{
    public class GameBoardCombiningTilesState : State
    {
        private GameBoard gameBoard;

        public GameBoardCombiningTilesState()
        {
        }

        public override void Enter(BaseGameEntity entity)
        {
            this.gameBoard = (GameBoard)entity;
            this.gameBoard.CombineTilesOnLogicalBoard();
        }

        public override void Execute(BaseGameEntity entity)
        {
        }

        public override void ExecuteInFixedUpdate(BaseGameEntity entity)
        {
            // Time advances in the fixed-update step here, whereas the moving and spawning states
            // advance it in Execute.
            this.gameBoard.UpdateTime();
        }

        public override void Exit(BaseGameEntity entity)
        {
        }

        public override bool OnMessage(BaseGameEntity entity, Telegram message)
        {
            MessageType msg = message.Message;
            switch (msg)
            {
                case MessageType.GAME_BOARD_MOVE:
                    // Passing true makes the next move step combine tiles again.
                    this.gameBoard.ChangeState(new GameBoardMovingTilesState(true));
                    return true;

                case MessageType.GAME_BOARD_WAITING_TILES_ACTIONS:
                    this.gameBoard.ChangeState(new GameBoardWaitingTilesActionsState());
                    return true;

                default:
                    // Any other message is left unhandled.
                    return false;
            }
        }
    }
}
