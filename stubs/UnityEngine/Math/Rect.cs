// Stand-in for the Unity engine: Rect, a screen rectangle (x, y, width, height).
using System.Globalization;

namespace UnityEngine
{
    public struct Rect
    {
        float m_X, m_Y, m_Width, m_Height;

        public Rect(float left, float top, float width, float height)
        {
            m_X = left; m_Y = top; m_Width = width; m_Height = height;
        }

        public float x { get => m_X; set => m_X = value; }
        public float y { get => m_Y; set => m_Y = value; }
        public float width { get => m_Width; set => m_Width = value; }
        public float height { get => m_Height; set => m_Height = value; }

        /// Edge setters keep the opposite edge where it was.
        public float xMin { internal get => m_X; set { float r = xMax; m_X = value; m_Width = r - value; } }
        public float yMin { internal get => m_Y; set { float b = yMax; m_Y = value; m_Height = b - value; } }
        public float xMax { internal get => m_X + m_Width; set => m_Width = value - m_X; }
        public float yMax { internal get => m_Y + m_Height; set => m_Height = value - m_Y; }

        internal Vector2 center => new Vector2(m_X + m_Width * 0.5f, m_Y + m_Height * 0.5f);

        internal bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_X, m_Y, m_Width, m_Height);
    }
}
