// Stand-in for the Unity engine: Mesh, vertices and triangles per sub-mesh, with local bounds.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        List<int[]> subMeshes = new List<int[]> { new int[0] };

        internal Mesh() { }

        /// Setting the vertices recalculates the bounds, as Unity does.
        internal Vector3[] vertices
        {
            get => (Vector3[])verts.Clone();
            set { verts = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); }
        }

        internal Bounds bounds { get; set; }

        /// All sub-meshes' triangles together; setting makes a single sub-mesh.
        internal int[] triangles
        {
            get => subMeshes.SelectMany(t => t).ToArray();
            // Indices are not checked here. Unity logs an error and keeps the old triangles when
            // an index points past the vertices.
            set { subMeshes = new List<int[]> { value == null ? new int[0] : (int[])value.Clone() }; }
        }

        public int subMeshCount
        {
            get => subMeshes.Count;
            internal set
            {
                while (subMeshes.Count < value) subMeshes.Add(new int[0]);
                if (value >= 1 && subMeshes.Count > value) subMeshes.RemoveRange(value, subMeshes.Count - value);
            }
        }

        internal int[] GetTriangles(int submesh) => (int[])subMeshes[submesh].Clone();

        internal void SetTriangles(int[] tris, int submesh)
        {
            // A sub-mesh index past the end grows subMeshCount here. Unity logs an error and sets
            // nothing.
            if (submesh >= subMeshCount) subMeshCount = submesh + 1;
            subMeshes[submesh] = tris == null ? new int[0] : (int[])tris.Clone();
        }

        internal void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(verts[0], Vector3.zero);
            foreach (Vector3 v in verts) b.Encapsulate(v);
            bounds = b;
        }

        /// Unit cube centred on the origin: 4 vertices per face, 2 triangles each (clockwise seen from outside).
        internal static Mesh Cube()
        {
            var v = new List<Vector3>();
            var t = new List<int>();
            Vector3[] normals = { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back };
            foreach (Vector3 n in normals)
            {
                Vector3 u = Mathf.Abs(n.y) > 0.5f ? Vector3.right : Vector3.up;
                Vector3 w = Vector3.Cross(n, u);
                int s = v.Count;
                v.Add((n - u - w) * 0.5f); v.Add((n + u - w) * 0.5f); v.Add((n + u + w) * 0.5f); v.Add((n - u + w) * 0.5f);
                t.AddRange(new[] { s, s + 1, s + 2, s, s + 2, s + 3 });
            }
            var mesh = new Mesh { name = "Cube" };
            mesh.vertices = v.ToArray();
            mesh.triangles = t.ToArray();
            return mesh;
        }
    }
}
