/// <summary>
/// Event codes sent as the type argument of IMapStrategy.OnSetValue, counting up from 0, so
/// MVT_LastValue is 19.
/// </summary>
public enum MapValueType
{
    MVT_Null = 0,
    MVT_MapScrollStart,
    MVT_Scroll,
    MVT_MapScrollEnd,
    MVT_MoveMapToPos,
    MVT_NewQuestBubbleClicked,
    MVT_DialogsEnded,
    MVT_NeedAddQuest,
    MVT_Save,
    MVT_QuestCompleted,
    MVT_UnlockUpgrade,
    MVT_RightMouseDown,
    MVT_UpgradeUnlocked,
    MVT_TryAddNewQuest,
    MVT_DialogsStarted,
    MVT_TutorClosed,
    MVT_PauseForFirstQuest,
    MVT_GateUnlocked,
    MVT_UpdateQuestStates,

    MVT_LastValue
}
