/*
 * Places an animated arrow sprite next to a UI widget and points it at that widget. SetTarget
 * stores the target and a side, and SetArrowPosition turns the arrow and derives an offset from
 * half the widget's size. Each LateUpdate that has a target and a sprite moves this object onto
 * the target and puts the arrow at that offset plus the one from SetOffset.
 */
using UnityEngine;


public class TutorialArrow : AutoReferenceMonoBehaviour, Solmevio.NGUI.IColorable
{
	public enum ARROW_POSITION
	{
		TOP,
		RIGHT,
		BOTTOM,
		LEFT
	}

	[SerializeField]	protected UISpriteAnimation m_spriteArrow;

	protected Transform 	m_tArrow;
	protected UIWidget		m_pUITargetRenderer;
	/// <summary>
	/// Frame rate read from the sprite in Awake; SetTarget falls back to it when a setting gives
	/// none, so an earlier override does not stick.
	/// </summary>
	protected int			m_iDefaultFrameRate;
	protected Transform		m_tTarget;

	private Transform 		m_tTransform;

	protected static float 			ANIMATION_ARROW_MOVE_AMOUNT = 15f;
	protected static float?			m_fPosZ					= null;
	protected float 				m_fTimerAnimation;

	protected Vector3				m_vPositionOffset;
	protected ARROW_POSITION		m_eArrowPosition;
	protected Vector3				m_vOffset;
	protected Vector3				m_vPreOffset;

	// Use this for initialization
	protected void Awake()
	{
		if (m_spriteArrow != null)
		{
			m_iDefaultFrameRate = m_spriteArrow.framesPerSecond;
		}
	}
	
	// Update is called once per frame
	protected void LateUpdate ()
	{
		// Running in LateUpdate lets the arrow follow where the target ended up after this frame's
		// Update calls.
		if (m_tTarget != null)
		{
			UpdatePositionInGUI();
		}
	}
	
	protected Transform GetTransform()
	{
		if (m_tTransform == null)
		{
			m_tTransform = transform;
		}

		return m_tTransform;
	}
	
	protected void UpdatePositionInGUI()
	{
		if (m_tTarget == null || m_spriteArrow == null)
		{
			return;
		}
		
		Vector3 targetPosition = GetTargetPosition();

		GetTransform().position = targetPosition;
		GetTransform().localScale = Vector3.one;

		// For RIGHT on a widget of local size 200 by 100, m_vPositionOffset is (100, 0, 0); after
		// SetOffset(0, 10, 0) the arrow sits at (100, 10, 0).
		GetTransformArrow().localPosition = m_vPositionOffset + m_vOffset;
	}

	protected Vector3 GetTargetPosition()
	{
		return m_pUITargetRenderer.cachedTransform.position;
	}

	public void SetTarget(TutorialArrowSetting pSetting)
	{
		// A null setting clears the target, which stops LateUpdate from moving the arrow.
		if (pSetting == null)
		{
			SetTarget(null, ARROW_POSITION.BOTTOM);

			return;
		}

		SetTarget(pSetting.m_tTarget, pSetting.m_eArrowPosition);
		if (IsTargetUIObject())
		{
			SetOffset(pSetting.m_vOffset);
		}
		else
		{
			SetPreOffset(pSetting.m_vOffset);
		}

		if (m_spriteArrow != null)
		{
			int iFrameRate = m_iDefaultFrameRate;
			if (pSetting.m_iFrameRate.HasValue == true)
			{
				iFrameRate = pSetting.m_iFrameRate.Value;
			}

			m_spriteArrow.framesPerSecond = iFrameRate;
			if (pSetting.m_iFrameStart.HasValue)
			{
				m_spriteArrow.SetFrame(pSetting.m_iFrameStart.Value);
			}
		}
	}

	public void SetTarget(Transform tTarget, ARROW_POSITION eArrowPosition)
	{
		m_tTarget 		= tTarget;
		// Both offsets are cleared here, so any SetOffset call must come after SetTarget, as
		// SetTarget(TutorialArrowSetting) does.
		m_vOffset 		= Vector3.zero;
		m_vPositionOffset = Vector3.zero;

		if (tTarget != null)
		{
			// GetTargetPosition and SetArrowPosition read this widget, so the target needs a
			// UIWidget.
			m_pUITargetRenderer 	= tTarget.GetComponent<UIWidget>();

			SetArrowPosition(eArrowPosition);
		}
	}

	public void SetArrowPosition(ARROW_POSITION eArrowPosition)
	{
		m_eArrowPosition = eArrowPosition;

		Vector3 vDirectionEuler = Vector3.zero;
		Vector3 vWidgetSize = Vector3.zero;
		if (IsTargetUIObject() == true)
		{
			vWidgetSize = m_pUITargetRenderer.localSize * 0.5f;
		}

		// Each case turns the arrow around z (0 TOP, -90 RIGHT, 180 BOTTOM, 90 LEFT) and pushes it
		// out along that side; BOTTOM with localSize (200, 100) gives (0, -50, 0).
		switch (eArrowPosition)
		{
			case ARROW_POSITION.TOP:
				vDirectionEuler = new Vector3(0f, 0f, 0f);

				m_vPositionOffset = new Vector3(0f, vWidgetSize.y, 0f);
				break;
			case ARROW_POSITION.RIGHT:
				vDirectionEuler = new Vector3(0f, 0f, -90f);

				m_vPositionOffset = new Vector3(vWidgetSize.x, 0f, 0f);
				break;
			case ARROW_POSITION.BOTTOM:
				vDirectionEuler = new Vector3(0f, 0f, 180f);

				m_vPositionOffset = new Vector3(0f, -vWidgetSize.y, 0f);
				break;
			case ARROW_POSITION.LEFT:
				vDirectionEuler = new Vector3(0f, 0f, 90f);

				m_vPositionOffset = new Vector3(-vWidgetSize.x, 0f, 0f);
				break;
		}

		GetTransformArrow().localEulerAngles = vDirectionEuler;
	}
	
	protected bool IsTargetUIObject()
	{
		return true;
	}

	protected Transform GetTransformArrow()
	{
		// The sprite's transform is looked up once and cached; without a sprite this returns null.
		if (m_tArrow == null && m_spriteArrow != null)
		{
			m_tArrow = m_spriteArrow.GetSprite().cachedTransform;
		}
		
		return m_tArrow;
	}

	public void SetOffset(Vector3 vOffset)
	{
		m_vOffset = vOffset;
	}

	public void SetPreOffset(Vector3 vOffset)
	{
		m_vPreOffset = vOffset;
	}
	public void SetColorAlpha(float a)
	{
		if (m_spriteArrow != null)
		{
			m_spriteArrow.GetSprite().SetColorAlpha(a);
		}
	}

	public Color Color
	{
		get
		{
			// Without an arrow sprite the getter reports white and the setter does nothing.
			if (m_spriteArrow != null)
			{
				return m_spriteArrow.GetSprite().Color;
			}
			else
			{
				return Color.white;
			}
		}
		set
		{
			if (m_spriteArrow != null)
			{
				m_spriteArrow.GetSprite().Color = value;
			}
		}
	}
}
