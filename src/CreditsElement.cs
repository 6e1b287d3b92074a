/*
 * Finds a title text and a names text among its children by the endings of their object names. It
 * places the names text below the title, using the title's estimated height, and reports the
 * element's height and its texts' object names. AllignText calls Awake itself when the title has
 * not been found yet, so it can run before Awake has.
 */
using UnityEngine;

public class CreditsElement : MonoBehaviour
{
    // The spacement between texts on the same component (title and names)
    const float TEXTS_SPACEMENT = -3f;

    [SerializeField]
    tk2dTextMesh textTitle;
    [SerializeField]
    tk2dTextMesh textNames;

    void Awake()
    {
        var texts = GetComponentsInChildren<tk2dTextMesh>();
        foreach (var t in texts)
        {
            if (t.gameObject.name.EndsWith("title"))
            {
                textTitle = t;
            }
            else if (t.gameObject.name.EndsWith("name"))
            {
                textNames = t;
            }
        }
    }

    internal void AllignText()
    {
        if (textTitle == null)
        {
            Awake();
        }
        // TEXTS_SPACEMENT is negative, so it shrinks the gap: a title 10 units tall gives an
        // offset of 7, which puts the names at y = -7.
        var offset = textTitle.GetEstimatedMeshBoundsForString(textTitle.text).size.y + TEXTS_SPACEMENT;
        textNames.transform.localPosition = Vector3.down * offset;
    }

    /// <summary>
    /// Gets the total height of this element.
    /// </summary>
    public float GetHeight()
    {
        return textNames.transform.localPosition.y - textNames.GetEstimatedMeshBoundsForString(textNames.text).size.y;
    }

    public string GetNames()
    {
        string name = string.Empty;
        name += textTitle.gameObject.name.Replace("_dyn_", string.Empty) + "\n";
        name += textNames.gameObject.name.Replace("_dyn_", string.Empty) + "\n";
        return name;
    }
}
