/*
 * Stand-in for Unity's UnityEngine.UI.Navigation: how keyboard and pad navigation leaves a
 * Selectable. Only the mode is kept; nothing navigates in the stand-in.
 */
using System;

namespace UnityEngine.UI
{
    [Serializable]
    public struct Navigation
    {
        [Flags]
        public enum Mode
        {
            None = 0,
            Automatic = 3
        }

        [SerializeField]
        private Mode m_Mode;

        public Mode mode
        {
            get { return m_Mode; }
            set { m_Mode = value; }
        }
    }
}
