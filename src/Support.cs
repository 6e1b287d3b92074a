/*
 * Shows one required potion type with a countdown of how many combinations are still needed, and
 * pulses the potion icon each time the count goes down. Setup picks the icon whose
 * PotionTileInfometer value matches and shows the full count. UpdateCombinations is then fed the
 * running total of combinations made.
 */
using UnityEngine;
using System.Collections.Generic;
using Solmevio.NGUI;

public class Support : MonoBehaviour
{
	[SerializeField]
	private tk2dTextMesh quantityLabel;
	[SerializeField]
	private List<GameObject> potionList = new List<GameObject>();
	[SerializeField]
	private GameObject potionDeliveredEffect;
	
	private int                   quantityTarget;
	private Pooks.PotionValue     potionValue;
	
	protected GameObject	m_pActivePotion;
	protected Vector3		m_vStartScale;
	protected int			m_iPreviousReamining;

	// ---------------------------------------------------------------------------------------------- //
	// ---------------------------------------------------------------------------------------------- //
	// PUBLIC METHODS
	// ---------------------------------------------------------------------------------------------- //
	public void Setup( Pooks.PotionValue _potionValue, int _quantityTarget )
	{
		Restart();
		
		for( int i = 0; i < potionList.Count; i++ )
		{
			if( potionList[i].GetComponent<Pooks.PotionTileInfometer>().PotionValue == _potionValue )
			{
				potionList[i].SetActive( true );
				m_pActivePotion = potionList[i];
				m_vStartScale = m_pActivePotion.transform.localScale;
				break;
			}
		}
		
		quantityTarget = _quantityTarget;
		potionValue    = _potionValue;
		
		quantityLabel.gameObject.SetActive( true );
		quantityLabel.text = quantityTarget.ToString();
		m_iPreviousReamining = quantityTarget;
	}
	
	// ---------------------------------------------------------------------------------------------- //
	private void Restart()
	{
		// Hides every icon and sets the previous count to −1, so it cannot match a real remaining
		// count.
		for( int i = 0; i < potionList.Count; i++ )
		{
			potionList[i].SetActive( false );
		}
		m_pActivePotion = null;
		m_iPreviousReamining = -1;
	}
	
	// ---------------------------------------------------------------------------------------------- //
	public void UpdateCombinations(int combinations)
	{
		// Example: a target of 5 with 2 combinations leaves 3, so "3" is shown and the icon pulses
		// because the previous count was 5.
		int iRemaining = quantityTarget - combinations;
		if( iRemaining > 0 )
		{
			quantityLabel.text = iRemaining.ToString();
		}
		else
		{
			// At zero or below, the count is hidden and the delivered effect is shown instead.
			quantityLabel.gameObject.SetActive( false );
			potionDeliveredEffect.SetActive( true );
		}

		// The pulse plays only when the count changes and is not negative, so it plays when the
		// count reaches 0 but not for any later combinations.
		if( ( m_iPreviousReamining != iRemaining )
			&& ( iRemaining >= 0 ) )
		{
			AnimatePotionCombine();
		}

		m_iPreviousReamining = iRemaining;
	}
	
	// ---------------------------------------------------------------------------------------------- //
	// ---------------------------------------------------------------------------------------------- //
	// PUBLIC METHODS
	// ---------------------------------------------------------------------------------------------- //
	public Pooks.PotionValue PotionValue
	{
		get { return potionValue; }
	}

	// ---------------------------------------------------------------------------------------------- //
	// ---------------------------------------------------------------------------------------------- //
	// PROTECTED METHODS
	// ---------------------------------------------------------------------------------------------- //
	protected void AnimatePotionCombine()
	{
		// Any scale animation still running is cancelled and the scale reset first, so repeated
		// pulses always start from the original size.
		if( m_pActivePotion != null )
		{
			// Reset position in case we have earlier animations still running (only 1 at a time per dude)
			EZAnimator.instance.Cancel( m_pActivePotion );
			m_pActivePotion.transform.localScale = m_vStartScale;
			
			Vector3 vBasePosition = m_vStartScale;
			const float fHalfDuration = 0.15f;

			// Scales between the start size and 1.5 times that size, ping-ponging three times.
			var pAnimation = AnimateScale.Do( m_pActivePotion, EZAnimation.ANIM_MODE.FromTo, vBasePosition, vBasePosition * 1.5f, EZAnimation.linear, -fHalfDuration );
			pAnimation.pingPong = true;
			pAnimation.pingPongAmount = 3;
		}
	}
	// ---------------------------------------------------------------------------------------------- //
}
