/* Stand-in for UnityEngine.Collider2D (Unity engine 2D physics component): the base of 2D colliders. An enabled
 * collider is what lets an object get OnMouseDown and its kin (the host drives those). */
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
    }
}
