// Stand-in for UnityEngine.Texture (Unity engine): blank, keeps its size and settings.
namespace UnityEngine
{
    public enum TextureWrapMode
    {
        Repeat,
        Clamp,
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear,
    }

    public class Texture : Object
    {
        protected int m_n32Width;
        protected int m_n32Height;

        public int width => m_n32Width;
        public int height => m_n32Height;
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;
    }
}
