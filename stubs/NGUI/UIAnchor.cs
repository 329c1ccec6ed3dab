// Stand-in for UIAnchor (NGUI 2.x): holds the offset, relative to the screen, an object is anchored at.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
    public Vector2 relativeOffset;
}
