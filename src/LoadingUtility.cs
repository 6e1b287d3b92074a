using UnityEngine;
using System.Collections.Generic;
using Solmevio.Spawnpool;
using Solmevio.NGUI;

public abstract class LoadingUtility
{
	/// <summary>
	/// One entry per key, created on first request and reused afterwards. A null entry means
	/// creation failed and is retried on the next request.
	/// </summary>
	protected static readonly Dictionary<string, UISpriteAnimation> m_dSprites = new Dictionary<string, UISpriteAnimation>();
		
	public static SpawnPool GetPool()
	{
		return PoolManager.GetInstance().GetPool<SpawnPool>("LoadingSpritePool");
	}

	public static UISpriteAnimation SetVisible(string sKey, bool bVisible, bool bWithFade = false)
	{
		UISpriteAnimation pAnim = GetSprite(sKey);
		if (pAnim != null)
		{
			if (bVisible)
			{
				pAnim.gameObject.SetActive(true);

				// Handle pending animations
				UISprite pSprite = pAnim.GetSprite();
				if (pSprite != null)
				{
					// Stop pending flyings if any
					EZAnimator.instance.Stop(pSprite, EZAnimation.ANIM_TYPE.FLY, false);

					// Prepare fading if requested
					if (bWithFade)
					{
						const float fFadeSecs = 0.2f;
						// Fades alpha from 0 to 1 over 0.2 seconds, starting immediately.
						ClbFade.DoAlpha(pSprite, EZAnimation.ANIM_MODE.FROM, 0.0f, 1.0f, EZAnimation.linear, fFadeSecs, 0.0f, null, null);
					}
				}
			}
			else
				pAnim.gameObject.SetActive(false);
		}
		return pAnim;
	}
	public static UISpriteAnimation SetVisible(Component pComponent, bool bVisible, bool bWithFade = false)
	{
		if (pComponent == null)
			return null;

		// We use the instance ID as a key. Could be a source of issue if you don't use it right.
		string sKey = pComponent.GetInstanceID().ToString();
		return SetVisible(sKey, bVisible, bWithFade);
	}
	public static UISpriteAnimation GetSprite(string sKey)
	{		
		UISpriteAnimation pAnim = null;
		// An existing live entry is returned as is, so repeated calls never create a second sprite
		// for the same key.
		if (m_dSprites.TryGetValue(sKey, out pAnim) && pAnim != null)
		{
			// do nothing to avoid any leak
		}
		else
		{
			// Instantiate loading sprite
			SpawnPool pPool = LoadingUtility.GetPool();
			if (pPool != null
				&& pPool.GetPrefab() != null)
			{
				// The prefab is instantiated directly instead of spawned, so the pool only
				// supplies the template.
				GameObject pNewInst = Object.Instantiate<GameObject>(pPool.GetPrefab());
				pAnim = pNewInst.GetComponent<UISpriteAnimation>();
				if (pAnim == null) //yeah, shouldn't be possible. We made it clever!
					Object.Destroy(pNewInst);
			}
			// Stored even when null, so the next lookup retries creation.
			m_dSprites[sKey] = pAnim;
		}
		return pAnim;
	}
	public static UISpriteAnimation InitSprite(string sKey, Transform tTarget, Vector3? vOffset = null)
	{
		// Handle invalid target
		UISpriteAnimation pAnim = null;
		if (tTarget != null)
		{
			// Cache actual visibility
			bool bVisible = IsVisible(sKey);

			// Handle loading sprite
			pAnim = GetSprite(sKey);
			if (pAnim != null)
			{
				// Setup target
				Transform tPanim = pAnim.transform;

				// Setup parent from the target one to allow UIPANEL configuration inheritance
				Transform tParent = tTarget.parent;
				// Parenting to the target's parent keeps the sprite beside the target under the
				// same panel; the target itself is used only at the root.
				if (tParent != null)
					tPanim.parent = tParent;
				else
					tPanim.parent = tTarget;
				tPanim.localScale = Vector3.one;
				tPanim.localPosition = vOffset.GetValueOrDefault(Vector3.zero);

				// Restore visibility as it can be affected during the load process
				pAnim.gameObject.SetActive(bVisible);
			}
		}
		return pAnim;
	}
	public static UISpriteAnimation InitSprite(Component pComponent, Transform tTarget, Vector3? vOffset = null)
	{
		// We use the instance ID as a key. Could be a source of issue if you don't use it right.
		string sKey = pComponent.GetInstanceID().ToString();
		return InitSprite(sKey, tTarget, vOffset);
	}
	public static bool IsVisible(string sKey)
	{
		UISpriteAnimation pAnim = null;
		return m_dSprites.TryGetValue(sKey, out pAnim)
			&& pAnim != null
			&& pAnim.gameObject.activeSelf;
	}
	public static bool IsVisible(Component pComponent)
	{
		// Keys by instance ID, so the same component must be used for init, show and query.
		string sKey = pComponent.GetInstanceID().ToString();
		return IsVisible(sKey);
	}
}
