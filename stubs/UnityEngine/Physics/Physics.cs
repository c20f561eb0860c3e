// Stand-in for the Unity engine: Physics queries (rays, sweeps, spheres) against the colliders' world boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Physics
    {
        const int AllLayers = -1;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            return Nearest(Sweep(origin, direction, 0f, distance, layerMask), out hitInfo);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
        {
            return Sweep(ray.origin, ray.direction, 0f, distance, layerMask).ToArray();
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
        {
            return Sweep(origin, direction, 0f, distance, layerMask).ToArray();
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            return Nearest(Sweep(origin, direction, radius, distance, layerMask), out hitInfo);
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float distance, int layerMask)
        {
            return Sweep(origin, direction, radius, distance, layerMask).ToArray();
        }

        // The union of sphere sweeps from both ends and the middle; per collider the nearest hit.
        public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float distance, int layermask)
        {
            var best = new List<RaycastHit>();
            // Only three spheres are swept, unlike Unity, which sweeps the whole capsule, so a
            // thin collider between them can be missed.
            foreach (Vector3 p in new[] { point1, (point1 + point2) * 0.5f, point2 })
                foreach (RaycastHit h in Sweep(p, direction, radius, distance, layermask))
                {
                    int i = best.FindIndex(b => b.m_collider == h.m_collider);
                    if (i < 0) best.Add(h);
                    else if (h.distance < best[i].distance) best[i] = h;
                }
            return best.ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask)
        {
            return InSphere(position, radius, layerMask).Count > 0;
        }

        // As in Unity 3, this tests the colliders' bounding boxes.
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return InSphere(position, radius, AllLayers).ToArray();
        }

        // Enabled colliders of active scene objects on a layer in the mask.
        internal static List<Collider> Colliders(int layerMask)
        {
            var list = new List<Collider>();
            foreach (Collider c in Engine.SceneComponents<Collider>())
                if (c.m_enabled && (layerMask & (1 << c.gameObject.layer)) != 0) list.Add(c);
            return list;
        }

        static List<Collider> InSphere(Vector3 p, float r, int layerMask)
        {
            var list = new List<Collider>();
            foreach (Collider c in Colliders(layerMask))
                if ((Clamp(c.bounds, p) - p).sqrMagnitude <= r * r) list.Add(c);
            return list;
        }

        // Hits of a ray (radius 0) or sphere sweep, in collider order (Unity does not sort the *All queries).
        static List<RaycastHit> Sweep(Vector3 origin, Vector3 direction, float radius, float distance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            if (direction.sqrMagnitude == 0f) return hits;
            Vector3 dir = direction.normalized;
            // Each collider is tested by its world bounding box, not by its shape, unlike Unity,
            // which hits the collider's actual surface; a round or rotated collider can be hit
            // here where Unity misses.
            foreach (Collider c in Colliders(layerMask))
            {
                RaycastHit h;
                if (RayBox(c.bounds, origin, dir, radius, distance, out h)) { h.m_collider = c; hits.Add(h); }
            }
            return hits;
        }

        // A ray (or sphere of the radius) against a box, hitting within maxDistance; a start inside is a hit at 0.
        internal static bool RayBox(Bounds box, Vector3 origin, Vector3 dir, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Bounds grown = box;
            if (radius > 0f) grown.Expand(radius * 2f);
            float d;
            if (!grown.IntersectRay(new Ray(origin, dir), out d) || d > maxDistance) return false;
            // A start inside the box is clamped to a hit at 0 and reported, unlike Unity, which
            // does not report a collider that the ray or sphere starts inside.
            d = Math.Max(d, 0f);
            Vector3 at = origin + dir * d;
            hit.distance = d;
            Vector3 n = d == 0f ? -dir : FaceNormal(grown, at);
            hit.normal = Vector3.Dot(n, dir) > 0f ? -n : n;
            hit.point = radius > 0f ? Clamp(box, at) : at;
            return true;
        }

        static bool Nearest(List<RaycastHit> hits, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            if (hits.Count == 0) return false;
            hitInfo = hits[0];
            foreach (RaycastHit h in hits) if (h.distance < hitInfo.distance) hitInfo = h;
            return true;
        }

        // Outward normal of the box face nearest to a point on (or near) its surface.
        internal static Vector3 FaceNormal(Bounds box, Vector3 p)
        {
            Vector3 rel = p - box.center, e = box.extents;
            float sx = Ratio(rel.x, e.x), sy = Ratio(rel.y, e.y), sz = Ratio(rel.z, e.z);
            if (sx >= sy && sx >= sz) return new Vector3(rel.x < 0f ? -1f : 1f, 0f, 0f);
            if (sy >= sz) return new Vector3(0f, rel.y < 0f ? -1f : 1f, 0f);
            return new Vector3(0f, 0f, rel.z < 0f ? -1f : 1f);
        }

        static float Ratio(float r, float e) { return e > 0f ? Math.Abs(r) / e : float.MaxValue; }

        internal static Vector3 Clamp(Bounds b, Vector3 p) { return Min(Max(p, b.min), b.max); }

        internal static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)); }

        internal static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)); }
    }
}
