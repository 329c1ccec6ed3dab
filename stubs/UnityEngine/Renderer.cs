// Stand-in for UnityEngine.Renderer (Unity engine): draws nothing, keeps its material.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material m_pobjMaterial;

        public Material material
        {
            get
            {
                if (m_pobjMaterial == null)
                {
                    m_pobjMaterial = new Material();
                }
                return m_pobjMaterial;
            }
            set
            {
                m_pobjMaterial = value;
            }
        }
    }
}
