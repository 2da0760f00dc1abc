// Stand-in for the engine's physics: gravity, raycasts against box/sphere/mesh colliders, body integration,
// and trigger/collision messages from collider overlap; a moving body stops at fixed colliders (no bounce, and
// moving bodies pass through each other). Draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
    }

    // What one side of a touching pair is told about the other side.
    public class Collision
    {
        public Collider collider { get; internal set; }
        Rigidbody rigidbody => collider?.attachedRigidbody;
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider?.gameObject;
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        static Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>(), spare = new Dictionary<(Collider, Collider), bool>();

        internal static bool AabbOverlap(Vector3 a0, Vector3 a1, Vector3 b0, Vector3 b1) =>
            a0.x <= b1.x && b0.x <= a1.x && a0.y <= b1.y && b0.y <= a1.y && a0.z <= b1.z && b0.z <= a1.z;

        internal static bool RayAabb(Vector3 o, Vector3 d, float maxDist, Vector3 min, Vector3 max)
        {
            float t0 = 0, t1 = maxDist;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f) { if (o[i] < min[i] || o[i] > max[i]) return false; continue; }
                float a = (min[i] - o[i]) / d[i], b = (max[i] - o[i]) / d[i];
                if (a > b) (a, b) = (b, a);
                t0 = Math.Max(t0, a); t1 = Math.Min(t1, b);
                if (t0 > t1) return false;
            }
            return true;
        }

        // Scene queries see the colliders live at the last step (turned on or off since: from the next), and new ones.
        internal static int steps, liveStep = -1;
        static readonly List<Collider> live = new List<Collider>(), gathered = new List<Collider>();

        static void Active(List<Collider> into)
        {
            into.Clear();
            foreach (var c in Collider.all) if (c.Live && !(c is WheelCollider)) into.Add(c);
        }

        // The rays' broad phase: each live collider that no body carries is filed under the grid cells its box covers, and
        // its transforms are watched; any change to them or to a shape or mesh (edits) files the grid anew before the next ray.
        internal static int watchEpoch = 1, edits;
        static int gridEdits;
        const float Cell = 32f;
        static readonly Dictionary<(int, int, int), List<int>> grid = new Dictionary<(int, int, int), List<int>>();
        static readonly Stack<List<int>> spareCells = new Stack<List<int>>();
        static readonly List<int> unfiled = new List<int>(), picks = new List<int>();

        static bool Span(float lo, float hi, out int a, out int b)
        {
            bool ok = lo >= -1e6f && hi <= 1e6f;
            a = ok ? (int)Math.Floor(lo / Cell) : 0; b = ok ? (int)Math.Floor(hi / Cell) : 0;
            return ok && b - a < 8;
        }

        static void FileGrid()
        {
            watchEpoch++;
            foreach (var cell in grid.Values) { cell.Clear(); spareCells.Push(cell); }
            grid.Clear(); unfiled.Clear();
            for (int k = 0; k < live.Count; k++)
            {
                var c = live[k];
                c.Box(out var lo, out var hi);
                if (movingSet.Contains(c) || !Span(lo.x, hi.x, out int x0, out int x1) || !Span(lo.y, hi.y, out int y0, out int y1) || !Span(lo.z, hi.z, out int z0, out int z1))
                { unfiled.Add(k); continue; }
                for (var t = c.transform; t != null && t.watch != watchEpoch; t = t.parentTr) t.watch = watchEpoch;
                for (int x = x0; x <= x1; x++) for (int y = y0; y <= y1; y++) for (int z = z0; z <= z1; z++)
                {
                    if (!grid.TryGetValue((x, y, z), out var cell)) grid[(x, y, z)] = cell = spareCells.Count > 0 ? spareCells.Pop() : new List<int>();
                    cell.Add(k);
                }
            }
            gridEdits = edits;
        }

        // The nearest collider on the ray's layers (triggers included, as the engine's default), within maxDistance.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            var d = direction.normalized;
            if (d == Vector3.zero) return false;
            float best = maxDistance; bool found = false;
            if (liveStep != steps)
            {
                liveStep = steps; Active(gathered);
                if (!gathered.SequenceEqual(live)) { live.Clear(); live.AddRange(gathered); gridEdits = edits - 1; }
            }
            if (gridEdits != edits) FileGrid();
            // Colliders whose box is clear of the ray's box (with a margin for rounding) cannot be hit.
            var end = origin + d * maxDistance;
            bool cull = !float.IsNaN(end.x + end.y + end.z);
            Vector3 lo = Vector3.Min(origin, end) - Vector3.one, hi = Vector3.Max(origin, end) + Vector3.one;
            // Look at the colliders filed in the cells the ray's box covers, and the unfiled ones, in the live order.
            picks.Clear();
            if (cull && Span(lo.x, hi.x, out int x0, out int x1) && Span(lo.y, hi.y, out int y0, out int y1) && Span(lo.z, hi.z, out int z0, out int z1) && (x1 - x0 + 1) * (y1 - y0 + 1) * (z1 - z0 + 1) <= 8)
            {
                for (int x = x0; x <= x1; x++) for (int y = y0; y <= y1; y++) for (int z = z0; z <= z1; z++)
                    if (grid.TryGetValue((x, y, z), out var cell)) picks.AddRange(cell);
                picks.AddRange(unfiled);
                picks.Sort();
            }
            else for (int k = 0; k < live.Count; k++) picks.Add(k);
            for (int i = 0; i < picks.Count; i++)
            {
                if (i > 0 && picks[i] == picks[i - 1]) continue;
                var c = live[picks[i]];
                if ((layerMask & (1 << c.go.layer)) == 0 || c.destroyed) continue;
                if (cull) { c.Box(out var b0, out var b1); if (!AabbOverlap(b0, b1, lo, hi)) continue; }
                if (!c.Ray(origin, d, best, out float t, out Vector3 n)) continue;
                best = t; found = true;
                hitInfo = new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c };
            }
            return found;
        }

        // One fixed step: move the bodies, then report which collider pairs started, kept or stopped touching.
        internal static void Step(float dt)
        {
            steps++;
            Rigidbody.all.RemoveAll(r => !r || r.go.destroyed);
            Collider.all.RemoveAll(c => !c || c.go.destroyed);
            bodies.Clear();
            foreach (var r in Rigidbody.all) if (!r.go.prefab && r.go.activeInHierarchy) bodies.Add(r);
            foreach (var rb in bodies) rb.Integrate(dt);

            // Colliders that move with a body, and the rest (static).
            moving.Clear(); movingSet.Clear();
            foreach (var rb in bodies)
                foreach (var c in rb.GetComponentsInChildren<Collider>())
                    if (c.Live && !(c is WheelCollider) && c.attachedRigidbody == rb) { moving.Add((c, rb)); movingSet.Add(c); }
            others.Clear(); others.AddRange(moving);
            Active(statics);
            foreach (var c in statics) if (!movingSet.Contains(c)) others.Add((c, null));
            (Vector3, Vector3) Box(Collider c) { c.StepBox(out var lo, out var hi); return (lo, hi); }
            // The static colliders' boxes are taken before the pairs; a moving one's when its own pairs come.
            if (lows.Length < others.Count) { lows = new Vector3[others.Count * 2]; highs = new Vector3[others.Count * 2]; }
            for (int k = moving.Count; k < others.Count; k++) others[k].c.StepBox(out lows[k], out highs[k]);

            var now = spare; now.Clear();
            for (int i = 0; i < moving.Count; i++)
            {
                moving[i].c.StepBox(out var m0, out var m1);
                for (int j = i + 1; j < others.Count; j++)
                {
                    if (j >= moving.Count && !AabbOverlap(m0, m1, lows[j], highs[j])) continue;
                    var (a, ra) = moving[i]; var (b, rb) = others[j];
                    if (ra == rb) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    // Contacts (not triggers) need a moving body on one side.
                    if (!trigger && ra.isKinematic && (rb == null || rb.isKinematic)) continue;
                    var (a0, a1) = Box(a); var (b0, b1) = Box(b);
                    if (!AabbOverlap(a0, a1, b0, b1)) continue;
                    // A mesh tests its triangles against the other's box; other shapes compare boxes.
                    Vector3 p, n;
                    bool hit = b is MeshCollider ? b.Touches(a, a0, a1, out p, out n) : a.Touches(b, b0, b1, out p, out n);
                    if (!hit) continue;
                    if (!(b is MeshCollider)) n = -n; // normal points from b towards a
                    var key = (a, b);
                    now[key] = trigger;
                    if (trigger) Tell(a, b, touching.ContainsKey(key) ? "OnTriggerStay" : "OnTriggerEnter");
                    else
                    {
                        // A moving body is pushed out of a fixed or kinematic one and loses its speed into it.
                        if (!ra.isKinematic && (rb == null || rb.isKinematic))
                        {
                            float depth = a.Reach(n, out Vector3 ca) - Vector3.Dot(ca - p, n), into = Vector3.Dot(ra.velocity, n);
                            if (depth > 0) ra.transform.position += n * depth;
                            if (into < 0) ra.velocity -= n * into;
                        }
                        Contact(a, ra, b, rb, p, n, touching.ContainsKey(key) ? "OnCollisionStay" : "OnCollisionEnter");
                    }
                }
            }
            foreach (var kv in touching)
                if (!now.ContainsKey(kv.Key) && kv.Key.Item1 && kv.Key.Item2 && kv.Value)
                    Tell(kv.Key.Item1, kv.Key.Item2, "OnTriggerExit");
            spare = touching; touching = now;
        }
        static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static readonly List<(Collider c, Rigidbody rb)> moving = new List<(Collider, Rigidbody)>(), others = new List<(Collider, Rigidbody)>();
        static readonly HashSet<Collider> movingSet = new HashSet<Collider>();
        static readonly List<Collider> statics = new List<Collider>();
        static Vector3[] lows = new Vector3[0], highs = new Vector3[0];

        // The message goes to each side's object and, when different, to its body's object; inactive objects hear nothing.
        static void Send(Collider self, object arg, string message)
        {
            if (!self || !self.go.activeInHierarchy) return;
            var rb = self.attachedRigidbody;
            self.go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (rb != null && rb.go != self.go) rb.go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        static void Tell(Collider a, Collider b, string message)
        {
            Send(a, b, message);
            Send(b, a, message);
        }

        static void Contact(Collider a, Rigidbody ra, Collider b, Rigidbody rb, Vector3 p, Vector3 n, string message)
        {
            Vector3 va = ra != null ? ra.GetPointVelocity(p) : Vector3.zero, vb = rb != null ? rb.GetPointVelocity(p) : Vector3.zero;
            Send(a, new Collision { collider = b, relativeVelocity = va - vb,
                contacts = new[] { new ContactPoint { point = p, normal = n } } }, message);
            Send(b, new Collision { collider = a, relativeVelocity = vb - va,
                contacts = new[] { new ContactPoint { point = p, normal = -n } } }, message);
        }
    }
}
