/* Stand-in for UnityEngine.ParticleSystem (Unity engine effects component): no particles are simulated;
 * it keeps its duration, looping and whether it was started. */
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        float m_Duration = 5f;
        bool m_Loop = true;
        bool m_Playing;

        public float duration { get { return m_Duration; } }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public void Play() { m_Playing = true; }
        public void Stop() { m_Playing = false; }

        // Emits count particles at once; with nothing simulated, this changes no state.
        public void Emit(int count)
        {
        }
    }
}
