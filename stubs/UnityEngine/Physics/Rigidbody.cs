// Stand-in for Unity 4's UnityEngine.Rigidbody/ForceMode/RigidbodyConstraints (engine not available here): velocity, forces, drag, gravity and constraints integrated each physics step; it rests on a collider beneath it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; } = Vector3.zero;
        public Vector3 angularVelocity { get; set; } = Vector3.zero;   // radians per second
        public float mass { get; set; } = 1f;
        public float drag { get; set; } = 0f;
        public float angularDrag { get; set; } = 0.05f;
        public float maxAngularVelocity { get; set; } = 7f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }

        public bool freezeRotation
        {
            get => (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation;
            set => constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation;
        }

        // Pending changes for the next physics step: per-second rates and one-off changes.
        Vector3 m_Accel, m_DeltaV, m_AngAccel, m_DeltaW;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: m_Accel += force / mass; break;
                case ForceMode.Acceleration: m_Accel += force; break;
                case ForceMode.Impulse: m_DeltaV += force / mass; break;
                default: m_DeltaV += force; break;
            }
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(force), mode);

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            // Torque is divided by one scalar inertia taken from a sphere sized to the body's
            // colliders, whereas Unity uses a per-axis inertia tensor, so the same torque can give
            // a different spin rate here than in Unity.
            float inertia = Inertia();
            switch (mode)
            {
                case ForceMode.Force: m_AngAccel += torque / inertia; break;
                case ForceMode.Acceleration: m_AngAccel += torque; break;
                case ForceMode.Impulse: m_DeltaW += torque / inertia; break;
                default: m_DeltaW += torque; break;
            }
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(torque), mode);

        public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddRelativeTorque(new Vector3(x, y, z), mode);

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        // Non-trigger enabled colliders that belong to this body.
        internal List<Collider> OwnColliders(List<Collider> all)
        {
            var own = new List<Collider>();
            foreach (Collider c in all)
                if (!c.isTrigger && c.attachedRigidbody == this) own.Add(c);
            return own;
        }

        // Scalar moment of inertia of a solid sphere as large as the body's colliders.
        float Inertia()
        {
            float reach = 0.5f;
            foreach (Component c in GetComponentsInChildren(typeof(Collider)))
                if (c is Collider col && col.attachedRigidbody == this && col.GetShape(out Shape s))
                    reach = Math.Max(reach, s.Reach);
            return Math.Max(1e-4f, 0.4f * mass * reach * reach);
        }

        internal void Integrate(float dt, List<Collider> colliders)
        {
            if (isKinematic) { m_Accel = m_DeltaV = m_AngAccel = m_DeltaW = Vector3.zero; return; }
            Vector3 v = velocity + m_Accel * dt + m_DeltaV;
            if (useGravity) v += Physics.gravity * dt;
            v *= Math.Max(0f, 1f - drag * dt);
            Vector3 w = angularVelocity + m_AngAccel * dt + m_DeltaW;
            w *= Math.Max(0f, 1f - angularDrag * dt);
            if (w.magnitude > maxAngularVelocity) w = w.normalized * maxAngularVelocity;
            m_Accel = m_DeltaV = m_AngAccel = m_DeltaW = Vector3.zero;
            RigidbodyConstraints k = constraints;
            v = new Vector3((k & RigidbodyConstraints.FreezePositionX) != 0 ? 0f : v.x,
                            (k & RigidbodyConstraints.FreezePositionY) != 0 ? 0f : v.y,
                            (k & RigidbodyConstraints.FreezePositionZ) != 0 ? 0f : v.z);
            w = new Vector3((k & RigidbodyConstraints.FreezeRotationX) != 0 ? 0f : w.x,
                            (k & RigidbodyConstraints.FreezeRotationY) != 0 ? 0f : w.y,
                            (k & RigidbodyConstraints.FreezeRotationZ) != 0 ? 0f : w.z);

            Vector3 move = v * dt;
            // Only downward moves are checked, and only to stop the body on a surface below it;
            // unlike Unity, moves sideways or upward pass through other colliders, and landing
            // keeps horizontal velocity with no bounce or friction.
            if (move.y < 0f)
            {
                // Rest on the first non-trigger collider beneath the body's lowest point (a body without colliders meets nothing).
                List<Collider> own = OwnColliders(colliders);
                Vector3 centre = transform.position;
                float foot = centre.y;
                bool any = false;
                foreach (Collider c in own)
                {
                    if (!c.GetShape(out Shape s)) continue;
                    float bottom = s.Centre.y - s.Extents.y;
                    if (!any || bottom < foot) { foot = bottom; centre = s.Centre; }
                    any = true;
                }
                Vector3 origin = new Vector3(centre.x + move.x, centre.y, centre.z + move.z);
                float reach = centre.y - foot - move.y + 1e-4f;
                if (any && Physics.Cast(origin, Vector3.down, reach, 0f, -1, out RaycastHit hit,
                        c => c.isTrigger || own.Contains(c) || c.attachedRigidbody == this || own.Exists(o => Physics.Ignored(o, c))))
                {
                    float newFoot = foot + move.y;
                    if (hit.point.y >= newFoot) { move.y = hit.point.y - foot; v.y = 0f; }
                }
            }
            velocity = v;
            angularVelocity = w;
            if (move != Vector3.zero) transform.position += move;
            float speed = w.magnitude;
            if (speed > 1e-6f) transform.rotation = Quaternion.AngleAxis(speed * dt * 57.29578f, w / speed) * transform.rotation;
        }
    }
}
