/*
 * Scene singleton exposing a serialized levels path as a read-only property.
 */
using UnityEngine;

public class LevelDesignLabel : Singleton<LevelDesignLabel>
{
	[SerializeField] private string levelsLocal;
	
	public string LevelsLocal { get{return levelsLocal;} }

	void Start()
	{
	}
}
