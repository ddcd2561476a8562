/* Stand-in for UnityEngine.GUIStyle (Unity engine immediate-mode GUI): the look of GUI text. Nothing is drawn. */
namespace UnityEngine
{
    public sealed class GUIStyle
    {
        GUIStyleState m_Normal = new GUIStyleState();

        public GUIStyleState normal
        {
            get { return m_Normal; }
            set { m_Normal = value; }
        }
    }
}
