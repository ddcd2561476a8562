/*
 * Stand-in for Unity's UnityEngine.EventSystems.IEndDragHandler: called when a drag that started on the object ends.
 */
namespace UnityEngine.EventSystems
{
    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
