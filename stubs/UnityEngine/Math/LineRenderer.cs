// Stand-in for the Unity engine: LineRenderer, which keeps its points, colours and widths.
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        internal Vector3[] positions = new Vector3[2];
        internal Color startColor = Color.white, endColor = Color.white;
        internal float startWidth = 1f, endWidth = 1f;

        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }

        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }

        public void SetVertexCount(int count)
        {
            var p = new Vector3[count < 0 ? 0 : count];
            System.Array.Copy(positions, p, System.Math.Min(positions.Length, p.Length));
            positions = p;
        }

        /// An index outside the vertex count is ignored.
        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < positions.Length) positions[index] = position;
        }
    }
}
