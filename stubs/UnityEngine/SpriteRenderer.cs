/* Stand-in for UnityEngine.SpriteRenderer (Unity engine component): shows a sprite tinted by a color.
 * Nothing is drawn; sprite and color are kept for the game, tweens and the host's screen listing. */
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        Sprite m_Sprite;
        Color m_Color = Color.white;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }
}
