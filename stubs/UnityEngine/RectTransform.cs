/*
 * Stand-in for UnityEngine.RectTransform: a Transform with a UI rectangle. Anchors, pivot and
 * sizeDelta are stored values; anchoredPosition is the local position's x and y (the anchor
 * reference point is taken as the parent's origin), and rect is built from the size: sizeDelta
 * plus the stretched part of the parent's size when the anchors differ.
 */
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0
        }

        Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        Vector2 pivotValue = new Vector2(0.5f, 0.5f);
        Vector2 sizeDeltaValue = new Vector2(100f, 100f);

        public Vector2 anchorMin
        {
            get { return anchorMinValue; }
            set { anchorMinValue = value; }
        }

        public Vector2 anchorMax
        {
            get { return anchorMaxValue; }
            set { anchorMaxValue = value; }
        }

        public Vector2 pivot
        {
            get { return pivotValue; }
            set { pivotValue = value; }
        }

        public Vector2 sizeDelta
        {
            get { return sizeDeltaValue; }
            set { sizeDeltaValue = value; }
        }

        public Vector2 anchoredPosition
        {
            get { Vector3 p = localPosition; return new Vector2(p.x, p.y); }
            set { Vector3 p = localPosition; localPosition = new Vector3(value.x, value.y, p.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
        }

        Vector2 ParentSize()
        {
            RectTransform p = parentTransform as RectTransform;
            if (p == null)
                return new Vector2(0f, 0f);
            Rect r = p.rect;
            return new Vector2(r.width, r.height);
        }

        Vector2 Size()
        {
            Vector2 ps = ParentSize();
            return new Vector2(sizeDeltaValue.x + ps.x * (anchorMaxValue.x - anchorMinValue.x),
                sizeDeltaValue.y + ps.y * (anchorMaxValue.y - anchorMinValue.y));
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Size();
                return new Rect(-pivotValue.x * size.x, -pivotValue.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get
            {
                Vector2 a = anchoredPosition;
                return new Vector2(a.x - sizeDeltaValue.x * pivotValue.x, a.y - sizeDeltaValue.y * pivotValue.y);
            }
            set
            {
                Vector2 cur = offsetMin;
                Vector2 d = new Vector2(value.x - cur.x, value.y - cur.y);
                sizeDeltaValue = new Vector2(sizeDeltaValue.x - d.x, sizeDeltaValue.y - d.y);
                Vector2 a = anchoredPosition;
                anchoredPosition = new Vector2(a.x + d.x * (1f - pivotValue.x), a.y + d.y * (1f - pivotValue.y));
            }
        }

        public Vector2 offsetMax
        {
            get
            {
                Vector2 a = anchoredPosition;
                return new Vector2(a.x + sizeDeltaValue.x * (1f - pivotValue.x), a.y + sizeDeltaValue.y * (1f - pivotValue.y));
            }
            set
            {
                Vector2 cur = offsetMax;
                Vector2 d = new Vector2(value.x - cur.x, value.y - cur.y);
                sizeDeltaValue = new Vector2(sizeDeltaValue.x + d.x, sizeDeltaValue.y + d.y);
                Vector2 a = anchoredPosition;
                anchoredPosition = new Vector2(a.x + d.x * pivotValue.x, a.y + d.y * pivotValue.y);
            }
        }

        /// <summary>Sets sizeDelta so that the rect has that size along the axis.</summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 ps = ParentSize();
            // The axis argument is ignored and only the width is changed, whereas Unity sets the
            // size along the axis it is given.
            sizeDeltaValue = new Vector2(size - ps.x * (anchorMaxValue.x - anchorMinValue.x), sizeDeltaValue.y);
        }

        internal void CopyRectFrom(RectTransform o)
        {
            anchorMinValue = o.anchorMinValue;
            anchorMaxValue = o.anchorMaxValue;
            pivotValue = o.pivotValue;
            sizeDeltaValue = o.sizeDeltaValue;
        }
    }
}
