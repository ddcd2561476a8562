/*
 * Runs a 3x3 blast around _pos. Start records the board's active area and sets a glow-explosion
 * board value on the source cell. It also queues cell gathering on a private worker, which
 * advances only when Update passes dt to it. StartGetCell fills _cells, starts a tile-taking
 * action for each cell with a collectible tile, then marks the power-up complete. End uses the
 * same list to flag, score and match the cells, queues the removal effect, clears the list and
 * schedules a refresh of the recorded area. The static GetCells and CanGetCell decide which cells
 * a blast may take.
 */
using System.Collections.Generic;

public class Bomb : PowerUpsBase
{
    private List<Cell> _cells;
    private ZActionWorker _worker;

    public Bomb()
    {
        _cells = new List<Cell>();
        _worker = new ZActionWorker();
    }

    public override void Start()
    {
        base.Start();
        BoardArea = _board.MatchBoardData.ActiveArea;
        _worker.AddParalelAction(new ExecuteAction(() =>
        {
            StartGetCell();

        }, 0.2f));

        Cell sourceCell = _board.GetCell(_pos.x, _pos.y);
        if (sourceCell != null)
        {
            _board.SetBoardValue(BoardValueType.BVT_GlowChipExplosion, 4, 0, sourceCell.BoardPos);
        }
    }

    void StartGetCell()
    {
        var cells = Bomb.GetCells(GameData.PowerUpType.Bomb, _board, _pos);
        foreach (var c in cells)
        {
            _cells.Add(c);
            // Every gathered cell is kept for End, but only cells with a tile above TT_Empty that
            // are not blockers, ice or chains get a GetTileAction here.
            if (c.TileType > TileType.TT_Empty && !c.IsBlocker() && !c.IsIce() && !c.IsChain())
            {
                var action = new GetTileAction(_board, c);
                _board.AddParalelAction(action);
            }
        }

        SetComplete();
    }

    public override void End()
    {
        base.End();
      
        foreach (var cell in _cells)
        {
            cell.DestroyedWithBombOrPowerup = true;
            if (cell.IsIce())
            {
                cell.RemoveIceWithBomb = true;
            }

            if(cell.IsGem())
            {
                _board.SetBoardValue(BoardValueType.BVT_CollectPortalGem, 0, 0, cell.BoardPos);
            }

            _board.AddScorePoints(cell, MatchConsts.POINTS_FOR_BOMBAMPHORA_PER_PIECE, false);
        }
        _board.MatchCore.CheckPowerUpChips(_board, _cells);
        _board.OnMatch(RefreshType.RT_None, BoardPos.Zero, _cells);
        var effectAction = new GetCellAction(_board, _cells, true);
        effectAction.SetDuration(0.6f);
        _board.AddAction(effectAction);

        _board.SetBoardValue(BoardValueType.BVT_EndBonus, 2, 0, BoardPos.Zero);
        _cells.Clear();
        _board.AddParalelAction(new ExecuteAction(() =>
        {
            _board.SetMustRefresh(BoardArea, RefreshType.RT_Normal);
        }, 0.65f));
    }

    public override void Update(float dt)
    {
        _worker.UpdateActions(dt);
    }

    public override bool CanRunBonus()
    {
        Cell sourceCell = _board.GetCell(_pos.x, _pos.y);
        if (sourceCell != null)
        {
            // The source qualifies if it is a chip with a nonzero tile type, a crate or
            // item-in-rock cell, a cell with a tile strictly between TT_Empty and TT_Bonus, or the
            // level tile; a null source fails.
            if ((sourceCell.IsChip() && sourceCell.TileType > 0) ||
                     sourceCell.CellType == CellType.CT_Crate ||
                     sourceCell.CellType == CellType.CT_ItemInRock ||
                     (sourceCell.TileType > TileType.TT_Empty && sourceCell.TileType < TileType.TT_Bonus) ||
                     (sourceCell.TileType == TileType.TT_LevelTile))
            {
                return true;
            }
        }

        return false;
    }

    public override bool CanFinishBonus()
    {
        return false;
    }

    public static List<Cell> GetCells(GameData.PowerUpType type, MatchBoard board, BoardPos pos)
    {
        List<Cell> cells = new List<Cell>();
        // A range of 1 covers offsets -1..1 on both axes, so for pos (4,4) it checks x 3..5 and y
        // 3..5: at most nine cells, including the centre.
        int range = 1;
        for (int i = -range; i <= range; ++i)
        {
            for (int j = -range; j <= range; ++j)
            {
                Cell cell = board.GetCell(pos.x + i, pos.y + j);
                // Item-in-rock cells pass CanGetCell but are still left out of the blast.
                if (CanGetCell(board, cell) && cell.CellType != CellType.CT_ItemInRock)
                {
                    cells.Add(cell);
                }
            }
        }
        return cells;
    }

    public static bool CanGetCell(MatchBoard board, Cell tc)
    {
        if (tc != null)
        {
            if ((tc.Enabled &&
                 tc.IsChip() &&
                 !tc.Locked && !tc.ChipAttributes.ContainsAttr(CellAttribute.CA_DontMove))
                    || tc.CellType == CellType.CT_ItemInRock
                    || tc.CellType == CellType.CT_Crate
                    || (tc.TileType > TileType.TT_Empty && tc.TileType < TileType.TT_Bonus)
                    || (tc.TileType == TileType.TT_LevelTile)
                )
            {
                // A cell that qualifies is still refused when it lies outside the board's
                // ActiveRect.
                if (MatchHelperTools.IsPointInRect(tc.BoardPos, board.ActiveRect))
                {
                    return true;
                }
            }
        }
        return false;
    }
}
