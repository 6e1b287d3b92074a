/*
 * Holds elapsed time for a timed level; OnEnable resets it and copies the target from the current
 * condition, which must be a TimeCondition or the cast throws.
 */
using UnityEngine;
using Hive;
using Gartetec;
using Pooks;

public class TimeObject : Singleton<TimeObject> 
{
	private float time;
	private float timeTarget;
	
	void OnEnable()
	{
		time = 0;
		TimeCondition timeCondition = (TimeCondition)GameModeManager.Instance.CurrentCondition;
		timeTarget = timeCondition.TimeTarget;
	}
	
	public void UpdateTime(float time)
	{
		this.time = time;
	}
	
	public float Time
	{
		get { return time; }
	}
	
	public float TimeTarget
	{
		get { return timeTarget;}
		set { timeTarget = value; }
	}
}
