/*
 * Runs a tutorial as a sequence of child steps, in hierarchy order and one at a time, from a
 * coroutine. For each step it waits until the step may show, telling the manager the tutorial is
 * closed and sending the mascot off screen while it waits, then activates the step, fades it in
 * when needed and waits for completion before deactivating it. The loop stops early once the game
 * result is a loss, and the manager is told when the run ends. ResetTutorial hides the current
 * step and restarts the sequence from the first step.
 */
using System.Collections;
using System.Collections.Generic;
using Solmevio.Trigger;
using UnityEngine;

namespace Pooks
{
	/// <summary>
	/// This class basically handle the firing/cleaning of various stages of texts.
	/// </summary>
	public class Tutorial : MonoBehaviour
	{

		List<TutorialStep> m_lTutorialSteps;
		/// <summary>
		/// Cursor shared by CheckSteps and ResetTutorial; ResetTutorial reads its Current to hide
		/// the active step.
		/// </summary>
		IEnumerator<TutorialStep> m_pEnumerator;
		/// <summary>
		/// True when the next shown step should fade in: set at the start and whenever a step had
		/// to wait, cleared after a fade.
		/// </summary>
		bool m_bAnimate = true;

		[SerializeField]
		Anima.AnimParameters m_pFadeAnimation = new Anima.AnimParameters(2f, EaseType.Linear);
		
		public TutorialManager TutorialManager { get; set; }

		public bool Finished { get; set; }

		public void Start()
		{
			Singleton<MageMascot>.Instance.ScaleTo(MageMascot.MascotPreDefScales.Tutorial, 1f, iTween.EaseType.easeOutQuad);
			
			// The true argument includes inactive children, so steps that are switched off still
			// join the list.
			m_lTutorialSteps = new List<TutorialStep>(GetComponentsInChildren<TutorialStep>(true));

			StartCoroutine(CheckSteps());
		}

		IEnumerator CheckSteps()
		{
			m_pEnumerator = m_lTutorialSteps.GetEnumerator();

			m_bAnimate = true;
			Finished = false;
			var bFirstStep = true;

			while (GameBoard.Instance.GameResult != GameConstants.LOSE_RESULT && m_pEnumerator.MoveNext())
			{
				var tutorialStep = m_pEnumerator.Current;

				// Only a step that is not ready yet triggers the closed notice and the mascot
				// exit; a ready step is shown straight away.
				if (!tutorialStep.CanShow())
				{
					TutorialManager.OnTutorialOpen(false);

					m_bAnimate = true;

					Singleton<MageMascot>.Instance.SetAnimation("Flying", true);
					Singleton<MageMascot>.Instance.MoveTo(MageMascot.MascotPositionEnum.OutOfScreenR, 1f, iTween.EaseType.easeOutCubic);
					
					while (!tutorialStep.CanShow())
					{
						yield return null;
					}
					
					TutorialManager.OnTutorialOpen(true);
				}
				
				if (bFirstStep)
				{
					SoundManager.PlayTutorialStart();
					bFirstStep = false;
				}
				
				EnableTutorialStep(tutorialStep, true);

				// Only the first step and any step shown after a wait fade in; consecutive ready
				// steps appear at once.
				if (m_bAnimate)
				{
					yield return StartCoroutine(FadeTutorialStep(tutorialStep));
					m_bAnimate = false;
				}

				while (!tutorialStep.IsComplete())
				{
					yield return null;
				}

				EnableTutorialStep(tutorialStep, false);
			}

			Singleton<MageMascot>.Instance.SetAnimation("Flying", true);
			Singleton<MageMascot>.Instance.MoveTo(MageMascot.MascotPositionEnum.OutOfScreenR, 1f, iTween.EaseType.easeOutCubic);
			
			//Verifica si acabaron todos los tutoriales
			if (!m_pEnumerator.MoveNext())
			{
				// After a lost game this is set only if no step followed the current one; this
				// MoveNext also advances the cursor past the current step.
				Finished = true;
			}
			
			m_pEnumerator.Dispose();
			TutorialManager.TutorialEnded(this);
		}

		public void EnableTutorialStep(TutorialStep tutorialStep, bool enable)
		{
			tutorialStep.gameObject.SetActive(enable);
		}

		IEnumerator FadeTutorialStep(TutorialStep tutorialStep)
		{
			foreach (var renderer in tutorialStep.GetComponentsInChildren<SpriteRenderer>())
			{
				var endColor = renderer.color;
				endColor.a = 0f;

				// Each renderer gets its own colour animation built from a copy of its colour with
				// alpha 0, and all of them run in parallel.
				StartCoroutine(Anima.ColorFrom(renderer, endColor, m_pFadeAnimation.Duration, m_pFadeAnimation.EaseType));
			}

			foreach (var textMesh in tutorialStep.GetComponentsInChildren<tk2dTextMesh>())
			{
				var endColor = textMesh.color;
				endColor.a = 0f;
				
				StartCoroutine(Anima.ColorFrom(textMesh, endColor, m_pFadeAnimation.Duration, m_pFadeAnimation.EaseType));
			}

			// Waiting one full duration holds the step sequence until the parallel fades have had
			// their time.
			yield return new WaitForSeconds(m_pFadeAnimation.Duration);
			m_bAnimate = false;
		}
		
		public void ResetTutorial()
		{
			// Stopping all coroutines ends CheckSteps and any running fades before the current
			// step is hidden and a fresh run begins.
			StopAllCoroutines();
			var currentStep = m_pEnumerator.Current;
			currentStep.gameObject.SetActive(false);
			m_pEnumerator.Dispose();
			StartCoroutine(CheckSteps());
		}

	}
}
