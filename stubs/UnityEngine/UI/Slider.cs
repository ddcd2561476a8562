/*
 * Stand-in for Unity's UnityEngine.UI.Slider: a value kept between 0 and 1 (Unity's default
 * range).
 */
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [SerializeField]
        private float m_MinValue = 0f;
        [SerializeField]
        private float m_MaxValue = 1f;
        [SerializeField]
        private float m_Value;

        public virtual float value
        {
            get { return m_Value; }
            set
            {
                float clamped = value < m_MinValue ? m_MinValue : (value > m_MaxValue ? m_MaxValue : value);
                m_Value = clamped;
            }
        }
    }
}
