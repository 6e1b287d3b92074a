/*
 * Keeps per-turn snapshots that undo reads back newest first. Each turn stores a copy of the tile
 * histories together with score, time, board index and win flag. Separate dictionaries hold the
 * progress of each game mode, and each of those advances on its own calls. Every dictionary is
 * keyed 0, 1, 2 and so on by its own count at insert time, and entries are removed only from the
 * top, so each dictionary behaves as a stack. Incoming collections are copied into new containers,
 * so later changes to the caller's collection do not alter a stored snapshot.
 */
using System.Collections.Generic;

namespace Pooks
{
    public class GameBoardHistory
    {
        //The ID of the dictionary is the turn
        private Dictionary<int, List<PotionTileHistory>> tilesHistory;
        /// <summary>
        /// The game-mode progress dictionaries are filled by their own Update methods and popped by
        /// their own Pop methods. Their counts can therefore differ from the tile history count and
        /// from each other.
        /// </summary>
        private Dictionary<int, List<PotionValue>> combinationsModeProgressHistory;
        private Dictionary<int, int> scoreModeProgressHistory;
        private Dictionary<int, List<List<PotionValue>>> deliverPotionModeProgressHistory;
        private Dictionary<int, HashSet<Coordinate>> paintBoardModeProgressHistory;
        private Dictionary<int, List<PotionValue>> potionOnBoardGameModeValuesProgressHistory;
        private Dictionary<int, List<PotionTile>> potionOnBoardGameModeTilesProgressHistory;

        private int currentTurn;

        /// <summary>
        /// These four lists grow together in UpdateGameBoardHistory, one entry per turn, but each
        /// is popped by a separate method.
        /// </summary>
        private List<float> time;
        private List<int> score;
        private List<int> m_lCurrentBoardIndexes;
        private List<bool> wasTheGameWon;

        public int CurrentTurn
        {
            // The turn count comes from the number of stored tile snapshots, not from the
            // currentTurn field. For example, three updates followed by one pop give 2.
            get { return tilesHistory.Count; }
        }


        public GameBoardHistory()
        {
            tilesHistory = new Dictionary<int, List<PotionTileHistory>>();
            combinationsModeProgressHistory = new Dictionary<int, List<PotionValue>>();
            scoreModeProgressHistory = new Dictionary<int, int>();
            deliverPotionModeProgressHistory = new Dictionary<int, List<List<PotionValue>>>();
            paintBoardModeProgressHistory = new Dictionary<int, HashSet<Coordinate>>();
            potionOnBoardGameModeValuesProgressHistory = new Dictionary<int, List<PotionValue>>();
            potionOnBoardGameModeTilesProgressHistory = new Dictionary<int, List<PotionTile>>();
            time = new List<float>();
            score = new List<int>();
            m_lCurrentBoardIndexes = new List<int>();
            wasTheGameWon = new List<bool>();
            currentTurn = 0;
        }

        /// <summary>
        /// Counts entries from the newest back whose time is strictly greater than the given time,
        /// and stops at the first entry that is not. For times [1, 3, 5, 7] and time 4, the entries
        /// 7 and 5 count and 3 stops the loop, so the result is 2. The count is only meaningful
        /// when stored times never decrease.
        /// </summary>
        public int NumberOfActionsDoneOnTime(float time)
        {
            int iTimesUndoed = 0;
            for(int i = this.time.Count - 1; i >= 0; i--)
            {
                if (this.time[i] > time)
                {
                    iTimesUndoed++;
                }
                else
                {
                    break;
                }
            }
            return iTimesUndoed;
        }

        /// <summary>
        /// Appends one entry to the tile history and to each of the four parallel lists. Calling it
        /// once per turn keeps all five aligned by index.
        /// </summary>
        public void UpdateGameBoardHistory(List<PotionTileHistory> tilesHistories, int iScore, float time, int iCurrentBoardIndex, bool wasTheGameWon)
        {
            AddTilesHistory(tilesHistories);
            this.score.Add(iScore);
            this.time.Add(time);
            this.m_lCurrentBoardIndexes.Add(iCurrentBoardIndex);
            this.wasTheGameWon.Add(wasTheGameWon);
        }

        public void UpdateCombinationsGameModeProgress(List<PotionValue> potionValues)
        {
            List<PotionValue> currentValues = new List<PotionValue>(potionValues);
            // The key is the current count, so with keys 0 to 2 already stored the new entry gets
            // key 3. Because entries are removed only from the top, that key is always free.
            combinationsModeProgressHistory.Add(combinationsModeProgressHistory.Keys.Count, currentValues);
        }

        public void UpdateScoreGameModeProgress(int score)
        {
            scoreModeProgressHistory.Add(scoreModeProgressHistory.Keys.Count, score);
        }

        public void UpdateDeliverPotionGameModeProgress(List<List<PotionValue>> values)
        {
            // The list is copied at both levels, so changes to either the outer or the inner lists
            // of the argument leave the snapshot unchanged.
            List<List<PotionValue>> currentValues = new List<List<PotionValue>>();
            foreach (List<PotionValue> value in values)
            {
                currentValues.Add(new List<PotionValue>());
                foreach (var val in value)
                {
                    currentValues[currentValues.Count -1].Add(val);
                }
            }
            deliverPotionModeProgressHistory.Add(deliverPotionModeProgressHistory.Keys.Count, currentValues);
        }

        public void UpdatePaintBoardGameModeProgress(HashSet<Coordinate> coordinates)
        {
            HashSet<Coordinate> currentCoordinates = new HashSet<Coordinate>(coordinates);
            paintBoardModeProgressHistory.Add(paintBoardModeProgressHistory.Keys.Count, currentCoordinates);
        }

        public void UpdatePotionsOnBoardGameModeProgress(List<PotionValue> values, List<PotionTile> tiles)
        {
            List<PotionValue> currentValues = new List<PotionValue>(values);
            List<PotionTile> currentTiles = new List<PotionTile>(tiles);
            // Values and tiles are added together and therefore share keys, but they are popped by
            // two separate methods.
            potionOnBoardGameModeValuesProgressHistory.Add(potionOnBoardGameModeValuesProgressHistory.Keys.Count, currentValues);
            potionOnBoardGameModeTilesProgressHistory.Add(potionOnBoardGameModeTilesProgressHistory.Keys.Count, currentTiles);
        }

        void AddTilesHistory(List<PotionTileHistory> tilesHistories)
        {
            List<PotionTileHistory> currentValues = new List<PotionTileHistory>(tilesHistories);
            tilesHistory.Add(tilesHistory.Keys.Count, currentValues);
        }

        public List<PotionTileHistory> GetLastTurnTilesHistory()
        {
            // Reads the newest snapshot without removing it. On an empty history the key is -1,
            // and the dictionary lookup throws KeyNotFoundException.
            return tilesHistory[tilesHistory.Keys.Count-1];
        }

        public List<PotionTileHistory> PopLastTurnTilesHistory()
        {
            // Returns null when empty, unlike the Get method above.
            if (tilesHistory.Count < 1) return null;
            List<PotionTileHistory> last = tilesHistory[tilesHistory.Count - 1];
            tilesHistory.Remove(tilesHistory.Count - 1);
            return last;
        }

        public int GestLastBoardIndex()
        {
            // Reads the newest index without removing it, and returns -1 when there is none.
            if (m_lCurrentBoardIndexes.Count < 1) return -1;
            return m_lCurrentBoardIndexes[m_lCurrentBoardIndexes.Count - 1];
        }

        /// <summary>
        /// Removes the newest index and returns the one now on top, not the one removed. For [4, 7]
        /// it removes 7 and returns 4. For [4] or an empty list it returns 0.
        /// </summary>
        public int PopLastBoardIndex()
        {
            if (m_lCurrentBoardIndexes.Count > 0)
                m_lCurrentBoardIndexes.RemoveAt(m_lCurrentBoardIndexes.Count - 1);
            else
                return 0;

            if (m_lCurrentBoardIndexes.Count > 0)
                return m_lCurrentBoardIndexes[m_lCurrentBoardIndexes.Count - 1];

            return 0;
        }

        public List<PotionValue> PopLastCombinationsModeProgressHistory()
        {
            if (combinationsModeProgressHistory.Count < 1) return null;
            List<PotionValue> last = combinationsModeProgressHistory[combinationsModeProgressHistory.Keys.Count-1];
            combinationsModeProgressHistory.Remove(combinationsModeProgressHistory.Keys.Count-1);
            return last;

        }
        public int PopLastScoreModeProgressHistory()
        {
            // Unlike PopLastScore, this returns the value that was removed, and 0 when the history
            // is empty.
            if (scoreModeProgressHistory.Keys.Count < 1) return 0;
            int last = scoreModeProgressHistory[scoreModeProgressHistory.Keys.Count - 1];
            scoreModeProgressHistory.Remove(scoreModeProgressHistory.Keys.Count - 1);
            return last;
        }

        public List<List<PotionValue>> PopLastDeliverPotionModeProgressHistory()
        {
            if (deliverPotionModeProgressHistory.Count < 1) return null;
            List<List<PotionValue>> last = deliverPotionModeProgressHistory[deliverPotionModeProgressHistory.Keys.Count - 1];
            deliverPotionModeProgressHistory.Remove(deliverPotionModeProgressHistory.Keys.Count - 1);
            return last;
        }

        public HashSet<Coordinate> PopLastPaintBoardModeProgressHistory()
        {
            // An empty history gives a new empty set rather than null.
            if (paintBoardModeProgressHistory.Count < 1) return new HashSet<Coordinate>();
            HashSet<Coordinate> last = paintBoardModeProgressHistory[paintBoardModeProgressHistory.Keys.Count - 1];
            paintBoardModeProgressHistory.Remove(paintBoardModeProgressHistory.Keys.Count - 1);
            return last;
        }

        public List<PotionValue> PopLastPotionOnBoardGameModeValuesProgressHistory()
        {
            if (potionOnBoardGameModeValuesProgressHistory.Count < 1) return null;
            List<PotionValue> last = potionOnBoardGameModeValuesProgressHistory[potionOnBoardGameModeValuesProgressHistory.Keys.Count - 1];
            potionOnBoardGameModeValuesProgressHistory.Remove(potionOnBoardGameModeValuesProgressHistory.Keys.Count - 1);
            return last;
        }

        public List<PotionTile> PopLastPotionOnBoardGameModeTilesProgressHistory()
        {
            if (potionOnBoardGameModeTilesProgressHistory.Count < 1) return null;
            List<PotionTile> last = potionOnBoardGameModeTilesProgressHistory[potionOnBoardGameModeTilesProgressHistory.Keys.Count - 1];
            potionOnBoardGameModeTilesProgressHistory.Remove(potionOnBoardGameModeTilesProgressHistory.Keys.Count - 1);
            return last;
        }

        /// <summary>
        /// Works like PopLastBoardIndex: it removes the newest score and returns the previous one.
        /// For [10, 25, 40] it removes 40 and returns 25. It returns 0 if the list was empty or
        /// becomes empty.
        /// </summary>
        public int PopLastScore()
        {
            if (score.Count > 0)
                score.RemoveAt(score.Count - 1);
            else
                return 0;

            if (score.Count > 0)
                return score[score.Count - 1];

            return 0;
        }

        public float PopLastTime()
        {
            // Returns the time that was removed, and 0 when the list is empty.
            if (time.Count < 1) return 0;
            float var = time[time.Count - 1];
            time.RemoveAt(time.Count - 1);
            return var;
        }

        public bool PopLastVictoryState()
        {
            // Returns the flag that was removed, and false when the list is empty.
            if (wasTheGameWon.Count < 1) return false;
            bool var = wasTheGameWon[wasTheGameWon.Count - 1];
            wasTheGameWon.RemoveAt(wasTheGameWon.Count - 1);
            return var;
        }
    }
}
