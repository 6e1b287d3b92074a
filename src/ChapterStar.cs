/*
 * Switches a chapter star between lit, unlit and blocked looks by activating one of three child
 * objects and deactivating the other two, so exactly one shows.
 */
using UnityEngine;

public class ChapterStar : MonoBehaviour 
{
	[SerializeField]
	private GameObject starOn;
	[SerializeField]
	private GameObject starOff;
	[SerializeField]
	private GameObject starOffBlocked;

	public void EnableStar()
	{
		starOn.SetActive (true);
		starOff.SetActive (false);
		starOffBlocked.SetActive (false);
	}

	public void DisableStar()
	{
		starOn.SetActive (false);
		starOff.SetActive (true);
		starOffBlocked.SetActive (false);
	}

	public void EnableBlockedStar()
	{
		starOn.SetActive (false);
		starOff.SetActive (false);
		starOffBlocked.SetActive (true);
	}
}
