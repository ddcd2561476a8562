/*
 * Stand-in for Unity's UnityEngine.UI.Image: shows a sprite. SetNativeSize sizes the rectangle
 * to the sprite's pixel size (sprite and canvas both at 100 pixels per unit), with the anchors
 * drawn together as Unity does.
 */
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField]
        private Sprite m_Sprite;
        [SerializeField]
        private bool m_PreserveAspect;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public bool preserveAspect
        {
            get { return m_PreserveAspect; }
            set { m_PreserveAspect = value; }
        }

        public void SetNativeSize()
        {
            if (m_Sprite == null)
                return;
            Rect r = m_Sprite.rect;
            RectTransform rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(r.width, r.height);
        }
    }
}
