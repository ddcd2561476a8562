/* Stand-in for UnityEngine.GUIStyleState (Unity engine immediate-mode GUI): the look of a GUIStyle in one state. */
namespace UnityEngine
{
    public sealed class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }
}
