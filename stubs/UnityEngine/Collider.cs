// Stand-in for UnityEngine.Collider (Unity engine).
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }
}
