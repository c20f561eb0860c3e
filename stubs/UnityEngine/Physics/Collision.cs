// Stand-in for the Unity engine: Collision (the OnCollisionEnter argument) and ContactPoint.
namespace UnityEngine
{
    public class Collision
    {
        internal Collider m_collider;
        internal Rigidbody m_rigidbody;
        internal ContactPoint[] m_contacts;

        internal Collision(Collider other, ContactPoint[] contacts)
        {
            m_collider = other;
            m_rigidbody = other.attachedRigidbody;
            m_contacts = contacts;
        }

        public Collider collider { get { return m_collider; } }
        public Rigidbody rigidbody { get { return m_rigidbody; } }
        /// <summary>
        /// Returns the stored array itself, so edits persist across reads; Unity allocates a fresh
        /// array on every access.
        /// </summary>
        public ContactPoint[] contacts { get { return m_contacts; } }
    }

    public struct ContactPoint
    {
        internal Vector3 m_point, m_normal;

        internal ContactPoint(Vector3 point, Vector3 normal) { m_point = point; m_normal = normal; }

        public Vector3 point { get { return m_point; } }
        public Vector3 normal { get { return m_normal; } }
    }
}
