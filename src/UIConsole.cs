/*
 * An in-game log console that clones a template row for each message, keeps the clones in a list
 * and scrolls to the newest. When the flag is set at Start, Unity's log callback feeds it too:
 * errors, asserts and exceptions show in red, warnings in orange. The Q key or the open button
 * toggles the panel, and ShowDetails fills a popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Solmevio.Patterns;

public class UIConsole : SingletonComponent<UIConsole>
{
	public GameObject m_Visual;
	public ScrollRect m_Scroll;
	public GameObject m_LogTemplate;
	public bool m_UseApplicationReceiver;

	[Header("Detail Popup")]
	public GameObject m_LogDetails;
	public Text m_LogDetailsTxt;

	public List<UIConsoleLog> m_LogList = new List<UIConsoleLog>();

	private void Start()
	{
		m_Visual.SetActive(false);
		if (m_UseApplicationReceiver)
		{
			Application.logMessageReceived += Application_logMessageReceived;
		}
	}

	private void OnDestroy()
	{
		// Removing a handler that was never added is harmless, so this runs even when the flag was
		// off.
		Application.logMessageReceived -= Application_logMessageReceived;
	}

	void Application_logMessageReceived(string condition, string stackTrace, LogType type)
	{
		switch (type)
		{
			case LogType.Error:
			case LogType.Assert:
			case LogType.Exception:
				LogError(condition, stackTrace);
				break;
			case LogType.Warning:
				LogWarning(condition, stackTrace);
				break;
			case LogType.Log:
			default:
				Log(condition, stackTrace);
				break;
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Q)) m_Visual.SetActive(!m_Visual.activeSelf);
	}

	public void LogError(string sText, string sDetail)
	{
		Log("\n<color=red>" + sText + "</color>", sDetail);
	}

	public void LogWarning(string sText, string sDetail)
	{
		Log("\n<color=orange>" + sText + "</color>", sDetail);
	}

	public void Log(string sText, string sDetail)
	{
		// Cloning under the template's parent puts the new row in the same scroll content.
		GameObject newObj = Instantiate(m_LogTemplate, m_LogTemplate.transform.parent) as GameObject;
		UIConsoleLog comp = newObj.GetComponent<UIConsoleLog>();

		comp.Log(sText, sDetail);
		comp.gameObject.SetActive(true);

		m_LogList.Add(comp);

		// A vertical scrollbar value of 0 is the bottom, so the newest row is shown.
		m_Scroll.verticalScrollbar.value = 0;
	}

	public void OnClickOpen()
	{
		m_Visual.SetActive(!m_Visual.activeSelf);
	}

	public void OnClickClose()
	{
		m_Visual.SetActive(false);
	}

	public void OnClickCloseDetails()
	{
		m_LogDetails.SetActive(false);
	}

	public void OnClickClear()
	{
		// Only tracked clones are destroyed; the template itself stays.
		for (int i = m_LogList.Count - 1; i >= 0; i--)
		{
			Destroy(m_LogList[i].gameObject);
		}

		m_LogList.Clear();
	}

	public void ShowDetails(string sDetail)
	{
		m_LogDetailsTxt.text = sDetail;
		m_LogDetails.SetActive(true);
	}

}
