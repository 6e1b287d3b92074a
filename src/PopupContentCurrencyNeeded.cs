/*
 * Keeps the given price text in TextPrice and shows it unchanged on the label.
 */
using UnityEngine;

public class PopupContentCurrencyNeeded : MonoBehaviour
{

    public string TextPrice { get; set; }
	[SerializeField]
	private UILabel textValue;

	public void init(string value)
	{
        TextPrice = value;
		textValue.text = TextPrice;
	}
}
