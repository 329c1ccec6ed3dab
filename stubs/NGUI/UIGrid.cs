// Stand-in for UIGrid (NGUI 2.x): lays its children out in cells, row by row (or column by column).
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
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool repositionNow;
    public bool sorted;
    public bool hideInactive = true;

    void Start()
    {
        Reposition();
    }

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    /// <summary>
    /// NGUI's Reposition also refreshes the scroll bars of a UIDraggablePanel above the grid; this
    /// stub does not.
    /// </summary>
    public void Reposition()
    {
        List<Transform> listChildren = new List<Transform>();
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform child = transform.GetChild(i);
            if (!hideInactive || child.gameObject.activeSelf)
            {
                listChildren.Add(child);
            }
        }
        if (sorted)
        {
            listChildren.Sort(delegate(Transform a, Transform b) { return string.CompareOrdinal(a.name, b.name); });
        }

        int x = 0;
        int y = 0;
        foreach (Transform child in listChildren)
        {
            float z = child.localPosition.z;
            child.localPosition = (arrangement == Arrangement.Horizontal)
                ? new Vector3(cellWidth * x, -cellHeight * y, z)
                : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}
