/*
 * Stand-in for Unity's UnityEngine.Events.UnityAction<T0>: a one-argument callback, the listener
 * type of UnityEvent<T0>.
 */
namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);
}
