// Stand-in for the engine's rigid body: plain integration of forces, torque, gravity and drag each fixed step.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> all = new List<Rigidbody>();
        internal Rigidbody() { all.Add(this); }

        bool kinematic, tensorSet;
        Vector3 tensor;
        // Velocity changes gathered since the last step (world space).
        Vector3 dv, dw;

        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public float maxAngularVelocity { get; set; } = 7f;
        public RigidbodyConstraints constraints { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public Vector3 centerOfMass { get; set; }
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        // Turning a body kinematic stops it: its velocities are cleared.
        public bool isKinematic
        {
            get => kinematic;
            set { kinematic = value; if (value) { velocity = angularVelocity = dv = dw = Vector3.zero; } }
        }

        // Diagonal inertia in the body's space: from the attached boxes and spheres (as solid shapes of this mass) unless set.
        public Vector3 inertiaTensor
        {
            get
            {
                if (tensorSet) return tensor;
                // Unity works the tensor out from each collider's own shape and place; this stub
                // merges every box and sphere collider of this body into one axis-aligned cuboid
                // in the body's space, spanning the corners that Box gives, skips mesh and wheel
                // colliders, and treats that cuboid as solid.
                Vector3 min = Vector3.zero, max = Vector3.zero; bool any = false;
                foreach (var c in go.GetComponentsInChildren<Collider>())
                {
                    if (c is WheelCollider || c is MeshCollider || c.attachedRigidbody != this) continue;
                    c.Box(out var a, out var b);
                    Vector3 la = transform.InverseTransformPoint(a), lb = transform.InverseTransformPoint(b);
                    Vector3 lo = Vector3.Min(la, lb), hi = Vector3.Max(la, lb);
                    if (!any) { min = lo; max = hi; any = true; } else { min = Vector3.Min(min, lo); max = Vector3.Max(max, hi); }
                }
                // With no such collider the body counts as a unit cube; a 2 by 1 by 4 cuboid of
                // mass 12 gives a tensor of (17, 20, 5).
                Vector3 s = any ? max - min : Vector3.one;
                return new Vector3(s.y * s.y + s.z * s.z, s.x * s.x + s.z * s.z, s.x * s.x + s.y * s.y) * (mass / 12f);
            }
            set { tensor = value; tensorSet = true; }
        }

        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force) => dv += Linear(f, mode);
        public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(f), mode);
        public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force) => dw += Angular(t, mode);
        public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(t), mode);
        public void AddForceAtPosition(Vector3 f, Vector3 at, ForceMode mode = ForceMode.Force)
        {
            AddForce(f, mode);
            AddTorque(Vector3.Cross(at - worldCenterOfMass, f), mode);
        }

        public Vector3 GetPointVelocity(Vector3 worldPoint) => velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass);
        public Vector3 GetRelativePointVelocity(Vector3 localPoint) => GetPointVelocity(transform.TransformPoint(localPoint));

        Vector3 Linear(Vector3 f, ForceMode mode)
        {
            if (kinematic) return Vector3.zero;
            float dt = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Force: return f * (dt / mass);
                case ForceMode.Acceleration: return f * dt;
                case ForceMode.Impulse: return f / mass;
                default: return f;
            }
        }

        // Torque modes as for forces, with the inertia (taken in the body's space) in place of the mass.
        Vector3 Angular(Vector3 t, ForceMode mode)
        {
            if (kinematic) return Vector3.zero;
            float dt = Time.fixedDeltaTime;
            if (mode == ForceMode.Acceleration) return t * dt;
            if (mode == ForceMode.VelocityChange) return t;
            Vector3 l = Quaternion.Inverse(rotation) * t, I = inertiaTensor;
            l = new Vector3(I.x > 0 ? l.x / I.x : 0, I.y > 0 ? l.y / I.y : 0, I.z > 0 ? l.z / I.z : 0);
            return rotation * (mode == ForceMode.Force ? l * dt : l);
        }

        /// <summary>
        /// This stub has no sleeping: however small the velocities get, they go on moving the body
        /// every step, whereas Unity puts slow bodies to sleep.
        /// </summary>
        internal void Integrate(float dt)
        {
            if (kinematic) { dv = dw = Vector3.zero; return; }
            Vector3 v = velocity + dv, w = angularVelocity + dw;
            dv = dw = Vector3.zero;
            if (useGravity) v += Physics.gravity * dt;
            v *= Math.Max(0f, 1f - drag * dt);
            w *= Math.Max(0f, 1f - angularDrag * dt);
            if (w.magnitude > maxAngularVelocity) w = w.normalized * maxAngularVelocity;
            var c = constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
            if ((c & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0;
            if ((c & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0;
            if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0;
            velocity = v; angularVelocity = w;

            // Move the centre of mass, and turn the body about it.
            Vector3 com = worldCenterOfMass, arm = transform.position - com;
            float angle = w.magnitude * dt * Mathf.Rad2Deg;
            Quaternion turn = angle > 0 ? Quaternion.AngleAxis(angle, w) : Quaternion.identity;
            transform.rotation = turn * transform.rotation;
            transform.position = com + v * dt + turn * arm;
        }
    }
}
