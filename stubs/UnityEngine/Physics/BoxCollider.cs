// Stand-in for the Unity engine: BoxCollider, a box given by centre and size in local space.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        internal Vector3 m_center = Vector3.zero;
        internal Vector3 m_size = Vector3.one;

        public Vector3 center { get { return m_center; } set { m_center = value; } }
        public Vector3 size { get { return m_size; } set { m_size = value; } }

        internal override Bounds LocalBox() { return new Bounds(m_center, m_size); }
    }
}
