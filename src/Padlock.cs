using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Lock on a book that is not unlocked yet: shows the stars the book costs, whether the player has
/// enough of them, and plays the opening when the book is bought.
/// </summary>
public class Padlock : MonoBehaviour
{
	[SerializeField]
	private tk2dTextMesh starsText;
	[SerializeField]
	private GameObject enoughStarsFeedback;
	[SerializeField]
	private GameObject notEnoughStarsFeedback;
	[SerializeField]
	private float openDuration = 1f;

	public void SetStars(int iStars)
	{
		if (starsText != null)
		{
			starsText.text = iStars.ToString();
			starsText.Commit();
		}
	}

	public void EnoughStars()
	{
		SetFeedback(true);
	}

	public void NotEnoughStars()
	{
		SetFeedback(false);
	}

	/// <summary>
	/// Plays the opening ("Open" trigger of the Animator, if any) and calls delOnOpened when it has
	/// run for openDuration seconds.
	/// </summary>
	public void OpenPadlock(Action delOnOpened)
	{
		StartCoroutine(_OpenPadlock(delOnOpened));
	}

	private IEnumerator _OpenPadlock(Action delOnOpened)
	{
		Animator pAnimator = GetComponent<Animator>();
		if (pAnimator != null)
		{
			pAnimator.SetTrigger("Open");
		}

		yield return new WaitForSeconds(openDuration);

		if (delOnOpened != null)
		{
			delOnOpened();
		}
	}

	private void SetFeedback(bool bEnough)
	{
		if (enoughStarsFeedback != null)
		{
			enoughStarsFeedback.SetActive(bEnough);
		}
		if (notEnoughStarsFeedback != null)
		{
			notEnoughStarsFeedback.SetActive(!bEnough);
		}
	}
}
