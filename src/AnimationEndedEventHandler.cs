/*
 * Relays animation events to a configured target: the event name is first passed with a prefix to
 * AddActList on the target's PotionTile, then sent by SendMessage to the method named for forward
 * or reversed playback.
 */
using System;
using UnityEngine;

public class AnimationEndedEventHandler : MonoBehaviour
{
	[SerializeField]
	private GameObject callbackTarget;
	[SerializeField]
	private string callback;
	[SerializeField]
	private string callbackReversedAnimations;
	private void OnAnimationEvent(string eventName)
	{
		if (this.callbackTarget != null)
		{
			// An empty catch absorbs any failure here, such as a missing PotionTile, so the
			// SendMessage below still runs.
			try
			{
				this.callbackTarget.GetComponent<Pooks.PotionTile>().AddActList("OnAnEv:" + eventName);
			}
			catch (Exception)
			{
			}
			this.callbackTarget.SendMessage(this.callback, eventName, SendMessageOptions.DontRequireReceiver);
		}
	}
	private void OnAnimationReversedEvent(string eventName)
	{
		if (this.callbackTarget != null)
		{
			try
			{
				this.callbackTarget.GetComponent<Pooks.PotionTile>().AddActList("OnAnRevEv:" + eventName);
			}
			catch (Exception) { }
			this.callbackTarget.SendMessage(this.callbackReversedAnimations, eventName, SendMessageOptions.DontRequireReceiver);
		}
	}
}
