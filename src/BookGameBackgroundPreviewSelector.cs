using UnityEngine;

/// <summary>
/// The preview of the gameplay background shown inside the book while it turns into the stage,
/// with a loading mark for the time the stage takes to load.
/// </summary>
public class BookGameBackgroundPreviewSelector : MonoBehaviour
{
	/// <summary>
	/// One preview per background id (see BackgroundType).
	/// </summary>
	[SerializeField]
	private GameObject[] backgrounds;
	[SerializeField]
	private GameObject loading;

	/// <summary>
	/// Shows the preview of this background id and hides the others.
	/// </summary>
	public void ActivateBackground(int iBackground)
	{
		for (int i = 0; i < backgrounds.Length; i++)
		{
			if (backgrounds[i] != null)
			{
				backgrounds[i].SetActive(i == iBackground);
			}
		}
	}

	public void EnableLoading(bool bEnable)
	{
		if (loading != null)
		{
			loading.SetActive(bEnable);
		}
	}
}
