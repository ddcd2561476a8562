/*
 * Stand-in for Unity's UnityEngine.UI.ColorBlock: the tint colours of a Selectable's states.
 * Only the highlighted colour is called; nothing is tinted since nothing is drawn.
 */
using System;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        [SerializeField]
        private Color m_HighlightedColor;

        public Color highlightedColor
        {
            get { return m_HighlightedColor; }
            set { m_HighlightedColor = value; }
        }
    }
}
