/*
 * Stand-in for UnityEngine.SceneManagement.Scene: the name and build index of a loaded scene
 * (the index is the order in which the host registered the scene builders).
 */
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string sceneName;
        readonly int index;

        internal Scene(string name, int buildIndex)
        {
            sceneName = name;
            index = buildIndex;
        }

        public string name
        {
            get { return sceneName; }
        }

        public int buildIndex
        {
            get { return sceneName == null ? -1 : index; }
        }

        public override string ToString()
        {
            return sceneName ?? "";
        }
    }
}
