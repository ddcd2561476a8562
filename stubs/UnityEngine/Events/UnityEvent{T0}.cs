/*
 * Stand-in for Unity's UnityEngine.Events.UnityEvent<T0>: a one-argument event (Toggle,
 * Scrollbar and InputField value events, EventTrigger callbacks, purchase events).
 */
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddDelegate(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Snapshot())
                ((UnityAction<T0>)d)(arg0);
        }
    }
}
