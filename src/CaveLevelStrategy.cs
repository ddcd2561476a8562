/*
 * Board strategy: the rules of a cave level. A cave is played down to its last move: the lantern's
 * oil is the moves (oil cans give more), and the cave meter's marker
 * (OnCaveMarkerPositionChangedEvent) goes down with the share of the moves used. When the moves
 * are out (BVT_OutOfMoves), or earlier when the cave has goals (goal and ground tiles, crates) and
 * all are done while the board is still, the marker drops to the bottom, the lantern plays its
 * final animation (OnPlayFinalCaveAnimation) and, after FINISH_DELAY, the level is finished
 * (BVT_CaveLevelFinished), a win that opens the cave statistic window.
 */
using System.Collections.Generic;
using UnityEngine;

public class CaveLevelStrategy : IBoardStrategy
{
    private const float FINISH_DELAY = 1.5f;

    private float _lastProgress;
    private bool _finishing;

    public CaveLevelStrategy()
    {
    }

    public void OnInit(MatchBoard board)
    {
        _lastProgress = -1f;
        _finishing = false;
    }

    public void OnUnInit()
    {
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aCell)
    {
    }

    /// <summary>
    /// Share of the moves used, 0 to 1.
    /// </summary>
    public static float Progress(MatchBoardData data)
    {
        int total = data.MovesUsed + Mathf.Max(0, data.MoveCount);
        return total > 0 ? Mathf.Clamp01((float)data.MovesUsed / total) : 1f;
    }

    /// <summary>
    /// True when the cave has goals and all of them are done.
    /// </summary>
    public static bool GoalsDone(MatchBoardData data)
    {
        BadgeStatistic bs = data.BadgeStatistic;
        int total = bs.TotalLevelTiles + bs.GroundTilesTotal + bs.TotalCrates;
        return total > 0 && bs.ClearedLevelTiles >= bs.TotalLevelTiles && bs.GroundTilesCollected >= bs.GroundTilesTotal
            && bs.ClearedCrates >= bs.TotalCrates;
    }

    public void Update(MatchBoard board, float dt)
    {
        if (_finishing || board.BoardState == GameBoardState.GBS_StartLevelAnimation)
        {
            return;
        }

        float progress = Progress(board.MatchBoardData);
        if (Mathf.Abs(progress - _lastProgress) > 0.001f)
        {
            EventData eData = new EventData("OnCaveMarkerPositionChangedEvent");
            eData.Data["Position"] = progress;
            eData.Data["Animated"] = _lastProgress >= 0f;
            Singleton<GameManager>.Instance.EventManager.CallOnCaveMarkerPositionChangedEvent(eData);
            _lastProgress = progress;
        }

        bool still = FallCellAction.FallCount == 0 && !StartEndSequenceStrategy.IsBusy(board) && board.PauseType == BoardPauseType.BPT_None;
        if (still && board.BoardState == GameBoardState.GBS_Default && GoalsDone(board.MatchBoardData))
        {
            Finish(board);
        }
    }

    private void Finish(MatchBoard board)
    {
        if (_finishing)
        {
            return;
        }
        _finishing = true;
        board.PauseType = BoardPauseType.BPT_Input;
        board.BoardState = GameBoardState.GBS_Win;

        EventData eData = new EventData("OnCaveMarkerPositionChangedEvent");
        eData.Data["MoveToBotoom"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnCaveMarkerPositionChangedEvent(eData);
        Singleton<GameManager>.Instance.EventManager.CallOnPlayFinalCaveAnimation(new EventData("OnPlayFinalCaveAnimation"));

        board.AddParalelAction(new ExecuteAction(delegate()
        {
            board.SetBoardValue(BoardValueType.BVT_CaveLevelFinished);
        }, FINISH_DELAY));
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        if (type == BoardValueType.BVT_OutOfMoves)
        {
            Finish(board);
        }
        else if (type == BoardValueType.BVT_CaveLevelFinished)
        {
            OnLevelComplete(board);
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
        board.MatchBoardData.CheckBadge();
    }
}
