/*
 * Stand-in for Unity's UnityEngine.Canvas: the root of a UI tree, with its sorting settings,
 * pixel-perfect flag and the camera a screen-space-camera canvas renders with. A blank
 * placeholder canvas, whose camera the editor would have set, renders with the main camera.
 */
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        [SerializeField]
        private Camera m_Camera;
        [SerializeField]
        private int m_SortingOrder;
        [SerializeField]
        private bool m_OverrideSorting;
        [SerializeField]
        private string m_SortingLayerName = "Default";
        [SerializeField]
        private bool m_PixelPerfect;

        public Camera worldCamera
        {
            get
            {
                if (m_Camera == null && gameObject.placeholder)
                    return Camera.main;
                return m_Camera;
            }
            set { m_Camera = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public bool overrideSorting
        {
            get { return m_OverrideSorting; }
            set { m_OverrideSorting = value; }
        }

        public string sortingLayerName
        {
            get { return m_SortingLayerName; }
            set { m_SortingLayerName = value; }
        }

        public bool pixelPerfect
        {
            get { return m_PixelPerfect; }
            set { m_PixelPerfect = value; }
        }
    }
}
