// Stand-in for the Unity engine: Rigidbody, integrated by Physics.Step (no gravity: the game's scenes are space).
using System;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        internal Vector3 m_velocity, m_angularVelocity;
        internal float m_mass = 1f;
        internal bool m_isKinematic, m_sleeping;
        internal bool m_useGravity = true;
        internal float angularDrag = 0.05f, maxAngularVelocity = 7f;
        // Pending changes for the next step: per-second rates and immediate changes.
        internal Vector3 accel, angAccel, deltaV, deltaW;
        // How far the last step moved the body (for swept contacts).
        internal Vector3 lastMove;

        public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; m_sleeping = false; } }
        public Vector3 angularVelocity { get { return m_angularVelocity; } set { m_angularVelocity = value; m_sleeping = false; } }
        public float mass { get { return m_mass; } set { m_mass = Math.Max(value, 1e-7f); } }
        public bool isKinematic { get { return m_isKinematic; } set { m_isKinematic = value; } }
        /// <summary>
        /// useGravity has no setter here and Integrate never adds gravity, unlike Unity, where
        /// useGravity can be set and, when true, adds gravity each step.
        /// </summary>
        public bool useGravity { get { return m_useGravity; } }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void Sleep() { m_sleeping = true; m_velocity = Vector3.zero; m_angularVelocity = Vector3.zero; }
        public void WakeUp() { m_sleeping = false; }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            m_sleeping = false;
            switch (mode)
            {
                case ForceMode.Acceleration: accel += force; break;
                case ForceMode.Impulse: deltaV += force / m_mass; break;
                case ForceMode.VelocityChange: deltaV += force; break;
                default: accel += force / m_mass; break;
            }
        }

        // The force also turns the body about its centre (unit inertia times the mass).
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            // Unity turns this torque into spin through the body's inertia tensor, not by dividing
            // by the mass.
            Vector3 torque = Vector3.Cross(position - transform.position, force);
            switch (mode)
            {
                case ForceMode.Acceleration: angAccel += torque; break;
                case ForceMode.Impulse: deltaW += torque / m_mass; break;
                case ForceMode.VelocityChange: deltaW += torque; break;
                default: angAccel += torque / m_mass; break;
            }
        }

        // One fixed step: pending forces, the joint's drives, then position and rotation.
        internal void Integrate(float dt)
        {
            lastMove = Vector3.zero;
            if (m_isKinematic || m_sleeping) { ClearPending(); return; }
            m_velocity += accel * dt + deltaV;
            m_angularVelocity += angAccel * dt + deltaW;
            ClearPending();
            ConfigurableJoint joint = GetComponent<ConfigurableJoint>();
            if (joint != null) joint.Drive(this, dt);
            m_angularVelocity = m_angularVelocity * (1f / (1f + dt * angularDrag));
            if (m_angularVelocity.magnitude > maxAngularVelocity)
                m_angularVelocity = m_angularVelocity.normalized * maxAngularVelocity;

            Transform t = transform;
            lastMove = m_velocity * dt;
            if (lastMove != Vector3.zero) t.position = t.position + lastMove;
            float w = m_angularVelocity.magnitude;
            if (w > 0f)
                t.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, m_angularVelocity / w) * t.rotation;
        }

        void ClearPending() { accel = angAccel = deltaV = deltaW = Vector3.zero; }
    }
}
