/* Stand-in for UnityEngine.Sprite (Unity engine asset): a rectangle of a texture. A placeholder sprite
 * (made with no arguments) covers the whole of a blank 64 x 64 texture. */
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;

        internal Sprite()
        {
            m_Texture = new Texture2D();
            m_Rect = new Rect(0f, 0f, m_Texture.width, m_Texture.height);
            m_Pivot = new Vector2(0.5f, 0.5f);
        }

        // pivot is relative to the rect (0,0 bottom-left, 1,1 top-right), as in Unity.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            var sprite = new Sprite();
            sprite.m_Texture = texture;
            sprite.m_Rect = rect;
            sprite.m_Pivot = pivot;
            if (texture != null) sprite.name = texture.name;
            return sprite;
        }

        public Texture2D texture { get { return m_Texture; } }
        public Rect rect { get { return m_Rect; } }
    }
}
