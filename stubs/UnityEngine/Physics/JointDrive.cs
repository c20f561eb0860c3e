// Stand-in for the Unity engine: a ConfigurableJoint drive, its mode, and the joint motion lock.
namespace UnityEngine
{
    // Value 0 is "no drive" (what a default-constructed JointDrive has).
    public enum JointDriveMode
    {
        Position = 1,
        Velocity = 2,
    }

    // Value 0 is Locked; ConfigurableJoint.Free (2) is the joint's default.
    public enum ConfigurableJointMotion
    {
        Locked = 0,
    }

    public struct JointDrive
    {
        JointDriveMode m_mode;
        float m_spring, m_damper, m_maximumForce;

        public JointDriveMode mode { get { return m_mode; } set { m_mode = value; } }
        public float positionSpring { get { return m_spring; } set { m_spring = value; } }
        public float positionDamper { get { return m_damper; } set { m_damper = value; } }
        public float maximumForce { get { return m_maximumForce; } set { m_maximumForce = value; } }
    }
}
