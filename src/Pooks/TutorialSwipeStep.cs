/*
 * Tutorial step completed by one swipe in the required direction followed by the end of a tile
 * movement. On enable it listens to the board input controller's drag-finish event and to the
 * EndTileMovement trigger. A matching drag moves the board, unsubscribes itself and fires an
 * optional callback, and disabling the step removes both listeners.
 */
using System;
using Solmevio.Trigger;
using UnityEngine;

namespace Pooks
{
	public class TutorialSwipeStep : TutorialStep
	{
		/// <summary>
		/// Captured in OnEnable so that OnDisable can unsubscribe from the same controller.
		/// </summary>
		InputGameplayController pSwipeRecognizer;
		bool m_bSwipeOccurred = false;
		bool m_bMovementEnded = false;

		/// <summary>
		/// Optional callback invoked once, right after the accepted swipe.
		/// </summary>
		public Action m_delOnDragFinish;

		/// <summary>
		/// Required direction, serialized but hidden from the inspector; it defaults to Right.
		/// </summary>
		[HideInInspector]
		[SerializeField]
		public FingerGestures.SwipeDirection m_eRequiredSwipe = FingerGestures.SwipeDirection.Right;

		public override void OnEnable()
		{
			base.OnEnable();
			PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.EndTileMovement, EndMovement);

			pSwipeRecognizer = GameBoard.Instance.InputController;
			pSwipeRecognizer.OnDragFinish += pSwipeRecognizer_OnDragFinish;
			// Both flags are cleared so that a re-enabled step starts incomplete.
			m_bSwipeOccurred = false;
			m_bMovementEnded = false;

			// The listeners are already attached, so the step still works when this return skips
			// the mascot move.
			if (global::Tutorial.IsRunning())
				return;

			m_pMascotPosition = new Vector2(5002.6f, 2.6f);
			Singleton<MageMascot>.Instance.ScaleTo(MageMascot.MascotPreDefScales.Tutorial, 1, iTween.EaseType.easeOutQuad);
			Singleton<MageMascot>.Instance.SetCallback(delegate
			{
				Singleton<MageMascot>.Instance.SetAnimation("Idle", true);
			});
			Singleton<MageMascot>.Instance.MoveTo(m_pMascotPosition, 0.5f, iTween.EaseType.easeOutCubic);
		}

		private void pSwipeRecognizer_OnDragFinish(MovementDirection eInputDirection, bool arg2, InputGameplayController.InputMethod eMethod)
		{
			// A required value outside the four single directions converts to NONE and is never
			// matched.
			MovementDirection eRequiredDirection = TutorialSwipeStep.ToDirection(m_eRequiredSwipe);
			if (eRequiredDirection == eInputDirection && eInputDirection != MovementDirection.NONE)
			{
				m_bSwipeOccurred = true;
				GameBoard.Instance.GoToMovingTilesState(eInputDirection);
				// The handler removes itself so later drags no longer move the board through this
				// step.
				pSwipeRecognizer.OnDragFinish -= pSwipeRecognizer_OnDragFinish;

				if (m_delOnDragFinish != null)
				{
					m_delOnDragFinish.Invoke();
				}
			}
			else
			{
				// A drag in any other direction leaves the step incomplete.
				m_bSwipeOccurred = false;
			}
		}

		private void OnGesture(SwipeGesture gesture)
		{
			m_bSwipeOccurred = (gesture.Direction & m_eRequiredSwipe) != 0;
			if (m_bSwipeOccurred)
			{
				MovementDirection eDirection;
				switch (gesture.Direction)
				{
					case FingerGestures.SwipeDirection.Right:
						{
							eDirection = MovementDirection.RIGHT;
							break;
						}
					case FingerGestures.SwipeDirection.Left:
						{
							eDirection = MovementDirection.LEFT;
							break;
						}
					case FingerGestures.SwipeDirection.Up:
						{
							eDirection = MovementDirection.UP;
							break;
						}
					case FingerGestures.SwipeDirection.Down:
						{
							eDirection = MovementDirection.DOWN;
							break;
						}
					default:
						{
							eDirection = MovementDirection.NONE;
							break;
						}
				}

				if (eDirection != MovementDirection.NONE)
				{
					GameBoard.Instance.GoToMovingTilesState(eDirection);
					pSwipeRecognizer.OnDragFinish -= pSwipeRecognizer_OnDragFinish;
				}
				else
				{
					m_bSwipeOccurred = false;
				}
			}

		}

		/// <summary>
		/// Maps the four single swipe directions to movement directions; any other value gives
		/// NONE.
		/// </summary>
		public static MovementDirection ToDirection(FingerGestures.SwipeDirection eGest)
		{
			switch (eGest)
			{
				case FingerGestures.SwipeDirection.Right:
					return MovementDirection.RIGHT;
				case FingerGestures.SwipeDirection.Left:
					return MovementDirection.LEFT;
				case FingerGestures.SwipeDirection.Up:
					return MovementDirection.UP;
				case FingerGestures.SwipeDirection.Down:
					return MovementDirection.DOWN;
				default:
					return MovementDirection.NONE;
			}
		}

		/// <summary>
		/// Inverse of ToDirection; NONE and any other value give None.
		/// </summary>
		public static FingerGestures.SwipeDirection ToSwipeGesture(MovementDirection eDirection)
		{
			switch (eDirection)
			{
				case MovementDirection.RIGHT:
					return FingerGestures.SwipeDirection.Right;
				case MovementDirection.LEFT:
					return FingerGestures.SwipeDirection.Left;
				case MovementDirection.UP:
					return FingerGestures.SwipeDirection.Up;
				case MovementDirection.DOWN:
					return FingerGestures.SwipeDirection.Down;

				default:
					return FingerGestures.SwipeDirection.None;
			}
		}

		public override void OnDisable()
		{
			base.OnDisable();
			// Removing a handler that has already removed itself does nothing, so this is harmless
			// after a completed swipe.
			if (pSwipeRecognizer != null)
			{
				pSwipeRecognizer.OnDragFinish -= pSwipeRecognizer_OnDragFinish;
			}
			PooksRenrenorTriggerManager.RemoveEvent(PooksGameEvents.EndTileMovement, EndMovement);
		}

		/// <summary>
		/// The two flags are set independently, so a movement end seen before the swipe also
		/// counts.
		/// </summary>
		public override bool IsComplete()
		{
			return m_bSwipeOccurred && m_bMovementEnded;
		}

		/// <summary>
		/// Set by any EndTileMovement event raised while the step is enabled.
		/// </summary>
		void EndMovement(RenrenorTriggerEvent renrenorTriggerEvent)
		{
			m_bMovementEnded = true;
		}
	} // class TutorialSwipeStep
} // namespace Pooks
