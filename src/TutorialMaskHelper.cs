/*
 * Writes the object's local x and y and its UIWidget's width and height, zero without a widget,
 * into xml as MaskPosition and MaskSize tags.
 */
using UnityEngine;

public class TutorialMaskHelper : MonoBehaviour
{
	[TextArea]
	public string xml;

	#region Custom

	protected void UpdateXml()
	{
		Vector3 vPosition = transform.localPosition;
		Vector3 vSize = Vector2.zero;
		UIWidget pMask = GetComponent<UIWidget>();
		if (pMask != null)
		{
			vSize.x = pMask.width;
			vSize.y = pMask.height;
		}

		xml = string.Format("<MaskPosition>{0}, {1}</MaskPosition>\n\t\t<MaskSize>{2}, {3}</MaskSize>",
		                    vPosition.x, vPosition.y, vSize.x, vSize.y);

	}

	#endregion

}
