/* Stand-in for UnityEngine.KeyCode (Unity engine key codes): the keys the game reads (the letters include those of MatchCheats' codes), with Unity's values. */
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        A = 97,
        C = 99,
        E = 101,
        F = 102,
        H = 104,
        I = 105,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
    }
}
