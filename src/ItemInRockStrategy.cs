/*
 * Board strategy: items hidden in rocks (the level's Items layer makes those cells CT_ItemInRock;
 * BoardItemsStrategy puts an item in each). OnInit counts the rocks of the board and of each area
 * for the badge. A match or blow beside a rock (BVT_CheckCrate) breaks it with a GetTileAction;
 * when its tile is gone (BVT_TileGet from TT_ItemRock) the item is freed (BoardItemsStrategy
 * collects it), the rock is counted, scores POINTS_FOR_ITEM_IN_ROCK and the cell becomes a normal
 * one that chips fill.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemInRockStrategy : IBoardStrategy
{
    private static readonly BoardPos[] SIDES = { new BoardPos(1, 0), new BoardPos(-1, 0), new BoardPos(0, 1), new BoardPos(0, -1) };

    private HashSet<Cell> _breaking;

    public ItemInRockStrategy()
    {
        _breaking = new HashSet<Cell>();
    }

    public void OnInit(MatchBoard board)
    {
        _breaking.Clear();
        MatchBoardData data = board.MatchBoardData;
        for (int x = 0; x < board.BoardSize.x; x++)
        {
            for (int y = 0; y < board.BoardSize.y; y++)
            {
                Cell cell = board.GetCell(x, y);
                if (IsRock(cell) && data.AreaData.ContainsKey(cell.AreaIndex))
                {
                    data.BadgeStatistic.ItemsInStonesTotal++;
                    data.AreaData[cell.AreaIndex].BadgeStatistic.ItemsInStonesTotal++;
                }
            }
        }
    }

    public static bool IsRock(Cell cell)
    {
        return cell != null && cell.AreaIndex >= 0 && cell.CellType == CellType.CT_ItemInRock;
    }

    public void OnUnInit()
    {
        _breaking.Clear();
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
        _breaking.Clear();
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        if (type == BoardValueType.BVT_CheckCrate)
        {
            Cell center = board.GetCell(boardPos);
            if (center == null)
            {
                return;
            }
            foreach (BoardPos side in SIDES)
            {
                Cell cell = board.GetCell(boardPos + side);
                if (IsRock(cell) && cell.TileType == TileType.TT_ItemRock && !_breaking.Contains(cell))
                {
                    _breaking.Add(cell);
                    board.AddParalelAction(new GetTileAction(board, cell));
                }
            }
        }
        else if (type == BoardValueType.BVT_TileGet && (TileType)(int)value == TileType.TT_ItemRock)
        {
            Cell cell = board.GetCell(boardPos);
            if (!IsRock(cell))
            {
                return;
            }
            MatchBoardData data = board.MatchBoardData;
            data.BadgeStatistic.ItemsInStonesCollected++;
            FieldAreaData area;
            if (data.AreaData.TryGetValue(cell.AreaIndex, out area))
            {
                area.BadgeStatistic.ItemsInStonesCollected++;
            }
            board.AddScorePoints(cell, MatchConsts.POINTS_FOR_ITEM_IN_ROCK);

            cell.CellType = CellType.CT_Normal;
            cell.Enabled = true;
            if (cell.BlockerGameObject != null && !cell.IsIce() && !cell.IsChain())
            {
                Object.Destroy(cell.BlockerGameObject);
                cell.BlockerGameObject = null;
            }
            cell.UpdateItemInRock();
            cell.UpdateTileObject();
            board.SetMustRefresh(cell.AreaIndex, RefreshType.RT_Normal);
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }
}
