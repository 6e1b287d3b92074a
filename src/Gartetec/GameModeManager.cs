/*
 * Keeps one game mode, a main lose condition and a list of extra conditions in a single shared
 * instance, created lazily, and passes game events on to them. Init must run before the other
 * calls, because only Init sets the mode, the condition and the list. An undo goes to each part
 * that is set. A loss check asks the mode first, then the main condition, then each extra
 * condition in list order, and stops at the first one that reports a loss.
 */
namespace Gartetec
{
    using System.Collections.Generic;
    using Pooks;

    public class GameModeManager
    {
        private GameMode gameMode;

        private Condition condition;

        private List<Condition> m_lAdditionalConditions;

        /// <summary>
        /// Created on the first read of Instance and reused after that.
        /// </summary>
        private static GameModeManager instance = null;

        private GameModeManager()
        {

        }

        public static GameModeManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameModeManager();                    
                }

                return instance;
            }
        }

        public void Init(GameMode gameMode, Condition condition)
        {
            this.gameMode = gameMode;
            this.condition = condition;
            m_lAdditionalConditions = new List<Condition>();
        }

        /// <summary>
        /// The caller's list is stored by reference, so later changes made through either side are
        /// shared. A null list makes UndoGameMode and PlayerLostTheGame throw.
        /// </summary>
        public void Init(GameMode gameMode, Condition condition, List<Condition> lAdditionalConditions)
        {
            this.gameMode = gameMode;
            this.condition = condition;
            m_lAdditionalConditions = lAdditionalConditions;
        }

        public bool PlayerWinTheGame()
        {
            return gameMode.PlayerWinTheGame();
        }

        public void UndoGameMode(HashSet<Coordinate> lTurnCoordinates, List<PotionValue> lTurnCombinations, int currentMoves, float currentTime, int iScore)
        {
            // A null mode or condition is skipped here, though the loss check does not skip them.
            if (gameMode != null)
                gameMode.UndoGameMode(lTurnCoordinates, lTurnCombinations, currentMoves, currentTime, iScore);

            if (condition != null)
                condition.UndoGameMode(lTurnCoordinates, lTurnCombinations, currentMoves, currentTime, iScore);

            for (int i = 0; i < m_lAdditionalConditions.Count; i++)
            {
                m_lAdditionalConditions[i].UndoGameMode(lTurnCoordinates, lTurnCombinations, currentMoves, currentTime, iScore);
            }
        }

        /// <summary>
        /// sLoseReason holds whatever the last check run wrote, even when the result is false.
        /// </summary>
        public bool PlayerLostTheGame(HashSet<Coordinate> combinationsCoordinates, List<PotionValue> combinationsThisTurn, int numberOfMoves, float currentTime, out string sLoseReason)
        {
            if (gameMode.PlayerLostTheGame(combinationsCoordinates, combinationsThisTurn, numberOfMoves, currentTime, out sLoseReason))
            {
                return true;
            }

            // The condition checks get no combinations list, unlike the mode.
            if (condition.PlayerLostTheGame(combinationsCoordinates, numberOfMoves, currentTime, out sLoseReason))
            {
                return true;
            }

            for (int i = 0; i < m_lAdditionalConditions.Count; i++)
            {
                if (m_lAdditionalConditions[i].PlayerLostTheGame(combinationsCoordinates, numberOfMoves, currentTime, out sLoseReason))
                {
                    return true;
                }
            }

            return false;
        }

        public GameMode CurrentGameMode
        {
            get { return this.gameMode; }
        }

        public Condition CurrentCondition
        {
            get { return this.condition; }
        }

        public ConditionId CurrentLoseConditionId
        {
            // Throws if no main condition has been set.
            get { return this.condition.Id; }
        }

        public void AddAdditionalCondition(Condition pCondition)
        {
            foreach (var oCondition in m_lAdditionalConditions)
            {
                // Only ids already in the extra list are checked, so a condition with the main
                // condition's id can still be added. A second object with a listed id is ignored.
                if (oCondition.Id == pCondition.Id) return;
            }

            m_lAdditionalConditions.Add(pCondition);
        }


    }
}
