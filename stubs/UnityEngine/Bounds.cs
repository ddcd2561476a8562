/* Stand-in for UnityEngine.Bounds (Unity engine value type): an axis-aligned box given by its center and size. */
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        Vector3 m_Center;
        Vector3 m_Extent;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extent = size * 0.5f;
        }

        public override string ToString()
        {
            return "Center: " + m_Center + ", Extents: " + m_Extent;
        }
    }
}
