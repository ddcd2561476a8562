/*
 * Stand-in for Unity's UnityEngine.Events.UnityAction<T0, T1>: a two-argument callback, the
 * listener type of UnityEvent<T0, T1>.
 */
namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
