/*
 * Board strategy: portals. A portal gem (Cell.IsGem) that reaches the bottom of its column in its
 * area is taken off the board by the portal and counted for its area (FieldAreaData.PortalGems),
 * as is a gem blown on the board (BVT_CollectPortalGem). When the active area is cleared (its
 * badge) and another area is still to play and open (no closed obstacle leads to it), the portal
 * carries the player there after AREA_MOVE_DELAY: BVT_FlyUsingPortal, the camera moves
 * (BVT_MovingToNewBoard) and the new area is played (BVT_NewAreaUnlocked).
 */
using System.Collections.Generic;
using UnityEngine;

public class PortalStrategy : IBoardStrategy
{
    private const float AREA_MOVE_DELAY = 2.2f;

    private bool _moving;

    public PortalStrategy()
    {
    }

    public void OnInit(MatchBoard board)
    {
        _moving = false;
    }

    public void OnUnInit()
    {
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
        if (_moving || board.MatchBoardData.LevelType != LevelType.Normal)
        {
            return;
        }
        if (board.BoardState != GameBoardState.GBS_Default && board.BoardState != GameBoardState.GBS_LevelTilesCleared)
        {
            return;
        }
        if (board.PauseType != BoardPauseType.BPT_None || FallCellAction.FallCount > 0 || StartEndSequenceStrategy.IsBusy(board))
        {
            return;
        }
        FieldAreaData active = board.MatchBoardData.ActiveAreaData;
        if (active == null || board.MatchBoardData.MoveCount <= 0)
        {
            return;
        }
        if (!IsCleared(active.BadgeStatistic) || board.MatchCore.IsFieldContainsPortalGems(board))
        {
            return;
        }
        int next = NextArea(board);
        if (next < 0)
        {
            return;
        }

        _moving = true;
        board.PauseType = BoardPauseType.BPT_Input;
        board.AddParalelAction(new ExecuteAction(delegate()
        {
            board.SetBoardValue(BoardValueType.BVT_FlyUsingPortal, next, 0, board.MatchBoardData.AreaData[next].Center);
            board.SetBoardValue(BoardValueType.BVT_MovingToNewBoard, next, 0, board.MatchBoardData.AreaData[next].Center);
            board.MoveCameraToArea(next, true, MatchBoard.BOARD_MOVE_TIME);
        }, AREA_MOVE_DELAY));
        board.AddParalelAction(new ExecuteAction(delegate()
        {
            _moving = false;
            if (board.PauseType == BoardPauseType.BPT_Input && board.BoardState != GameBoardState.GBS_Win)
            {
                board.PauseType = BoardPauseType.BPT_None;
            }
            board.SetBoardValue(BoardValueType.BVT_NewAreaUnlocked, next, 0, board.MatchBoardData.AreaData[next].Center);
            board.SetMustRefresh(next, RefreshType.RT_Normal);
        }, AREA_MOVE_DELAY + MatchBoard.BOARD_MOVE_TIME));
    }

    /// <summary>
    /// The first area after the active one, in index order, not yet cleared and not behind a
    /// closed obstacle; -1 when there is none.
    /// </summary>
    public static int NextArea(MatchBoard board)
    {
        MatchBoardData data = board.MatchBoardData;
        List<int> areas = new List<int>(data.AreaData.Keys);
        areas.Sort();
        int start = areas.IndexOf(data.ActiveArea);
        for (int i = 1; i < areas.Count; i++)
        {
            int area = areas[(start + i + areas.Count) % areas.Count];
            if (IsCleared(data.AreaData[area].BadgeStatistic) || IsClosed(data, area))
            {
                continue;
            }
            return area;
        }
        return -1;
    }

    /// <summary>
    /// The badge condition of BadgeStatistic.CheckBadge, without setting its flags.
    /// </summary>
    public static bool IsCleared(BadgeStatistic bs)
    {
        return bs.ClearedLevelTiles >= bs.TotalLevelTiles && bs.TrasureChestsOpened >= bs.TrasureChestsTotal
            && bs.ResourceVeinsDepleted >= bs.ResourceVeinsTotal && bs.ItemsInStonesCollected >= bs.ItemsInStonesTotal
            && bs.ClearedCrates >= bs.TotalCrates && bs.GroundTilesCollected >= bs.GroundTilesTotal;
    }

    private static bool IsClosed(MatchBoardData data, int area)
    {
        foreach (KeyValuePair<int, ObstacleUnlockingData> obstacle in data.ObstaclesData)
        {
            if (!obstacle.Value.Unlocked && obstacle.Value.ConnectedAreas.Contains(area) && !obstacle.Value.ConnectedAreas.Contains(data.ActiveArea))
            {
                return true;
            }
        }
        return false;
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        switch (type)
        {
            case BoardValueType.BVT_CollectPortalGem:
                CountGem(board, board.GetCell(boardPos));
                break;

            case BoardValueType.BVT_CheckGems:
            case BoardValueType.BVT_ChipFall:
            case BoardValueType.BVT_CascadesFinished:
                CollectGemsAtBottom(board);
                break;
        }
    }

    private static void CountGem(MatchBoard board, Cell cell)
    {
        if (cell == null)
        {
            return;
        }
        FieldAreaData area;
        if (board.MatchBoardData.AreaData.TryGetValue(cell.AreaIndex, out area))
        {
            area.PortalGems++;
        }
    }

    private static void CollectGemsAtBottom(MatchBoard board)
    {
        List<Cell> gems = new List<Cell>();
        for (int x = 0; x < board.BoardSize.x; x++)
        {
            for (int y = 0; y < board.BoardSize.y; y++)
            {
                Cell cell = board.GetCell(x, y);
                if (cell == null || !cell.IsGem() || cell.Locked || cell.AreaIndex != board.MatchBoardData.ActiveArea)
                {
                    continue;
                }
                Cell below = board.GetCell(x, y + 1);
                if (below == null || !below.CanHoldChip() || below.AreaIndex != cell.AreaIndex)
                {
                    gems.Add(cell);
                }
            }
        }
        if (gems.Count == 0)
        {
            return;
        }
        foreach (Cell gem in gems)
        {
            CountGem(board, gem);
            board.AddScorePoints(gem, MatchConsts.POINTS_FOR_POWERUP_PER_PIECE);
        }
        MusicManager.playSound("portal_gem");
        board.AddParalelAction(new GetCellAction(board, gems, true));
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }
}
