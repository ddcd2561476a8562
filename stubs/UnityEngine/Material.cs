/* Stand-in for UnityEngine.Material (Unity engine asset): named after its shader, keeps the values set on it. Nothing is drawn. */
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector2> m_TextureOffsets = new Dictionary<string, Vector2>();

        internal Material()
        {
        }

        public Material(Shader shader)
        {
            if (shader != null) name = shader.name;
        }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }

        public float GetFloat(string name)
        {
            float value;
            return m_Floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetTextureOffset(string name, Vector2 value) { m_TextureOffsets[name] = value; }
    }
}
