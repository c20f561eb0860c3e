// Stand-in for the Unity engine: Collider, seen by the physics as its world-aligned bounding box.
namespace UnityEngine
{
    public class Collider : Component
    {
        internal bool m_enabled = true;
        internal bool m_isTrigger;

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        public bool isTrigger { get { return m_isTrigger; } set { m_isTrigger = value; } }

        // The collider's box in its own transform's space: the MeshFilter's mesh, or a unit cube.
        internal virtual Bounds LocalBox()
        {
            MeshFilter mf = GetComponent<MeshFilter>();
            Mesh mesh = mf != null ? mf.sharedMesh : null;
            return mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.one);
        }

        public Bounds bounds { get { return WorldBox(transform, LocalBox()); } }

        // The rigidbody on this object or the nearest parent that has one.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            return Physics.Clamp(bounds, position);
        }

        // World-aligned box around the eight transformed corners of a local box.
        internal static Bounds WorldBox(Transform t, Bounds local)
        {
            Matrix4x4 m = t.localToWorldMatrix;
            Vector3 c = local.center, e = local.extents;
            Vector3 min = Vector3.zero, max = Vector3.zero;
            for (int i = 0; i < 8; i++)
            {
                Vector3 p = m.MultiplyPoint3x4(new Vector3(
                    c.x + ((i & 1) != 0 ? e.x : -e.x),
                    c.y + ((i & 2) != 0 ? e.y : -e.y),
                    c.z + ((i & 4) != 0 ? e.z : -e.z)));
                min = i == 0 ? p : Physics.Min(min, p);
                max = i == 0 ? p : Physics.Max(max, p);
            }
            Bounds b = new Bounds();
            b.SetMinMax(min, max);
            return b;
        }
    }
}
