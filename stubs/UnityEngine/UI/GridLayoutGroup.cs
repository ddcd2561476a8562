/*
 * Stand-in for Unity's UnityEngine.UI.GridLayoutGroup with its default settings: 100 by 100
 * cells, no spacing or padding, filled row by row from the upper left, as many columns as fit
 * the group's width (at least one). CalculateLayoutInputVertical lists the active children and,
 * since no layout pass follows in the stand-in, sizes each to a cell and puts it in its place.
 */
namespace UnityEngine.UI
{
    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField]
        private Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField]
        private Vector2 m_Spacing = Vector2.zero;

        public override void CalculateLayoutInputVertical()
        {
            CollectChildren();
            RectTransform self = transform as RectTransform;
            Rect area = self != null ? self.rect : new Rect(0f, 0f, 0f, 0f);
            float stepX = m_CellSize.x + m_Spacing.x;
            float stepY = m_CellSize.y + m_Spacing.y;
            int columns = stepX > 0f ? (int)((area.width + m_Spacing.x + 0.001f) / stepX) : 1;
            if (columns < 1)
                columns = 1;
            int count = rectChildren.Count;

            for (int i = 0; i < count; i++)
            {
                RectTransform child = rectChildren[i];
                int column = i % columns;
                int row = i / columns;
                Vector2 pivot = child.pivot;
                float x = area.x + column * stepX + m_CellSize.x * pivot.x;
                float y = area.y + area.height - row * stepY - m_CellSize.y * (1f - pivot.y);
                child.sizeDelta = m_CellSize;
                child.localPosition = new Vector3(x, y, child.localPosition.z);
            }
        }
    }
}
