/*
 * Clears three parallel lines, each as a GetLineAction on the board. The line through the starting
 * cell plays pan sounds; the lines through its two neighbours across the line direction do not.
 * Those run on the board's own queue, so this action's worker stays empty and Update completes on
 * its first call.
 */
using UnityEngine;

// Blow triple line (3 chips in line blow feature used in blow vertical + horizonal = 5 results).
public class GetTripleLineAction : ZAction
{
    private MatchBoard _board;
    private Cell _startingCell;
    private ZActionWorker _worker;
    private BlowLineType _lineType;

    public GetTripleLineAction(MatchBoard board, Cell startingCell, BlowLineType lineType)
    {
        BoardArea = startingCell.AreaIndex;
        _board = board;
        _startingCell = startingCell;
        _worker = new ZActionWorker();
        _lineType = lineType;
    }

    public override void Start()
    {
        _board.AddParalelAction(new GetLineAction(_board, _startingCell, _lineType));
        BoardPos pos = _startingCell.BoardPos;
        // A horizontal line takes the neighbours at y-1 and y+1; a vertical one takes x-1 and x+1.
        BoardPos left = new BoardPos(0, 1);
        if (_lineType == BlowLineType.Vertical)
            left = new BoardPos(1, 0);
        Cell cell = _board.GetCell(left * (-1) + pos);
        if (CouldStartLineFromCell(cell))
            _board.AddParalelAction(new GetLineAction(_board, cell, _lineType, false));
        Cell cell2 = _board.GetCell(left + pos);
        if (CouldStartLineFromCell(cell2))
            _board.AddParalelAction(new GetLineAction(_board, cell2, _lineType, false));
    }

    /// <summary>
    /// A side line starts only from an existing, non-border cell.
    /// </summary>
    private bool CouldStartLineFromCell(Cell cell)
    {
        return cell != null && !cell.IsBorder();
    }

    public override void End()
    {
    }

    public override void Update(float dt)
    {
        _worker.UpdateActions(dt);
        if (_worker.GetAAction().Count == 0)
            SetComplete();
    }
}
