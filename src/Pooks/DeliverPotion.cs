/*
 * Game mode won when each target coordinate has at some point held its required potion value; the
 * progress bar counts delivered targets.
 */
using System.Collections.Generic;

namespace Pooks
{
	public class DeliverPotion : GameMode
	{
		private Dictionary<Coordinate, PotionValue> coordinatesAndValues;
		private Dictionary<Coordinate, bool> deliveredPotions;

		public DeliverPotion(Dictionary<Coordinate, PotionValue> coordinatesAndValues)
			: base(GameModeId.DELIVER_POTION)
		{
			this.coordinatesAndValues = coordinatesAndValues;
			// Every target starts undelivered, and the bar's objective is the number of targets.
			deliveredPotions = new Dictionary<Coordinate, bool>();

			foreach (var coordinate in coordinatesAndValues.Keys)
			{
				deliveredPotions.Add(coordinate, false);
			}

			Singleton<ProgressBar>.Instance.ObjectiveGoal = deliveredPotions.Keys.Count;
		}

		public void UpdateGameMode(List<List<PotionValue>> boardPotions)
		{
			int numberOfDeliveredPotions = 0;
			// boardPotions is indexed [line][column]. A delivery is latched: once a target has
			// matched, it stays counted even if the potion later leaves. So with 3 targets, 2 of
			// which ever matched, the bar shows 2.
			foreach (var coordinate in coordinatesAndValues.Keys)
			{
				if (boardPotions[coordinate.Line][coordinate.Column] == coordinatesAndValues[coordinate] && !deliveredPotions[coordinate])
				{
					deliveredPotions[coordinate] = true;
				}
				numberOfDeliveredPotions += (deliveredPotions[coordinate] ? 1 : 0);
			}
			Singleton<ProgressBar>.Instance.UpdateActualProgress(numberOfDeliveredPotions);
		}

		public override bool PlayerWinTheGame()
		{
			// An empty target dictionary is an immediate win.
			foreach (var delivered in deliveredPotions.Values)
			{
				if (!delivered)
				{
					return false;
				}
			}
			return true;
		}
	} // class DeliverPotion
} // namespace Pooks
