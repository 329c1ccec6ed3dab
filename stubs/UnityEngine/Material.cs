// Stand-in for UnityEngine.Material (Unity engine): blank, keeps its texture.
namespace UnityEngine
{
    public class Material : Object
    {
        public Texture mainTexture { get; set; }
    }
}
