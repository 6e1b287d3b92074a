using UnityEngine;

/// <summary>
/// Holds portrait preview settings for other code to read.
/// </summary>
public class UIPreviewPlayerPortrait : MonoBehaviour
{
    // Whether to keep when changing scenes
    public bool m_bKeep = false;
    // Current asset name
    public string m_sAssetName;
}
