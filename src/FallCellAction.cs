/*
 * Moves a chip down (or in from the side) from one cell into an empty one. The chip changes cells
 * in the board data at once, when the action is made, and the target cell stays locked while the
 * chip object slides from where it was to the target's origin, at FALL_SPEED cells a second. End
 * unlocks the cell, gives the chip a squeeze and asks for a refresh of its area. FallCount counts
 * the chip moves in progress (raised from this action's creation to its end), so the board knows
 * chips are still moving.
 */
using UnityEngine;

public class FallCellAction : ZAction
{
    /// <summary>
    /// Number of chip moves (falls, swaps, new chips, removals) running; the board waits for 0
    /// before it checks the level state.
    /// </summary>
    public static int FallCount = 0;

    public const float FALL_SPEED = 12f;

    private MatchBoard _board;
    private Cell _from;
    private Cell _to;
    private Vector3 _startPos;
    private float _time;
    private float _endTime;
    private bool _breaked;

    public FallCellAction(MatchBoard board, Cell from, Cell to)
    {
        BoardArea = to.AreaIndex;
        _board = board;
        _from = from;
        _to = to;
        _breaked = false;

        _to.TakeChipFrom(_from);
        _to.Locked = true;
        _to.FallingAction = this;
        // Counted from now, so the board never looks still between a refill and its start.
        ++FallCount;

        float cells = Mathf.Max(1f, _to.BoardPos.DistanceTo(_from.BoardPos));
        _endTime = cells / FALL_SPEED;
        _startPos = _to.ChipGameObject != null ? _to.ChipGameObject.transform.localPosition : Vector3.zero;
    }

    public override void Start()
    {
        _time = 0f;
        if (_to.ChipGameObject != null)
            _startPos = _to.ChipGameObject.transform.localPosition;
    }

    public override void Update(float dt)
    {
        _time += dt;
        float p = Mathf.Clamp01(_time / _endTime);
        // Accelerating fall: distance grows with the square of time.
        float k = p * p;
        if (_to.ChipGameObject != null)
            _to.ChipGameObject.transform.localPosition = _startPos * (1f - k);
        if (p >= 1f)
            SetComplete();
    }

    public override void End()
    {
        --FallCount;
        Finish();
        if (!_breaked)
        {
            _board.AddParalelAction(new SqueezeChipAction(_board, _to));
            _board.SetBoardValue(BoardValueType.BVT_ChipFall, _to.ChipType, 0, _to.BoardPos);
        }
        _board.SetMustRefresh(BoardArea, RefreshType.RT_Normal);
    }

    public override void Break()
    {
        _breaked = true;
        if (!IsStarted)
        {
            // It will get no End, so it settles here.
            --FallCount;
            Finish();
        }
        SetComplete();
    }

    private void Finish()
    {
        if (_to.FallingAction == this)
            _to.FallingAction = null;
        _to.Locked = false;
        if (_to.ChipGameObject != null)
            _to.ChipGameObject.transform.localPosition = Vector3.zero;
    }
}
