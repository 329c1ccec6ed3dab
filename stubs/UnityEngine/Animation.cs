// Stand-in for UnityEngine.Animation (Unity engine): a blank one, holding no clip, so it never plays.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        public bool isPlaying => false;

        public bool Play()
        {
            return false;
        }

        public void Stop()
        {
        }
    }
}
