// Stand-in for UnityEngine.Behaviour (Unity engine).
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_bEnabled = true;

        public bool enabled
        {
            get { return m_bEnabled; }
            set
            {
                if (m_bEnabled != value)
                {
                    m_bEnabled = value;
                    if (this is MonoBehaviour mb)
                    {
                        EngineHost.Refresh(mb);
                    }
                }
            }
        }
    }
}
