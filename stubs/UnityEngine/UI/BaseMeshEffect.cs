/*
 * Stand-in for Unity's UnityEngine.UI.BaseMeshEffect: the base of components that change a
 * graphic's mesh (ModifyMesh gets the mesh's vertices in a VertexHelper).
 */
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }
}
