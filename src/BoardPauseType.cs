/*
 * What a MatchBoard holds still: nothing, player input (selecting and swapping), the strategies and
 * match checks of its update, or its running actions.
 */
public enum BoardPauseType
{
    BPT_None,
    BPT_Input,
    BPT_Strategys,
    BPT_Actions
}
