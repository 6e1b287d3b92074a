using UnityEngine;

/// <summary>
/// Confirm button of the final screen. A tap sends Message to Target, with parameter as its
/// argument when one is set.
/// </summary>
public class OkButton : Button
{
	/// <summary>
	/// Argument sent with the message, e.g. the screen to go to.
	/// </summary>
	public string parameter;

	/// <summary>
	/// The parameter before the last change.
	/// </summary>
	public string previousParameter;

	/// <summary>
	/// Name of the input that stands for this button.
	/// </summary>
	public string inputMapping;

	protected override void OnMouseUpAsButton()
	{
		if (!MayContinueInput())
			return;

		if (target != null && !string.IsNullOrEmpty(message) && !string.IsNullOrEmpty(parameter))
		{
			target.SendMessage(message, parameter);
		}
		else
		{
			SendMessageToTarget();
		}
	}
}
