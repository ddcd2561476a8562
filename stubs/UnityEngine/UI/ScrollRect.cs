/*
 * Stand-in for Unity's UnityEngine.UI.ScrollRect: a scroll view's content and vertical
 * scrollbar. Nothing scrolls in the stand-in (there is no drag), so it only holds them. On a
 * blank placeholder, where the editor's wiring is missing, they are the children a default
 * scroll view has ("Viewport/Content", "Scrollbar Vertical"), handed out on first ask.
 */
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField]
        private RectTransform m_Content;
        [SerializeField]
        private Scrollbar m_VerticalScrollbar;

        public RectTransform content
        {
            get
            {
                if (m_Content == null && gameObject.placeholder)
                    m_Content = transform.Find("Viewport/Content") as RectTransform;
                return m_Content;
            }
            set { m_Content = value; }
        }

        public Scrollbar verticalScrollbar
        {
            get
            {
                if (m_VerticalScrollbar == null && gameObject.placeholder)
                    m_VerticalScrollbar = transform.Find("Scrollbar Vertical").GetComponent<Scrollbar>();
                return m_VerticalScrollbar;
            }
            set { m_VerticalScrollbar = value; }
        }
    }
}
