/*
 * Stand-in for Unity's UnityEngine.EventSystems.IBeginDragHandler: called when a drag starts on the object.
 */
namespace UnityEngine.EventSystems
{
    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }
}
