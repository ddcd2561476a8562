/*
 * Stand-in for Unity's UnityEngine.EventSystems.PointerEventData: a pointer event's screen
 * position and mouse button (left unless set).
 */
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            button = InputButton.Left;
        }

        public Vector2 position { get; set; }

        public InputButton button { get; set; }
    }
}
