/*
 * Stand-in for UnityEngine.AsyncOperation: the handle of a scene load (SceneManager.LoadSceneAsync).
 * The load is done at the start of the next frame, or as soon after as allowSceneActivation is true;
 * until then progress stays at 0.9, as in Unity. Coroutines yielding it wait for isDone.
 */
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
        }
    }
}
