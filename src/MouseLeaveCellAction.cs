/*
 * Drops a hovered chip back to local height 0 with the same timing as the lift. It first completes
 * any hover action still on the cell, then holds that slot itself until its tween ends.
 */
using UnityEngine;

internal class MouseLeaveCellAction : ZAction
{
    private Cell _cell;

    public MouseLeaveCellAction(Cell cell)
    {
        BoardArea = cell.AreaIndex;
        _cell = cell;
    }

    public override void Start()
    {
        // A lift that is still running is completed before this action takes the slot.
        if (_cell.MouseOverAction != null)
        {
            _cell.MouseOverAction.SetComplete();
            _cell.MouseOverAction = null;
        }

        _cell.MouseOverAction = this;
        if (_cell != null && _cell.ChipGameObject != null)
        {
            LeanTween.moveLocalY(_cell.ChipGameObject, 0, MouseEnterCellAction.CHIP_MOUSE_OVER_ANIM_TIME).setEase(LeanTweenType.easeInOutSine).
                setOnComplete(() =>
                {
                    SetComplete();
                });
        }
    }

    public override void End()
    {
        _cell.MouseOverAction = null;
    }
}
