// Stand-in for the Unity engine: Material, which only keeps its colours.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        Color mainColor = Color.white;
        internal Dictionary<string, Color> colors = new Dictionary<string, Color>();
        /// The renderer whose per-renderer copy this is (Renderer.material), or null for a shared material.
        internal Renderer owner;

        internal Material() { }

        internal Material(Material source)
        {
            name = source.name;
            mainColor = source.mainColor;
            colors = new Dictionary<string, Color>(source.colors);
        }

        /// The main colour ("_Color").
        public Color color { internal get => mainColor; set => mainColor = value; }

        public void SetColor(string propertyName, Color color)
        {
            if (propertyName == "_Color") mainColor = color;
            else colors[propertyName] = color;
        }

        internal Color GetColor(string propertyName)
        {
            if (propertyName == "_Color") return mainColor;
            return colors.TryGetValue(propertyName, out Color c) ? c : new Color(0f, 0f, 0f, 0f);
        }
    }
}
