/*
 * Recolours a UI graphic's mesh with a vertical gradient from bottomColor at the lowest vertex to
 * topColor at the highest. ModifyMesh copies the vertices into a triangle list, ModifyVertices
 * sets each colour by height, and the list replaces the mesh.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect {

	[SerializeField]
	private Color32 topColor = Color.white;
	[SerializeField]
	private Color32 bottomColor = Color.black;

	public override void ModifyMesh(VertexHelper vh){
		if (!IsActive ()) {
			return;
		}
		List<UIVertex> vertexList = new List<UIVertex> ();
		vh.GetUIVertexStream (vertexList);
		ModifyVertices (vertexList);
		vh.Clear ();
		vh.AddUIVertexTriangleStream (vertexList);
	}

	public void ModifyVertices(List<UIVertex> vertexList){
		if (!IsActive () || vertexList.Count == 0) {
			return;
		}
		int count = vertexList.Count;
		float bottomY = vertexList [0].position.y;
		float topY = vertexList [0].position.y;
		for (int i = 1; i < count; i++) {
			float y = vertexList [i].position.y;
			if (y > topY) {
				topY = y;
			} else if (y < bottomY) {
				bottomY = y;
			}
		}
		// Each vertex gets t = (y - bottomY) / height; with bottom 0, top 40 and a vertex at 10, t
		// is 0.25, a quarter of the way to topColor.
		float height = topY - bottomY;
		for (int i = 0; i < count; i++) {
			UIVertex vertex = vertexList [i];
			vertex.color = Color32.Lerp (bottomColor, topColor, (vertex.position.y - bottomY) / height);
			vertexList [i] = vertex;
		}
	}
}
