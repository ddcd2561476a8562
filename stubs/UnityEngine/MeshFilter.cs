/* Stand-in for UnityEngine.MeshFilter (Unity engine component): holds the mesh an object shows. Nothing is drawn. */
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
    }
}
