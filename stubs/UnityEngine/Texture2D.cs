/* Stand-in for UnityEngine.Texture2D (Unity engine asset): a blank texture of a given size. Nothing is drawn,
 * so its pixels are transparent. A placeholder texture (made with no size) is 64 x 64 pixels. */
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        internal Texture2D() : this(64, 64)
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Color GetPixel(int x, int y)
        {
            return Color.clear;
        }
    }
}
