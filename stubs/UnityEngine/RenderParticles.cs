// Stand-in for the Unity engine (ParticleSystem), written from the game's callers: keeps its emission settings and counts emitted particles.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constantMax;
            public MinMaxCurve(float constant) { constantMax = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        // A view on the system's emission settings, as in Unity: setting a member changes the system.
        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
            public MinMaxCurve rate { get { return system.emissionRate; } set { system.emissionRate = value; } }
        }

        bool emissionEnabled = true;
        MinMaxCurve emissionRate = 10f;

        public EmissionModule emission { get { return new EmissionModule(this); } }
        public bool enableEmission { get { return emissionEnabled; } set { emissionEnabled = value; } }
        public int particleCount { get; private set; }
        public void Emit(int count) { particleCount += count; }
    }
}
