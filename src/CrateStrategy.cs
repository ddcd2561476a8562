/*
 * Board strategy: crates and dirt. Where a chip is taken off by a match or a blow the board asks
 * for a crate check (BVT_CheckCrate at that cell); each crate or dirt block beside it in the same
 * area is cleared by a GetTileAction (power-ups clear the blocks they hit themselves), which
 * counts cleared crates for the badge and frees the tile kept under a crate. A block is cleared
 * once however many chips go beside it in the same frame, and scores POINTS_FOR_BLOCKER.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrateStrategy : IBoardStrategy
{
    private static readonly BoardPos[] SIDES = { new BoardPos(1, 0), new BoardPos(-1, 0), new BoardPos(0, 1), new BoardPos(0, -1) };

    private HashSet<Cell> _clearing;

    public CrateStrategy()
    {
        _clearing = new HashSet<Cell>();
    }

    public void OnInit(MatchBoard board)
    {
        _clearing.Clear();
    }

    public void OnUnInit()
    {
        _clearing.Clear();
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
        _clearing.Clear();
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        if (type != BoardValueType.BVT_CheckCrate)
        {
            return;
        }

        Cell center = board.GetCell(boardPos);
        if (center == null)
        {
            return;
        }
        foreach (BoardPos side in SIDES)
        {
            Cell cell = board.GetCell(boardPos + side);
            if (cell != null && IsBlock(cell) && cell.AreaIndex == center.AreaIndex)
            {
                Clear(board, cell);
            }
        }
    }

    public static bool IsBlock(Cell cell)
    {
        return cell.AreaIndex >= 0 && !cell.IsIce() && !cell.IsChain()
            && (cell.CellType == CellType.CT_Crate || cell.TileType == TileType.TT_Crate
                || cell.TileType == TileType.TT_Dirt || cell.TileType == TileType.TT_TopDirt);
    }

    private void Clear(MatchBoard board, Cell cell)
    {
        if (_clearing.Contains(cell))
        {
            return;
        }
        _clearing.Add(cell);
        board.AddParalelAction(new GetTileAction(board, cell));
        board.AddScorePoints(cell, MatchConsts.POINTS_FOR_BLOCKER);
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }
}
