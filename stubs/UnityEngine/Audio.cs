// Stand-in for UnityEngine's AudioSource and AudioClip: no sound is output; a source keeps its
// settings and play state; PlayOneShot logs the sound a device would play, and Play, Pause and
// UnPause log the source's clip starting, pausing or going on.
using System.Globalization;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal AudioClip()
        {
        }

        // A clip of that name; the samples are not kept (no sound is output).
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private AudioClip m_Clip;
        private bool _playing;
        private bool _paused;

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return m_Pitch; }
            set { m_Pitch = Mathf.Clamp(value, -3f, 3f); }
        }

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        // No time passes for a clip here: a source plays until it is paused or stopped.
        public bool isPlaying
        {
            get { return _playing && !_paused; }
        }

        public void Play()
        {
            if (!CanPlay() || m_Clip == null)
            {
                return;
            }
            _playing = true;
            _paused = false;
            LogSource("plays");
        }

        public void Pause()
        {
            if (_playing)
            {
                _paused = true;
            }
            LogSource("pauses");
        }

        public void UnPause()
        {
            _paused = false;
            LogSource("goes on");
        }

        private void LogSource(string change)
        {
            string name = m_Clip != null ? m_Clip.name : "no clip";
            Debug.Log("Sound: " + name + " " + change + " (volume " + m_Volume.ToString("0.00", CultureInfo.InvariantCulture)
                + ", pitch " + m_Pitch.ToString("0.00", CultureInfo.InvariantCulture) + ")");
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
                return;
            }
            if (!CanPlay())
            {
                return;
            }
            float heard = m_Volume * volumeScale;
            Debug.Log("Sound: " + clip.name + " (volume " + heard.ToString("0.00", CultureInfo.InvariantCulture) + ")");
        }

        private bool CanPlay()
        {
            if (!enabled || !gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return false;
            }
            return true;
        }
    }
}
