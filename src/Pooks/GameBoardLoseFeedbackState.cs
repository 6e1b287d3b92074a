/*
 * Plays the chapter-failed sound on entry. It then counts frame time up to 0.45 seconds and sends
 * GAME_BOARD_END_FEEDBACK_ENDED to the board's own ID. This state's OnMessage answers that message
 * by moving to the another-chance state. The timer is reset in Enter, so each entry waits the full
 * delay.
 */
using LanteNo;

using UnityEngine;

namespace Pooks
{
    public class GameBoardLoseFeedbackState : State
    {
        private GameBoard gameBoard;

        private float currentTime = 0;
        private float targetTime = 0.45f;

        public GameBoardLoseFeedbackState()
        {
        }

        public override void Enter(BaseGameEntity entity)
        {
            gameBoard = (GameBoard)entity;
            SoundManager.PlayChapterFailed();
            currentTime = 0;
        }

        public override void Execute(BaseGameEntity entity)
        {
            // Once the timer reaches the target it stops growing, so the message goes out on
            // exactly one frame. At 0.016 s per frame, 28 frames give 0.448, and the 29th gives
            // 0.464, which triggers the send.
            if (currentTime < targetTime)
            {
                currentTime += Time.deltaTime;
                if (currentTime >= targetTime)
                {
                    
                    MessageDispatcher.Instance().DispatchMessage(0, -1, gameBoard.ID, MessageType.GAME_BOARD_END_FEEDBACK_ENDED, null);
                }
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
                case MessageType.GAME_BOARD_END_FEEDBACK_ENDED:
                    {
                        gameBoard.ChangeState(new GameBoardAnotherChanceState());
                        return true;
                    }
            }
            // Any other message is left unhandled.
            return false;
        }
    }
}
