/*
 * Base game mode holding the mode identifier. Its defaults never report a loss, log an error for
 * unimplemented win and progress checks, allow spawning on combine, and pass board states through
 * unchanged for subclasses to replace.
 */
using System.Collections.Generic;
using LanteNo;
using UnityEngine;

namespace Pooks
{
	public class GameMode
	{
		/// <summary>
		/// The private parameterless constructor makes every subclass pass a GameModeId to the
		/// public one.
		/// </summary>
		private GameMode() {}

		public GameMode(GameModeId eGameModeId)
		{
			Id = eGameModeId;
		}

		public GameModeId Id { get; protected set; }

		public virtual void ResetGameMode()
		{
		}

        public virtual bool PlayerWinTheGame()
        {
            Debug.LogError("playerwinthegame not overrided!!");
            return false;
        }

        public virtual bool PlayerLostTheGame(HashSet<Coordinate> lCombinationsCoordinates, List<PotionValue> combinationsThisTurn, int numberOfMoves, float currentTime, out string sLoseReason)
        {
            sLoseReason = string.Empty;
            return false;
        }

        public virtual void UndoGameMode(HashSet<Coordinate> lCombinationsCoordinates, List<PotionValue> lCombinationsThisTurn, int iNumberOfMoves, float fCurrentTime, int iScore)
        {
        }

        public virtual float GetProgress()
        {
            Debug.LogError("Warning! Get progress method not implemented >> " + Id);
            return 0.0f;
        }

        /// <summary>
        /// A goal of 0 is the default for modes without one.
        /// </summary>
        public virtual int GetGoal()
        {
            return 0;
        }


		public virtual bool HasSpawnOnCombine()
		{
			return true;
		}

		/// <summary>
		/// Subclasses return a different state here to substitute their own for the board's
		/// default.
		/// </summary>
		public virtual LanteNo.State OverridesState(State pState)
		{
			return pState;
		}
	}
}
