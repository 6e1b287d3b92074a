/*
 * Shows a star after an optional delay. OnEnable hides the lit object, and EnableStar schedules
 * PlayAnimation by name, which activates it and fires Start only if it is active in the hierarchy.
 */
using UnityEngine;

public class Star : MonoBehaviour 
{
	[SerializeField]
	private GameObject starEnabled;
	[SerializeField]
	private float delayToPlayStar;
	private bool isFirstTimeGained;

	private void OnEnable()
	{
		starEnabled.SetActive (false);
	}
	
	public void EnableStar (float delay = 0) 
	{
		delayToPlayStar = delay;	
		AnimationTiming();
	}
	
	private void AnimationTiming()
	{
		Invoke( "PlayAnimation", delayToPlayStar);
	}
	
	private void PlayAnimation()
	{
		starEnabled.gameObject.SetActive(true);
		if (starEnabled.gameObject.activeInHierarchy)
		{
			Animator anim = starEnabled.GetComponent<Animator>();
			anim.SetTrigger("Start");
		}
	}
}
