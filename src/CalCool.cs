/*
 * Computes three points, each length units from the world origin and 120 degrees apart around the
 * up axis starting from the object's forward direction. Each frame it draws lines from the
 * object's local position to them, plus the triangle joining them.
 */
using UnityEngine;

public class CalCool : MonoBehaviour {

	[SerializeField]float length;

	[SerializeField] Vector3 pointA;
	[SerializeField] Vector3 pointB;
	[SerializeField] Vector3 pointC;

	// Use this for initialization
	void Start () {
		Vector3 vect0 = this.transform.forward * length;
		Vector3 vect1 = Quaternion.AngleAxis(120, Vector3.up) * vect0;
		Vector3 vect2 = Quaternion.AngleAxis(-120, Vector3.up) * vect0;

		pointA = vect0;
		pointB = vect1;
		pointC = vect2;
	}
	
	// Update is called once per frame
	void Update () {

		Debug.DrawLine(transform.localPosition, pointA, Color.cyan);
		Debug.DrawLine(transform.localPosition, pointB, Color.red);
		Debug.DrawLine(transform.localPosition, pointC, Color.green);

		Debug.DrawLine(pointA, pointC, Color.yellow);
		Debug.DrawLine(pointA, pointB, Color.yellow);
		Debug.DrawLine(pointB, pointC, Color.yellow);
	}
}
