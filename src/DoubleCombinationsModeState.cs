/*
 * On entry, starts a board coroutine that raises every potion level if the turn had combinations
 * and lowers them otherwise, both with 0.25f. The matching INCREASED_POTIONS or DECREASED_POTIONS
 * message then moves the board to a new spawning-tile state.
 */
using LanteNo;
using UnityEngine;

public class DoubleCombinationsModeState : State
{ 
	private Pooks.GameBoard m_pGameBoard;

	public override void Enter(BaseGameEntity entity)
	{
		// The entity must be a Pooks.GameBoard, because the later callbacks use this stored
		// reference.
		m_pGameBoard = (Pooks.GameBoard)entity;

		if (CombinationOccurred())
		{
			m_pGameBoard.StartCoroutine(m_pGameBoard.IncreaseAllPotionLevels(0.25f));
		}
		else
		{
			m_pGameBoard.StartCoroutine(m_pGameBoard.DecreaseAllPotionLevels(0.25f));
		}
	}

	public override void Execute(BaseGameEntity entity)
	{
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
		var messageType = message.Message;
		switch (messageType)
		{
			case MessageType.INCREASED_POTIONS:
			case MessageType.DECREASED_POTIONS:
				{
					m_pGameBoard.ChangeState(new Pooks.GameBoardSpawningTileState());
					return true;
				}

		}

		return false;
	}

	private bool CombinationOccurred()
	{
		return (m_pGameBoard.CurrentTurnCombinations != null) && (m_pGameBoard.CurrentTurnCombinations.Count > 0);
	}
}
