/*
 * Stand-in for Unity's UnityEngine.CanvasGroup: the alpha, interactable and blocksRaycasts of a
 * UI subtree. Alpha is kept between 0 and 1; Selectable.IsInteractable asks the groups above it.
 */
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField]
        private float m_Alpha = 1f;
        [SerializeField]
        private bool m_Interactable = true;
        [SerializeField]
        private bool m_BlocksRaycasts = true;
        [SerializeField]
        private bool m_IgnoreParentGroups = false;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = value < 0f ? 0f : (value > 1f ? 1f : value); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }

        /// <summary>Whether the groups above this one are ignored (Unity's ignoreParentGroups).</summary>
        internal bool IgnoresParentGroups
        {
            get { return m_IgnoreParentGroups; }
        }
    }
}
