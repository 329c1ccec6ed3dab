// Stand-in for UnityEngine.ParticleSystem (Unity engine): shows nothing; plays for Unity's default 5 s unless looping.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private const float DURATION = 5f;
        private bool m_bPlaying;
        private float m_fStartTime;

        public bool loop { get; set; } = true;

        public bool isPlaying => m_bPlaying && (loop || Time.time < m_fStartTime + DURATION);

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            m_bPlaying = true;
            m_fStartTime = Time.time;
        }
    }
}
