// Stand-in for UIScrollBar (NGUI 2.x): a scroll position from 0 to 1.
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
    public delegate void OnDragFinished();

    public float scrollValue;
    public OnDragFinished onDragFinished;
}
