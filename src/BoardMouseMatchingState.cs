/*
 * Handles pointer input in normal play. A press selects a cell or swaps it with the cell already
 * selected. A drag past MatchConsts.SwapDist swaps the selected cell with its neighbour in the
 * drag's main direction. A double click on a glowing chip spends a move to blow it. The press
 * point in _mousepos also serves as a flag: Vector2.zero means no drag is pending, so a drag swaps
 * at most once per press.
 */
using UnityEngine;

public class BoardMouseMatchingState : BoardMouseStateBase
{
    private Vector2 _mousepos;
 
    public BoardMouseMatchingState(MatchBoard board) : base(board)
    {
        _type = BoardMouseStateType.BMST_Matching;
    }

    public override void OnDestroy()
    {
    }

    public override void MouseDown(Vector2 pos, int button)
    {
        _board.MousePressed = true;
        Cell cell = _board.GetCellOnPoint(pos);
		
        // When IsTutor37 returns true, only the mouse-down value is reported to the board, and
        // selecting and swapping are skipped.
        if (_board.IsTutor37())
        {
            if (cell != null)
                _board.SetBoardValue(BoardValueType.BVT_OnMouseDownOnCell, 0, 0, cell.BoardPos);
            return;
        }
		
        if (cell == null)
        {
            _board.SetSelectCell(cell);
            return;
        }

        // you can select cell
        _board.SetBoardValue(BoardValueType.BVT_OnMouseDownOnCell, 0, 0, cell.BoardPos);
        _mousepos = pos;

        Cell prevSelCell = _board.GetSelectCell();

        // Uses Unity's bool check on the previous selection. When SwapCell returns true the press
        // is used up; otherwise the pressed cell becomes the new selection.
        if (prevSelCell && _board.SwapCell(cell, prevSelCell))
            return;

        _board.SetSelectCell(cell);
    }

    public override void MouseMove(Vector2 pos)
    {
        Cell cell = _board.GetSelectCell();
        if (cell == null)           return;
        if (pos == Vector2.zero)    return;
        if (_mousepos == Vector2.zero)    return;

        // Example: press at (100, 200) with the pointer now at (130, 205) gives a delta of (30,
        // -5). If that is longer than SwapDist, the x axis wins and the step is (1, 0), the
        // neighbour to the right.
        pos.x = pos.x - (int)_mousepos.x;
        pos.y = (int)_mousepos.y - pos.y;    // board y coordinate comes from down to up

        if (Vector2.SqrMagnitude(pos) <= MatchConsts.SwapDist*MatchConsts.SwapDist) 
            return;

        if (Mathf.Abs(pos.x) > Mathf.Abs(pos.y))
        {
            pos.x    = pos.x / Mathf.Abs(pos.x);
            pos.y    = 0;
        }
        else
        {
            pos.y    = pos.y / Mathf.Abs(pos.y);
            pos.x    = 0;
        }

        pos.x        += cell.BoardPos.x;
        pos.y        += cell.BoardPos.y;
        Cell cell1   = _board.GetCell((int)pos.x, (int)pos.y);

        // swap it!
        _board.SwapCell(cell1, cell);

        // Clearing the press point stops further swaps until the next press.
        _mousepos   = new Vector2();
    }

    public override void MouseUp(Vector2 pos, int button)
    {
        _board.MousePressed         = false;
        _mousepos                   = new Vector2();
    }

    public override void MouseDoubleClick(Vector2 pos)
    {
        Cell cell = _board.GetCellOnPoint(pos);
        // Requires at least one move left, which UseMove spends before the chip is blown.
        if (cell != null && cell.IsGlowingChip() && _board.MatchBoardData.MoveCount > 0)
        {
            _board.UseMove();
            _board.BlowSpecialChip(cell);
        }
    }
}
