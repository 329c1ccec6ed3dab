// Stand-in for UnityEngine.RuntimePlatform (Unity engine).
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        WindowsEditor = 7,
        WP8Player = 20,
    }
}
