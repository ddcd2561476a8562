/*
 * Stand-in for Unity's UnityEngine.UI.LayoutGroup: the base of the layout groups. It lists the
 * children it lays out: the active ones with a RectTransform, in sibling order.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        private readonly List<RectTransform> m_RectChildren = new List<RectTransform>();

        protected List<RectTransform> rectChildren
        {
            get { return m_RectChildren; }
        }

        protected void CollectChildren()
        {
            m_RectChildren.Clear();
            Transform t = transform;
            for (int i = 0; i < t.childCount; i++)
            {
                RectTransform child = t.GetChild(i) as RectTransform;
                if (child != null && child.gameObject.activeInHierarchy)
                    m_RectChildren.Add(child);
            }
        }

        public abstract void CalculateLayoutInputVertical();
    }
}
