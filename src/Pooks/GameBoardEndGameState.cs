/*
 * The final board state. On entry it starts the board's end animation. After that it does no
 * per-frame work and ignores every message.
 */
using LanteNo;

namespace Pooks
{
    public class GameBoardEndGameState : State
    {
        private GameBoard gameBoard;

        public GameBoardEndGameState()
        {
        }

        public override void Enter(BaseGameEntity entity)
        {
            this.gameBoard = (GameBoard)entity;
            this.gameBoard.AnimateEnd();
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
