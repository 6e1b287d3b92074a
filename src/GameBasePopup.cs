/*
 * Base popup that adds optional close-on-shadow-click, a one-shot callback that runs after the
 * popup goes to sleep, and extra rules for the back button. It also offers two show/hide animation
 * styles: NGUI play-tweens found under the popup, and an EZAnimation scale between 1.3 and 1. The
 * show variants hold the panel at alpha 0 for one frame before revealing it. Each variant calls
 * OnShow or OnHide when it finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Solmevio.NGUI;
using Solmevio.Trigger;

public class GameBasePopup : UIPopup 
{
	[Header("GameBasePopup")]
	[SerializeField]
	protected UIWidget			m_tContainer;

	[Tooltip("When true, will close the popup when shadow (background out of popup) is clicked")]
	[SerializeField]
	protected bool 				m_bCloseOnClickShadow = false;

	/// <summary>
	/// One-shot callback stored by CloseAndDoSomething and consumed in OnSleep.
	/// </summary>
	protected System.Action m_delOnSleep;

	protected override void Awake()
	{
		// Closing on shadow click needs the popup to be modal with input on the shadow. These
		// flags are set before base.Awake so they are already in place when it runs.
		if( m_bCloseOnClickShadow )
		{
			m_bModal = true;
			m_bShadowReceiveInput = true;
		}
		base.Awake();
	}

	protected override void OnSleep()
	{
		base.OnSleep();
		// Cleared after invoking so the callback fires only once per close.
		if( m_delOnSleep != null )
		{
			m_delOnSleep();
			m_delOnSleep = null;
		}
	}
	
	/// <summary>
	/// Back input is refused when a close button exists but is inactive, when the shadow takes
	/// input without closing the popup, or while the loading screen is shown.
	/// </summary>
	protected override bool IsBackInputEnabled()
	{
		bool bIsEnabled = base.IsBackInputEnabled();
		if( bIsEnabled )
		{
			if( ( m_buttonClose != null )
			&& !m_buttonClose.gameObject.activeSelf )
			{
				bIsEnabled = false;
			}
			else if( m_bShadowReceiveInput && !m_bCloseOnClickShadow )
			{
				bIsEnabled = false;
			}
			else if( Loading.IsShowLoading() )
			{
				bIsEnabled = false;
			}
		}

		return bIsEnabled;
	}

	protected override void OnInputBack()
	{
		// While PopUpManager has child popups, the back press goes to RenrenorBackButton instead
		// of the base handling.
		if( Singleton<PopUpManager>.Instance.transform.childCount > 0 )
		{
			Singleton<RenrenorBackButton>.Instance.DoBack();
		}
		else
		{
			base.OnInputBack();
		}
	}

	protected virtual UIPlayTween[] FindAndPlayTweens( bool bShow )
	{
		return RenrenorNGUITools.PlayTweenAll( bShow, gameObject, null );
	}
	
	
	protected void DoShowAnimationPatternTween()
	{
		StartCoroutine(_DoShowAnimationPatternTween());
	}

	IEnumerator _DoShowAnimationPatternTween()
	{
		GetPanel().alpha = 0.0f;
		
		// Waits one frame with the panel invisible before making it visible and starting the
		// tweens.
		yield return null;

		GetPanel().alpha = 1.0f;

		UIPlayTween[] vTweens = FindAndPlayTweens( true );
		
		// Resumes only after every started tween has finished, then completes the show through
		// OnShow.
		yield return new WaitFinishPlayTween( vTweens );
		
		OnShow(null);
	}

	protected void DoHideAnimationPatternTween()
	{
		StartCoroutine(_DoHideAnimationPatternTween());
	}

	IEnumerator _DoHideAnimationPatternTween()
	{
		UIPlayTween[] vTweens = FindAndPlayTweens( false );
		
		yield return new WaitFinishPlayTween( vTweens );
		
		OnHide(null);
	}

	protected void DoShowAnimationPattern1()
	{
		StartCoroutine(_DoShowAnimationPattern1());
	}
	
	IEnumerator _DoShowAnimationPattern1()
	{
		GetPanel().alpha = 0.0f;
		
		yield return null;

		ShowAnimationPattern1();
	}

	/// <summary>
	/// ClearAnimator drops any running main animation first, so this scale (1.3 down to 1 with
	/// back-out easing) replaces it. OnShow runs on completion.
	/// </summary>
	protected void ShowAnimationPattern1()
	{
		ClearAnimator();
		
		GetPanel().alpha = 1.0f;
		
		m_pMainAnimator = AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.FromTo, 1.3f*Vector3.one, Vector3.one,
		                                  new EZAnimation.Interpolator(EZAnimation.backOut), GetShowAnimDur(), 0.0f, null,
		                                  new EZAnimation.CompletionDelegate(this.OnShow));
	}
	

	protected void DoHideAnimationPattern1()
	{
		ClearAnimator();

		// Mirror of the show scale: 1 up to 1.3 with back-in easing, ending in OnHide.
		m_pMainAnimator = AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.one, 1.3f*Vector3.one,
		                                  new EZAnimation.Interpolator(EZAnimation.backIn), GetHideAnimDur(), 0.0f, null,
		                                  new EZAnimation.CompletionDelegate(this.OnHide));
	}

	public void CloseAndDoSomething( System.Action delOnSleep )
	{
		// The callback is stored only when Close reports success; otherwise it is dropped and
		// never runs.
		if( Close() )
		{
			m_delOnSleep = delOnSleep;
		}
	}
	
	public virtual void OnClickClose()
	{
		Close();
	}

	protected override void OnClickShadow(GameObject go)
	{
		base.OnClickShadow(go);
		
		// Fires the generic button-click event with the shadow object before closing, as a close
		// button press would.
		if( m_bCloseOnClickShadow )
		{
			RenrenorTriggerManager.TriggerEvent( PooksGameEvents.OnClickButton, go );
			OnClickCloseButton();
		}
	}

	/// <summary>
	/// Changes only this flag; the modal and shadow-input settings that Awake derived from it are
	/// not updated.
	/// </summary>
	public void SetClosePopupOnClickShadow( bool bEnabled )
	{
		m_bCloseOnClickShadow = bEnabled;
	}
}
