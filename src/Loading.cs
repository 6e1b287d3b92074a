using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The loading overlay that covers the screens while something loads. Each caller shows it under
/// its own key, and it stays up until every key has closed it. It holds a message and, when
/// enabled, a cancel button that runs the cancel action.
/// </summary>
public static class Loading
{
	private static readonly HashSet<string> m_lKeys = new HashSet<string>();
	private static Action m_delCancel = null;

	private static GameObject m_pOverlay = null;
	private static UILabel m_labelMessage = null;
	private static GameObject m_pCancelButton = null;

	/// <summary>
	/// Tapping it runs the cancel action.
	/// </summary>
	private class CancelButton : MonoBehaviour
	{
		private void OnClick()
		{
			if (m_delCancel != null)
			{
				m_delCancel();
			}
		}

		private void OnMouseUpAsButton()
		{
			OnClick();
		}
	}

	/// <summary>
	/// Shows the overlay for sKey with the message (null keeps the current one) and the cancel
	/// button on or off.
	/// </summary>
	public static void ShowLoading(string sKey, string sMessage, bool bCancelEnabled)
	{
		m_lKeys.Add(sKey);

		GetOverlay().SetActive(true);
		if (sMessage != null)
		{
			SetMessage(sMessage);
		}
		SetCancelEnabled(bCancelEnabled);
	}

	/// <summary>
	/// Takes sKey's request back; the overlay hides once no key holds it, or at once with bForce.
	/// The message and the cancel action are cleared when it hides.
	/// </summary>
	public static void CloseLoading(string sKey, bool bForce)
	{
		m_lKeys.Remove(sKey);
		if (bForce)
		{
			m_lKeys.Clear();
		}

		if (m_lKeys.Count == 0 && m_pOverlay != null)
		{
			SetMessage(string.Empty);
			SetCancelEnabled(false);
			m_delCancel = null;
			m_pOverlay.SetActive(false);
		}
	}

	public static bool IsShowLoading()
	{
		return m_lKeys.Count > 0;
	}

	public static void SetMessage(string sMessage)
	{
		GetOverlay();
		m_labelMessage.text = sMessage;
	}

	public static void SetCancelEnabled(bool bEnabled)
	{
		GetOverlay();
		m_pCancelButton.SetActive(bEnabled);
	}

	public static void SetCancelAction(Action delCancel)
	{
		m_delCancel = delCancel;
	}

	/// <summary>
	/// The overlay object "Loading" (with "Message" and "Cancel" under it), made on first use and
	/// kept across scenes.
	/// </summary>
	private static GameObject GetOverlay()
	{
		if (m_pOverlay == null)
		{
			m_pOverlay = new GameObject("Loading");
			UnityEngine.Object.DontDestroyOnLoad(m_pOverlay);

			GameObject pMessage = new GameObject("Message");
			pMessage.transform.parent = m_pOverlay.transform;
			m_labelMessage = pMessage.AddComponent<UILabel>();

			m_pCancelButton = new GameObject("Cancel");
			m_pCancelButton.transform.parent = m_pOverlay.transform;
			m_pCancelButton.AddComponent<CancelButton>();
			m_pCancelButton.SetActive(false);

			m_pOverlay.SetActive(false);
		}
		return m_pOverlay;
	}
}
