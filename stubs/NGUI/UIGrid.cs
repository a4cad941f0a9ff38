// Stands in for the NGUI UI library (not the real one): UIGrid, which lays its active children out
// in cells of cellWidth x cellHeight, in child order (by name when sorted), maxPerLine to a line.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool repositionNow;
    public bool sorted;
    public bool hideInactive = true;

    bool mStarted;

    void Start()
    {
        mStarted = true;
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

    public void Reposition()
    {
        if (!mStarted)
        {
            repositionNow = true;
            return;
        }
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (t.gameObject.activeSelf || !hideInactive)
                children.Add(t);
        }
        if (sorted)
            children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        int x = 0, y = 0;
        foreach (Transform t in children)
        {
            float depth = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, depth)
                : new Vector3(cellWidth * y, -cellHeight * x, depth);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}
