using UnityEngine;

/// <summary>
/// Linked to the UIPopupList, this script will update its choices to show the list of known languages
/// and set the UIPopupList's value to the language currently chosen by Localization.language.
/// </summary>

[RequireComponent(typeof(UIPopupList))]
[AddComponentMenu("NGUI/Interaction/Language Selection")]
public class LanguageSelection : MonoBehaviour
{
	UIPopupList mList;

	void Start ()
	{
		mList = GetComponent<UIPopupList>();

		// With no known languages, the list keeps its existing items.
		if (Localization.knownLanguages != null)
		{
			mList.items.Clear();

			for (int i = 0, imax = Localization.knownLanguages.Length; i < imax; ++i)
				mList.items.Add(Localization.knownLanguages[i]);

			// Set after filling the list, so the value matches one of the entries.
			mList.value = Localization.language;
		}

		EventDelegate.Add(mList.onChange, OnChange);
	}

	void OnChange ()
	{
		// UIPopupList.current is the list raising onChange, so the selection is read from it.
		Localization.language = UIPopupList.current.value;
	}
}
