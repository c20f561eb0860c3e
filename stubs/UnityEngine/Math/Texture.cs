// Stand-in for the Unity engine: Texture and Texture2D, blank images that only know their size.
namespace UnityEngine
{
    public class Texture : Object
    {
        internal Texture() { }

        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }
}
