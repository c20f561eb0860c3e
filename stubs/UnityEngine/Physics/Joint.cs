// Stand-in for the Unity engine: Joint, the base of joints, with the body it is connected to.
namespace UnityEngine
{
    public class Joint : Component
    {
        internal Rigidbody m_connectedBody;

        public Rigidbody connectedBody { get { return m_connectedBody; } set { m_connectedBody = value; } }
    }
}
