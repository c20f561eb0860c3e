// Stand-in for the Unity engine: Renderer (materials, enabled, world bounds), MeshRenderer, ParticleRenderer.
namespace UnityEngine
{
    public class Renderer : Component
    {
        bool isEnabled = true;
        /// The shared materials, one per sub-mesh.
        internal Material[] materials = new Material[0];

        public bool enabled { get => isEnabled; set => isEnabled = value; }

        /// Unity makes a copy of the shared material for this renderer on first use.
        public Material material
        {
            get
            {
                Material m = materials.Length > 0 ? materials[0] : null;
                if (ReferenceEquals(m, null) || !ReferenceEquals(m.owner, this))
                {
                    if (ReferenceEquals(m, null)) m = new Material { name = "Default-Diffuse" };
                    m = new Material(m) { owner = this };
                    m.name += " (Instance)";
                    SetFirst(m);
                }
                return m;
            }
            set => SetFirst(value);
        }

        public Material sharedMaterial
        {
            get => materials.Length > 0 ? materials[0] : null;
            internal set => SetFirst(value);
        }

        public Material[] sharedMaterials
        {
            get => (Material[])materials.Clone();
            internal set => materials = value == null ? new Material[0] : (Material[])value.Clone();
        }

        void SetFirst(Material m)
        {
            if (materials.Length == 0) materials = new Material[1];
            materials[0] = m;
        }

        /// World box of the MeshFilter's mesh (its 8 transformed corners), or an empty box at the position.
        public Bounds bounds
        {
            get
            {
                MeshFilter f = GetComponent<MeshFilter>();
                Mesh mesh = f != null ? f.sharedMesh : null;
                if (mesh == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = mesh.bounds;
                Vector3 lo = local.min, hi = local.max;
                var b = new Bounds(transform.TransformPoint(lo), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(new Vector3(
                        (i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleRenderer : Renderer { }
}
