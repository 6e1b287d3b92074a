/*
 * Loss condition for dark potions: a tile-combine event that joins two DARK tiles latches a
 * game-over flag, which the end-of-turn check then reports as a loss and an undo clears.
 */
using Pooks;
using System;
using System.Collections.Generic;
using Solmevio.Trigger;

public class DarkPotionCondition : Condition
{
	private bool m_bGameOver;
	public DarkPotionCondition() : base(ConditionId.DARK_POTION_CONDITION)
	{
		// Handlers are registered at construction; exit and restart both route to OnExitStage,
		// which removes this object's handlers.
		PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.OnTileCombine, new Action<RenrenorTriggerEvent>(this.OnTileCombine), 0);
		PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.ExitStage, new Action<RenrenorTriggerEvent>(this.OnExitStage), 0);
		PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.RestartStage, new Action<RenrenorTriggerEvent>(this.OnExitStage), 0);
	}
	private void OnTileCombine(RenrenorTriggerEvent pEvent)
	{
		// Once latched, later combines are ignored until UndoGameMode resets the flag.
		if (!this.m_bGameOver)
		{
			PotionTile pFirstTile = pEvent.GetParam<PotionTile>(0);
			PotionTile pSecondTile = pEvent.GetParam<PotionTile>(1);
			PotionTile.Status eFirstStatus = pFirstTile.GetPotionTileStatus();
			PotionTile.Status eSecondStatus = pSecondTile.GetPotionTileStatus();
			// Both tiles must be DARK; one dark tile combined with a tile of any other status does
			// not end the game.
			if (eFirstStatus == PotionTile.Status.DARK && eSecondStatus == PotionTile.Status.DARK)
			{
				this.m_bGameOver = true;
			}
		}
	}
	public override void UndoGameMode(HashSet<Coordinate> lTurnCoordinates, List<PotionValue> lTurnCombinations, int currentMoves, float currentTime, int iScore)
	{
		this.m_bGameOver = false;
	}
	public override bool PlayerLostTheGame(HashSet<Coordinate> combinationsCoordinates, int numberOfMoves, float currentTime, out string sLoseReason)
	{
		sLoseReason = string.Empty;
		if (this.m_bGameOver)
		{
			sLoseReason = "LOSE_BY_DARK_POTION";
		}
		return this.m_bGameOver;
	}
	protected void OnExitStage(RenrenorTriggerEvent pEvent)
	{
		RenrenorTriggerManager.RemoveEvent(this);
	}
}
