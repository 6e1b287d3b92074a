/*
 * The first step of the undo sequence. On entry it removes the current tiles, respawns the erased
 * ones and undoes the spawn. Once at least 0.1 s has passed and the board reports the spawn undo
 * as finished, it sends UNDO_COMBINATIONS to the board's own ID. OnMessage answers that message by
 * moving to the combination-undo step.
 */
using LanteNo;

using UnityEngine;

namespace Pooks
{
    public class GameBoardUndoingSpawnState : State
    {
        private GameBoard gameBoard;
        float currentStateTime;
        float timeToInitStateChangeValidation = 0.1f;

        public GameBoardUndoingSpawnState()
        {
        }

        public override void Enter(BaseGameEntity entity)
        {
            this.gameBoard = (GameBoard)entity;
            
            // Destroy Old Tiles
            this.gameBoard.DestroyCurrentTiles();
            // Create TileDisplay for the erased tiles
            gameBoard.RespawnTilesForUndoingAction();
            // The spawn undo runs only after the old tiles are removed and the erased tiles are
            // recreated.
            this.gameBoard.UndoSpawn();
            this.currentStateTime = 0;
        }

        public override void Execute(BaseGameEntity entity)
        {
            // The check runs before the timer is increased, so the first frame always sees 0 and
            // the message cannot be sent before 0.1 s of frame time.
            if (currentStateTime >= timeToInitStateChangeValidation && gameBoard.UndoingSpawnEnded())
            {
                MessageDispatcher.Instance().DispatchMessage(0, -1, gameBoard.ID, MessageType.UNDO_COMBINATIONS, null);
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
                case MessageType.UNDO_COMBINATIONS:
                    {
                        gameBoard.ChangeState(new GameBoardUndoingCombinationState());
                        return true;
                    }
            }
            // Every message is reported as handled, including ones this state ignores.
            return true;
        }
    }
}
