// Stand-in for the Unity engine: Particle and ParticleEmitter (no simulation; the particle array is kept).
namespace UnityEngine
{
    public struct Particle
    {
        Vector3 m_Position;
        Vector3 m_Velocity;
        float m_Energy;

        public Vector3 position { get => m_Position; internal set => m_Position = value; }
        public Vector3 velocity { get => m_Velocity; set => m_Velocity = value; }
        public float energy { get => m_Energy; set => m_Energy = value; }
    }

    public class ParticleEmitter : Component
    {
        internal bool emitting = true;
        internal Vector3 worldVel;
        internal Particle[] particleData = new Particle[0];

        public bool emit { internal get => emitting; set => emitting = value; }
        public Vector3 worldVelocity { internal get => worldVel; set => worldVel = value; }

        /// A copy of the live particles; particles set with no energy left die.
        public Particle[] particles
        {
            get => (Particle[])particleData.Clone();
            set => particleData = value == null ? new Particle[0] : System.Array.FindAll(value, p => p.energy > 0f);
        }
    }
}
