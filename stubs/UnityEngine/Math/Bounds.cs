// Stand-in for the Unity engine: Bounds, an axis-aligned box (centre and extents).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Bounds
    {
        Vector3 m_Center;
        Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        /// <summary>
        /// The centre can only be set from inside the stub; Unity's Bounds.center has a public
        /// setter.
        /// </summary>
        public Vector3 center { get => m_Center; internal set => m_Center = value; }
        public Vector3 extents { get => m_Extents; set => m_Extents = value; }
        public Vector3 size { get => m_Extents * 2f; set => m_Extents = value * 0.5f; }
        public Vector3 min { get => m_Center - m_Extents; set => SetMinMax(value, max); }
        public Vector3 max { get => m_Center + m_Extents; set => SetMinMax(min, value); }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            m_Extents = (max - min) * 0.5f;
            m_Center = min + m_Extents;
        }

        public bool Contains(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
        }

        public bool Intersects(Bounds bounds)
        {
            Vector3 a0 = min, a1 = max, b0 = bounds.min, b1 = bounds.max;
            return a0.x <= b1.x && a1.x >= b0.x && a0.y <= b1.y && a1.y >= b0.y && a0.z <= b1.z && a1.z >= b0.z;
        }

        public void Encapsulate(Vector3 point) => SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));

        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.min);
            Encapsulate(bounds.max);
        }

        public void Expand(float amount)
        {
            amount *= 0.5f;
            m_Extents += new Vector3(amount, amount, amount);
        }

        public void Expand(Vector3 amount) => m_Extents += amount * 0.5f;

        /// Slab test; works for flat boxes. distance is the entry distance along the (normalised)
        /// ray direction, 0 when the origin is inside, and 0 on a miss.
        public bool IntersectRay(Ray ray, out float distance)
        {
            distance = 0f;
            double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
            Vector3 o = ray.origin, d = ray.direction, lo = min, hi = max;
            for (int i = 0; i < 3; i++)
            {
                double oi = o[i], di = d[i];
                if (di == 0)
                {
                    if (oi < lo[i] || oi > hi[i]) return false;
                    continue;
                }
                double t1 = (lo[i] - oi) / di, t2 = (hi[i] - oi) / di;
                if (t1 > t2) { double t = t1; t1 = t2; t2 = t; }
                if (t1 > tmin) tmin = t1;
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax || tmax < 0) return false;
            }
            distance = (float)Math.Max(tmin, 0);
            return true;
        }

        /// <summary>
        /// ClosestPoint and SqrDistance are internal here, where Unity makes them public.
        /// </summary>
        internal Vector3 ClosestPoint(Vector3 p) => Vector3.Min(Vector3.Max(p, min), max);

        internal float SqrDistance(Vector3 p) => (ClosestPoint(p) - p).sqrMagnitude;

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", m_Center, m_Extents);
    }
}
