/*
 * Stand-in for Unity's UnityEngine.EventSystems.BaseEventData: the data passed with an event,
 * made for the event system that sends it.
 */
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        private readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }
    }
}
