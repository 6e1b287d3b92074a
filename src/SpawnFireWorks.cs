/*
 * Spawns randomly chosen firework effects from ObjectPool at random spawn points at a fixed rate
 * for a set time, moving each toward a random point around this object.
 */
using System;
using System.Collections;
using UnityEngine;

public class SpawnFireworks : MonoBehaviour
{
	[SerializeField]
	private ParticleSystem[] fireworksPrefabs;
	[SerializeField]
	private Transform[] spawnPoints;
	[SerializeField]
	private EaseType easeType;
	[SerializeField]
	private float spawnRatePerSecond = 6f;
	[SerializeField]
	private float animationTime = 3f;
	[SerializeField]
	private float radius = 150f;
	public virtual void OnEnable()
	{
		base.StartCoroutine(this.Spawn());
	}
	private IEnumerator Spawn()
	{
		// Example: 6 per second over 3 seconds gives intervals of about 0.167 seconds and about 18
		// spawns.
		float timeInterval = 1f / this.spawnRatePerSecond;
		float t = 0f;
		while (t < this.animationTime)
		{
			Transform randomTransform = this.spawnPoints[UnityEngine.Random.Range(0, this.spawnPoints.Length)];
			GameObject randomPrefab = this.fireworksPrefabs[UnityEngine.Random.Range(0, this.fireworksPrefabs.Length)].gameObject;
			GameObject randomObj = ObjectPool.Spawn(randomPrefab, randomTransform.position, Quaternion.identity);
			// The unit-sphere offset is scaled by this object's world scale and radius, and z is
			// reset so targets stay in this object's plane.
			Vector3 randomPosition = base.transform.position + Vector3.Scale(UnityEngine.Random.insideUnitSphere, base.transform.lossyScale) * this.radius;
			randomPosition.z = base.transform.position.z;
			base.StartCoroutine(Auto.MoveTo(randomObj.transform, randomPosition, 1f, this.easeType));
			yield return new WaitForSeconds(timeInterval);
			t += timeInterval;
		}
		yield break;
	}
}
