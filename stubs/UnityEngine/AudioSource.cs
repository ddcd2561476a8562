/* Stand-in for UnityEngine.AudioSource (Unity engine audio component): plays nothing, but keeps its clip,
 * volume, loop and pan, and is playing from Play until Stop, or until the clip's length has passed
 * (in unscaled game time) when it does not loop. */
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        float m_Volume = 1f;
        float m_PanStereo;
        bool m_Loop;
        bool m_Playing;
        float m_StartTime;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public float panStereo
        {
            get { return m_PanStereo; }
            set { m_PanStereo = Mathf.Clamp(value, -1f, 1f); }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Clip == null) return false;
                if (!m_Loop && Time.unscaledTime - m_StartTime >= m_Clip.length) m_Playing = false;
                return m_Playing;
            }
        }

        public void Play()
        {
            m_Playing = true;
            m_StartTime = Time.unscaledTime;
        }

        public void Stop()
        {
            m_Playing = false;
        }
    }
}
