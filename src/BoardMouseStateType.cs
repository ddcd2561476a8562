/*
 * Which mouse handler a board uses: none, the normal chip matching, or placing a power-up.
 */
public enum BoardMouseStateType
{
    BMST_None,
    BMST_Matching,
    BMST_PowerUp
}
