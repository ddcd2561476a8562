/* Stand-in for UnityEngine.Renderer (Unity engine component): what makes an object visible, with its sorting
 * layer, order and material. Nothing is drawn; the values are kept for the game and the host. */
namespace UnityEngine
{
    public class Renderer : Component
    {
        string m_SortingLayerName = "Default";
        int m_SortingOrder;
        Material m_Material;

        public string sortingLayerName
        {
            get { return m_SortingLayerName; }
            set { m_SortingLayerName = value ?? "Default"; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public Material material
        {
            get
            {
                if (m_Material == null) m_Material = new Material();
                return m_Material;
            }
            set { m_Material = value; }
        }
    }
}
