// Stand-in for UnityEngine's ParticleSystem: no particles; it keeps its play state and the main
// module's start colour (MainModule, MinMaxGradient).
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [SerializeField] private MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        private bool _playing;

        public struct MinMaxGradient
        {
            private Color _color;

            public MinMaxGradient(Color color)
            {
                _color = color;
            }

            public Color color
            {
                get { return _color; }
                set { _color = value; }
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }

        // A view on its system, as in Unity: `var mm = ps.main; mm.startColor = c;` changes the system.
        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public MinMaxGradient startColor
            {
                get { return _system.m_StartColor; }
                set { _system.m_StartColor = value; }
            }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public bool isPlaying
        {
            get { return _playing; }
        }

        public void Play(bool withChildren = true)
        {
            SetPlaying(true, withChildren);
        }

        public void Stop(bool withChildren = true)
        {
            SetPlaying(false, withChildren);
        }

        private void SetPlaying(bool playing, bool withChildren)
        {
            _playing = playing;
            if (withChildren)
            {
                SetPlayingBelow(transform, playing);
            }
        }

        // Every particle system below, children of children too.
        private static void SetPlayingBelow(Transform parent, bool playing)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                ParticleSystem system = child.GetComponent<ParticleSystem>();
                if (system != null)
                {
                    system._playing = playing;
                }
                SetPlayingBelow(child, playing);
            }
        }
    }
}
