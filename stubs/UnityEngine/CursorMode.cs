/* Stand-in for UnityEngine.CursorMode (Unity engine cursor). */
namespace UnityEngine
{
    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1,
    }
}
