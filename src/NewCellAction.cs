/*
 * Drops a freshly created chip into a cell. Start locks the cell and gives it the new chip type.
 * It then places the chip object _cellOffset above the cell and tweens it down and to full alpha
 * in 0.3 s, completing on the tween. End unlocks the cell and queues a squeeze and a refresh, and
 * FallCellAction.FallCount is raised in Start and lowered in End so the pair stays balanced.
 */
using System;
using UnityEngine;

public class NewCellAction : ZAction
{
    private bool _breaked;
    private float _time;
    private float _endTime;
    private Cell _cell;
    private MatchBoard _board;
    private int _newChipType;
    private String _prevSortingLayer;
    private float _cellOffset;

    private bool _startPiecesAppearing;

    public NewCellAction(MatchBoard board, int newChipType, Cell cell, float cellOffset, bool startPiecesAppearing = false)
    {
        BoardArea = cell.AreaIndex;
        _startPiecesAppearing = startPiecesAppearing;
        _board = board;
        _cell = cell;
        _newChipType = newChipType;
        _endTime = 0.3f;
        _breaked = false;
        _cellOffset = cellOffset;
        // Any fall already running into this cell is broken, since the new chip takes its place.
        if (cell.FallingAction != null)
        {
            cell.FallingAction.Break();
            cell.FallingAction = null;
        }
    }

    public override void Start()
    {
        _time = 0;
        _cell.Locked = true;
        _cell.ChipType = _newChipType;
        _cell.UpdateChipObject();

        var easeType = LeanTweenType.linear;

        if (_cell.ChipGameObject != null && _startPiecesAppearing)
        {
            //start transparent
            SpriteRenderer sprite = _cell.ChipGameObject.GetComponent<SpriteRenderer>();
            // Only with startPiecesAppearing does the chip start fully transparent; the alpha
            // tween then fades it in.
            if (sprite != null)
            {
                Color color = sprite.color;
                color.a = 0;
                sprite.color = color;
            }
        }

        _cell.ChipGameObject.transform.localPosition = new Vector3(0, _cellOffset, 0);
        LeanTween.moveLocal(_cell.ChipGameObject, Vector3.zero, _endTime).setOnComplete(
           () =>
           {
               SetComplete();
           }).setEase(easeType);

        LeanTween.alpha(_cell.ChipGameObject, 1f, _endTime);
        //avoid adding to a cell the same chip as it appears at the top
        if (_board.RemovedChipsCount > 0)
            _board.RemovedChipsCount--;

        ++FallCellAction.FallCount;
    }

    public override void End()
    {
        _cell.Locked = false;
        if (!_breaked)
            _board.AddParalelAction(new SqueezeChipAction(_board, _cell));
        _board.SetMustRefresh(BoardArea, RefreshType.RT_Normal);

        --FallCellAction.FallCount;
    }

    public override void Update(float dt)
    {
        _time += dt;
        // Fallback that completes after twice the tween time, 0.6 s, if the tween callback has not
        // already done so.
        if (_time > _endTime * 2) SetComplete();
    }

    public override void Break()
    {
        SetComplete();
    }
}
