/*
 * Stand-in for Unity's UnityEngine.EventSystems.IPointerEnterHandler: called when the pointer enters the object.
 */
namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }
}
