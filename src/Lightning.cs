/*
 * Strikes every piece of the tapped colour in the active area. Start collects targets with
 * GetCells, keeps those in the current area, sorts them by distance from the tap, and schedules
 * one strike per cell, 0.03 seconds apart, on the private worker. It also draws a branching bolt
 * above the nearest target. Each strike either blows a glowing chip at once or keeps the cell in
 * _cells, and End reports all kept cells as one match. Update runs the bolts and the worker and
 * completes the power-up one second after the last strike.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Lightning : PowerUpsBase
{
    GameObject _branchPrefab;
    GameObject _boltPrefab;

    List<GameObject> _branchesObj;

    float _time = 0;
    /// <summary>
    /// Completion time in seconds of accumulated Update time; Start replaces the initial value.
    /// </summary>
    float _endTime = 5;

    ZActionWorker _worker = new ZActionWorker();
    /// <summary>
    /// Struck cells that End unlocks, reports as matched and refills.
    /// </summary>
    List<Cell> _cells = new List<Cell>();
    
    public Lightning()
    {
        _branchesObj = new List<GameObject>();
    }

    public override bool OnMouseDown(Cell cell)
    {
        return false;
    }

    /// <summary>
    /// Spawns a branch effect from pos1 to pos2; Update destroys it once all its bolts have
    /// finished.
    /// </summary>
    private void CreateBranchLightning(Vector3 pos1, Vector3 pos2)
    {
        var obj = (GameObject)GameObject.Instantiate(_branchPrefab);
        BranchLightning branch = obj.GetComponent<BranchLightning>();
        branch.Initialize(pos1, pos2, _boltPrefab);

        _branchesObj.Add(obj);
    }

    public override void Start()
    {
        base.Start();
        BoardArea = _board.MatchBoardData.ActiveArea;

        _branchPrefab = Resources.Load("Prefabs/Match3/Board/Effects/Lightning/Branch", typeof(GameObject)) as GameObject;
        _boltPrefab = Resources.Load("Prefabs/Match3/Board/Effects/Lightning/Bolt", typeof(GameObject)) as GameObject;
        MusicManager.playSound("lightning");
        List<Cell> cells = GetCells(GameData.PowerUpType.Lightning, _board, _pos);

        // Only cells of the active area are struck, and End refreshes the same BoardArea.
        cells.RemoveAll(c => c.AreaIndex != BoardArea);

        List<Cell> cells2 = new List<Cell>();
        cells2.InsertRange(0, cells);

        // Nearest cells come first, so strikes ripple outwards from the tap; cells at equal
        // distance keep no fixed order.
        cells2.Sort(delegate(Cell a, Cell b)
        {
            float d1 = a.BoardPos.DistanceTo(_pos);
            float d2 = b.BoardPos.DistanceTo(_pos);

            if (d1 > d2)
            {
                return 1;
            }
            else if (d1 < d2)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        );

        // Strike times start at 0.1 s and grow by 0.03 s. With five targets the strikes fall at
        // 0.1, 0.13, 0.16, 0.19 and 0.22 s, time ends at 0.25, and the power-up completes after
        // 1.25 s.
        float time = 0.1f;

        for (int i = 0; i < cells2.Count; i++)
        {
            var cell = cells2[i];
            // Each target is locked immediately, so the board keeps it in place until its delayed
            // strike.
            cell.Locked = true;

            _worker.AddParalelAction(new ExecuteAction(()=>
            {
                AddCellWithLightning(cell);
            }, time));

            time += 0.03f;
        }

        _endTime = time + 1;

        // The bolt rises six units above the nearest target, which is the tapped cell whenever
        // that cell is among the targets.
        Vector3 cellPos = cells2[0].transform.position;

        CreateBranchLightning(cellPos, cellPos + new Vector3(0, 6.0f, 0));
    }

    /// <summary>
    /// Performs one strike. A glowing chip is blown at once and unlocked; any other cell is kept
    /// for End. Cells outside the listed kinds have their chip removed 0.2 s later. Ice and chained
    /// cells among them are dropped from _cells, because RemoveChipFromCell unlocks and refills
    /// them itself.
    /// </summary>
    private void AddCellWithLightning(Cell cell)
    {
        var go = MatchAnimFabrik.InstantiateBoardEffect(_board, "Lightning", cell.gameObject);
        GameObject.Destroy(go, 0.6f);

        if (cell.IsGlowingChip())
        {
            _board.BlowSpecialChip(cell);
            cell.Locked = false;
        }
        else
        {
            _cells.Add(cell);

            // сломается если удалить тайл в эотт точке
            if (cell.TileType > TileType.TT_None && !cell.IsIce() && !cell.IsChain())
            {

                // если это тайл нужно его с в конец!
                ZAction action = new GetTileAction(_board, cell);
                _board.AddParalelAction(action);
            }

            // Chips of the listed kinds get no delayed removal here and are left to End and
            // CheckPowerUpChips.
            if (!(cell.ChipAttributes.ContainsAttr(CellAttribute.CA_GlowingPieceX) || /* overcharged */
                   cell.ChipType == 6 ||
                   cell.ChipType == 7 ||
                   cell.ChipAttributes.ContainsAttr(CellAttribute.CA_GlowingPiece7)))   /* all bomb */
            {
                _worker.AddParalelAction(new ExecuteAction(() => RemoveChipFromCell(cell), 0.2f));
                
                if (cell.IsIce() || cell.IsChain())
                {
                    _cells.Remove(cell);
                }
            }
        }
    } 

    /// <summary>
    /// Ice and chained cells are unlocked and refilled right here. Other chips are only faded out
    /// in 0.01 s, and their removal waits for End. Every struck cell then triggers the crate check
    /// at its position and scores.
    /// </summary>
    private void RemoveChipFromCell(Cell cell)
    {
        if (cell.IsIce() || cell.IsChain())
        {
            // нам ведь не нужно продолжение кейпов тут!
            if (cell.IsIce())
            {
                cell.Ice = 1;
            }

            cell.Locked = false;
            _board.AddAction(new GetCellAction(_board, cell));
        }
        else if (cell.ChipGameObject != null)
        {
            LeanTween.alpha(cell.ChipGameObject, 0, 0.01f);
        }

        _board.SetBoardValue(BoardValueType.BVT_CheckCrate, 0, 0, cell.BoardPos);
        _board.AddScorePoints(cell, MatchConsts.POINTS_FOR_POWERUP_PER_PIECE);
    }

    /// <summary>
    /// Destroys the remaining branches, then unlocks the kept cells, passes them to
    /// CheckPowerUpChips, and reports them as one match. It refills them together and refreshes the
    /// area a quarter second later. _cells is cleared afterwards, so a later End has nothing left
    /// to report.
    /// </summary>
    public override void End()
    {
        base.End();

        for (int i = 0; i < _branchesObj.Count; i++)
        {
            GameObject.Destroy(_branchesObj[i]);
        }

        for (int i = 0; i < _cells.Count; i++)
        {
            _cells[i].DestroyedWithBombOrPowerup = true;
            _cells[i].Locked = false;
        }

        _board.MatchCore.CheckPowerUpChips(_board, _cells);
        _board.OnMatch(RefreshType.RT_None, BoardPos.Zero, _cells);

        _board.AddAction(new GetCellAction(_board, _cells));

        _board.SetBoardValue(BoardValueType.BVT_EndBonus, 3, 0, BoardPos.Zero);
        _cells.Clear();

        _board.AddParalelAction(new ExecuteAction(()=>
        {
            _board.SetMustRefresh(BoardArea, RefreshType.RT_Normal);
        }, 0.25f));
    } 

    public override void Update(float dt)
    {
        // Walking backwards lets finished branches be removed without skipping the next one.
        for (int i = _branchesObj.Count - 1; i >= 0; i--)
        {
            var obj = _branchesObj[i];
            BranchLightning branch = obj.GetComponent<BranchLightning>();
            if (branch.IsComplete)
            {
                GameObject.Destroy(_branchesObj[i]);
                _branchesObj.RemoveAt(i);
            }
            else
            {
                branch.UpdateBranch();
                branch.Draw();
            }
        }

        _worker.UpdateActions(dt);

        _time += dt;
        if (_time > _endTime)
        {
            SetComplete();
        }
    }

    /// <summary>
    /// Runs only on a non-gem chip whose tile type is above zero; GetCells then matches that chip's
    /// colour.
    /// </summary>
    public override bool CanRunBonus()
    {
        var cell = _board.GetCell(_pos.x, _pos.y);

        // условия чиста порт только
        if (cell != null && cell.IsChip() && cell.TileType > 0 && !cell.IsGem())
        {
            return true;
        }

        return false;
    }

    public override bool CanFinishBonus()
    {
        return false;
    }

    /// <summary>
    /// Scans the active rectangle inclusively, x from ActiveRect.x to z and y from ActiveRect.y to
    /// w. It keeps every non-gem cell that passes CanGetCell and has the tapped cell's chip type.
    /// </summary>
    public static List<Cell> GetCells(GameData.PowerUpType type, MatchBoard board, BoardPos pos)
    {
        List<Cell> ret = new List<Cell>();

        var origCell = board.GetCell(pos.x, pos.y);

        for (int y = (int)(board.ActiveRect.y); y <= board.ActiveRect.w; ++y)
        {
            for (int x = (int)board.ActiveRect.x; x <= board.ActiveRect.z; ++x)
            {
                Cell cell = board.GetCell(x, y);
                if (CanGetCell(board, cell) && cell.ChipType == origCell.ChipType && !cell.IsGem() )
                {
                    ret.Add(cell);
                }
            }
        }

        return ret;
    }


}
