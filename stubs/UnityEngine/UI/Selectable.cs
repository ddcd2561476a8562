/*
 * Stand-in for Unity's UnityEngine.UI.Selectable: the base of the controls (Button, Toggle,
 * Slider, Scrollbar, InputField). It keeps interactable, navigation, colours and the target
 * graphic, makes itself the selected object on Select, and answers IsInteractable as Unity
 * does: its own flag, and no enabled CanvasGroup above it (up to one that ignores its parents)
 * with interactable off. It takes the pointer down, up, enter and exit events so that, as in
 * Unity, they stop at the control and do not go on to the objects above it.
 */
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour,
        IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private Navigation m_Navigation = new Navigation { mode = Navigation.Mode.Automatic };
        [SerializeField]
        private ColorBlock m_Colors = new ColorBlock { highlightedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f) };
        [SerializeField]
        private bool m_Interactable = true;

        // When unset, the Image on the same object stands in, as the editor assigns it when a
        // control is added.
        [SerializeField]
        private Graphic m_TargetGraphic;

        public Navigation navigation
        {
            get { return m_Navigation; }
            set { m_Navigation = value; }
        }

        public ColorBlock colors
        {
            get { return m_Colors; }
            set { m_Colors = value; }
        }

        public Graphic targetGraphic
        {
            get { return m_TargetGraphic; }
            set { m_TargetGraphic = value; }
        }

        public Image image
        {
            get
            {
                if (m_TargetGraphic == null)
                    m_TargetGraphic = GetComponent<Image>();
                return m_TargetGraphic as Image;
            }
            set { m_TargetGraphic = value; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public virtual bool IsInteractable()
        {
            return m_Interactable && GroupsAllowInteraction();
        }

        /// <summary>Makes this control the event system's selected object.</summary>
        public virtual void Select()
        {
            EventSystem eventSystem = EventSystem.current;
            if (eventSystem != null)
                eventSystem.SetSelected(gameObject);
        }

        private bool GroupsAllowInteraction()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group == null)
                        continue;
                    if (group.enabled && !group.interactable)
                        return false;
                    if (group.IgnoresParentGroups)
                        stop = true;
                }
                if (stop)
                    break;
            }
            return true;
        }

        // The pressed and highlighted states only tint the target graphic in Unity; nothing is
        // drawn here, so the handlers only take the events (they stop at the control).
        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }
    }
}
