/*
 * On entry, reports the loss to the board using GameConstants.LOSE_RESULT. It does no per-frame
 * work and handles no messages, so anything that happens next has to come from the board itself.
 */
using LanteNo;

namespace Pooks
{
    public class GameBoardLoseState : State
    {
        private GameBoard gameBoard;

        public GameBoardLoseState()
        {
        }

        public override void Enter(BaseGameEntity entity)
        {
            this.gameBoard = (GameBoard)entity;
            this.gameBoard.LostTheGame(GameConstants.LOSE_RESULT);
        }

        public override void Execute(BaseGameEntity entity)
        {
        }

        public override void ExecuteInFixedUpdate(BaseGameEntity entity)
        {
        }

        public override void Exit(BaseGameEntity entity)
        {
        }

        public override bool OnMessage(BaseGameEntity entity, Telegram message)
        {
            // Every message is reported as not handled.
            return false;
        }
    }
}
