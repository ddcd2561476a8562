/* Stand-in for UnityEngine.AudioClip (Unity engine asset): a sound, of which only the length is known
 * (0 seconds for a placeholder clip). */
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal AudioClip()
        {
        }

        public float length { get; internal set; }
    }
}
