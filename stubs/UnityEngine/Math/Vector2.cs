// Stand-in for the Unity engine: Vector2, a 2D vector.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        internal float sqrMagnitude => x * x + y * y;

        public static Vector2 right => new Vector2(1f, 0f);
        internal static Vector2 zero => new Vector2(0f, 0f);
        internal static Vector2 one => new Vector2(1f, 1f);
        internal static Vector2 up => new Vector2(0f, 1f);

        internal static Vector2 Scale(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
        internal static Vector2 Mul(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
    }
}
