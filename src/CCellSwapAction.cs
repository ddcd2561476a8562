/*
 * Animates two chips trading places and, unless back is set, trades them in the board data at the
 * end. Start ends hover actions, locks both cells and raises FallCellAction.FallCount. Update
 * moves each chip object along an eased curve toward the other cell in screen space. End unlocks
 * both cells, swaps the chips and flags the board for refresh; with back set, the chips go over
 * and return, and the data is not swapped.
 */
using UnityEngine;

internal class CCellSwapAction : ZAction
{
    /// <summary>
    /// True for a swap that plays out and returns, leaving the chips where they were.
    /// </summary>
    private bool _back;
    private Cell _cell1;
    private Cell _cell2;
    private MatchBoard _board;
    private float _swapTime;
    private float _time;
    private float _endTime;
    /// <summary>
    /// Set after the outbound half of a returning swap, so Update runs the curve in reverse.
    /// </summary>
    private bool _swapingBack;

    public CCellSwapAction(MatchBoard board, Cell cell1, Cell cell2, bool back, bool checkAfterSwap = true)
    {
        BoardArea = cell1.AreaIndex;
        _cell1 = cell1;
        _cell2 = cell2;
        _board = board;
        _back = back;
        _endTime = 0.3f;
        _time = 0;
        _swapingBack = false;
        _cell1.ChipGameObject.transform.localPosition = Vector3.zero;
        _cell2.ChipGameObject.transform.localPosition = Vector3.zero;
    }

    void FinishOverAction(Cell cell)
    {
        if (cell.MouseOverAction != null)
        {
            cell.MouseOverAction.SetComplete();
            cell.MouseOverAction = null;
        }
        cell.ChipGameObject.transform.localPosition = Vector3.zero;
    }

    public override void Start()
    {
        ++FallCellAction.FallCount;
        FinishOverAction(_cell1);
        FinishOverAction(_cell2);

        _cell1.Locked = true;
        _cell2.Locked = true;

        float dist;
        dist = Vector2.Distance(_cell1.GetScreenPosition(), _cell2.GetScreenPosition());

        float actDist;
        actDist = Vector2.Distance(_cell1.ChipGameObject.transform.localPosition * 100, Vector2.zero);

        float usedDist;
        // Fraction of the swap distance the chip has already covered. The constructor and
        // FinishOverAction leave the chip at its cell origin, so this comes out 0 and the swap
        // starts at time 0.
        usedDist = actDist / dist;

        float value;
        value = _back ? 1.9f : 2.2f;

        float forWhichTime;
        // Inverts the easing curve sin(p*k)/sin(k): asin(d*sin(k))/k is the progress p at which
        // the curve first reaches fraction d.
        forWhichTime = Mathf.Asin(usedDist / (1f / Mathf.Sin(value))) / value;
        _time = _endTime * forWhichTime;
    }

    public override void End()
    {
        --FallCellAction.FallCount;

        _cell1.Locked = false;
        _cell2.Locked = false;
        if (!_back)
        {
            // When exactly one of the chips glows, its entry in JustSwapedCells follows it to the
            // cell it lands in.
            if (_cell1.IsGlowingChip() && !_cell2.IsGlowingChip())
            {
                _board.JustSwapedCells.Remove(_cell1);
                _board.JustSwapedCells.Add(_cell2);
            }
            else if (_cell2.IsGlowingChip() && !_cell1.IsGlowingChip())
            {
                _board.JustSwapedCells.Remove(_cell2);
                _board.JustSwapedCells.Add(_cell1);
            }
            _cell1.SwapChip(_cell2);
            _board.ResetCascadeCounter();
            if (_cell1.IsGem() || _cell2.IsGem())
                _board.SetBoardValue(BoardValueType.BVT_CheckGems);
        }
        _board.SetMustRefresh(BoardArea, RefreshType.RT_Humman);
        _board.ClearSwappedCells = true;
    }

    public override void Update(float dt)
    {
        _time += dt;
        float proc = (_time / _endTime);
        if (proc >= 1)
        {
            proc = 1f;
            if (!_swapingBack)
            {
                if (_back)
                {
                    _time = 0;
                    proc = 0;
                    _swapingBack = true;
                }
                else
                {
                    SetComplete();
                }
            }
            else
                SetComplete();
        }
        float mulcoef = 2.2f;
        if (_back)
            mulcoef = 1.9f;
        // With k above pi/2 the curve overshoots before settling at 1. For k = 2.2 it peaks near p
        // = 0.71 at about 1.24; for k = 1.9 it peaks near 0.83 at about 1.06, so a return swap
        // overshoots less.
        proc = 1f / Mathf.Sin(mulcoef) * Mathf.Sin(proc * mulcoef);
        if (_swapingBack)
            proc = 1f - proc;

        float xPos = _cell1.GetScreenPosition().x * proc + _cell2.GetScreenPosition().x * (1 - proc);
        float yPos = _cell1.GetScreenPosition().y * proc + _cell2.GetScreenPosition().y * (1 - proc);
        // Screen offsets are divided by 100 and y is flipped to get the chip's local position; at
        // proc 1 cell2's chip is offset by the full distance to cell1, and cell1's chip by the
        // reverse below.
        Vector3 pos = (Vector3)((new Vector2(xPos, yPos) - _cell2.GetScreenPosition()) / 100);
        pos.y *= -1;
        _cell2.ChipGameObject.transform.localPosition = pos;

        xPos = _cell2.GetScreenPosition().x * proc + _cell1.GetScreenPosition().x * (1 - proc);
        yPos = _cell2.GetScreenPosition().y * proc + _cell1.GetScreenPosition().y * (1 - proc);
        pos = (Vector3)((new Vector2(xPos, yPos) - _cell1.GetScreenPosition()) / 100);
        pos.y *= -1;
        _cell1.ChipGameObject.transform.localPosition = pos;
    }
}
