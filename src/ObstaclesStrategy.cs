/*
 * Board strategy: obstacles that close off parts of the board, the items that remove them and
 * their popups. OnInit makes an obstacle (ObstacleUnlockingData) of each group of joined
 * CT_Obstacle cells, which stay closed (disabled, no chips) until it is removed; the item that
 * removes it is the obstacleitem property of its layer (DEFAULT_ITEM without one), and the areas
 * it touches are its connected areas. A click on a closed obstacle shows its popup; when the
 * player uses the item there (OnObstacleItemUsedEvent) the item is spent, the obstacle opens
 * (BVT_UnlockObstacle) and its cells are played, and if it leads to another area the move button
 * is shown, whose click (OnObstacleMoveButtonClickedEvent) takes the board to that area
 * (BVT_NewAreaUnlocked).
 */
using System.Collections.Generic;
using UnityEngine;
using X_UniTMX;

/// <summary>
/// One instance serves one board at a time: OnInit stores it in _board and OnUnInit clears it, and
/// both event handlers return early while _board is null.
/// </summary>
public class ObstaclesStrategy : IBoardStrategy
{
    public const string DEFAULT_ITEM = "OB_pickaxe";

    /// <summary>
    /// Only the four orthogonal neighbours are checked, so cells touching only at a corner form
    /// separate obstacles.
    /// </summary>
    private static readonly BoardPos[] SIDES = { new BoardPos(1, 0), new BoardPos(-1, 0), new BoardPos(0, 1), new BoardPos(0, -1) };

    private GameObject _boardObject;
    private MatchBoard _board;

    public ObstaclesStrategy(GameObject boardObject)
    {
        _boardObject = boardObject;
    }

    public void OnInit(MatchBoard board)
    {
        _board = board;
        // These are static events, so OnUnInit must remove the same handlers, or a finished board
        // would still react to popup clicks.
        EventManager.OnObstacleItemUsedEvent += OnObstacleItemUsed;
        EventManager.OnObstacleMoveButtonClickedEvent += OnObstacleMoveButtonClicked;

        // The item map is keyed by layer index but read with a cell's AreaIndex, so an area's item
        // comes from the layer whose Index equals that area number. If two layers share an index,
        // the later one wins.
        Dictionary<int, string> items = new Dictionary<int, string>();
        foreach (Layer layer in board.MapData.Layers)
        {
            if (layer.HasProperty("obstacleitem"))
            {
                items[layer.Index] = layer.GetPropertyAsString("obstacleitem");
            }
        }

        MatchBoardData data = board.MatchBoardData;
        // Marks cells already placed in an obstacle, so each CT_Obstacle cell belongs to exactly
        // one obstacle, whatever order the scan and flood fill reach it in.
        bool[,] seen = new bool[(int)board.BoardSize.x, (int)board.BoardSize.y];
        for (int y = 0; y < board.BoardSize.y; y++)
        {
            for (int x = 0; x < board.BoardSize.x; x++)
            {
                Cell first = board.GetCell(x, y);
                if (seen[x, y] || first == null || first.CellType != CellType.CT_Obstacle)
                {
                    continue;
                }
                ObstacleUnlockingData obstacle = new ObstacleUnlockingData();
                // Ids follow the count at creation time, so on an empty ObstaclesData the
                // obstacles get ids 0, 1, 2 in row-by-row scan order of their first cell.
                obstacle.Id = data.ObstaclesData.Count;
                obstacle.Type = "item";
                // Only the first cell found decides the item, even if the obstacle's cells lie in
                // several areas.
                obstacle.Item = items.ContainsKey(first.AreaIndex) ? items[first.AreaIndex] : DEFAULT_ITEM;
                obstacle.CellPosWithType = first.BoardPos;

                // This is a depth-first flood fill with an explicit stack. Cells are marked seen
                // when pushed rather than when popped, so no cell is pushed twice.
                Stack<Cell> open = new Stack<Cell>();
                open.Push(first);
                seen[x, y] = true;
                while (open.Count > 0)
                {
                    Cell cell = open.Pop();
                    obstacle.Cells.Add(cell);
                    // A cell with a negative AreaIndex is still part of the obstacle but adds no
                    // area.
                    if (cell.AreaIndex >= 0)
                    {
                        obstacle.ConnectedAreas.Add(cell.AreaIndex);
                    }
                    // Closed cells are disabled and emptied here. Unlock re-enables them later,
                    // but only those with an area.
                    cell.Enabled = false;
                    cell.RemoveChip();
                    foreach (BoardPos side in SIDES)
                    {
                        Cell next = board.GetCell(cell.BoardPos + side);
                        if (next == null)
                        {
                            continue;
                        }
                        if (next.CellType == CellType.CT_Obstacle && !seen[next.BoardPos.x, next.BoardPos.y])
                        {
                            seen[next.BoardPos.x, next.BoardPos.y] = true;
                            open.Push(next);
                        }
                        else if (next.CellType != CellType.CT_Obstacle && next.AreaIndex >= 0)
                        {
                            obstacle.ConnectedAreas.Add(next.AreaIndex);
                        }
                    }
                }
                // The centre is the middle cell in pop order, not a geometric centre. For example,
                // with 5 cells it is Cells[2], the third cell visited. Because it is always one of
                // the obstacle's own cells, ScreenPos can find it.
                obstacle.Center = obstacle.Cells[obstacle.Cells.Count / 2].BoardPos;
                data.ObstaclesData[obstacle.Id] = obstacle;
            }
        }
    }

    public void OnUnInit()
    {
        EventManager.OnObstacleItemUsedEvent -= OnObstacleItemUsed;
        EventManager.OnObstacleMoveButtonClickedEvent -= OnObstacleMoveButtonClicked;
        _board = null;
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
    }

    /// <summary>
    /// The obstacle a cell belongs to, or null.
    /// </summary>
    public static ObstacleUnlockingData ObstacleAt(MatchBoard board, BoardPos pos)
    {
        // This is a linear search over every cell of every obstacle, and it returns the first
        // obstacle whose cell list contains pos.
        foreach (KeyValuePair<int, ObstacleUnlockingData> item in board.MatchBoardData.ObstaclesData)
        {
            foreach (Cell cell in item.Value.Cells)
            {
                if (cell.BoardPos == pos)
                {
                    return item.Value;
                }
            }
        }
        return null;
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        if (type == BoardValueType.BVT_OnMouseDownOnCell)
        {
            ObstacleUnlockingData obstacle = ObstacleAt(board, boardPos);
            // Open obstacles, and ones already unlocking, get no popup, so clicks on them fall
            // through to other strategies.
            if (obstacle != null && !obstacle.Unlocked && !obstacle.Unlocking)
            {
                Vector3 pos = ScreenPos(board, obstacle.Center);
                EventData eData = new EventData("OnShowObstaclePopupEvent");
                eData.Data["obstacleId"] = obstacle.Id;
                eData.Data["x"] = pos.x;
                eData.Data["y"] = pos.y;
                Singleton<GameManager>.Instance.EventManager.CallOnShowObstaclePopupEvent(eData);
            }
        }
        else if (type == BoardValueType.BVT_UnloadLevel || type == BoardValueType.BVT_AllLevelStuffCleared)
        {
            Singleton<GameManager>.Instance.EventManager.CallOnHideObstaclePopupEvent(new EventData("OnHideObstaclePopupEvent"));
            Singleton<GameManager>.Instance.EventManager.CallOnHideObstacleMoveButtonEvent(new EventData("OnHideObstacleMoveButtonEvent"));
        }
    }

    private static Vector3 ScreenPos(MatchBoard board, BoardPos pos)
    {
        Cell cell = board.GetCell(pos);
        // A position with no cell yields Vector3.zero rather than an error.
        return cell != null ? board.ConvertPositionFromLocalToScreenSpace(cell.transform.position) : Vector3.zero;
    }

    private void OnObstacleItemUsed(EventData e)
    {
        if (_board == null || !e.Data.ContainsKey("obstacleId"))
        {
            return;
        }
        ObstacleUnlockingData obstacle;
        // The id is unboxed with a cast to int, so the event must carry it as an int. An unknown
        // id or an already open obstacle leaves the item unspent.
        if (!_board.MatchBoardData.ObstaclesData.TryGetValue((int)e.Data["obstacleId"], out obstacle) || obstacle.Unlocked)
        {
            return;
        }
        if (!obstacle.CouldBeUnlocked())
        {
            return;
        }
        // The item is removed only after every check has passed, and before the board changes.
        Singleton<GameManager>.Instance.Player.ObstacleItems.Remove(GameData.GetInventoryItemFromString(obstacle.Item));
        Unlock(_board, obstacle);
    }

    private void Unlock(MatchBoard board, ObstacleUnlockingData obstacle)
    {
        obstacle.Unlocked = true;
        obstacle.Unlocking = false;
        // Records the area the player was in when this obstacle opened.
        obstacle.UnlockedFromArea = board.MatchBoardData.ActiveArea;
        foreach (Cell cell in obstacle.Cells)
        {
            cell.CellType = CellType.CT_Normal;
            // Cells with a negative area index become normal but stay disabled.
            cell.Enabled = cell.AreaIndex >= 0;
            cell.UpdateTileObject();
        }
        MusicManager.playSound(string.IsNullOrEmpty(obstacle.UnlockSound) ? "obstacle_unlock" : obstacle.UnlockSound);
        // The board value is sent after the cells have become CT_Normal, and the refresh after
        // that, so listeners and the refill both see the opened cells.
        board.SetBoardValue(BoardValueType.BVT_UnlockObstacle, obstacle.Id, 0, obstacle.Center);
        board.SetMustRefresh(board.MatchBoardData.ActiveArea, RefreshType.RT_Normal);

        // Only the first connected area, in ConnectedAreas order, that is not active and has
        // AreaData shows a button. The break keeps it to one button even when several areas
        // qualify.
        foreach (int area in obstacle.ConnectedAreas)
        {
            if (area != board.MatchBoardData.ActiveArea && board.MatchBoardData.AreaData.ContainsKey(area))
            {
                Vector3 pos = ScreenPos(board, obstacle.Center);
                EventData eData = new EventData("OnShowObstacleMoveButtonEvent");
                eData.Data["obstacleId"] = obstacle.Id;
                eData.Data["x"] = pos.x;
                eData.Data["y"] = pos.y;
                Singleton<GameManager>.Instance.EventManager.CallOnShowObstacleMoveButtonEvent(eData);
                break;
            }
        }
    }

    private void OnObstacleMoveButtonClicked(EventData e)
    {
        if (_board == null || !e.Data.ContainsKey("obstacleId"))
        {
            return;
        }
        ObstacleUnlockingData obstacle;
        if (!_board.MatchBoardData.ObstaclesData.TryGetValue((int)e.Data["obstacleId"], out obstacle) || !obstacle.Unlocked)
        {
            return;
        }
        // This uses the same choice rule as Unlock, so while the active area is unchanged, the
        // button leads to the area it was shown for.
        foreach (int area in obstacle.ConnectedAreas)
        {
            if (area != _board.MatchBoardData.ActiveArea && _board.MatchBoardData.AreaData.ContainsKey(area))
            {
                Singleton<GameManager>.Instance.EventManager.CallOnHideObstacleMoveButtonEvent(new EventData("OnHideObstacleMoveButtonEvent"));
                // The order matters here: BVT_MovingToNewBoard is sent, then the camera move is
                // started, then BVT_NewAreaUnlocked is sent, and only then is the new area marked
                // for refresh.
                _board.SetBoardValue(BoardValueType.BVT_MovingToNewBoard, area, 0, _board.MatchBoardData.AreaData[area].Center);
                _board.MoveCameraToArea(area, true, MatchBoard.BOARD_MOVE_TIME);
                _board.SetBoardValue(BoardValueType.BVT_NewAreaUnlocked, area, 0, _board.MatchBoardData.AreaData[area].Center);
                _board.SetMustRefresh(area, RefreshType.RT_Normal);
                break;
            }
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }
}
