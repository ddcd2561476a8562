/* Stand-in for UnityEngine.Animator (Unity engine animation component): no clips are played; it keeps the
 * name of the state it was last told to play. */
namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        string m_State;

        public void Play(string stateName)
        {
            m_State = stateName;
        }

        // Rebind resets the animator to its default state.
        public void Rebind()
        {
            m_State = null;
        }
    }
}
