/*
 * Burns a tapped piece and then, every 0.4 seconds, spreads the fire in waves to orthogonal
 * neighbours that are unlocked crates, unlocked ice, or unlocked unchained pieces of the tapped
 * piece's colour. Start burns the first cell and schedules TryToSpreadFire on the private action
 * worker, which Update drives. Each wave burns the new neighbours with BurnCell, clears the cells
 * of the previous wave with FinishFireOnCell, and reschedules itself until a wave finds nothing;
 * then it calls SetComplete. Fire effect objects are kept in a dictionary keyed by cell between
 * BurnCell and FinishFireOnCell. GetCells applies the same spread rule as a recursive flood fill
 * that only reads the board.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Fire : PowerUpsBase
{
    /// <summary>
    /// Colour of the tapped piece, or -1 when the tapped cell holds no chip; with -1 the fire
    /// spreads only to crates and ice.
    /// </summary>
    int _dropedChipType = -1;

    ZActionWorker _worker;
    /// <summary>
    /// Cells burnt in the last wave; the next TryToSpreadFire spreads from them and then clears
    /// them.
    /// </summary>
    List<Cell> _newlySpreadedCells = new List<Cell>();
    /// <summary>
    /// One fire effect per burning cell, added in BurnCell and removed in FinishFireOnCell; if a
    /// cell is burnt again, only its first effect is kept here.
    /// </summary>
    Dictionary<Cell, GameObject> _fireEffects = new Dictionary<Cell, GameObject>();
    /// <summary>
    /// Seconds between waves; BurnCell derives its timing from it, so with 0.4 a piece darkens over
    /// 0.2 s and turns to ash after 0.1 s.
    /// </summary>
    float FIRE_SPREAD_SPEED = 0.4f;

    public Fire()
    {
        _worker = new ZActionWorker();
    }

    public override void Start()
    {
        base.Start();

        var cell = _board.GetCell(_pos.x, _pos.y);
        if (cell != null)
        {
            if (cell.IsChip()) { _dropedChipType = cell.ChipType; }

            // Начинал загарания
            BurnCell(null, cell);
            // The first cell seeds the wave list, so the first scheduled check spreads from it.
            _newlySpreadedCells.Add(cell);

            // Ставим проверку засторания
            ScheduleFireSpreadCheck();
        }
    }
   
    private void ScheduleFireSpreadCheck()
    {
        // Runs once after FIRE_SPREAD_SPEED seconds of worker time; each wave schedules the next
        // one itself.
        _worker.AddParalelAction(new ExecuteAction(() =>
        {
            TryToSpreadFire();
        }, FIRE_SPREAD_SPEED));
    }

    public override void End()
    {
        base.End();

    }

    /// <summary>
    /// Marks a cell as burning: locks it so CouldBurnCell rejects it in later waves, attaches a
    /// fire effect, darkens the chip or crate sprite, and shortly afterwards fades it into ash. A
    /// null fromCell marks the first cell and picks the start sound.
    /// </summary>
    private void BurnCell(Cell fromCell, Cell toCell)
    {

        if (fromCell == null)
        {
            MusicManager.playSound("fire_powerup_start");
        }
        else
        {
            MusicManager.playSound("fire_powerup_extend");
        }

        toCell.Locked = true;

        // create fire animation
        var go = MatchAnimFabrik.InstantiateBoardEffect(_board, "FireAnimation", toCell.gameObject);
        if (!_fireEffects.ContainsKey(toCell))
        {
            _fireEffects[toCell] = go;
        }

        var animTime = FIRE_SPREAD_SPEED - 0.2f;

        // Stays null for cells that are neither a non-ice chip nor a crate, such as ice cells.
        GameObject objToBurn = null;
        if (toCell.IsChip() && !toCell.IsIce())
            objToBurn = toCell.ChipGameObject;
        else if (toCell.TileType == TileType.TT_Crate)
            objToBurn = toCell.BlockerGameObject;

        if (toCell.IsGem())
        {
            _board.SetBoardValue(BoardValueType.BVT_CollectPortalGem, 0, 0, toCell.BoardPos);
        }

        if (objToBurn != null)
            LeanTween.color(objToBurn, new Color(0.2f, 0.2f, 0.2f), animTime);

        // The closure captures objToBurn, so the ash step acts on the object darkened here.
        _worker.AddParalelAction(new ExecuteAction(() =>
        {
            CreateBlackDust(toCell, objToBurn);

        }, (animTime - 0.1f)));
    }

    /// <summary>
    /// Fades the darkened object, leaves an ash effect that is destroyed after one second, and
    /// scores the cell; the cell itself is cleared later by FinishFireOnCell.
    /// </summary>
    private void CreateBlackDust(Cell cell, GameObject objToBurn)
    {
        if (objToBurn != null)
            LeanTween.alpha(objToBurn, 0, 0.2f);

        var go = MatchAnimFabrik.InstantiateBoardEffect(_board, "Ash", cell.gameObject);
        GameObject.Destroy(go, 1.0f);
        
        _board.AddScorePoints(cell, MatchConsts.POINTS_FOR_POWERUP_PER_PIECE);
    }

    /// <summary>
    /// Recursive depth-first flood fill used by GetCells. It adds each orthogonal neighbour that
    /// CouldBurnCell accepts and whose unique id is not yet in aCellUniqueIds, then recurses from
    /// that neighbour. The colour rule always comes from startCell, and nothing on the board is
    /// locked or changed.
    /// </summary>
    private static void SpreadFireFromCellTest(Cell startCell, MatchBoard board, List<Cell> aCell, HashSet<int> aCellUniqueIds, Cell cell)
    {
        int dropedChipType = -1;
        if (startCell.IsChip()) { dropedChipType = startCell.ChipType; }

        // нужно проверить его окружения

        var boardPos = cell.BoardPos;

        for (int x = -1; x <= 1; x++)
        {
            for (int y = -1; y <= 1; y++)
            {
                // Skips the (-1,-1) and (1,1) diagonals; the next check drops the other two.
                if (x == y && (x != 0 || y != 0))
                {
                    continue;
                }

                // проверяем прямые не делаем диагонали
                if (x != 0 && y != 0)
                {
                    continue;
                }

                var toCheck = board.GetCell(boardPos + new BoardPos(x, y));
                var uniqueId = toCheck.GetUniqueId();

                // The id set keeps each cell from being added or recursed into twice.
                if (CouldBurnCell(toCheck, dropedChipType) &&
                    !aCellUniqueIds.Contains(uniqueId))
                {
                    aCell.Add(toCheck);
                    aCellUniqueIds.Add(uniqueId);

                    SpreadFireFromCellTest(startCell, board, aCell, aCellUniqueIds, toCheck);
                }
            }
        }
    }

    /// <summary>
    /// Runs one wave. For each cell of the last wave, it burns every orthogonal neighbour that can
    /// burn and is in neither wave, then clears that cell. Example: a tap on the middle of three
    /// red pieces in a row burns the middle at Start. The first wave burns both ends and clears the
    /// middle. When nothing else around the ends can burn, the second wave clears them and
    /// completes the power-up.
    /// </summary>
    private void TryToSpreadFire()
    {
        List<Cell> newlySpreadedCells = new List<Cell>();

        foreach (var cell in _newlySpreadedCells)
        {
            // нужно проверить его окружения
            
            var boardPos = cell.BoardPos;

            for (int x = -1; x <= 1; x++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    if (x == y)
                    {
                        continue;
                    }

                    // проверяем прямые не делаем диагонали
                    if (x != 0 && y != 0)
                    {
                        continue;
                    }

                    var newCell = _board.GetCell(boardPos + new BoardPos(x, y));

                    // Checking both lists stops a cell that touches two burning neighbours from
                    // being burnt twice in the same wave.
                    if (CouldBurnCell(newCell, _dropedChipType) &&
                        !newlySpreadedCells.Contains(newCell) &&
                        !_newlySpreadedCells.Contains(newCell))
                    {
                        newlySpreadedCells.Add(newCell);
                        BurnCell(cell, newCell);
                    }
                }
            }

            // Each cell is cleared in the wave after it caught fire, so it burns for one
            // FIRE_SPREAD_SPEED interval.
            FinishFireOnCell(cell);
        }

        if (newlySpreadedCells.Count > 0)
        {
            _newlySpreadedCells.Clear();
            // The new wave replaces the old one, whose cells have all been cleared by now.
            _newlySpreadedCells.InsertRange(0, newlySpreadedCells);
            ScheduleFireSpreadCheck();
        }
        else
        {
            SetComplete();
        }
    }

    /// <summary>
    /// Turns off looping on obj's particle system, if it has one; FinishFireOnCell calls it on the
    /// effect root and on each direct child.
    /// </summary>
    private void StopFireEffectInGameObject(GameObject obj)
    {
        ParticleSystem fireParticles = obj.GetComponent<ParticleSystem>();
        if (fireParticles != null)
        {
            fireParticles.loop = false;
        }
    }

    /// <summary>
    /// Clears a burnt cell. It removes the cell's fire effect, queues a tile action for tile cells,
    /// and flags ice to break as if hit by a bomb. It then reports the cell as matched and queues a
    /// refill and a refresh of its area. The cell must have gone through BurnCell first, because
    /// the effect lookup needs its key.
    /// </summary>
    private void FinishFireOnCell(Cell cell)
    {
        GameObject fireEffect = _fireEffects[cell];

        // stop particles
        StopFireEffectInGameObject(fireEffect);
        foreach (Transform child in fireEffect.transform)
        {
            StopFireEffectInGameObject(child.gameObject);
        }

        GameObject.Destroy(fireEffect);
        _fireEffects.Remove(cell);
        
        // сломается если удалить тайль в эотт точке
        if (cell.TileType > TileType.TT_None && !cell.IsIce() && !cell.IsChain())
        {

            // если это тайл нужно его с в конец!
            _board.AddParalelAction(new GetTileAction(_board, cell));
        }

        // Only ice cells are unlocked here, and they are flagged so the match removes their ice as
        // a bomb would.
        if (cell.IsIce())
        {
            cell.RemoveIceWithBomb = true;
            cell.Locked = false;
        }

        cell.DestroyedWithBombOrPowerup = true;
        var cellsToMatch = new List<Cell>();
        cellsToMatch.Add(cell);
        _board.OnMatch(RefreshType.RT_None, BoardPos.Zero, cellsToMatch);

        _board.AddParalelAction(new GetCellAction(_board, cell));
        _board.SetMustRefresh(cell.AreaIndex, RefreshType.RT_Normal);
    }
    
    /// <summary>
    /// Unlocked crates and unlocked ice always burn. When a colour is given, unlocked unchained
    /// chips of that colour burn too. Example: with red given, a locked red piece or a chained red
    /// piece does not burn, but an unlocked crate does.
    /// </summary>
    private static bool CouldBurnCell(Cell cell, int dropedChipType)
    {
        bool condition = (!cell.Locked) &&
                         (cell.TileType == TileType.TT_Crate || cell.IsIce());

        if (dropedChipType >= 0)
        {
            condition |= (dropedChipType == cell.ChipType && !cell.IsChain() && !cell.Locked);
        }

        return condition;
    }
    
    
    /// <summary>
    /// The worker only advances here, so scheduled waves run only while the power-up is being
    /// updated.
    /// </summary>
    public override void Update(float dt)
    {
        base.Update(dt);
        _worker.UpdateActions(dt);
    }

    public override bool CanRunBonus()
    {
        return true;
    }

    public override bool CanFinishBonus()
    {
        return false;
    }

    /// <summary>
    /// Collects, by the flood fill from the cell at pos, the cells that the fire rule reaches; it
    /// logs the count and changes nothing on the board.
    /// </summary>
    public static List<Cell> GetCells(GameData.PowerUpType type, MatchBoard board, BoardPos pos)
    {
        List<Cell> ret = new List<Cell>();
        
        var hashSetIds = new HashSet<int>();
        
        var startCell = board.GetCell(pos);

        // начинаем расширять 
        SpreadFireFromCellTest(startCell, board, ret, hashSetIds, startCell);

        Debug.Log("Fire: " + ret.Count);
        
        return ret;
    }


    /// <summary>
    /// A cell qualifies when it exists, is unlocked and lies in the active rectangle, and is an
    /// enabled unchained chip, a crate cell with a crate tile, or ice.
    /// </summary>
    public static
    bool CanGetCell(MatchBoard board, Cell tc)
    {
        if (!(bool)tc || tc.Locked)
            return false;

        if (tc.Enabled && tc.IsChip() && !tc.Locked && !tc.IsChain())
        {
            if (MatchHelperTools.IsPointInRect(tc.BoardPos, board.ActiveRect))
                return true;
        }

        if (tc.CellType == CellType.CT_Crate && tc.TileType == TileType.TT_Crate)
        {
            if (MatchHelperTools.IsPointInRect(tc.BoardPos, board.ActiveRect))
                return true;
        }

        if (tc.IsIce())
        {
            if (MatchHelperTools.IsPointInRect(tc.BoardPos, board.ActiveRect))
                return true;
        }

        return false;
    }
}
