/*
 * Re-applies an NGUI panel's or widget's current alpha while an Animation on the target is
 * playing. Start caches the target's UIPanel and UIWidget, and OnEnable and every LateUpdate then
 * call SetColorAlpha with the current alpha only while the animation is playing. Reset and
 * OnValidate fill in the target and its Animation component.
 */
using UnityEngine;

namespace Solmevio.NGUI {
	public class UIAnimationUpdate : MonoBehaviour {
		
		public GameObject	m_pTarget;
		public Animation	m_pAnimation;

		protected UIPanel	m_pPanel;
		protected UIWidget	m_pWidget;

		protected void Reset(){
			m_pTarget 	= this.gameObject;
			m_pAnimation= m_pTarget.GetComponent<Animation>();
		}

		protected void OnValidate(){
			if( m_pAnimation == null && m_pTarget != null )	m_pAnimation	= m_pTarget.GetComponent<Animation>();
		}
		/// <summary>
		/// OnEnable runs before Start on the first enable, so at that point both cached references
		/// are still null and the first CheckTarget changes nothing.
		/// </summary>
		public void Start () {
			if( m_pTarget != null ){
				m_pPanel		= m_pTarget.GetComponent<UIPanel>();
				m_pWidget		= m_pTarget.GetComponent<UIWidget>();
			}
		}

		public void OnEnable(){
			CheckTarget();
		}
			// Update is called once per frame
		public void LateUpdate () {
			if( m_pAnimation != null ){
				CheckTarget();
			}
		}

		protected void CheckTarget(){
			if( m_pAnimation != null && m_pAnimation.isPlaying ){
				CheckPanel();
				CheckWidget();
			}
		}
		
		protected void CheckPanel(){
			if( m_pPanel != null ){
				m_pPanel.SetColorAlpha( m_pPanel.alpha, true );
			}
		}

		protected void CheckWidget(){
			if( m_pWidget != null ){
				m_pWidget.SetColorAlpha( m_pWidget.alpha );
			}
		}
	}
}
