using UnityEngine;

/// <summary>
/// A intelligent counter that signals the amount of moves using its circle and visual switching.
/// </summary>
public class Clock : MonoBehaviour {

	/// <summary>
	/// The value of rotation in euler angles of the fill bar starts
	/// </summary>
	const float completeTurnValue = -360f;

	/// <summary>
	/// The clock counter clock wise arrow.
	/// </summary>
	[SerializeField]
	GameObject arrow;

	/// <summary>
	/// How many moves are currently missing.
	/// </summary>
	[SerializeField]
	float currentValue;

	/// <summary>
	/// The time / moves text.
	/// </summary>
	[SerializeField]
	tk2dTextMesh counter;

	/// <summary>
	/// The amount of moves / time to reach the end of the turns.
	/// </summary>
	[SerializeField]
	float targetValue = 10;

	/// <summary>
	/// The turn off set. Is a value that marks when the halfish 
	/// change of spheres conditions.
	/// </summary>
	float turnOffSet = -2f;

	/// <summary>
	/// The initial turn off set. Used to force a reset, mainly to serve as a override cache.
	/// </summary>
	float initialTurnOffSet = -2f;

	public void Init ( int targetValue ) {
		initialTurnOffSet = turnOffSet;
		this.targetValue = targetValue;
	}

	void Update () {
		// The text shows targetValue minus currentValue, each truncated toward zero; with target
		// 30 and current 12.7 it shows 18.
		counter.text = ( ( int )targetValue - ( int )currentValue ).ToString ();

		if ( targetValue > 0 ) {
			float zRotation = 0;

			// Fraction still left: 1 at current 0, 0 when current reaches target.
			float lerpValue = ( targetValue - currentValue ) / targetValue;


			// The arrow sweeps from 0 to -360 degrees as currentValue goes from 0 to targetValue;
			// at 5 of 10 it sits at -180.
			zRotation = Mathf.Lerp ( 0, completeTurnValue, currentValue / targetValue );

			arrow.transform.localRotation = Quaternion.Euler ( new Vector3 ( arrow.transform.localRotation.eulerAngles.x, arrow.transform.localRotation.eulerAngles.y, zRotation ) );

			GetComponent<Renderer> ().enabled = true;

			// The lower bound keeps _Cutoff above zero so a fresh dial still draws; at 2 of 10
			// used the cutoff is 0.2.
			float _CutoffValue = Mathf.Clamp ( 1.0f - lerpValue, 0.01f, 1.0f );
			GetComponent<Renderer> ().material.SetFloat ( "_Cutoff", _CutoffValue );
		} else {
			// A target of zero or less hides the dial, which also avoids dividing by zero above.
			GetComponent<Renderer> ().enabled = false;
		}
	}


	public float CurrentValue {
		set {
			this.currentValue = value;
		}
	}

	public float TargetValue {
		set {
			this.targetValue = value;
		}
	}
}
