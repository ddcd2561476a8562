/*
 * Takes matched or blown cells off the board. The cells are locked from its creation; Start
 * shrinks their chips over the action's duration (REMOVE_TIME unless SetDuration gives another).
 * End then, for each cell:
 * cracks one level of ice or chain (all of it for a bomb), leaving the chip in place; or removes the
 * chip, reporting BVT_ChipGet. It unlocks the cells and asks for a refresh of their areas, where
 * the refill starts. FallCellAction.FallCount is raised from its creation to its end, so the board
 * waits for it.
 */
using System.Collections.Generic;
using UnityEngine;

public class GetCellAction : ZAction
{
    public const float REMOVE_TIME = 0.25f;

    private MatchBoard _board;
    private List<Cell> _cells;
    /// <summary>
    /// When set, the areas of all the cells are refreshed, not only the action's own area.
    /// </summary>
    private bool _shouldStartSubAreaActions;
    private float _time;
    private float _endTime;
    private Dictionary<Cell, GameObject> _shrinking;

    public GetCellAction(MatchBoard board, Cell cell, bool shouldStartSubAreaActions = false)
        : this(board, new List<Cell> { cell }, shouldStartSubAreaActions)
    {
    }

    public GetCellAction(MatchBoard board, List<Cell> cells, bool shouldStartSubAreaActions = false)
    {
        _board = board;
        _cells = new List<Cell>();
        foreach (Cell c in cells)
        {
            if (c != null && !_cells.Contains(c))
                _cells.Add(c);
        }
        // Locked from now: a cell on its way out can't be selected, swapped or hit again before
        // the action starts.
        foreach (Cell c in _cells)
            c.Locked = true;
        BoardArea = _cells.Count > 0 ? _cells[0].AreaIndex : board.MatchBoardData.ActiveArea;
        _shouldStartSubAreaActions = shouldStartSubAreaActions;
        _endTime = REMOVE_TIME;
        _shrinking = new Dictionary<Cell, GameObject>();
        // Counted from now, not from Start, so the board does not see a still board between a
        // match and the start of its removal.
        ++FallCellAction.FallCount;
    }

    public override void Start()
    {
        _time = 0f;
        foreach (Cell cell in _cells)
        {
            cell.Locked = true;
            if (cell.MouseOverAction != null)
            {
                cell.MouseOverAction.SetComplete();
                cell.MouseOverAction = null;
            }
            // Chips inside ice or chains stay; only free chips shrink away.
            if (cell.IsChip() && !cell.IsIce() && !cell.IsChain() && cell.ChipGameObject != null)
            {
                LeanTween.cancel(cell.ChipGameObject);
                _shrinking[cell] = cell.ChipGameObject;
            }
        }
    }

    public override void SetDuration(float duration)
    {
        _endTime = duration;
    }

    /// <summary>
    /// True when the cell is one this action takes off (MatchStrategy: such a cell can't be
    /// selected, whoever else unlocks it meanwhile).
    /// </summary>
    internal bool Takes(Cell cell)
    {
        return _cells.Contains(cell);
    }

    public override void Update(float dt)
    {
        // An action that ends meanwhile on one of these cells (a swap, a fall) unlocks it: it
        // stays locked until this one ends.
        foreach (Cell cell in _cells)
            cell.Locked = true;
        _time += dt;
        float p = _endTime > 0f ? Mathf.Clamp01(_time / _endTime) : 1f;
        foreach (var pair in _shrinking)
        {
            if (pair.Value != null)
            {
                float s = 1f - p;
                pair.Value.transform.localScale = new Vector3(s, s, 1f);
            }
        }
        if (p >= 1f)
            SetComplete();
    }

    public override void End()
    {
        --FallCellAction.FallCount;
        HashSet<int> areas = new HashSet<int>();
        foreach (Cell cell in _cells)
        {
            cell.Locked = false;
            if (cell.IsIce())
            {
                cell.Ice = cell.RemoveIceWithBomb ? 0 : cell.Ice - 1;
                cell.UpdateIceObject(_board, true);
                _board.AddScorePoints(cell, cell.Ice == 0 ? MatchConsts.POINTS_FOR_DESTROY_COMPLETELE_ICE : MatchConsts.POINTS_FOR_CRACK_ICE);
            }
            else if (cell.IsChain())
            {
                cell.Chain = cell.RemoveIceWithBomb ? 0 : cell.Chain - 1;
                cell.UpdateChainObject(_board, true);
                _board.AddScorePoints(cell, MatchConsts.POINTS_FOR_DESTROY_CHAIN);
            }
            else if (cell.IsChip() && !cell.ChipAttributes.ContainsAttr(CellAttribute.CA_DontDelete))
            {
                int chipType = cell.ChipType;
                cell.RemoveChip();
                _board.RemovedChipsCount++;
                _board.SetBoardValue(BoardValueType.BVT_ChipGet, chipType, 0, cell.BoardPos);
            }
            cell.RemoveIceWithBomb = false;
            cell.DestroyedWithBombOrPowerup = false;
            cell.ChipAttributes.RemAttr(CellAttribute.CA_SpecialChecked);
            if (cell.AreaIndex >= 0)
                areas.Add(cell.AreaIndex);
        }
        if (_shouldStartSubAreaActions)
        {
            foreach (int area in areas)
                _board.SetMustRefresh(area, RefreshType.RT_Normal);
        }
        _board.SetMustRefresh(BoardArea >= 0 ? BoardArea : -1, RefreshType.RT_Normal);
        _shrinking.Clear();
    }
}
