/*
 * Stand-in for Unity's UnityEngine.EventSystems.IPointerClickHandler: called when a press and release happen on the same object (the host's click sends it last).
 */
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
