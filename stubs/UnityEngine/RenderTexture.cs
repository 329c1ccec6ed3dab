// Stand-in for UnityEngine.RenderTexture (Unity engine): blank, so there is nothing to discard or release.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public void DiscardContents(bool discardColor, bool discardDepth)
        {
        }

        public void Release()
        {
        }
    }
}
