/* Stand-in for UnityEngine.KeyCode (Unity engine key codes): the keys the game reads, with Unity's values. */
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        A = 97,
        S = 115,
        T = 116,
    }
}
