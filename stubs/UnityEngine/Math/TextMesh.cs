// Stand-in for the Unity engine: TextMesh, 3D text that only keeps its string.
namespace UnityEngine
{
    public class TextMesh : Component
    {
        internal string textValue = "";

        public string text { internal get => textValue; set => textValue = value; }
    }
}
