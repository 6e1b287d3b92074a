/*
 * A popup button: Init sets its label and the target and method to message. A click plays a
 * TweenScale whose finish sends the message. Without a tween, the click fires the Animator's
 * Pressed trigger, and OnAnimationEvent then sends the message.
 */
using UnityEngine;

public class PopUpOption : MonoBehaviour
{
	[SerializeField]
	private UILabel label;

	private GameObject target;

	private string methodName;

	private TweenScale tweenAnimation;

	public void Init(string text, GameObject target, string methodName)
	{
		if (label != null)
		{
			label.text = text;
		}
		this.target = target;
		this.methodName = methodName;
		tweenAnimation = GetComponentInChildren<TweenScale>();
		if (tweenAnimation != null)
		{
			tweenAnimation.SetOnFinished(CallTarget);
		}
	}

	private void CallTarget()
	{
		if (target != null)
		{
			target.SendMessage(methodName);
		}
	}

	public void PlayClickedAnimation()
	{
		SoundManager.PlayBtnB();
		if (tweenAnimation != null)
		{
			tweenAnimation.PlayForward();
		}
		else if (GetComponent<Animator>() != null)
		{
			GetComponent<Animator>().SetTrigger("Pressed");
		}
	}

	public void OnAnimationEvent()
	{
		tweenAnimation = GetComponentInChildren<TweenScale>();
		// Sends only when there is no tween, because the tween's finish callback already sends the
		// message.
		if (tweenAnimation == null)
		{
			CallTarget();
		}
	}
}
