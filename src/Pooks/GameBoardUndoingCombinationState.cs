/*
 * The second step of the undo sequence. It undoes combinations on entry. Each frame, once at least
 * 0.1 s has passed and the board reports the combination undo as finished, it sends UNDO_MOVEMENT
 * to the board's own ID. OnMessage answers that message by moving to the movement-undo step.
 */
using LanteNo;

using UnityEngine;

namespace Pooks
{
    public class GameBoardUndoingCombinationState : State
    {
        private GameBoard gameBoard;
        float currentStateTime;
        /// <summary>
        /// The minimum wait in seconds before the end check runs.
        /// </summary>
        float timeToInitStateChangeValidation = 0.1f;

        public GameBoardUndoingCombinationState()
        {
        }

        public override void Enter(BaseGameEntity entity)
        {
            this.gameBoard = (GameBoard)entity;
            this.gameBoard.UndoCombinations();
            this.currentStateTime = 0;
        }

        public override void Execute(BaseGameEntity entity)
        {
            // The check runs before the timer is increased, so the first frame always sees 0 and
            // never sends the message.
            if(currentStateTime >= timeToInitStateChangeValidation && gameBoard.UndoingCombinationEnded())
            {
                MessageDispatcher.Instance().DispatchMessage(0, -1, gameBoard.ID, MessageType.UNDO_MOVEMENT, null);
            }
            currentStateTime += Time.deltaTime;
        }

        public override void ExecuteInFixedUpdate(BaseGameEntity entity)
        {
        }

        public override void Exit(BaseGameEntity entity)
        {
        }

        public override bool OnMessage(BaseGameEntity entity, Telegram message)
        {
            MessageType msg = message.Message;
            switch (msg)
            {
                case MessageType.UNDO_MOVEMENT:
                    {
                        gameBoard.ChangeState(new GameBoardUndoingMovementState());
                        return true;
                    }
            }
            // Every message is reported as handled, including ones this state ignores.
            return true;
        }
    }
}
