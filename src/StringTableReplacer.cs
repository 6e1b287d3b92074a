using UnityEngine;

/// <summary>
///
/// class: StringTableReplacer
/// Class for handling texts.
///
/// </summary>

public class StringTableReplacer : MonoBehaviour
{
    #region Event functions

    void OnEnable()
    {
        // Refreshes only this object, not its children, each time it is enabled.
        StartCoroutine(StringTable.ReplaceTextsCoroutine(gameObject, false));
    }

    #endregion Event Functions
}
