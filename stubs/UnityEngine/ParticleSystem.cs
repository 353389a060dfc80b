// Stand-in for UnityEngine's ParticleSystem: no particles (Play and Stop do nothing); it keeps the
// main module's start colour (MainModule, MinMaxGradient).
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [SerializeField] private MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);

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

        // No particles are simulated here.
        public void Play(bool withChildren = true)
        {
        }

        public void Stop(bool withChildren = true)
        {
        }
    }
}
