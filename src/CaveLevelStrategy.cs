/*
 * Board strategy: the rules of a cave level. The way down is the level's goals (goal and ground
 * tiles, crates, rocks): the cave meter's marker (OnCaveMarkerPositionChangedEvent) follows the
 * share of them done. When all are done and the board is still, the marker drops to the bottom,
 * the lantern plays its final animation (OnPlayFinalCaveAnimation) and, after FINISH_DELAY, the
 * level is finished (BVT_CaveLevelFinished), which opens the cave statistic window. A cave level
 * with no goals at all is finished as soon as it is still.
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
    /// Share of the level's goals done, 0 to 1; 1 for a level without goals.
    /// </summary>
    public static float Progress(MatchBoardData data)
    {
        BadgeStatistic bs = data.BadgeStatistic;
        int total = bs.TotalLevelTiles + bs.GroundTilesTotal + bs.TotalCrates + bs.ItemsInStonesTotal;
        if (total <= 0)
        {
            return 1f;
        }
        int done = Mathf.Min(bs.ClearedLevelTiles, bs.TotalLevelTiles) + Mathf.Min(bs.GroundTilesCollected, bs.GroundTilesTotal)
            + Mathf.Min(bs.ClearedCrates, bs.TotalCrates) + Mathf.Min(bs.ItemsInStonesCollected, bs.ItemsInStonesTotal);
        return Mathf.Clamp01((float)done / total);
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

        bool still = FallCellAction.FallCount == 0 && !IsBusy(board) && board.PauseType == BoardPauseType.BPT_None;
        if (progress >= 1f && still && board.BoardState != GameBoardState.GBS_Failed)
        {
            Finish(board);
        }
    }

    /// <summary>
    /// True while the board runs an action other than a chip's hover or selection.
    /// </summary>
    public static bool IsBusy(MatchBoard board)
    {
        foreach (ZAction a in board.GetAAction())
        {
            if (!(a is MouseEnterCellAction) && !(a is MouseLeaveCellAction) && !(a is DefaultSelectCellAction))
            {
                return true;
            }
        }
        return false;
    }

    private void Finish(MatchBoard board)
    {
        _finishing = true;
        board.PauseType = BoardPauseType.BPT_Input;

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
        if (type == BoardValueType.BVT_CaveLevelFinished)
        {
            OnLevelComplete(board);
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
        board.MatchBoardData.CheckBadge();
    }
}
