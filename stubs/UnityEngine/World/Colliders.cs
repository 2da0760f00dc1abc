// Stand-in for the engine's colliders: shapes kept as plain state, with the ray and overlap tests Physics uses.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        internal static readonly List<Collider> all = new List<Collider>();
        internal Collider() { all.Add(this); Physics.liveStep = -1; }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        internal Rigidbody attachedRigidbody => go?.GetComponentInParent<Rigidbody>();

        internal bool Live => !destroyed && go != null && !go.prefab && !go.destroyed && enabled && go.activeInHierarchy;

        // World-space axis-aligned box around the shape.
        internal virtual void GetAabb(out Vector3 min, out Vector3 max) { min = max = transform.position; }

        // The same box, kept until the transform or the shape changes; and the one a physics step took at first use.
        internal long boxStamp = -1; int boxStep = -1;
        Vector3 boxMin, boxMax, stepMin, stepMax;
        internal virtual void Box(out Vector3 min, out Vector3 max)
        {
            if (transform.WorldStamp() > boxStamp) { GetAabb(out boxMin, out boxMax); boxStamp = Transform.stamps; }
            min = boxMin; max = boxMax;
        }
        internal void Reshaped() { boxStamp = -1; Physics.edits++; }
        internal void StepBox(out Vector3 min, out Vector3 max)
        {
            if (boxStep != Physics.steps) { boxStep = Physics.steps; Box(out stepMin, out stepMax); }
            min = stepMin; max = stepMax;
        }
        // Distance along a unit-direction ray to the first front-facing hit, or false.
        internal virtual bool Ray(Vector3 o, Vector3 d, float maxDist, out float dist, out Vector3 normal) { dist = 0; normal = Vector3.zero; return false; }
        // The shape's centre and how far it reaches from there along unit direction n.
        internal virtual float Reach(Vector3 n, out Vector3 c)
        {
            GetAabb(out var a, out var b);
            c = (a + b) * 0.5f; var h = (b - a) * 0.5f;
            return Math.Abs(n.x) * h.x + Math.Abs(n.y) * h.y + Math.Abs(n.z) * h.z;
        }

        // Directions the shape's faces point to (world space).
        internal virtual Vector3[] Axes() => new[] { Vector3.right, Vector3.up, Vector3.forward };

        // Overlap with another convex shape (its world box given): no gap along either shape's face directions or the
        // line between centres. Gives a contact point and a normal pointing away from this shape.
        internal virtual bool Touches(Collider other, Vector3 min, Vector3 max, out Vector3 point, out Vector3 normal)
        {
            point = normal = Vector3.zero;
            Reach(Vector3.up, out var ca); other.Reach(Vector3.up, out var cb);
            float least = float.MaxValue;
            foreach (var axis in Axes().Concat(other.Axes()).Append((cb - ca).normalized))
            {
                if (axis == Vector3.zero) continue;
                float gap = Math.Abs(Vector3.Dot(cb - ca, axis)) - Reach(axis, out _) - other.Reach(axis, out _);
                if (gap > 0) return false;
                if (-gap < least) { least = -gap; normal = Vector3.Dot(cb - ca, axis) >= 0 ? axis : -axis; }
            }
            point = cb - normal * other.Reach(normal, out _);
            return true;
        }

        internal static void BoxAabb(Transform t, Vector3 center, Vector3 half, out Vector3 min, out Vector3 max)
        {
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue); max = -min;
            for (int i = 0; i < 8; i++)
            {
                var p = t.TransformPoint(center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z));
                min = Vector3.Min(min, p); max = Vector3.Max(max, p);
            }
        }
    }

    public class BoxCollider : Collider
    {
        Vector3 ctr, sz = Vector3.one;
        public Vector3 center { get => ctr; set { ctr = value; Reshaped(); } }
        public Vector3 size { get => sz; set { sz = value; Reshaped(); } }

        internal override void GetAabb(out Vector3 min, out Vector3 max) => BoxAabb(transform, center, size * 0.5f, out min, out max);
        internal override Vector3[] Axes() { var r = transform.rotation; return new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward }; }
        internal override float Reach(Vector3 n, out Vector3 c)
        {
            var t = transform; var h = size * 0.5f;
            c = t.TransformPoint(center);
            float r = 0;
            for (int i = 0; i < 3; i++) { var e = Vector3.zero; e[i] = h[i]; r += Math.Abs(Vector3.Dot(n, t.TransformPoint(center + e) - c)); }
            return r;
        }

        // Slab test in the box's own space (scale included), so rotated and scaled boxes are exact.
        internal override bool Ray(Vector3 o, Vector3 d, float maxDist, out float dist, out Vector3 normal)
        {
            dist = 0; normal = Vector3.zero;
            Vector3 lo = transform.InverseTransformPoint(o) - center, ld = transform.InverseTransformVector(d);
            Vector3 h = size * 0.5f;
            float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity; int axis = -1; float sign = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ld[i]) < 1e-12f) { if (lo[i] < -h[i] || lo[i] > h[i]) return false; continue; }
                float t1 = (-h[i] - lo[i]) / ld[i], t2 = (h[i] - lo[i]) / ld[i];
                float s = -1;
                if (t1 > t2) { (t1, t2) = (t2, t1); s = 1; }
                if (t1 > tNear) { tNear = t1; axis = i; sign = s; }
                tFar = Math.Min(tFar, t2);
            }
            if (axis < 0 || tNear > tFar || tNear < 0 || tNear > maxDist) return false;
            dist = tNear;
            var n = Vector3.zero; n[axis] = sign;
            normal = transform.TransformDirection(n).normalized;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        Vector3 ctr; float rad = 0.5f;
        public Vector3 center { get => ctr; set { ctr = value; Reshaped(); } }
        public float radius { get => rad; set { rad = value; Reshaped(); } }

        internal float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        internal override Vector3[] Axes() => new Vector3[0];
        internal override float Reach(Vector3 n, out Vector3 c) { c = transform.TransformPoint(center); return WorldRadius; }
        internal override void GetAabb(out Vector3 min, out Vector3 max)
        {
            var c = transform.TransformPoint(center); float r = WorldRadius;
            min = c - Vector3.one * r; max = c + Vector3.one * r;
        }
        internal override bool Ray(Vector3 o, Vector3 d, float maxDist, out float dist, out Vector3 normal)
        {
            dist = 0; normal = Vector3.zero;
            var c = transform.TransformPoint(center); float r = WorldRadius;
            var oc = o - c;
            float b = Vector3.Dot(oc, d), q = oc.sqrMagnitude - r * r;
            if (q < 0) return false; // starts inside
            float disc = b * b - q;
            if (disc < 0) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0 || t > maxDist) return false;
            dist = t; normal = (o + d * t - c).normalized;
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        Mesh mesh; int meshVersion = -1, step = -1; long tStamp = -1;
        Vector3 tPos, tScale; Quaternion tRot;
        Vector3[] world = new Vector3[0]; Vector3 wMin, wMax;

        public Mesh sharedMesh { get => mesh; set { mesh = value; meshVersion = -1; Physics.edits++; } }

        // The mesh's vertices in world space and their box, rebuilt when the mesh or the transform changes (looked at once a step).
        void Refresh()
        {
            var t = transform;
            if (mesh == null) { world = new Vector3[0]; wMin = wMax = t.position; return; }
            if (meshVersion == mesh.version && step == Physics.steps) return;
            // (a transform untouched since it was last found the same is still the same)
            if (meshVersion == mesh.version && (t.WorldStamp() <= tStamp || t.position == tPos && t.rotation == tRot && t.lossyScale == tScale)) { step = Physics.steps; tStamp = Transform.stamps; return; }
            meshVersion = mesh.version; step = Physics.steps; tPos = t.position; tRot = t.rotation; tScale = t.lossyScale; tStamp = Transform.stamps;
            var v = mesh.Verts;
            world = new Vector3[v.Length];
            wMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue); wMax = -wMin;
            for (int i = 0; i < v.Length; i++) { world[i] = t.TransformPoint(v[i]); wMin = Vector3.Min(wMin, world[i]); wMax = Vector3.Max(wMax, world[i]); }
            if (v.Length == 0) wMin = wMax = t.position;
        }

        internal override void GetAabb(out Vector3 min, out Vector3 max) { Refresh(); min = wMin; max = wMax; }
        internal override void Box(out Vector3 min, out Vector3 max) => GetAabb(out min, out max);

        // Ray against each triangle (front faces only: the face normal is Cross(b-a, c-a)).
        internal override bool Ray(Vector3 o, Vector3 d, float maxDist, out float dist, out Vector3 normal)
        {
            dist = 0; normal = Vector3.zero;
            Refresh();
            if (mesh == null || !Physics.RayAabb(o, d, maxDist, wMin, wMax)) return false;
            var tri = mesh.Tris; bool hit = false; float best = maxDist;
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                Vector3 a = world[tri[i]], e1 = world[tri[i + 1]] - a, e2 = world[tri[i + 2]] - a;
                var n = Vector3.Cross(e1, e2);
                if (Vector3.Dot(n, d) >= 0) continue;
                var p = Vector3.Cross(d, e2); float det = Vector3.Dot(e1, p);
                if (Math.Abs(det) < 1e-12f) continue;
                var s = o - a; float u = Vector3.Dot(s, p) / det;
                if (u < 0 || u > 1) continue;
                var q = Vector3.Cross(s, e1); float w = Vector3.Dot(d, q) / det;
                if (w < 0 || u + w > 1) continue;
                float t = Vector3.Dot(e2, q) / det;
                if (t < 0 || t > best) continue;
                best = t; hit = true; normal = n.normalized;
            }
            dist = best;
            return hit;
        }

        // Touches when the other's box meets a triangle's box and the other shape reaches the triangle's plane.
        internal override bool Touches(Collider other, Vector3 min, Vector3 max, out Vector3 point, out Vector3 normal)
        {
            point = normal = Vector3.zero;
            Refresh();
            if (mesh == null || !Physics.AabbOverlap(wMin, wMax, min, max)) return false;
            var tri = mesh.Tris;
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                Vector3 a = world[tri[i]], b = world[tri[i + 1]], e = world[tri[i + 2]];
                if (!Physics.AabbOverlap(Vector3.Min(a, Vector3.Min(b, e)), Vector3.Max(a, Vector3.Max(b, e)), min, max)) continue;
                var n = Vector3.Cross(b - a, e - a).normalized;
                float reach = other.Reach(n, out var c), dist = Vector3.Dot(c - a, n);
                if (Math.Abs(dist) > reach) continue;
                point = c - n * dist; normal = dist >= 0 ? n : -n;
                return true;
            }
            return false;
        }
    }

    // Only carries the wheel's setup values: the scripts turn it off and run their own raycast wheel.
    public class WheelCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float suspensionDistance { get; set; } = 0.3f;
        public float sprungMass { get; set; }
        public WheelFrictionCurve sidewaysFriction { get; set; } = new WheelFrictionCurve { stiffness = 1f };
    }

    /// <summary>
    /// Only the stiffness is kept here, while Unity's friction curve also has extremum and
    /// asymptote slip and value fields.
    /// </summary>
    public struct WheelFrictionCurve
    {
        public float stiffness { get; set; }
    }
}
