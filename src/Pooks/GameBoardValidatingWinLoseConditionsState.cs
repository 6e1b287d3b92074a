/*
 * On entry, starts the board's win and lose check and tells it whether a powerup was just used. It
 * then advances the board time every frame until the board reports one of four outcomes. Spawning
 * a tile, waiting for input, a win and a loss each lead to their own state.
 */
using LanteNo;

using UnityEngine;

namespace Pooks
{
    public class GameBoardValidatingWinLoseConditionsState : State
    {
        private GameBoard gameBoard;
        /// <summary>
        /// Stays false unless the bool constructor is used. The another-chance state passes true
        /// after the offered powerup is used.
        /// </summary>
        private bool m_bPowerupUsed;

        public GameBoardValidatingWinLoseConditionsState(bool bPowerupUsed)
        {
            m_bPowerupUsed = bPowerupUsed;
        }

        /// <summary>
        /// This constructor leaves m_bPowerupUsed at false.
        /// </summary>
        public GameBoardValidatingWinLoseConditionsState()
        {
        }

        public override void Enter(BaseGameEntity entity)
        {
            gameBoard = (GameBoard)entity;
            gameBoard.StartWinLoseConditionValidation(m_bPowerupUsed);
        }

        public override void Execute(BaseGameEntity entity)
        {
            gameBoard.UpdateTime();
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
                case MessageType.GAME_BOARD_SPAWNING_TILES:
                    {
                        // Unlike the other transitions in this state, this one passes true as a
                        // second argument to ChangeState.
                        gameBoard.ChangeState(new GameBoardSpawningTileState(), true);
                        return true;
                    }
                case MessageType.GAME_BOARD_WAITING_INPUT_STATE:
                    {
                        gameBoard.ChangeState(new GameBoardWaitingInputState());
                        return true;
                    }
                case MessageType.WIN_CONDITIONS_MET:
                    {
                        gameBoard.ChangeState(new GameBoardWinState());
                        return true;
                    }
                case MessageType.LOSE_CONDITIONS_MET:
                    {
                        gameBoard.ChangeState(new GameBoardLoseState());
                        return true;
                    }
            }
            // Any other message is left unhandled.
            return false;
        }
    }
}
