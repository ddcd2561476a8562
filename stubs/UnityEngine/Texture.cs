/* Stand-in for UnityEngine.Texture (Unity engine asset): the base of textures, with its pixel size. */
namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }
}
