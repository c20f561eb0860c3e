// Stand-in for the standard asset MeshCombineUtility: merges mesh instances into one mesh.
using System.Collections.Generic;
using UnityEngine;

public static class MeshCombineUtility
{
    public struct MeshInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    /// Each instance adds its mesh's vertices, moved by its matrix, and the triangles of its sub-mesh.
    /// generateStrips only changes the GPU index format in Unity, so the result is a triangle list either way.
    public static Mesh Combine(MeshInstance[] combines, bool generateStrips)
    {
        var vertices = new List<Vector3>();
        var triangles = new List<int>();
        foreach (MeshInstance ci in combines)
        {
            if (ci.mesh == null) continue;
            int offset = vertices.Count;
            foreach (Vector3 v in ci.mesh.vertices) vertices.Add(ci.transform.MultiplyPoint(v));
            if (ci.subMeshIndex < 0 || ci.subMeshIndex >= ci.mesh.subMeshCount) continue;
            foreach (int i in ci.mesh.GetTriangles(ci.subMeshIndex)) triangles.Add(i + offset);
        }
        var mesh = new Mesh { name = "Combined Mesh" };
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        return mesh;
    }
}
