/*
 * A board state with no behaviour: enter, update and exit are empty, and it handles no messages.
 * The board leaves it only when some outside code changes its state.
 */
using LanteNo;

namespace Pooks
{
    public class GameBoardValidatingMoveState : State
    {
        public GameBoardValidatingMoveState()
        {
        }

        public override void Enter(BaseGameEntity entity)
        {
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
