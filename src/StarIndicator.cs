/*
 * Places a star marker along an arc at the angle matching its score threshold, and reveals it once
 * the actual score reaches that threshold. Setup has to be called first, since it stores the
 * threshold and total and rotates the marker. ExecuteAnimations is then called with the current
 * score to show the star or hide it again.
 */
using UnityEngine;
using System.Collections.Generic;

public class StarIndicator : MonoBehaviour 
{
	[SerializeField]float initialRotation;
	[SerializeField]float finalRotation;
	[SerializeField]float myPontuation;	
	[SerializeField]float totalPontuation;
	[SerializeField]float angleOffset;
	
	[SerializeField]GameObject starParent;
	[SerializeField]GameObject star;
	[SerializeField]GameObject starFront;
	[SerializeField]List<GameObject> starFX;
	bool alreadyAppear = false;
	
	void Awake () 
	{
		
	}	
	
	/// <summary>
	/// Resets the marker, stores the threshold and total, then rotates the marker to its place on
	/// the arc.
	/// </summary>
	public void Setup (float _myPontuation, float _totalPontuation) 
	{
		Restart();
		
		myPontuation = _myPontuation;
		totalPontuation = _totalPontuation;
		
		SetPosition ();
	}
	
	void Restart ()
	{		
		this.transform.localEulerAngles = new Vector3(this.transform.localEulerAngles.x, this.transform.localEulerAngles.y, initialRotation);	
		alreadyAppear = false;
		
		star.SetActive (false);
	}		
	
	void SetPosition()
	{				
		// Example: initial 0, final 180, offset 0, threshold 50 of total 100 gives −(0 + 0.5 ×
		// 180) = −90 degrees.
		this.transform.localEulerAngles = new Vector3(this.transform.localEulerAngles.x, this.transform.localEulerAngles.y, -(initialRotation + (myPontuation/totalPontuation) * Mathf.Abs(finalRotation - initialRotation)) + angleOffset);
		// The star parent takes the opposite of the marker's angle, so the star stays upright
		// wherever it sits on the arc.
		starParent.transform.localEulerAngles = new Vector3 (starParent.transform.localEulerAngles.x, starParent.transform.localEulerAngles.y, this.transform.localEulerAngles.z * -1);
	}	
	
	/// <summary>
	/// Plays the reveal once per crossing; dropping below the threshold hides the star and front
	/// and rearms the reveal.
	/// </summary>
	public void ExecuteAnimations(int actualPontuation)
	{		
		if (actualPontuation >= myPontuation)
		{
			if (!alreadyAppear)
			{
				alreadyAppear = true;
				star.SetActive (true);
				starFront.SetActive(true);
				
				for(int i = 0; i < starFX.Count; i++)
				{
					starFX[i].SetActive(true);
				}
								
				star.GetComponent<Animator>().SetTrigger("GetStar");
				starFront.GetComponent<Animator>().SetTrigger("GetStar");
				
				for(int i = 0; i < starFX.Count; i++)
				{
					if(starFX[i].activeInHierarchy)
					{
						starFX[i].GetComponent<Animator>().SetTrigger("GetStar");
					}
				}								
			}
		}
		else
		{
			star.gameObject.SetActive (false);
			starFront.gameObject.SetActive(false);
			alreadyAppear = false;
		}
	}
	
	public float MyPontuation
	{
		get 
		{
			return myPontuation;
		}
		
		set 
		{
			myPontuation = value;
		}
	}
	
	public float TotalPontuation
	{
		get 
		{
			return totalPontuation;
		}
		
		set 
		{
			totalPontuation = value;
		}
	}
	
	public void DisableFront()
	{
		starFront.SetActive(false);
	}
}
