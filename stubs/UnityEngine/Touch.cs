// Stand-in for UnityEngine.Touch (Unity engine): the desktop has no touches, Input.touches is empty.
namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position { get; set; }
    }
}
