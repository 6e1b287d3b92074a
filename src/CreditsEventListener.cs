using UnityEngine;

public class CreditsEventListener : MonoBehaviour
{
    /// <summary>
    /// A reciper to this listener.
    /// </summary>
	[SerializeField]
	CreditsScreen creditsScreen;

	/// <summary>
	/// Disable this instance.
	/// </summary>
	internal void Disable()
	{
		// The animator clip info is read but never used.
		Animator animator = GetComponent<Animator>();
		AnimatorClipInfo[] clips = animator.GetCurrentAnimatorClipInfo(0);
	    creditsScreen.Disable();
	}
}
