// Stand-in for UnityEngine.RaycastHit (Unity engine).
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get; }
    }
}
