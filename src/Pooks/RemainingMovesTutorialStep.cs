/*
 * Click step for move-limited stages that may show when few moves are left, or once an
 * objective-complete event has arrived.
 */
using UnityEngine;

using Object = UnityEngine.Object;

namespace Pooks
{
	/// <summary>
	/// Steps that shows when there's a specific amount of moves left.
	/// </summary>
	public class RemainingMovesTutorialStep : TutorialClickStep
	{
		private bool m_bStarted;
		private bool m_bCanShow;
		
		[SerializeField]
		private int m_iRemainingMoves = 1;

		public override bool CanShow()
		{
			if (!m_bStarted)
			{
				// The objective handler is added once, with 1 passed as the manager's count
				// argument.
				PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.ObjectiveComplete,OnObjectiveComplete,1);
				m_bStarted = true;
			}
			
			if (!m_bCanShow)
			{
				MovesObject movesObject = GameBoard.Instance.MovesObject;
				
				if (movesObject != null)
				{
					// Moves left is target minus used, e.g. target 20 with 18 used leaves 2, which
					// shows only if m_iRemainingMoves is 2 or more.
					int movesLeft = movesObject.MovesTarget - GameBoard.Instance.CurrentMoves;
					return movesLeft <= m_iRemainingMoves;
				}
				
				// With no moves object it logs the error and returns the still-false latch.
				Debug.LogError("This tutorial is only for Moves stages");
			}
			
			return m_bCanShow;
		}


		public void OnObjectiveComplete(Solmevio.Trigger.RenrenorTriggerEvent renrenorTriggerEvent)
		{
			m_bCanShow = true;
		}
	}
}
