// Stand-in for Unity's audio (not rebuilt): an AudioSource keeps which clip it plays and whether it is
// playing or paused; no sound is made and a clip plays until it is stopped.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        [SerializeField] float m_Volume = 1f;
        bool m_playing;
        bool m_paused;

        public float volume
        {
            get => m_Volume;
            set => m_Volume = Mathf.Clamp01(value);
        }

        // Unity stops a source when it is disabled.
        public new bool enabled
        {
            get => base.enabled;
            set
            {
                base.enabled = value;
                if (!value)
                    Stop();
            }
        }

        // A source that was disabled or deactivated since it started has stopped, as in Unity.
        public bool isPlaying
        {
            get
            {
                if (!isActiveAndEnabled)
                    Stop();
                return m_playing && !m_paused;
            }
        }

        public void Play()
        {
            if (!isActiveAndEnabled || clip == null)
                return;
            m_playing = true;
            m_paused = false;
        }

        public void Stop()
        {
            m_playing = false;
            m_paused = false;
        }

        public void Pause()
        {
            if (m_playing)
                m_paused = true;
        }

        public void UnPause()
        {
            if (m_playing && isActiveAndEnabled)
                m_paused = false;
        }
    }
}
