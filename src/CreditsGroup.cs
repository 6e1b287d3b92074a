using UnityEngine;
using System.Collections.Generic;
using System;

public class CreditsGroup : MonoBehaviour
{
    [SerializeField]
    List<CreditsElement> elements;

    [SerializeField]
    tk2dUIScrollableArea scrollArea;

    [SerializeField]
    float elementsSpacement = 100f;
    
	internal void Awake()
	{
		// Children are gathered and ordered here; placement needs their text meshes ready, hence
		// the delayed call below.
		elements = new List<CreditsElement>(GetComponentsInChildren<CreditsElement>());
        elements.Sort(SortElements);

        //we need to delay this execution, to make sure that all elements are well disposed
        Invoke("AllignElements", 0.01f);
    }

    /// <summary>
    /// Sorts the elements by the two-digit number at the start of their names.
    /// </summary>
    /// <returns>The ordering of the two elements.</returns>
    /// <param name="a">The first element.</param>
    /// <param name="b">The second element.</param>
    private int SortElements(CreditsElement a, CreditsElement b)
    {
        // Each child element's name must begin with two digits, or int.Parse throws and the sort
        // fails.
        int aOrdering = int.Parse(a.gameObject.name.Substring(0, 2));
        int bOrdering = int.Parse(b.gameObject.name.Substring(0, 2));

        // Subtraction is safe from overflow because both values lie in 0 to 99.
        return aOrdering - bOrdering;
    }

    private void AllignElements()
    {
        // Each element is laid out below the previous one, so the loop must run in sorted order.
        for (int i = 0; i < elements.Count; i++)
        {
            elements[i].AllignText();

            if (i > 0)
            {
                var currentElement = elements[i - 1];
                var position = currentElement.transform.localPosition;
                // GetHeight is negative, so adding it moves down past the previous element.
                position.y += (currentElement.GetHeight());

                position.y -= elementsSpacement;

                elements[i].transform.localPosition = position;
            }
        }

        // Throws if the group has no elements.
        var lastElement = elements[elements.Count - 1];
        // Content length spans from the top down to the bottom of the last element.
        scrollArea.ContentLength = Mathf.Abs(lastElement.transform.localPosition.y + lastElement.GetHeight());
    }
}
