/*
 * Stand-in for Unity's UnityEngine.UIVertex: one vertex of a UI mesh (position and colour), as
 * mesh effects read and write it through VertexHelper.
 */
namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }
}
