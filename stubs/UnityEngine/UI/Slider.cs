/*
 * Stand-in for Unity's UnityEngine.UI.Slider: a value kept between 0 and 1 (Unity's default
 * range); a change invokes onValueChanged with the new value.
 */
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        private float m_MinValue = 0f;
        [SerializeField]
        private float m_MaxValue = 1f;
        [SerializeField]
        private float m_Value;
        [SerializeField]
        private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public virtual float value
        {
            get { return m_Value; }
            set
            {
                float clamped = value < m_MinValue ? m_MinValue : (value > m_MaxValue ? m_MaxValue : value);
                if (m_Value == clamped)
                    return;
                m_Value = clamped;
                m_OnValueChanged.Invoke(clamped);
            }
        }
    }
}
