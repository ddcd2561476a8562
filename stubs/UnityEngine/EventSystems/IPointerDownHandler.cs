/*
 * Stand-in for Unity's UnityEngine.EventSystems.IPointerDownHandler: called when the pointer is pressed on the object (the host's click sends it first).
 */
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
