// Stand-in for UnityEngine.AudioClip (Unity engine): blank.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }
}
