/*
 * Moves the tiles on the logical board on entry and tells the board whether they will combine
 * afterwards. It then advances the board time every frame until a message selects the next state:
 * GAME_BOARD_COMBINE goes to combining, and GAME_BOARD_WAITING_TILES_ACTIONS goes to waiting for
 * tile actions.
 */
using LanteNo;

namespace Pooks
{
    public class GameBoardMovingTilesState : State
    {
        private GameBoard m_pGameBoard;
        private bool m_bWillCombineTiles;

        /// <summary>
        /// Defaults to true, so new GameBoardMovingTilesState() behaves the same as passing true.
        /// </summary>
        public GameBoardMovingTilesState(bool bWillCombineTiles = true) : base()
        {
            m_bWillCombineTiles = bWillCombineTiles;
        }

        public override void Enter(BaseGameEntity entity)
        {
            m_pGameBoard = (GameBoard)entity;
            m_pGameBoard.MoveTilesOnLogicalBoard(m_bWillCombineTiles);
        }

        public override void Execute(BaseGameEntity entity)
        {
            // Time advances in Execute, once per frame, whereas the combining state advances it in
            // the fixed update.
            m_pGameBoard.UpdateTime();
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
                case MessageType.GAME_BOARD_COMBINE:
                    m_pGameBoard.ChangeState(new GameBoardCombiningTilesState());
                    return true;

                case MessageType.GAME_BOARD_WAITING_TILES_ACTIONS:
                    m_pGameBoard.ChangeState(new GameBoardWaitingTilesActionsState());
                    return true;

                default:
                    // Any other message is left unhandled.
                    return false;
            }
        }
    }
}
