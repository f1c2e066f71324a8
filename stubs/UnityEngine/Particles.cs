// Stand-in for UnityEngine (the engine is not rebuilt): particle systems keep their settings and count their play time; nothing is drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        Vector3 m_vecShapeScale = Vector3.one;
        float m_f32StartTime;
        bool m_bPlaying;

        // A view on its particle system, as in the engine: setting a copy's value changes the system.
        public struct ShapeModule
        {
            readonly ParticleSystem m_system;

            internal ShapeModule(ParticleSystem system)
            {
                m_system = system;
            }

            public Vector3 scale
            {
                get => m_system.m_vecShapeScale;
                set => m_system.m_vecShapeScale = value;
            }
        }

        public ShapeModule shape => new ShapeModule(this);
        public bool loop { get; set; }
        public float duration { get; set; } = 5f;

        // A system that does not loop stops by itself once its duration has passed.
        public bool isPlaying => m_bPlaying && (loop || Time.time - m_f32StartTime < duration);
        public bool isStopped => !isPlaying;

        public void Play(bool withChildren = true)
        {
            if (!isPlaying)
                m_f32StartTime = Time.time;
            m_bPlaying = true;
        }

        public void Stop(bool withChildren = true)
        {
            m_bPlaying = false;
        }
    }
}
