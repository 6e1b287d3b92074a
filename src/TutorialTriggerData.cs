/*
 * Reads one tutorial's start trigger from XML and decides whether a fired trigger event should
 * start that tutorial. The event's parameters are checked against positional conditions, and
 * optional pairs of evaluated expressions and conditions must also pass.
 */
using UnityEngine;
using System.Xml;

using Solmevio.Localization;
using Solmevio;
using Solmevio.Utils;
using Solmevio.NGUI;
using Solmevio.XML;
using Solmevio.Spawnpool;
using Solmevio.Trigger;




public class TutorialTriggerData : BaseXMLData
{
	protected string m_sName; 
	protected string m_sTriggerName;
	protected string[] m_vTriggerCondition;
	protected string[] m_vEvalValue;
	protected string[] m_vEvalCondition;
	
	public TutorialTriggerData()
	{

	}
	
	public override void SetXmlNode (XmlNode pNode) 
	{
		
		base.SetXmlNode(pNode);
		
		if (pNode != null)
		{
			// Set Name
			m_sName = GetStringAttribute("name");
			
			
			//-- Trigger Start --//
			string sTriggerName = GetString("Trigger");
			
			if (string.IsNullOrEmpty(sTriggerName))
			{
				// A missing trigger only logs a warning; m_sTriggerName stays null, so
				// GetTriggerEventName returns null.
				Debug.LogWarning(m_sName +" Does not have a tutorial trigger! Will never start!");
			}
			else
			{
				m_sTriggerName = TutorialHelper.ConvertValueTriggerName(sTriggerName);
			}
			
			m_vTriggerCondition = GetStringArray("TriggerCondition");
			//-- Trigger End --//

			m_vEvalValue = GetStringArray("EvalValue");
			m_vEvalCondition = GetStringArray("EvalCondition");

			
		}
	}

	public string GetTriggerEventName()
	{
		return m_sTriggerName;
	}
	public string GetTutorialGroupName()
	{
		return m_sName;
	}

	public virtual bool IsValidated(RenrenorTriggerEvent pEvent)
	{
		bool bValid = false;
		// With no TriggerCondition the tutorial is valid at once, and the eval pairs are not
		// checked at all.
		if (m_vTriggerCondition == null)
		{
			bValid = true;
		}
		else if (IsValidatedTrigger(pEvent) && IsValidatedEval()) // the trigger and the eval is needed
		{
			bValid = true;
		}
		
		return bValid;
	}
	
	public virtual bool IsValidatedTrigger(RenrenorTriggerEvent pEvent)
	{
		bool bResult = true;
		
		object[] vParam = pEvent.GetParams();
		if (vParam != null && vParam.Length > 0)
		{
			// Only the first min(parameters, conditions) positions are compared. Empty conditions
			// are skipped, and the loop stops at the first failure.
			for (int a = Mathf.Min(vParam.Length, m_vTriggerCondition.Length), b = 0; b < a; b++)
			{
				string sValue = m_vTriggerCondition[b];
				
				if (string.IsNullOrEmpty(sValue))
					continue;
				
				object pEventParam = vParam[b];
				
				bResult = RenrenorGeneralUtility.IsValueInValidation(pEventParam, sValue);
				
				if (!bResult)
				{
					break;
				}
			}
		}
		
		return bResult;
	}
	
	public virtual bool IsValidatedEval()
	{
		
		bool bResult = true;
		if (!HasEvalValidation())
			return bResult;
		
		for (int a = 0; a < m_vEvalValue.Length; a++)
		{
			string evalvalue = m_vEvalValue[a];
			string evalcondition = m_vEvalCondition[a];
			
			// Each value expression is evaluated and its result is tested against the condition at
			// the same index. The loop stops at the first failure.
			object data = RenrenorEval.Eval(evalvalue, RenrenorEval.EVAL_OPTIONS.FullAccess);
			bResult = RenrenorGeneralUtility.IsValueInValidation(data,evalcondition);
			
			if (!bResult)
				break;
		}
		
		return bResult;
	}
	
	public bool HasEvalValidation()
	{
		bool bHas = false;
		
		// The value and condition lists must be non-empty and equal in length; otherwise
		// IsValidatedEval treats the eval check as passed.
		if (m_vEvalValue != null && m_vEvalCondition != null && m_vEvalValue.Length > 0 && m_vEvalCondition.Length == m_vEvalValue.Length)
			bHas = true;
		
		return bHas;
	}
}
