/*
 * Holds the selected world name; Setup and the property setter write the same field.
 */
using UnityEngine;

public class StageSelectScreen : BaseScreen 
{
	private string worldSelected;
	public string WorldSelected
	{
		get{ return worldSelected; }
		set{ worldSelected = value; }
	}

	public void Setup(string worldSelected)
	{
		this.worldSelected = worldSelected;
	}
}
