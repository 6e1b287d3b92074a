/*
 * While this collider is dragged, shifts the levels manager's local Y by 30 units each frame,
 * upward when up is set, otherwise downward.
 */
using UnityEngine;

public class Arrows : MonoBehaviour {

	[SerializeField] private GameObject levelsManager;
	[SerializeField] private bool up;

	void OnMouseDrag()
	{
		float yAux = 0;

		if (up)
		{
			yAux = levelsManager.transform.localPosition.y + 30;
		}
		else
		{
			yAux = levelsManager.transform.localPosition.y - 30;
		}

		levelsManager.transform.localPosition = new Vector3(levelsManager.transform.localPosition.x, yAux, levelsManager.transform.localPosition.z);
	}
}
