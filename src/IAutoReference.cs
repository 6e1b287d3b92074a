/*
 * Contract exposing a GameObject and a name, plus an EditorOnScan hook.
 */
using UnityEngine;

public interface IAutoReference
{
    GameObject gameObject{get;}
    string name { get;}

    void EditorOnScan();

	
}
