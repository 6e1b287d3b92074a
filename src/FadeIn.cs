/*
 * On each enable, tweens this object's color in from fully transparent black over fadeInTime, then
 * calls BackToIntroScreen on the Screens singleton's object.
 */
using UnityEngine;
using System.Collections;

public class FadeIn : MonoBehaviour 
{
	[SerializeField] private float fadeInTime;

	void OnEnable()
	{
		GameObject screens = Singleton<Screens>.Instance.gameObject;

		Hashtable iTweenTable = new Hashtable();
		iTweenTable.Add("color", new Color(0.00f, 0/20f, 0.00f, 0.00f));
		iTweenTable.Add("time", fadeInTime);
		iTweenTable.Add("oncompletetarget", screens);
		iTweenTable.Add("oncomplete", "BackToIntroScreen");

		iTween.ColorFrom(this.gameObject, iTweenTable);
	}
}
