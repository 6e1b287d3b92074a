/*
 * Click step that may show once the board's move count reaches a set number, or at any time after
 * an objective-complete event has arrived.
 */
using UnityEngine;

using Object = UnityEngine.Object;

namespace Pooks
{
	/// <summary>
	/// This step show only after some movements are done
	/// </summary>
	public class CountMovesTutorialStep : TutorialClickStep
	{
		private bool m_bStarted;
		private bool m_bCanShow;
		
		[SerializeField]
		private int m_iNumMoves = 1;

		/// <summary>
		/// Subscribes on the first call only; until the event arrives the answer is CurrentMoves
		/// &gt;= m_iNumMoves, e.g. 1 move with the default of 1 gives true.
		/// </summary>
		public override bool CanShow()
		{
			if (!m_bStarted)
			{
				PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.ObjectiveComplete,OnObjectiveComplete);
				m_bStarted = true;
			}
			
			if (!m_bCanShow)
			{
				return GameBoard.Instance.CurrentMoves >= m_iNumMoves;
			}
			
			return m_bCanShow;
		}


		/// <summary>
		/// Latches showing on and cancels the event passed in.
		/// </summary>
		public void OnObjectiveComplete(Solmevio.Trigger.RenrenorTriggerEvent renrenorTriggerEvent)
		{
			m_bCanShow = true;
			renrenorTriggerEvent.Cancel();
		}
	}
}
