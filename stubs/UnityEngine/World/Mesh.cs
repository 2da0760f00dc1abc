// Stand-in for the engine's mesh: vertex, triangle, normal and uv arrays kept as plain state; draws nothing.
using System;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0], norms = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        int[] tris = new int[0];
        // Bumped on every geometry change so colliders know to rebuild.
        internal int version;
        void Edited() { version++; Physics.edits++; }
        // The filter (or renderer) that made this copy for itself.
        internal object owner;

        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set { verts = (Vector3[])(value ?? new Vector3[0]).Clone(); Edited(); } }
        public Vector3[] normals { get => (Vector3[])norms.Clone(); set => norms = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector2[] uv { get => (Vector2[])uvs.Clone(); set => uvs = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public int[] triangles
        {
            get => (int[])tris.Clone();
            set
            {
                foreach (int i in value) if (i < 0 || i >= verts.Length) { Debug.LogError("Mesh.triangles is out of bounds of the vertices"); return; }
                tris = (int[])value.Clone(); Edited();
            }
        }

        public void Clear() { verts = new Vector3[0]; norms = new Vector3[0]; uvs = new Vector2[0]; tris = new int[0]; Edited(); }

        internal int[] Tris => tris;
        internal Vector3[] Verts => verts;

        internal Mesh Copy() => new Mesh { name = name + " Instance", verts = verts, norms = norms, uvs = uvs, tris = tris };
    }
}
