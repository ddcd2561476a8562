/*
 * Stand-in for Unity's UnityEngine.Events.UnityAction: the parameterless callback that
 * UnityEvent listeners and the game's confirm windows use.
 */
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
