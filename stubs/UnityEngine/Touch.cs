/* Stand-in for UnityEngine.Touch (Unity engine touch input): one finger on the screen. */
namespace UnityEngine
{
    public struct Touch
    {
        Vector2 m_Position;
        int m_FingerId;
        TouchPhase m_Phase;

        internal Touch(int fingerId, Vector2 position, TouchPhase phase)
        {
            m_FingerId = fingerId;
            m_Position = position;
            m_Phase = phase;
        }

        public int fingerId { get { return m_FingerId; } }
        public Vector2 position { get { return m_Position; } }
        public TouchPhase phase { get { return m_Phase; } }
    }
}
