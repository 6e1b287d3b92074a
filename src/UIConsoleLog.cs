using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One entry of the UIConsole: shows its text and keeps its detail for the detail popup.
/// </summary>
public class UIConsoleLog : MonoBehaviour
{
	public Text m_Text;

	private string m_sDetail;

	public void Log(string sText, string sDetail)
	{
		m_sDetail = sDetail;
		if (m_Text != null)
		{
			m_Text.text = sText;
		}
	}

	public void OnClickDetails()
	{
		UIConsole.GetInstance().ShowDetails(m_sDetail);
	}
}
