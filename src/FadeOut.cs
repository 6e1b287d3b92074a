/*
 * On each enable, tweens this object's color alpha down to 0 over fadeOutTime.
 */
using UnityEngine;
using System.Collections;

public class FadeOut : MonoBehaviour 
{
	[SerializeField] private float fadeOutTime;

	void OnEnable()
	{
		Hashtable iTweenTable = new Hashtable();
		iTweenTable.Add("a", 0);
		iTweenTable.Add("time", fadeOutTime);
		
		iTween.ColorTo(this.gameObject, iTweenTable);
	}
}
