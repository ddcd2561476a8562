/*
 * Stand-in for Unity's UnityEngine.Events.UnityEventBase: the list of runtime listeners shared by
 * UnityEvent and UnityEvent<T0>. Invoke calls a snapshot of the list, so a listener added or
 * removed while the event runs takes effect from the next Invoke, as in Unity.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized: a clone of a component starts without them, as in
        // Unity. The list is made on first use so a copy made without a constructor still works.
        [NonSerialized]
        private List<Delegate> m_Listeners;

        protected void AddDelegate(Delegate call)
        {
            if (call == null)
                return;
            if (m_Listeners == null)
                m_Listeners = new List<Delegate>();
            m_Listeners.Add(call);
        }

        protected Delegate[] Snapshot()
        {
            return m_Listeners == null ? new Delegate[0] : m_Listeners.ToArray();
        }

        /// <summary>Removes every listener added from code.</summary>
        public void RemoveAllListeners()
        {
            if (m_Listeners != null)
                m_Listeners.Clear();
        }
    }
}
