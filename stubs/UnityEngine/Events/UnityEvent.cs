/*
 * Stand-in for Unity's UnityEngine.Events.UnityEvent: a parameterless event whose listeners are
 * added, removed and invoked from code (Button.onClick).
 */
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddDelegate(call);
        }

        public void Invoke()
        {
            foreach (Delegate d in Snapshot())
                ((UnityAction)d)();
        }
    }
}
