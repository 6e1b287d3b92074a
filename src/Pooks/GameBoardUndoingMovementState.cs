/*
 * The last step of the undo sequence. It undoes the movement on entry, and on every frame after
 * the board reports the movement undo as finished, it calls ExecuteUndo. It then waits for
 * UNDO_SPAWN, which starts another round at the spawn step, or for GAME_BOARD_WAITING_INPUT_STATE,
 * which resets the tiles and returns to waiting for input.
 */
using LanteNo;

using UnityEngine;

namespace Pooks
{
    public class GameBoardUndoingMovementState : State
    {
        GameBoard gameBoard;

        public GameBoardUndoingMovementState()
        {
        }

        public override void Enter(BaseGameEntity entity)
        {
            this.gameBoard = (GameBoard)entity;
            this.gameBoard.UndoMovement();
        }

        public override void Execute(BaseGameEntity entity)
        {
            // Unlike the spawn and combination steps, there is no minimum wait here. ExecuteUndo
            // runs on each frame where the check passes until the state changes.
            if(gameBoard.UndoingMovementEnded())
            {
                gameBoard.ExecuteUndo();
            }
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
                case MessageType.UNDO_SPAWN:
                    {
                        gameBoard.ChangeState(new GameBoardUndoingSpawnState());
                        return true;
                    }
                case MessageType.GAME_BOARD_WAITING_INPUT_STATE:
                    {
                        // The tiles are reset before the input state is entered.
                        gameBoard.ResetTilesAfterUndo();
                        gameBoard.ChangeState(new GameBoardWaitingInputState());
                        return true;
                    }
            }
            // Every message is reported as handled, including ones this state ignores.
            return true;
        }
    }
}
