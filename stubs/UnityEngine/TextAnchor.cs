/*
 * Stand-in for Unity's UnityEngine.TextAnchor: where text sits in its rectangle (Text.alignment).
 */
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        MiddleCenter = 4
    }
}
