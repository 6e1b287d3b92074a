using UnityEngine;

/// <summary>
/// Empty screen type; all behaviour comes from BaseScreen.
/// </summary>
public class RatingScreen : BaseScreen 
{
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
