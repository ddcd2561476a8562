/* Stand-in for UnityEngine.PolygonCollider2D (Unity engine 2D physics component): a polygon-shaped collider. */
namespace UnityEngine
{
    public sealed class PolygonCollider2D : Collider2D
    {
    }
}
