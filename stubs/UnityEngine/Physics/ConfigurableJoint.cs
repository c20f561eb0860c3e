// Stand-in for the Unity engine: ConfigurableJoint, whose drives push its body toward target velocities or positions.
using System;

namespace UnityEngine
{
    public class ConfigurableJoint : Joint
    {
        internal const ConfigurableJointMotion Free = (ConfigurableJointMotion)2;

        internal JointDrive m_xDrive = NoDrive(), m_yDrive = NoDrive(), m_zDrive = NoDrive();
        internal JointDrive m_angularXDrive = NoDrive(), m_angularYZDrive = NoDrive();
        internal ConfigurableJointMotion m_xMotion = Free, m_yMotion = Free, m_zMotion = Free;
        internal ConfigurableJointMotion m_angularXMotion = Free, m_angularYMotion = Free, m_angularZMotion = Free;
        internal Vector3 m_targetVelocity, m_targetPosition, m_targetAngularVelocity;
        internal bool m_configuredInWorldSpace;
        // Rest pose (relative to the connected body, or the world) that Position drives pull back to;
        // taken at the first step and again whenever the configuration is applied.
        internal bool anchored;
        internal Vector3 anchorPos;
        internal Quaternion anchorRot;

        static JointDrive NoDrive()
        {
            return new JointDrive { mode = JointDriveMode.Position, maximumForce = float.MaxValue };
        }

        public JointDrive xDrive { get { return m_xDrive; } set { m_xDrive = value; } }
        public JointDrive yDrive { get { return m_yDrive; } set { m_yDrive = value; } }
        public JointDrive zDrive { get { return m_zDrive; } set { m_zDrive = value; } }
        public JointDrive angularXDrive { get { return m_angularXDrive; } set { m_angularXDrive = value; } }
        public JointDrive angularYZDrive { get { return m_angularYZDrive; } set { m_angularYZDrive = value; } }
        public ConfigurableJointMotion yMotion { get { return m_yMotion; } set { m_yMotion = value; } }
        public ConfigurableJointMotion angularXMotion { get { return m_angularXMotion; } set { m_angularXMotion = value; } }
        public ConfigurableJointMotion angularYMotion { get { return m_angularYMotion; } set { m_angularYMotion = value; } }
        public ConfigurableJointMotion angularZMotion { get { return m_angularZMotion; } set { m_angularZMotion = value; } }
        public Vector3 targetVelocity { get { return m_targetVelocity; } set { m_targetVelocity = value; } }
        public Vector3 targetPosition { get { return m_targetPosition; } set { m_targetPosition = value; } }
        public Vector3 targetAngularVelocity { get { return m_targetAngularVelocity; } set { m_targetAngularVelocity = value; } }
        public bool configuredInWorldSpace
        {
            get { return m_configuredInWorldSpace; }
            set { m_configuredInWorldSpace = value; anchored = false; }
        }

        // Applies the drives and locks to the body for one step. The frame is the body's own axes
        // (or the world's when configuredInWorldSpace). As in Unity, the targets are in joint space,
        // which points the opposite way: targetVelocity (0,0,-s) drives the body forward at s.
        internal void Drive(Rigidbody rb, float dt)
        {
            Transform t = rb.transform;
            Rigidbody cb = m_connectedBody;
            bool connected = cb != null;
            Quaternion connRot = connected ? cb.transform.rotation : Quaternion.identity;
            Vector3 connPos = connected ? cb.transform.position : Vector3.zero;
            if (!anchored)
            {
                anchored = true;
                anchorPos = Quaternion.Inverse(connRot) * (t.position - connPos);
                anchorRot = Quaternion.Inverse(connRot) * t.rotation;
            }
            Quaternion frame = m_configuredInWorldSpace ? Quaternion.identity : t.rotation;
            Quaternion inv = Quaternion.Inverse(frame);
            float m = rb.m_mass;

            Vector3 baseV = connected ? cb.m_velocity : Vector3.zero;
            Vector3 v = inv * (rb.m_velocity - baseV);
            Vector3 x = inv * (t.position - (connPos + connRot * anchorPos));
            Vector3 tx = -m_targetPosition, tv = -m_targetVelocity;
            v = new Vector3(
                Axis(m_xDrive, m_xMotion, x.x, v.x, tx.x, tv.x, m, dt),
                Axis(m_yDrive, m_yMotion, x.y, v.y, tx.y, tv.y, m, dt),
                Axis(m_zDrive, m_zMotion, x.z, v.z, tx.z, tv.z, m, dt));
            rb.m_velocity = frame * v + baseV;

            Vector3 baseW = connected ? cb.m_angularVelocity : Vector3.zero;
            Vector3 w = inv * (rb.m_angularVelocity - baseW);
            float angle; Vector3 axis;
            (t.rotation * Quaternion.Inverse(connRot * anchorRot)).ToAngleAxis(out angle, out axis);
            if (angle > 180f) angle -= 360f;
            Vector3 th = float.IsNaN(axis.x) || float.IsNaN(angle) ? Vector3.zero : inv * (axis * (angle * Mathf.Deg2Rad));
            Vector3 tw = -m_targetAngularVelocity;
            w = new Vector3(
                Axis(m_angularXDrive, m_angularXMotion, th.x, w.x, 0f, tw.x, m, dt),
                Axis(m_angularYZDrive, m_angularYMotion, th.y, w.y, 0f, tw.y, m, dt),
                Axis(m_angularYZDrive, m_angularZMotion, th.z, w.z, 0f, tw.z, m, dt));
            rb.m_angularVelocity = frame * w + baseW;
        }

        // New velocity along one axis: a locked axis stops; a Position drive springs toward xt and
        // damps; a Velocity drive damps toward vt. Solved implicitly (stable, no overshoot), with
        // the force held to maximumForce.
        static float Axis(JointDrive d, ConfigurableJointMotion motion, float x, float v, float xt, float vt, float m, float dt)
        {
            if (motion == ConfigurableJointMotion.Locked) return 0f;
            float k, c = d.positionDamper;
            if (d.mode == JointDriveMode.Position) { k = d.positionSpring; vt = 0f; }
            else if (d.mode == JointDriveMode.Velocity) k = 0f;
            else return v;
            if (k <= 0f && c <= 0f) return v;
            float nv = (m * v + dt * k * (xt - x) + dt * c * vt) / (m + dt * c + dt * dt * k);
            float f = m * (nv - v) / dt, max = Math.Max(d.maximumForce, 0f);
            if (Math.Abs(f) > max) nv = v + Math.Sign(f) * max * dt / m;
            return nv;
        }
    }
}
