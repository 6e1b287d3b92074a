// Stand-in for NGUI's UIGrid (outside library, not available here): lays its children out in cells, in lines of
// maxPerLine (0: one line), on Start, on Reposition and on the frame after repositionNow is set.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;
    public bool repositionNow = false;

    protected virtual void Start()
    {
        Reposition();
    }

    protected virtual void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    /// <summary>The children that take a cell, in order.</summary>
    public List<Transform> GetChildList()
    {
        Transform tMine = transform;
        List<Transform> lChildren = new List<Transform>();
        for (int i = 0; i < tMine.childCount; i++)
        {
            Transform t = tMine.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf) lChildren.Add(t);
        }
        return lChildren;
    }

    /// <summary>The child in the given cell, or null.</summary>
    public Transform GetChild(int index)
    {
        List<Transform> lChildren = GetChildList();
        return index >= 0 && index < lChildren.Count ? lChildren[index] : null;
    }

    public void AddChild(Transform trans)
    {
        if (trans == null) return;
        trans.parent = transform;
        Reposition();
    }

    public virtual void Reposition()
    {
        List<Transform> lChildren = GetChildList();
        for (int i = 0; i < lChildren.Count; i++)
        {
            int iAlong = maxPerLine > 0 ? i % maxPerLine : i;
            int iLine = maxPerLine > 0 ? i / maxPerLine : 0;
            Transform t = lChildren[i];
            Vector3 vPos = t.localPosition;
            if (arrangement == Arrangement.Horizontal)
            {
                vPos.x = cellWidth * iAlong;
                vPos.y = -cellHeight * iLine;
            }
            else
            {
                vPos.x = cellWidth * iLine;
                vPos.y = -cellHeight * iAlong;
            }
            t.localPosition = vPos;
        }
    }
}
