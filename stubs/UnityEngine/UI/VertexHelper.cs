/*
 * Stand-in for Unity's UnityEngine.UI.VertexHelper: a UI mesh as vertices and triangle indices.
 * GetUIVertexStream writes the triangles out as a list of three vertices each;
 * AddUIVertexTriangleStream appends such a list as new triangles; Clear empties the mesh.
 */
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        private readonly List<UIVertex> m_Vertices = new List<UIVertex>();
        private readonly List<int> m_Indices = new List<int>();

        public void Clear()
        {
            m_Vertices.Clear();
            m_Indices.Clear();
        }

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            if (stream == null)
                return;
            stream.Clear();
            foreach (int index in m_Indices)
                stream.Add(m_Vertices[index]);
        }

        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            if (verts == null)
                return;
            int start = m_Vertices.Count;
            for (int i = 0; i < verts.Count; i++)
            {
                m_Vertices.Add(verts[i]);
                m_Indices.Add(start + i);
            }
        }
    }
}
