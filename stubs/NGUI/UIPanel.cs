// Stand-in for UIPanel (NGUI 2.x): the clipping rectangle (centre x, y and size z, w in the panel's space) and alpha.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public Vector4 clipRange;
    public float alpha = 1f;

    // Moves the panel and its clipping the other way, so the clipped area stays in place and the content scrolls.
    internal void Scroll(Vector3 relative)
    {
        transform.localPosition = transform.localPosition + relative;
        clipRange.x -= relative.x;
        clipRange.y -= relative.y;
    }
}
