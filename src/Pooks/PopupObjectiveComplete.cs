/*
 * Plays an objective-complete popup as a chain of named Invoke calls. Show activates it and zeroes
 * the scale, PlayAnimation fires after displayDelay, Hide after animationTime plus displayTime,
 * and SendCallback after animationTime, which runs the callback once and deactivates. With the
 * defaults that is 0.5 + 3.5 + 1.5 = 5.5 s.
 */
using UnityEngine;
using Solmevio.Trigger;
using Solmevio.Patterns;

namespace Pooks
{
	public class PopupObjectiveComplete : MonoBehaviour
	{
		private Animator myAnimator;
		private System.Action callback;

		[SerializeField]
		private float animationTime = 1.5f; 
		[SerializeField]
		private float displayTime = 2.0f;
		[SerializeField]
		private float displayDelay = 0.5f;

		private void Start ()
		{
			myAnimator = GetComponent<Animator>();
			transform.localScale = Vector3.zero;
		}

		public void Show(System.Action callback)
		{
			gameObject.SetActive( true );

			transform.localScale = Vector3.zero;

			this.callback = callback;

			// Show the popup after set it up
			Invoke( "PlayAnimation", displayDelay );
		}

		private void PlayAnimation()
		{ 
			myAnimator.SetTrigger("Forward");
			
			Invoke( "Hide", animationTime + displayTime );
		}

		private void Hide()
		{
			myAnimator.SetTrigger("Backward");
			
			Invoke( "SendCallback", animationTime );
		}

		private void SendCallback()
		{
			if (callback != null)
			{
				callback();
			}

			callback = null;
			gameObject.SetActive( false );
		}
	}
}
