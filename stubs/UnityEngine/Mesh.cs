/* Stand-in for UnityEngine.Mesh (Unity engine asset): an empty mesh. Nothing is drawn. */
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
    }
}
