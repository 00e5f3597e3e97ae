// Stand-in for UnityEngine.ParticleSystem (Unity engine): holds its playing state and module values; emits nothing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool _isPlaying;
        private MinMaxGradient _startColor = new Color(1f, 1f, 1f, 1f);
        private float _simulationSpeed = 1f;
        private MinMaxCurve _rateOverTime = 10f;

        public bool isPlaying
        {
            get { return _isPlaying; }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        // Like Unity, the child systems start and stop with their parent.
        public void Play()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                system._isPlaying = true;
            }
        }

        public void Stop()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                system._isPlaying = false;
            }
        }

        // Stand-in for ParticleSystem.MainModule: a handle that reads and writes its system's values.
        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public MinMaxGradient startColor
            {
                get { return _system._startColor; }
                set { _system._startColor = value; }
            }

            public float simulationSpeed
            {
                get { return _system._simulationSpeed; }
                set { _system._simulationSpeed = value; }
            }
        }

        // Stand-in for ParticleSystem.EmissionModule: a handle that reads and writes its system's emission rate.
        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system)
            {
                _system = system;
            }

            public MinMaxCurve rateOverTime
            {
                get { return _system._rateOverTime; }
                set { _system._rateOverTime = value; }
            }
        }

        // Stand-in for ParticleSystem.MinMaxCurve: here only the constant form is used.
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public float constant { get; set; }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        // Stand-in for ParticleSystem.MinMaxGradient: here only the single-colour form is used.
        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public Color color { get; set; }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }
    }
}
