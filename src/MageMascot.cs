/*
 * Drives a single animated mage mascot sprite between fixed screen spots, tweening its world
 * position and uniform scale with iTween and switching its skeleton animation while it moves.
 * Callers either pass a preset screen from MascotPositionEnum or a raw point, and can push the
 * current spot onto a stack to fly back to later. A one-shot callback set through SetCallback
 * fires when the next movement tween completes. Start must run before AddLastPosition or
 * ReturnToLastPosition, since it creates the position stack. It also places the mascot off-screen
 * top-right instantly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using Solmevio.Utils;

public class MageMascot : Singleton<MageMascot> 
{
	#region attributes
	/// <summary>
	/// World-space targets used by the enum overload of MoveTo; they are static fields, so changing
	/// one at runtime affects every later move.
	/// </summary>
	public class MascotPreDefPositions
	{
		public static Vector2 MainMenu = new Vector2(5002.63f,2.4f);
		public static Vector2 RateMePopUp = new Vector2(5002.63f, 1.54f);
		public static Vector2 ChapterCompletePopUp = new Vector2(0f, 0f);
		public static Vector2 BattleModeLockedPopUp = new Vector2(5002.63f, 0.7f);
		public static Vector2 CrystalShop = new Vector2(5003f, 1.9f);
		public static Vector2 OutOfScreenR = new Vector2(5010f, 2);
		public static Vector2 OutOfScreenTR = new Vector2(5010f, 3.49f);
		public static Vector2 TipsScreen = new Vector2(4999.98f, 1.1f);

	}

	/// <summary>
	/// Uniform scales paired with the preset positions; ScaleTo applies each one to both x and y.
	/// </summary>
	public class MascotPreDefScales
	{
		public static float MainMenu = 0.4f;
		public static float RateMePopUp = 0.29f;
		public static float ChapterCompletePopUp = 0.4f;
		public static float BattleModeLockedPopUp = 0.4f;
		public static float CrystalShop = 0.29f;
		public static float OutOfScreen = 0.29f;
		public static float Tutorial = 0.4f;
		public static float TipsScreen = 0.4f;
	}

	/// <summary>
	/// Sorting orders for the mascot mesh; the wand particles are drawn one above whichever value
	/// is used.
	/// </summary>
	public class MascotRenderingOrder
	{
		public const int BehindPopUp = -2;
		public const int OnTop = 2;
	}

	/// <summary>
	/// ChapterCompletePopUp and OutOfScreenL have no case in the MoveTo switch, so passing them
	/// keeps the current position and x scale.
	/// </summary>
	public enum MascotPositionEnum
	{
		MainMenu = 0,
		RateMePopUp = 1,
		ChapterCompletePopUp = 2,
		BattleModeLockedPopUp = 3,
		CrystalShop = 4,
		OutOfScreenL = 5,
		OutOfScreenR = 6,
		OutOfScreenTR = 7,
		TipsScreen = 8
	}

	public class MascotAnimations
	{
		public const string IdleAnimation = "Idle";
		public const string FlyingAnimation = "Flying";
	}

	/// <summary>
	/// One saved spot on the return stack, holding the position, scale and sorting order to restore
	/// together.
	/// </summary>
	private struct PositionRecord
	{
		public Vector2 position;
		public float scale;
		public int renderingOrder;
	}

	[SerializeField] SkeletonAnimation skeletonAnimation;
	[SerializeField] ParticleSystem wandParticle;
	Vector2 m_CurrentPosition;
	float m_fCurrentScale;
	int m_iCurrentRenderingOrder;

	/// <summary>
	/// Used as a last-in, first-out stack: AddLastPosition appends and ReturnToLastPosition removes
	/// the last entry.
	/// </summary>
	List<PositionRecord> m_lLastPositionStack;
	/// <summary>
	/// Held until the next OnMovementComplete, which clears it and then calls it.
	/// </summary>
	System.Action m_pCallbackAction;

	#endregion

	#region properties

	public Vector2 CurrentPosition
 	{
		get
		{
			return m_CurrentPosition;
		}
	}

	#endregion

	#region monobehaviour
	void Start () 
	{		
		if(m_lLastPositionStack == null)
		{
			m_lLastPositionStack = new List<PositionRecord>();
		}

		if (skeletonAnimation == null)
		{
			skeletonAnimation = GetComponent<SkeletonAnimation>();
		}

		// Duration 0 snaps the mascot to the hidden top-right spot, and also sets the off-screen
		// scale through the enum overload.
		MoveTo(MascotPositionEnum.OutOfScreenTR, 0, iTween.EaseType.easeOutBack);
	}
	#endregion

	#region public methods
	/// <summary>
	/// Moves the mascot to a given postition with a specified duration.
	/// </summary>
	/// <param name="targetPosition">Target position.</param>
	/// <param name="duration">Duration in seconds.</param>
	/// <param name="easeType">Ease type.</param>
	public void MoveTo(Vector2 targetPosition, float duration, iTween.EaseType easeType = iTween.EaseType.easeOutBack)
	{
		//play flying animation
		SetAnimation(MascotAnimations.FlyingAnimation);

		//set current position
		m_CurrentPosition = targetPosition;

		//handle flip iteming depending on the direction of the movement
		if(transform.position.x < targetPosition.x)
		{
			//turn model heading left
			skeletonAnimation.skeleton.FlipX = true;
		} 
		else
		{
			//turn model heading right
			skeletonAnimation.skeleton.FlipX = false;
		}

		// World-space move; on finish iTween sends OnMovementComplete to this object, which undoes
		// the flip and runs any pending callback.
		iTween.MoveTo(
			gameObject,
			iTween.Hash(
				"x", targetPosition.x,
				"y", targetPosition.y,
				"time", duration,
				"islocal", false,
				"easetype", easeType,
				"oncomplete", "OnMovementComplete", "oncompletetarget", gameObject));
	}

	/// <summary>
	/// Looks up the preset position and scale for a screen and starts both tweens, for example
	/// RateMePopUp with duration 1 moves to (5002.63, 1.54) over 1 s and scales to 0.29 over 0.5 s.
	/// </summary>
	public void MoveTo(MascotPositionEnum targetScreen, float duration = 1f, iTween.EaseType easeType = iTween.EaseType.easeOutBack)
	{
		// Starting from the current transform means an unmatched enum value leaves the mascot
		// where it is, at its current x scale.
		Vector2 targetPosition = transform.position;
		float targetScale = transform.localScale.x;

		switch(targetScreen)
		{
		case MascotPositionEnum.MainMenu:
			targetPosition = MascotPreDefPositions.MainMenu;
			targetScale = MascotPreDefScales.MainMenu;
			break;
		case MascotPositionEnum.RateMePopUp:
			targetPosition = MascotPreDefPositions.RateMePopUp;
			targetScale = MascotPreDefScales.RateMePopUp;
			break;
		case MascotPositionEnum.BattleModeLockedPopUp:
			targetPosition = MascotPreDefPositions.BattleModeLockedPopUp;
			targetScale = MascotPreDefScales.BattleModeLockedPopUp;
			break;
		case MascotPositionEnum.CrystalShop:
			targetPosition = MascotPreDefPositions.CrystalShop;
			targetScale = MascotPreDefScales.CrystalShop;
			break;
		case MascotPositionEnum.OutOfScreenR:
			targetScale = MascotPreDefScales.OutOfScreen;
			targetPosition = MascotPreDefPositions.OutOfScreenR;
			break;
		case MascotPositionEnum.OutOfScreenTR:
			targetScale = MascotPreDefScales.OutOfScreen;
			targetPosition = MascotPreDefPositions.OutOfScreenTR;
			break;
		case MascotPositionEnum.TipsScreen:
			targetPosition = MascotPreDefPositions.TipsScreen;
			targetScale = MascotPreDefScales.TipsScreen;
			break;
		}

		MoveTo(targetPosition, duration, easeType);
		// The scale tween takes half the move time, so the mascot reaches its final size before it
		// arrives.
		ScaleTo(targetScale, duration/2);
	}

	/// <summary>
	/// Sets the animation to be played.
	/// </summary>
	/// <param name="anim">Animation name.</param>
	/// <param name="loop">If set to <c>true</c> the animation will loop. By default this parameter will be set to <c>true</c>/</param>
	/// <param name="track">Track to set the animation on. By default will be set to the base layer (0).</param>
	public void SetAnimation(string anim, bool loop = true, int track = 0)
	{
		skeletonAnimation.state.SetAnimation(track, anim, loop);
	}

	/// <summary>
	/// Adds an animation to be played after a delay.
	/// </summary>
	/// <param name="anim">Animation name.</param>
	/// <param name="delay">Delay in seconds.</param>
	/// <param name="loop">If set to <c>true</c> the animation will loop.</param>
	/// <param name="track">Track.</param>
	public void QueueAnimation(string anim, float delay, bool loop = true, int track = 0)
	{
		skeletonAnimation.state.AddAnimation(track, anim, loop, delay);
	}

	public void SetCallback(System.Action callback)
	{
		m_pCallbackAction = callback;
	}

	/// <summary>
	/// Applies the order to the mascot mesh, and order+1 to the wand particle and its direct
	/// children, so the particles always draw over the mascot.
	/// </summary>
	public void SetRenderingOrder(int sortingOrder)
	{
		MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
		m_iCurrentRenderingOrder = sortingOrder;
		meshRenderer.sortingOrder = sortingOrder;
		wandParticle.GetComponent<Renderer>().sortingOrder = sortingOrder+1;
		
		foreach (Transform child in wandParticle.transform)
			child.gameObject.GetComponent<Renderer> ().sortingOrder = sortingOrder+1;
	}

	/// <summary>
	/// Pushes a record for later use by ReturnToLastPosition; the rendering order saved is the one
	/// last set through SetRenderingOrder.
	/// </summary>
	public void AddLastPosition(Vector2 pPos)
	{
		PositionRecord record;
		record = new PositionRecord();
		record.renderingOrder = m_iCurrentRenderingOrder;
		// A scale of 0 means ScaleTo has not run yet, so the main menu preset is saved in place of
		// the given point.
		if(m_fCurrentScale == 0)
		{
			record.scale = MascotPreDefScales.MainMenu;
			record.position = MascotPreDefPositions.MainMenu;
		}
		else
		{
			record.scale = m_fCurrentScale;			
			record.position = pPos;
		}
		
		m_lLastPositionStack.Add(record);
	}

	/// <summary>
	/// Pops the newest saved record and restores its order, scale and position; returns false and
	/// does nothing when the stack is empty.
	/// </summary>
	public bool ReturnToLastPosition(float duration = 1f, iTween.EaseType easeType = iTween.EaseType.easeOutBack)
	{
		int topIndex = m_lLastPositionStack.Count-1;
		if(topIndex < 0 || topIndex >= m_lLastPositionStack.Count)
		{
			return false;
		}
		PositionRecord record = m_lLastPositionStack[topIndex];
		// Removed before moving, so repeated calls walk back through earlier records one at a
		// time.
		m_lLastPositionStack.RemoveAt(topIndex);
		SetRenderingOrder(record.renderingOrder);
		// Scale is restored linearly over the full duration, unlike the enum MoveTo, which uses
		// half.
		ScaleTo(record.scale, duration, iTween.EaseType.linear);
		MoveTo(record.position, duration, easeType);
		return true;
	}

	/// <summary>
	/// Tweens local x and y to the same value, keeping z at 1, and records the value for
	/// AddLastPosition.
	/// </summary>
	public void ScaleTo(float targetScale, float duration = 1.0f, iTween.EaseType easeType = iTween.EaseType.easeOutQuad)
	{
		//while scaling we may have NaNs, so try to prevent that.
		targetScale = Mathf.Abs(targetScale);
		// The stored value is the target, not the scale reached so far, so a push made mid-tween
		// saves the end size.
		m_fCurrentScale = targetScale;
		iTween.ScaleTo(gameObject, iTween.Hash("x", targetScale, "y", targetScale, "z", 1, "time", duration, "islocal", true, "easetype", easeType));
	}

	#endregion
	#region delegates
	/// <summary>
	/// Callback target named in the iTween hash of MoveTo; it runs once per finished movement.
	/// </summary>
	void OnMovementComplete()
	{
		// Movement is over, so the skeleton goes back to its unflipped facing.
		skeletonAnimation.skeleton.FlipX = false;

		if(m_pCallbackAction != null)
		{
			System.Action callback = m_pCallbackAction;
			// Cleared before the call so a callback runs for one move only.
			m_pCallbackAction = null;
			callback.Invoke();
		}
	}
	#endregion
	#region coroutines
	/// <summary>
	/// Coroutine that waits the given seconds before starting a preset move.
	/// </summary>
	IEnumerator WaitAndMove(float delay, MascotPositionEnum targetScreen, float duration, iTween.EaseType easeType = iTween.EaseType.easeOutBack)
	{
		yield return new WaitForSeconds(delay);
		MoveTo(targetScreen, duration, easeType);
	}
	#endregion
}
