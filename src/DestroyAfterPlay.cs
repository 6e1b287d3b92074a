/*
 * Plays a pooled particle effect on enable and returns its object to ObjectPool once it has
 * stopped and, after any minimum play time, no particles remain alive.
 */
using UnityEngine;

public class DestroyAfterPlay : MonoBehaviour
{
	[Tooltip("When higher than 0, the particle plays for at least this amount of time, and then stops emitting.Useful for looping FX")]
	public float m_fMinTime;
	private ParticleSystem ps;
	protected float m_fElapsed;
	public virtual void Awake()
	{
		this.ps = base.GetComponent<ParticleSystem>();
	}
	public virtual void OnEnable()
	{
		this.ps.Play(true);
		this.m_fElapsed = 0f;
	}
	public virtual void Update()
	{
		// Example: with m_fMinTime 2, emission stops on the first frame on which the elapsed time
		// passes 2 seconds.
		if (this.m_fMinTime > 0f && this.m_fElapsed <= this.m_fMinTime)
		{
			this.m_fElapsed += Time.deltaTime;
			if (this.m_fElapsed > this.m_fMinTime)
			{
				this.ps.Stop(true);
			}
		}
		if (this.ps.isPlaying)
		{
			return;
		}
		if (this.m_fElapsed > 0f && this.ps.IsAlive(true))
		{
			return;
		}
		ObjectPool.Recycle(base.gameObject);
	}
}
