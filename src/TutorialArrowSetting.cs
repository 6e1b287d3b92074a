/*
 * Describes where a tutorial arrow points: a target transform, a side relative to that target and
 * an offset. Its optional frame rate and start frame stay null unless they are set after
 * construction.
 */
using UnityEngine;

public class TutorialArrowSetting
{
	public Transform 					m_tTarget;
	public TutorialArrow.ARROW_POSITION m_eArrowPosition;
	public Vector3						m_vOffset;

	public int?							m_iFrameRate;
	public int?							m_iFrameStart;

	// Inicalización con un objeto
	public TutorialArrowSetting(Transform tTarget, TutorialArrow.ARROW_POSITION eArrowPosition = TutorialArrow.ARROW_POSITION.TOP, Vector3? vOffset = null)
	{
		m_tTarget			= tTarget;
		m_eArrowPosition	= eArrowPosition;

		// An omitted or null offset becomes Vector3.zero.
		if(vOffset.HasValue){
			m_vOffset		= vOffset.Value;
		}
		else{
			m_vOffset		= Vector3.zero;
		}
	}
}
