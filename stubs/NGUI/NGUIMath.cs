// Stand-in for NGUIMath (NGUI 2.x): widget geometry.
using UnityEngine;

public static class NGUIMath
{
    // The box around the active widgets under child, in root's space. A widget spans relativeSize around its pivot,
    // scaled by its transform.
    public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
    {
        UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>();
        if (widgets.Length == 0)
        {
            // With no widgets this gives an empty box at child's position, while NGUI's gives one
            // at the origin.
            return new Bounds(root.InverseTransformPoint(child.position), Vector3.zero);
        }
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        foreach (UIWidget w in widgets)
        {
            Vector2 size = w.relativeSize;
            Vector2 pivot = w.pivotOffset;
            float x0 = -pivot.x * size.x;
            float y1 = pivot.y * size.y;
            for (int i = 0; i < 4; ++i)
            {
                Vector3 corner = new Vector3(x0 + (i % 2) * size.x, y1 - (i / 2) * size.y, 0f);
                Vector3 p = root.InverseTransformPoint(w.transform.TransformPoint(corner));
                min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
            }
        }
        return new Bounds((min + max) * 0.5f, max - min);
    }
}
