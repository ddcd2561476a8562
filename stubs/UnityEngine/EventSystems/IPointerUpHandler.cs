/*
 * Stand-in for Unity's UnityEngine.EventSystems.IPointerUpHandler: called when the pointer is released (the host's click sends it after the down).
 */
namespace UnityEngine.EventSystems
{
    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
