/*
 * Stand-in for Unity's UnityEngine.UI.Text: the string a label shows, with its font, size and
 * alignment. Setting null stores the empty string, as in Unity.
 */
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField]
        private string m_Text = string.Empty;
        [SerializeField]
        private Font m_Font;
        [SerializeField]
        private int m_FontSize = 14;
        [SerializeField]
        private TextAnchor m_Alignment = TextAnchor.UpperLeft;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public Font font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; }
        }

        // Nothing is rendered: the size is estimated from the lines at half the font size a character.
        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in m_Text.Split('\n'))
                    longest = System.Math.Max(longest, line.Length);
                return longest * m_FontSize * 0.5f;
            }
        }

        public float preferredHeight
        {
            get { return m_Text.Split('\n').Length * m_FontSize * 1.2f; }
        }
    }
}
