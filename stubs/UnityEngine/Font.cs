/* Stand-in for UnityEngine.Font (Unity engine asset): a font, known by its name. Nothing is drawn. */
namespace UnityEngine
{
    public sealed class Font : Object
    {
    }
}
