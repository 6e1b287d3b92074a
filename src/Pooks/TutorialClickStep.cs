/*
 * Tutorial step completed by a mouse-button release or an Ok axis press that comes after a short
 * grace period and is not over the UI. Enabling it records the start time and moves the mascot.
 */
using UnityEngine;

namespace Pooks
{
	public class TutorialClickStep : TutorialStep
	{
		/// <summary>
		/// Input in the first 0.5 s after enable is ignored. For example, if the step started at
		/// 10.0 s, a click at 10.3 s is skipped and one at 10.6 s counts.
		/// </summary>
		[SerializeField]
		private float m_fAllowSkipInSeconds = 0.5f;

		private bool m_bMouseClicked = false;
		private float m_fStartTime = 0f;

		public override void OnEnable()
		{
			m_fStartTime = Time.timeSinceLevelLoad;
			m_bMouseClicked = false;

			m_pMascotPosition = new Vector2(5000.5f, -1.5f);
			Singleton<MageMascot>.Instance.ScaleTo(MageMascot.MascotPreDefScales.Tutorial, 1, iTween.EaseType.easeOutQuad);
			Singleton<MageMascot>.Instance.SetCallback(delegate
			{
				Singleton<MageMascot>.Instance.SetAnimation("Idle", true);
			});
			Singleton<MageMascot>.Instance.MoveTo(m_pMascotPosition, 0.5f, iTween.EaseType.easeOutCubic);
		}

		/// <summary>
		/// Blocks input while the pointer is over the UI; subclasses may change this rule.
		/// </summary>
		protected virtual bool MayContinueInput()
		{
			return !UICamera.isOverUI;
		}

		public override void Update()
		{
			float fCurrentStepTime = Time.timeSinceLevelLoad - m_fStartTime;

			if (fCurrentStepTime > m_fAllowSkipInSeconds)
			{
				// The flag is reassigned every frame, so it is true only in the frame of the
				// release.
				m_bMouseClicked = HasTouch() && MayContinueInput();
			}
		}

		private bool HasTouch()
		{
			// True for a left-button release this frame or an Ok axis value above 0.1.
			return Input.GetMouseButtonUp(0) ||
				Input.GetAxis("Ok") > 0.1f;
		}

		public override bool IsComplete()
		{
			return m_bMouseClicked;
		}

		public virtual void OnDisable()
		{
            if(m_bMouseClicked)
			{
				SoundManager.PlayBtnB();
			}
		}
	} // class TutorialClickStep
} // namespace Pooks
