/*
 * Stand-in for Unity's UnityEngine.UI.Scrollbar: a value and a handle size, each kept between 0
 * and 1; a change of the value invokes onValueChanged with the new value. On a blank
 * placeholder the handle is the child a default scrollbar has ("Sliding Area/Handle").
 */
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        private RectTransform m_HandleRect;
        [SerializeField]
        private float m_Value;
        [SerializeField]
        private float m_Size = 0.2f;
        [SerializeField]
        private ScrollEvent m_OnValueChanged = new ScrollEvent();

        public RectTransform handleRect
        {
            get
            {
                if (m_HandleRect == null && gameObject.placeholder)
                    m_HandleRect = transform.Find("Sliding Area/Handle") as RectTransform;
                return m_HandleRect;
            }
            set { m_HandleRect = value; }
        }

        public ScrollEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public float value
        {
            get { return m_Value; }
            set
            {
                float clamped = Clamp01(value);
                if (m_Value == clamped)
                    return;
                m_Value = clamped;
                m_OnValueChanged.Invoke(clamped);
            }
        }

        public float size
        {
            get { return m_Size; }
            set { m_Size = Clamp01(value); }
        }

        private static float Clamp01(float v)
        {
            return v < 0f ? 0f : (v > 1f ? 1f : v);
        }
    }
}
