// Stand-in for UnityEngine's particle systems: nothing is simulated; play state, emitted counts and the main
// module's settings are held so they can be read back.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        readonly MainData _main = new MainData();
        public bool isPlaying { get; private set; }
        /// <summary>How many particles Emit was asked for.</summary>
        public int particleCount { get; private set; }
        public MainModule main => new MainModule(_main);

        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
        public void Emit(int count) => particleCount += count;
        public void Clear() => particleCount = 0;

        internal class MainData
        {
            public float duration = 5f;
            public MinMaxGradient startColor = new MinMaxGradient(Color.white);
        }

        // A view on the system's main settings, as Unity's module struct is.
        public struct MainModule
        {
            readonly MainData _data;
            internal MainModule(MainData data) { _data = data; }
            public float duration => _data.duration;
            public MinMaxGradient startColor { get => _data.startColor; set => _data.startColor = value; }
        }

        public struct MinMaxGradient
        {
            public Color colorMin, colorMax;
            public MinMaxGradient(Color color) { colorMin = colorMax = color; }
            public MinMaxGradient(Color min, Color max) { colorMin = min; colorMax = max; }
        }
    }

    public class ParticleSystemRenderer : Renderer { }

    public struct ParticleCollisionEvent { }
}
