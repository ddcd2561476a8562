/* Stand-in for UnityEngine.Shader (Unity engine asset): a named shader; Find hands out one for any name. */
namespace UnityEngine
{
    public sealed class Shader : Object
    {
        internal Shader()
        {
        }

        public static Shader Find(string name)
        {
            var shader = new Shader();
            shader.name = name;
            return shader;
        }
    }
}
