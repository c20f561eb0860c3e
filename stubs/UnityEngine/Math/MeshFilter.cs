// Stand-in for the Unity engine: MeshFilter, the mesh of a renderer.
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        internal Mesh meshData;

        public Mesh mesh { internal get => meshData; set => meshData = value; }
        public Mesh sharedMesh { get => meshData; internal set => meshData = value; }
    }
}
