using UnityEngine;

/// <summary>
/// Small balloon that explains a chapter medal, shown next to the touched medal.
/// </summary>
public class MedalDetailsPopup : MonoBehaviour
{
	[SerializeField]
	private tk2dTextMesh descriptionText;
	[SerializeField]
	private Vector3 offset = Vector3.zero;

	/// <summary>
	/// Shows the text with the balloon placed at the medal position plus the offset.
	/// </summary>
	public void Show(string sDescription, Vector3 vMedalPosition)
	{
		if (descriptionText != null)
		{
			descriptionText.text = sDescription;
			descriptionText.Commit();
		}

		transform.position = vMedalPosition + offset;
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Hides the balloon, then sends sCallback (with pParameter, when given) to pCallbackTarget.
	/// </summary>
	public void Hide(GameObject pCallbackTarget, string sCallback, object pParameter)
	{
		gameObject.SetActive(false);

		if (pCallbackTarget != null && !string.IsNullOrEmpty(sCallback))
		{
			if (pParameter != null)
				pCallbackTarget.SendMessage(sCallback, pParameter);
			else
				pCallbackTarget.SendMessage(sCallback);
		}
	}
}
