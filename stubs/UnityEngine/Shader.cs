// Stand-in for UnityEngine.Shader (Unity engine): blank.
namespace UnityEngine
{
    public class Shader : Object
    {
    }
}
