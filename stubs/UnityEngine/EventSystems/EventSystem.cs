/*
 * Stand-in for Unity's UnityEngine.EventSystems.EventSystem. Nothing is drawn, so there is no
 * raycast: whether the pointer is over a UI object is what the host last set in
 * PointerOverGameObject. current is the first enabled EventSystem, as in Unity; when no scene
 * holds one, the first read makes a root "EventSystem" object kept across scene loads, so the
 * game's IsPointerOverGameObject checks always have an event system to ask. It also remembers
 * the object last selected (Selectable.Select).
 */
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();

        /// <summary>Set by the host: whether the pointer is over a UI object this frame.</summary>
        public static bool PointerOverGameObject { get; set; }

        public static EventSystem current
        {
            get
            {
                m_EventSystems.RemoveAll(e => e == null);
                if (m_EventSystems.Count == 0)
                {
                    GameObject go = new GameObject("EventSystem");
                    DontDestroyOnLoad(go);
                    EventSystem added = go.AddComponent<EventSystem>();
                    if (!m_EventSystems.Contains(added))
                        m_EventSystems.Add(added);
                }
                return m_EventSystems[0];
            }
        }

        private GameObject m_CurrentSelected;

        /// <summary>Makes the object the selected one (Unity's SetSelectedGameObject).</summary>
        internal void SetSelected(GameObject selected)
        {
            m_CurrentSelected = selected;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!m_EventSystems.Contains(this))
                m_EventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            m_EventSystems.Remove(this);
            base.OnDisable();
        }

        public bool IsPointerOverGameObject()
        {
            return PointerOverGameObject;
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return PointerOverGameObject;
        }
    }
}
