/*
 * Asks the board to spawn one tile on entry and advances the board time every frame. When either
 * TILE_SPAWNED or TILE_DESTROYED arrives, it moves to the waiting-input state.
 */
using LanteNo;

using UnityEngine;

namespace Pooks
{
    public class GameBoardSpawningTileState : State
    {
        protected GameBoard gameBoard;

        public GameBoardSpawningTileState()
        {
        }

        public override void Enter(BaseGameEntity entity)
        {
            this.gameBoard = (GameBoard)entity;
            gameBoard.SpawnTile(1);
        }

        public override void Execute(BaseGameEntity entity)
        {
            this.gameBoard.UpdateTime();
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
                // Both messages lead to the same next state, so the spawn step ends the same way
                // whichever one arrives.
                case MessageType.TILE_SPAWNED:
                case MessageType.TILE_DESTROYED:
                    this.gameBoard.ChangeState(new GameBoardWaitingInputState());
                    return true;
            }
            // Any other message is left unhandled.
            return false;
        }
    }
}
