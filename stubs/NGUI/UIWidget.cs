// Stand-in for UIWidget (NGUI 2.x): a widget's colour, depth and pivot; its size is its scale times relativeSize.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    [SerializeField] private Color m_color = Color.white;
    [SerializeField] private Pivot m_pivot = Pivot.Center;
    [SerializeField] private int m_n32Depth;

    public Color color
    {
        get { return m_color; }
        set { m_color = value; }
    }

    public float alpha
    {
        get { return m_color.a; }
        set { m_color.a = value; }
    }

    public Pivot pivot
    {
        get { return m_pivot; }
        set { m_pivot = value; }
    }

    public int depth
    {
        get { return m_n32Depth; }
        set { m_n32Depth = value; }
    }

    public virtual Vector2 relativeSize
    {
        get { return Vector2.one; }
    }

    // Where the pivot sits in the widget's rectangle: x from the left, y from the top, 0 to 1.
    public Vector2 pivotOffset
    {
        get
        {
            int n32Pivot = (int)m_pivot;
            return new Vector2((n32Pivot % 3) * 0.5f, (n32Pivot / 3) * 0.5f);
        }
    }

    public virtual void MakePixelPerfect()
    {
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y), pos.z);
    }
}
