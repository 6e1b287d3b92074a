/*
 * Listens for the tile-combine game event while enabled and, for a large enough potion, shakes
 * each listed camera in turn. OnTileCombine only stores a shake amount and a request flag under a
 * lock. Update turns that request into a ShakeCamera coroutine. While a shake runs, m_bShaking
 * causes new combine events to be dropped rather than queued.
 */
using UnityEngine;
using System.Collections;
using Solmevio.Trigger;

public class PotionCombineFeedback : MonoBehaviour
{
	[SerializeField]
	private Camera[] cameras;

	private static readonly object _lock = new object();

	bool m_bShaking = false;
	bool m_bShakeRequested = false;

	Vector3 vShakeAmount;
	[SerializeField]
	Vector3 m_vMinShakeAmount = new Vector3(0.1f, 0.1f, 0.1f);
	[SerializeField]
	Vector3 m_vMaxShakeAmount = new Vector3(0.15f, 0.15f, 0.15f);

	[SerializeField]
	float m_fShakeDuration = 0.5f;
	[SerializeField]
	float m_fDelay = 0.05f;

	protected virtual void OnEnable()
	{
		PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.OnTileCombine, OnTileCombine);
	}

	protected virtual void OnDisable()
	{
		PooksRenrenorTriggerManager.RemoveEvent(PooksGameEvents.OnTileCombine, OnTileCombine);
	}

	void OnTileCombine(RenrenorTriggerEvent pEvent)
	{
		// In case the user is combing potions very fast, blocking the thread
		// will help to prevent potential errors that would break the game flow
		lock (_lock)
		{
			if (!m_bShaking)
			{
				if (pEvent.HasParam<Pooks.PotionTile>(0))
				{
					Pooks.PotionTile potionTile = pEvent.GetParam<Pooks.PotionTile>(0);
					if (potionTile != null)
					{
						// Scores are compared on a log2 scale, so the shake grows with each
						// doubling of the score rather than with the raw score.
						float fPotionTileScore = Mathf.Log(Pooks.PotionTile.GetTileScore(potionTile.PotionValue), 2);
						float fMinShakingPotionScore = Mathf.Log(Pooks.PotionTile.GetTileScore(Pooks.PotionValue.VALUE_128), 2);
						float fMaxShakingPotionScore = Mathf.Log(Pooks.PotionTile.GetTileScore(Pooks.PotionValue.VALUE_16384), 2);

						if(fPotionTileScore >= fMinShakingPotionScore)
						{
							// Calculate shake amount based on potion tile score:
							float fLerpAmount = Mathf.InverseLerp(fMinShakingPotionScore, fMaxShakingPotionScore, fPotionTileScore);
							// InverseLerp clamps to 0..1, so scores above the VALUE_16384 level
							// still get m_vMaxShakeAmount. With the default fields, a score
							// halfway between the bounds in log terms gives (0.125, 0.125, 0.125).
							vShakeAmount = Vector3.Lerp(m_vMinShakeAmount, m_vMaxShakeAmount, fLerpAmount);
							m_bShakeRequested = true;						
						}
					}
				}
			}
		}
	}

	public void Update()
	{
		if(m_bShakeRequested)
		{
			StartCoroutine(ShakeCamera(vShakeAmount));
			m_bShakeRequested = false;
		}
	}

	// Coroutine that will shake the camera
	IEnumerator ShakeCamera(Vector3 vShakeAmount)
	{
		if (cameras != null)
		{
			m_bShaking = true;

			// Delay start:
			yield return new WaitForSeconds(m_fDelay);

			// Shake:
			for (int i = 0; i < cameras.Length; ++i)
			{
				if (cameras[i] != null)
				{
					Vector3 pStartPosition = cameras[i].transform.position;
					Vector3 vLocalShake = cameras[i].transform.InverseTransformDirection(vShakeAmount);
					iTween.ShakePosition(cameras[i].gameObject, vLocalShake, m_fShakeDuration);
					// Waiting here makes the cameras shake one after another. A full shake lasts
					// m_fDelay plus m_fShakeDuration for each non-null camera, and each camera is
					// put back only after its own shake time.
					yield return   new WaitForSeconds(m_fShakeDuration);
					cameras[i].transform.position = pStartPosition;
				}
			}

			m_bShaking = false;
		}
	}
}
