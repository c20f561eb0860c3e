// Stand-in for the Unity engine: RaycastHit, one hit of a ray or sweep query.
namespace UnityEngine
{
    public struct RaycastHit
    {
        Vector3 m_point, m_normal;
        float m_distance;
        internal Collider m_collider;

        public Vector3 point { get { return m_point; } set { m_point = value; } }
        public Vector3 normal { get { return m_normal; } set { m_normal = value; } }
        public float distance { get { return m_distance; } set { m_distance = value; } }
        public Collider collider { get { return m_collider; } }
        public Rigidbody rigidbody { get { return m_collider != null ? m_collider.attachedRigidbody : null; } }
        public Transform transform { get { return m_collider != null ? m_collider.transform : null; } }
    }
}
