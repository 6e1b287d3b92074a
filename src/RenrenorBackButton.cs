/*
 * Keeps a stack of back-navigation callbacks and runs the newest one when Escape is pressed.
 * AddCallback pushes onto index 0 and RemoveCallback drops a callback. Update calls DoBack only
 * once m_fMinTimeToBack seconds have passed since the last back and the popup manager reports it
 * is free. DoBack invokes the top callback without removing it, then raises the back-pressed
 * trigger event.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Solmevio.NGUI;
using Solmevio.Trigger;
using Solmevio.Utils.Extensions.Reflection;

public class RenrenorBackButton : Singleton<RenrenorBackButton> 
{
	private float m_fElapsedTime = 0;
	
	[SerializeField] 
	private bool m_bPrintLog = true;

	[SerializeField] 
	private float m_fMinTimeToBack = 1.25f;

	private List<Action> m_lCallbacks = new List<Action>();

	public void AddCallback(Action pCallback) {
		m_lCallbacks.Insert(0, pCallback);
		if(m_bPrintLog) {
			PrintLog();
		}
	}

	public void RemoveCallback(Action pCallback) {
		m_lCallbacks.Remove(pCallback);
		if(m_bPrintLog) {
			PrintLog();
		}
	}

	protected virtual void Update() 
	{
		if(Input.GetKeyDown(KeyCode.Escape) && m_fElapsedTime >= m_fMinTimeToBack) 
		{			
			// Returning here skips both the timer reset and the increment, so Escape does nothing
			// while a popup is open.
			if (!UIPopupManager.GetInstance().IsFreePopup())
			{
				return;
			}

            m_fElapsedTime = 0;
			DoBack();
		}
		else 
		{
			m_fElapsedTime += Time.deltaTime;
		}
	}

	public void DoBack() {
		if(m_lCallbacks.Count > 0) {
			Action action = m_lCallbacks[0];
			action.Invoke();
			RenrenorTriggerManager.TriggerEvent("ZENVILIX_ONBACK_BUTTON_PRESSED");
		}
	}	

	private void PrintLog() {
		if(gameObject != null) {
			string strList = string.Empty;
			if(m_lCallbacks.Count > 0) {
				strList = "[" + gameObject.name + "]: Callbacks present";
				for(int i = 0; i < m_lCallbacks.Count; i++) {
					string strMethodName = m_lCallbacks[i].Method.Name; 
					strList += " {" + strMethodName + "}";
				}
			} 
			else {
				strList = "[" + gameObject.name + "]: No callbacks!";
			}

			Debug.Log(strList);
		}
	}
}
