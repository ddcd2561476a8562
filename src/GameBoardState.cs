/// <summary>
/// States of a match board, from the start animations through win or failure to unloading.
/// </summary>
public enum GameBoardState
{
	GBS_Default = 0,
	GBS_LevelTilesCleared,
	GBS_Failed,
	GBS_Win,
	GBS_PlayStartAnim,
	GBS_BlowingAllBeforeFinish,
    GBS_StartLevelAnimation,
	GBS_Unloading
}
