/*
 * Holds the configuration of one tutorial step, filled either from an XML node by SetXmlNode or
 * through chainable setters, and applies its visual parts at run time. SetXmlNode stores the arrow
 * target and focus widgets only as string expressions; SetArrowsVisible and SetFocus resolve them
 * into UI widgets when they run, spawning arrows from a pool and moving focus widgets under the
 * tutorial popup. Start and end hooks run through DoStartDelegate and DoEndDelegate. IsValidated
 * decides whether a trigger event's parameters meet the finishing conditions. Show and hide calls
 * must come in pairs, since hiding relies on state saved while showing.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

using Solmevio.Localization;
using Solmevio;
using Solmevio.Utils;
using Solmevio.NGUI;
using Solmevio.XML;
using Solmevio.Spawnpool;
using Solmevio.Trigger;

[System.Diagnostics.DebuggerDisplay("{DebuggerDisplay}")]
public class TutorialSettings : BaseXMLData
{
	public string m_sName;
	public bool m_bShowBorders 		= false;
	public 	enum LOCK_INPUT_TYPE
	{
		Free,
		Locked,
		TapToStep
	}
	public LOCK_INPUT_TYPE m_eLockInputType 	= LOCK_INPUT_TYPE.Free;
	public enum BACK_ACTION
	{
		Default,
		Skip,
		Finish,
		Ignore
	}
	public BACK_ACTION m_eBackAction	= BACK_ACTION.Default;
	/// <summary>
	/// A value above zero turns auto finish on (see IsAutoFinish); zero or a negative value turns
	/// it off. The same rule applies to m_fAutoCancel.
	/// </summary>
	public float m_fAutoFinish			= 0f;
	public float m_fAutoCancel			= 0f;
	/// <summary>
	/// -1 marks the message as a string key held in m_sMessageId rather than a numeric text id;
	/// GetMessage branches on this.
	/// </summary>
	public int m_iMessageId;
	public string m_sMessageId;
	public Vector3 m_vMessageOffset;
	public Vector3 m_vMessageMageOffset;
	/// <summary>
	/// Null means no custom background, and GetMessageBackgroundColor then falls back to white.
	/// </summary>
	public Color? m_cMessageBackgroundColor = null;

	public object m_DataOnStart     = null;
	public object m_DataOnEnd       = null;
	
	public Action<object> m_delOnStart  = null;
	public Action<object> m_delOnEnd    = null;
	
	public Action m_delOnStartSimple  = null;
	public Action m_delOnEndSimple    = null;
	
	/// <summary>
	/// Parallel by index to m_vArrows. When m_sArrowTargetEval is set, only slot 0 gets its target
	/// from that expression.
	/// </summary>
	protected TutorialArrowSetting[] m_vArrowSettings 	= null;
	protected TutorialArrow[] m_vArrows				= null;
	protected string m_sArrowTargetEval				= null;
	
	protected bool m_bFocusCheckPanel					= false;
		
	/// <summary>
	/// Raw expressions from XML. InitEvalFocusTargets turns them into widgets each time focus is
	/// enabled.
	/// </summary>
	protected string[]  m_vFocusValueSource				= null;
	protected UIWidget[] m_vFocusTargets               	= null;
	/// <summary>
	/// Original parents, by the same index as m_vFocusTargets. It is non-null only while the
	/// targets are moved under the popup, and that is how SetFocus tells whether focus is active.
	/// </summary>
	protected Transform[] m_vFocusTargetsParent			= null;
	/// <summary>
	/// Only the last panel raised is remembered, so only that one is reset when focus is disabled.
	/// </summary>
	protected UIPanel m_pPanelChanged					= null;

	protected string[] m_vFinishingTrigger					= null;
	/// <summary>
	/// Matched by position against the trigger event's parameters in IsValidatedTrigger.
	/// </summary>
	protected string[] m_vFinishTriggerCondition           	= null;
	protected RenrenorTriggerEvent m_pEvent			= null;
    protected string	m_sCommandOnStart        = null;
    protected string	m_sCommandOnFinish       = null;

    protected Vector3	m_vMaskPosition		   = default (Vector3);
    protected Vector2	m_vMaskSize			   = default (Vector2);
    protected float? 	m_fMaskAlpha		   = null;
    
    /// <summary>
    /// Three states: true pauses, false unpauses, and null does neither.
    /// </summary>
    protected bool?		m_bPauseState		   = null;

	public TutorialSettings()
	{
	}
	
	public TutorialSettings(string sName)
		: base()
	{
		m_sName = sName;
	}
	public bool HasBorder()
	{
		return m_bShowBorders;
	}
	public bool EndsWithTap()
	{
		if (m_eLockInputType == LOCK_INPUT_TYPE.TapToStep)
			return true;
		return false;
	}
	public bool IsLockInput()
	{
		return m_eLockInputType == LOCK_INPUT_TYPE.Locked;
	}
	public BACK_ACTION GetBackAction()
	{
		return m_eBackAction;
	}
	public bool IsAutoFinish()
	{
		return m_fAutoFinish > 0f;
	}
	public bool IsAutoCancel()
	{
		return m_fAutoCancel > 0f; 
	}
	public bool HasMessage()
	{
		if (Lokaki.HasText(m_iMessageId) || m_sMessageId != null)
			return true;
		return false;
	}
	public string GetMessage()
	{
		// Numeric ids go through Lokaki; -1 switches to the string key looked up in StringTable.
		if (m_iMessageId != -1)
			return Lokaki.GetText(m_iMessageId);
		return StringTable.GetText(m_sMessageId);
	}
	public bool HasMessageBackgroundColor()
	{
		return m_cMessageBackgroundColor.HasValue;
	}
	public Color GetMessageBackgroundColor()
	{
		return m_cMessageBackgroundColor.GetValueOrDefault(Color.white);
	}
	public Vector3 GetMessageMageOffset()
	{
		return m_vMessageMageOffset;
	}

	/// <summary>
	/// An array that holds only null entries counts as having no arrow.
	/// </summary>
	public bool HasArrow()
	{
		if (m_vArrowSettings != null)
		{
			for (int a = 0; a < m_vArrowSettings.Length; a++)
			{
				if (m_vArrowSettings[a] != null)
					return true;
			}
		}
		return false;
	}

	public TutorialSettings SetBordersVisible(bool bVisible)
	{
		m_bShowBorders = bVisible;
		return this;
	}
	
	/// <summary>
	/// Passing false leaves the current type unchanged, so it never reverts Locked or TapToStep
	/// back to Free.
	/// </summary>
	public TutorialSettings SetLocksInput(bool bLockInput)
	{
		if (bLockInput)
			m_eLockInputType = LOCK_INPUT_TYPE.Locked;
		return this;
	}
	
	public TutorialSettings SetBackAction(BACK_ACTION eAction)
	{
		m_eBackAction = eAction;
		return this;
	}
	
	public TutorialSettings SetAutoFinish(float fTime)
	{
		m_fAutoFinish = fTime;
		return this;
	}
	
	public TutorialSettings SetAutoCancel(float fTime)
	{
		m_fAutoCancel = fTime;
		return this;
	}
	
	/// <summary>
	/// Without an offset the message offset becomes Vector3.one. SetXmlNode always passes a value,
	/// so this default only applies to callers that omit it.
	/// </summary>
	public TutorialSettings SetMessage(int iTextId, Vector3? vOffset = null)
	{
		m_iMessageId = iTextId;
		if (vOffset.HasValue)
			m_vMessageOffset = vOffset.Value;
		else
			m_vMessageOffset = Vector3.one;
		return this;
	}
	
	public TutorialSettings SetFinishingTrigger(params string[] vEvent)
	{
		m_vFinishingTrigger = vEvent;
		return this;
	}
	
	/// <summary>
	/// Copies into a new trimmed array, so later changes to the caller's array have no effect here.
	/// </summary>
	public TutorialSettings SetFinishTriggerCondition(string[] vCondition)
	{
		if (vCondition != null)
		{
			m_vFinishTriggerCondition = new string[vCondition.Length];
			for (int a = 0; a < vCondition.Length; a++)
			{
				m_vFinishTriggerCondition[a] = vCondition[a].Trim();
			}
		}
		else
		{
			m_vFinishTriggerCondition = null;
		}
		return this;
	}
	
	public void SetStartDelegate(Action<object> del, object data)
	{
		m_delOnStart = del;
		m_DataOnStart = data;
	}
	
	public void SetStartDelegate(Action del)
	{
		m_delOnStartSimple = del;
	}
	
	public void SetEndDelegate(Action<object> del, object data)
	{
		m_delOnEnd = del;
		m_DataOnEnd = data;
	}
	
	public void SetEndDelegate(Action del)
	{
		m_delOnEndSimple = del;
	}
	
	public TutorialSettings SetPause(bool bPause)
	{
		m_bPauseState = bPause;
		return this;
	}
	
	public bool IsPause()
	{
		bool b = true;
		return m_bPauseState.HasValue && m_bPauseState.Value == b;
	}
	
	public bool IsUnpause()
	{
		return m_bPauseState.HasValue && !m_bPauseState.Value;
	}
	
	/// <summary>
	/// Clearing the expression keeps SetArrowsVisible from overwriting slot 0's explicit target.
	/// </summary>
	public void SetArrowTargets(params TutorialArrowSetting[] vSettings)
	{
		m_vArrowSettings = vSettings;
		m_sArrowTargetEval = null;
	}
	
	
	/// <summary>
	/// The result keeps the input's length, so indices stay aligned. A slot stays null when its
	/// transform is null or has no UIWidget. A null array leaves the previous targets in place.
	/// </summary>
	public void SetFocusTargets(params Transform[] vFocusTargets)
	{
		if (vFocusTargets == null)
			return ;

		m_vFocusTargets = new UIWidget[vFocusTargets.Length];
		for (int a = 0; a < vFocusTargets.Length; a++)
		{
			if (vFocusTargets[a] != null)
			{
				UIWidget pWidget = vFocusTargets[a].GetComponent<UIWidget>();
				if (pWidget != null)
				{
					m_vFocusTargets[a] = pWidget;
				}
			}
		}
	}
	
	public void SetFocusTargets(params UIWidget[] vFocusTargets)
	{
		m_vFocusTargets = vFocusTargets;
	}
	
	public bool HasFocus()
	{
		bool hasFocus = false;

		if (m_vFocusTargets != null && m_vFocusTargets.Length > 0 )
		{
			hasFocus = true;
		}

		return hasFocus;

	}
	
	/// <summary>
	/// Runs the start command first, then the simple delegate, then the data delegate. Each
	/// delegate is cleared after its call, so a second call runs only the command again.
	/// DoEndDelegate follows the same pattern.
	/// </summary>
	public void DoStartDelegate()
	{
		if (!String.IsNullOrEmpty(m_sCommandOnStart))
		{
			RenrenorEval.Eval(m_sCommandOnStart, RenrenorEval.EVAL_OPTIONS.FullAccess);
		}
		if (m_delOnStartSimple != null)
		{
			m_delOnStartSimple();
			m_delOnStartSimple = null;
		}
		if (m_delOnStart != null)
		{
			m_delOnStart(m_DataOnStart);
			m_delOnStart = null;
			m_DataOnStart = null;
		}
	}
	
	public void DoEndDelegate()
	{
		if (!String.IsNullOrEmpty(m_sCommandOnFinish))
		{
			RenrenorEval.Eval(m_sCommandOnFinish, RenrenorEval.EVAL_OPTIONS.FullAccess);
		}
		if (m_delOnEndSimple != null)
		{
			m_delOnEndSimple();
			m_delOnEndSimple = null;
		}
		if (m_delOnEnd != null)
		{
			m_delOnEnd(m_DataOnEnd);
			m_delOnEnd = null;
			m_DataOnEnd = null;
		}
	}

	/// <summary>
	/// Showing spawns one arrow per setting that has a target and fades them in over 0.3. Hiding
	/// fades them out and despawns each one with the same delay, so the fade can finish before the
	/// arrow returns to the pool.
	/// </summary>
	public void SetArrowsVisible(bool bVisible)
	{
		if (m_vArrowSettings == null)
			return ;
		
		SpawnPool pArrowPool = PoolManager.GetInstance().GetPool<SpawnPool>("TutorialArrowPool");
		if (pArrowPool == null)
		{
			return ;
		}
		
		if (bVisible)
		{		
			// Settings without a target leave a null slot here, which keeps arrows aligned with
			// m_vArrowSettings by index.
			m_vArrows = new TutorialArrow[m_vArrowSettings.Length];
			for (int a = 0; a < m_vArrowSettings.Length; a++)
			{
				TutorialArrowSetting pSetting = m_vArrowSettings[a];
				if (pSetting != null)
				{
					
					if (m_sArrowTargetEval != null && a == 0)
					{
						
						UIWidget pTarget = GetWidgetEval(m_sArrowTargetEval);
						if (pTarget != null)
						{
							m_vArrowSettings[a].m_tTarget = pTarget.cachedTransform;
						}
					}
					
					if (m_vArrowSettings[a].m_tTarget != null)
					{
						TutorialArrow pArrow = pArrowPool.Spawn<TutorialArrow>();
						if (pArrow != null)
						{
							pArrow.SetTarget(m_vArrowSettings[a]);
							
							m_vArrows[a] = pArrow;
						}
					}
				}
			}

			ClbFade.DoAlpha(m_vArrows, EZAnimation.ANIM_MODE.Enabled, 0, 1, new EZAnimation.Interpolator(EZAnimation.linear), 0.3f);
		}
		else if (m_vArrows != null)
		{
			float dur = 0.3f;
			// Copied into an IColorable array for the fade call; the arrows are then cleared from
			// m_vArrows right away, while the fade keeps its own array.
			IColorable[] pArr = new IColorable[m_vArrows.Length];
			Array.Copy(m_vArrows, pArr, pArr.Length);
			ClbFade.DoAlpha(pArr, EZAnimation.ANIM_MODE.Enabled, 1, 0, new EZAnimation.Interpolator(EZAnimation.linear), dur);
			for (int a = 0; a < m_vArrows.Length; a++)
			{
				if (m_vArrows[a] != null)
				{
					m_vArrows[a].SetTarget(null);
					pArrowPool.Despawn(m_vArrows[a].gameObject, dur); 
					
					m_vArrows[a] = null;
				}
			}
		}
		else
		{
			
			// Reached when hiding without a prior show: every arrow in the pool is despawned,
			// including arrows owned by other steps.
			pArrowPool.DespawnAll();
			Debug.LogWarning("Calling SetArrowsVisible(false) without calling SetArrowsVisible(true) before! Depawning ALL Arrows just in case");
		}
	}
	
	
	public bool HasTutorialFinishingTrigger()
	{
		bool bHas  = false;
		if (m_vFinishingTrigger != null)
		{
			for (int a = 0; a < m_vFinishingTrigger.Length; a++)
			{
				if (!string.IsNullOrEmpty(m_vFinishingTrigger[a]))
				{
					bHas = true;
					break;
				}
			}
		}
		
		return bHas;
	}
	
	public string[] GetTutorialFinishingTrigger()
	{
		return m_vFinishingTrigger;
	}
    /// <summary>
    /// Stores the event first, because IsValidatedTrigger reads it from m_pEvent. No conditions
    /// means any event finishes the step.
    /// </summary>
    public virtual bool IsValidated(RenrenorTriggerEvent pEvent)
    {
		bool bValid = false;
		
		m_pEvent = pEvent;
		
		if (m_vFinishTriggerCondition == null)
		{
			bValid = true;
		}
		else if (IsValidatedTrigger())
		{
			bValid = true;
		}
		
		return bValid;
    }
	
    /// <summary>
    /// Compares only up to the shorter of the parameter and condition lists. For example, with 3
    /// parameters and 2 conditions, only the first two are checked. Empty conditions act as
    /// wildcards, and an event with no parameters always passes. The loop stops at the first failed
    /// check.
    /// </summary>
    public virtual bool IsValidatedTrigger()
	{
		bool bResult = true;
		
		object[] vParam = m_pEvent.GetParams();
		if (vParam != null && vParam.Length > 0)
		{
			for (int a = Mathf.Min(vParam.Length, m_vFinishTriggerCondition.Length), b = 0; b < a; b++)
			{
				string sValue = m_vFinishTriggerCondition[b];
				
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
	
	protected void InitEvalFocusTargets()
	{
		if (m_vFocusValueSource != null)
		{
			// Widgets that fail to resolve are dropped, so indices here need not match
			// m_vFocusValueSource.
			List<UIWidget> lTargets = new List<UIWidget>(m_vFocusValueSource.Length);
			for (int a = 0; a < m_vFocusValueSource.Length; a++)
			{

				UIWidget pWidget = null;
				string sArg = m_vFocusValueSource[a].Trim();
				pWidget = GetWidgetEval(sArg);
				
				if (pWidget != null)
					lTargets.Add(pWidget);
			}
			SetFocusTargets(lTargets.ToArray());
		}
	}
	
	
	/// <summary>
	/// A command starting with a double quote is taken as a literal GameObject name: the first and
	/// last characters are stripped, so "\"Button\"" looks up Button. Any other command is
	/// evaluated, and the result is accepted as a UIWidget, another Component or a GameObject.
	/// UIWidget is tested before Component because it is itself a Component.
	/// </summary>
	protected UIWidget GetWidgetEval(string sCommand)
	{
		UIWidget pWidget = null;
		if (sCommand[0] == '"')
		{
			GameObject pGO = GameObject.Find(sCommand.Substring(1, sCommand.Length-2));
			if (pGO != null)
				pWidget = pGO.GetComponent<UIWidget>();
		}
		else
		{
			object pObject = RenrenorEval.Eval(sCommand, RenrenorEval.EVAL_OPTIONS.FullAccess);
			if (pObject is UIWidget)
			{
				pWidget = (UIWidget)pObject;
			}
			else if (pObject is Component)
			{
				Component pComponent = (Component)pObject;
				pWidget = pComponent.GetComponent<UIWidget>();
			}
			else if (pObject is GameObject)
			{
				GameObject pComponent = (GameObject)pObject;
				pWidget = pComponent.GetComponent<UIWidget>();
			}
		}
		
		return pWidget;
	}
	
	/// <summary>
	/// Enabling moves each target under the tutorial popup's transform and saves its old parent.
	/// With m_bFocusCheckPanel set, it also raises the first child UIPanel to sortingOrder 1.
	/// Disabling restores the parents and resets that panel to 0.
	/// </summary>
	public void SetFocus(bool bEnabled)
	{
		if (bEnabled)
		{
			InitEvalFocusTargets();
			
			// The parent check skips re-parenting when focus is already enabled, which stops the
			// popup from being saved as an original parent.
			if (m_vFocusTargets != null && m_vFocusTargetsParent == null)
			{
				TutorialPopup pPopup = UIPopupManager.GetPopup<TutorialPopup>(false);
					if (pPopup != null)
					{
						Transform tPopupLayer = pPopup.transform;

						m_vFocusTargetsParent = new Transform[m_vFocusTargets.Length];
						
						for (int a = 0; a < m_vFocusTargets.Length; a++)
						{
							if (m_vFocusTargets[a] != null)
							{
								Transform pTarget = m_vFocusTargets[a].cachedTransform;

								m_vFocusTargetsParent[a] = pTarget.parent;
								pTarget.parent = tPopupLayer;

								// NGUI must be told that the parent changed so that widgets
								// recompute which panel draws them.
								NGUITools.MarkParentAsChanged(m_vFocusTargets[a].gameObject);
								
								if (m_bFocusCheckPanel)
								{
									UIPanel pPanel = pTarget.GetComponentInChildren<UIPanel>();
									if (pPanel != null)
									{
										pPanel.sortingOrder = 1;

										m_pPanelChanged = pPanel;
									}
								}
							}
						}
					}
			}
		}
		else if (m_vFocusTargets != null && m_vFocusTargetsParent != null)
		{
			for (int a = 0; a < m_vFocusTargets.Length; a++)
			{
				UIWidget pWidget = m_vFocusTargets[a];
				if (pWidget != null)
				{
					pWidget.cachedTransform.parent = m_vFocusTargetsParent[a];
					
					NGUITools.MarkParentAsChanged(pWidget.gameObject);
					if (m_bFocusCheckPanel && m_pPanelChanged != null)
					{
						m_pPanelChanged.sortingOrder = 0;
					}
				}
			}
			
			// Cleared so the next enable saves parents again.
			m_vFocusTargetsParent = null;
		}
	}
	
	
	protected void InitEvalArrowTargets()
	{
		
	}
	
	
	public bool HasMask()
	{
		bool bResult = false;

		// A mask exists unless both its width and height are about zero. Position alone does not
		// count.
		if (Mathf.Approximately(0, m_vMaskSize.x) && Mathf.Approximately(0f, m_vMaskSize.y)) 
		{
			bResult = false;

		}
		else
		{
			bResult = true;
		}	
		return bResult;
	}
	
	
	public Vector3 GetMaskPosition()
	{
		return m_vMaskPosition;
	}
	
	public Vector3 GetMaskSize()
	{
		// m_vMaskSize is a Vector2, so the returned z is always 0.
		return m_vMaskSize;
	}
	
	public override void SetXmlNode(XmlNode pNode)
	{
		base.SetXmlNode(pNode);
		
		// Reset before parsing so that a node without a Message leaves no id from an earlier load.
		m_iMessageId = -1;
		m_sMessageId = null;
		
		// Pause wins when both Pause and Unpause nodes are present.
		if (HasNode("Pause"))
		{
			SetPause(true);
		}
		else if (HasNode("Unpause"))
		{
			SetPause(false);	
		}
		
		XmlAttribute pAttr = pNode.Attributes["name"];
		if (pAttr != null)
		{
			m_sName = pAttr.Value;
		}


		if(HasNode("LockInput"))
		{
			SetLocksInput(true);
		}

		// The Message value is "id[,lock]". For example, "12" gives text id 12 with TapToStep, and
		// "12,false" gives id 12 with the input type unchanged. A non-numeric first part such as
		// "INTRO" becomes the string key, with id -1.
		if (HasNode("Message"))
		{
			string value = GetString("Message", null);
			int messageId = 0;
			if(value!=null)
			{
				string[] vParam = value.Trim().Split(',');
				if (int.TryParse(vParam[0], out messageId))
				{
				}
				else
				{
					messageId = -1;
					m_sMessageId = vParam[0].Trim();
				}

				bool bLockInput = true;
				if (vParam.Length > 1)
				{
					string sInput = vParam[1].Trim();
					if (sInput == "0" || sInput.ToLowerInvariant() == "false")
					{
						bLockInput = false;
					}
					else
					{
						bLockInput = true;
					}
				}
				if (bLockInput)
				{
					m_eLockInputType = LOCK_INPUT_TYPE.TapToStep;
				}
			}

			Vector3 vMessageOffset = GetVector3("MessageOffset");
			SetMessage(messageId, vMessageOffset);

			m_vMessageMageOffset = GetVector3("MessageMageOffset");
			if (HasNode("MessageBackgroundColor"))
			{
				string sGradient = GetString("MessageBackgroundColor",null).Trim();

				RenrenorColor pCol = new RenrenorColor(sGradient);

				Color	previewColor = pCol;

				m_cMessageBackgroundColor = previewColor;
			}
		}
		
		if (HasNode("FinishTrigger"))
		{
			// Each trigger name is trimmed and converted before it is stored. Conditions are read
			// only inside this block, so FinishTriggerCondition without FinishTrigger is ignored.
			string[] vFinishTrigger = GetStringArray("FinishTrigger", null);
			for (int a = 0; a < vFinishTrigger.Length; a++)
			{
				vFinishTrigger[a] = TutorialHelper.ConvertValueTriggerName(vFinishTrigger[a].Trim());
			}
			SetFinishingTrigger(vFinishTrigger);
			
			if (HasNode("FinishTriggerCondition"))
			{
				SetFinishTriggerCondition(GetStringArray("FinishTriggerCondition", null));
			}
			else
			{
				SetFinishTriggerCondition(null);
			}
		}
		
		if (HasNode("FocusWidget"))
		{
			m_vFocusValueSource = GetStringArray("FocusWidget", null);
		}


		float fAutoFinish = 0f;
		// AutoFinish and AutoCancel are reassigned on every load, whether or not their nodes
		// exist.
		string sAutoFinish = GetString("AutoFinish", null);
		fAutoFinish = TutorialHelper.ConvertValueFloat(sAutoFinish);
		SetAutoFinish(fAutoFinish);
	
		
		float fAutoCancel = 0f;
		string sAutoCancel = GetString("AutoCancel", null);
		fAutoCancel = TutorialHelper.ConvertValueFloat(sAutoCancel);
		SetAutoCancel(fAutoCancel);
			
		
		if (HasNode("ArrowTarget"))
		{
			// Builds a single arrow setting with no target. SetArrowsVisible fills in the target
			// later by evaluating this expression into slot 0.
			m_sArrowTargetEval = GetString("ArrowTarget", null).Trim();
			TutorialArrow.ARROW_POSITION eArrowPos = GetEnum<TutorialArrow.ARROW_POSITION>("ArrowTargetPosition", TutorialArrow.ARROW_POSITION.TOP);
			TutorialArrowSetting pArrower = new TutorialArrowSetting(null, eArrowPos, null);
			pArrower.m_vOffset = GetVector3("ArrowTargetOffset");
			
			if (HasNode("ArrowTargetFrameRate"))
			{
				pArrower.m_iFrameRate = GetInt("ArrowTargetFrameRate");
			}
			if (HasNode("ArrowTargetFrameStart"))
			{
				pArrower.m_iFrameStart = GetInt("ArrowTargetFrameStart");
			}
			m_vArrowSettings = new TutorialArrowSetting[]{pArrower};
		}
		
		if (HasNode("FocusWidgetWithPanel"))
		{
			m_bFocusCheckPanel = true;
		}
	
		
		m_sCommandOnFinish = GetString("CommandOnFinish");
		m_sCommandOnStart = GetString("CommandOnStart");
	
		if (HasNode("MaskSize"))
		{
			// MaskPosition and MaskAlpha are read only when MaskSize exists; the z of the size is
			// discarded when it is stored as a Vector2.
			m_vMaskSize = GetVector3("MaskSize");
			m_vMaskPosition = GetVector3("MaskPosition");
			if (HasNode("MaskAlpha"))
				m_fMaskAlpha = GetFloat("MaskAlpha");
		}
	}


	public string DebuggerDisplay
	{
		get
		{
				return string.Format("{0}", m_sName);

		}
	}
}
