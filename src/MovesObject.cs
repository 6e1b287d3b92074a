/*
 * Shows a moves counter on this GameObject's tk2dTextMesh. UpdateNumberOfMoves works out the value
 * and queues it as text, and Update writes that text on the next frame.
 */
using UnityEngine;
using Pooks;
using Gartetec;

public class MovesObject : MonoBehaviour {
	
	private int moves;
	private int movesTarget;
	private tk2dTextMesh m_ptk2dTextMesh;
	private string m_pMovesText; //Have to save the value because we can't set the textmesh text value outside the main thread
	
	public void Awake()
	{
		m_ptk2dTextMesh = gameObject.GetComponent<tk2dTextMesh>();
	}

	void OnEnable()
	{
		// Re-enabling resets the count to the stored target. movesTarget stays 0 until a
		// moves-condition update has run.
		moves = movesTarget;
	}

	public void Update()
	{
		if (m_pMovesText != null) {
			Ptk2dTextMesh.text = m_pMovesText;
			m_pMovesText = null;
		}		
	}

	public void UpdateNumberOfMoves(int moves)
	{
		if (GameModeManager.Instance.CurrentLoseConditionId == ConditionId.MOVES_CONDITION)
		{
			MovesCondition condition = (MovesCondition)GameModeManager.Instance.CurrentCondition;
			movesTarget = condition.MovesTarget;
			// Under the moves lose condition the counter shows moves left. For example, a target
			// of 20 with 5 used shows 15.
			this.moves = movesTarget - moves;
		}
		else
		{
			this.moves = moves;
		}
		m_pMovesText = this.moves.ToString();
	}
	
	public int Moves
	{
		get
		{
			return moves;
		}
	}
	
	public int MovesTarget
	{
		get
		{
			return movesTarget;
		}
	}
	
	public tk2dTextMesh Ptk2dTextMesh
	{
		get
		{
			if (m_ptk2dTextMesh == null)
			{
				m_ptk2dTextMesh = gameObject.GetComponent<tk2dTextMesh>();
			}
			return m_ptk2dTextMesh;
		}
	}
}
