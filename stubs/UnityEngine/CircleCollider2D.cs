/* Stand-in for UnityEngine.CircleCollider2D (Unity engine 2D physics component): a circle-shaped collider. */
namespace UnityEngine
{
    public sealed class CircleCollider2D : Collider2D
    {
    }
}
