/*
 * Lifts a hovered chip to local height 0.05 over CHIP_MOUSE_OVER_ANIM_TIME with a sine ease. It
 * registers itself as the cell's hover action, so leave, select and swap actions can finish it
 * early.
 */
using UnityEngine;

internal class MouseEnterCellAction : ZAction
{
    private Cell _cell;

    public MouseEnterCellAction(Cell cell)
    {
        BoardArea = cell.AreaIndex;
        _cell = cell;
    }

    /// <summary>
    /// Shared with MouseLeaveCellAction so the lift and the drop both take 0.12 s.
    /// </summary>
    public static float CHIP_MOUSE_OVER_ANIM_TIME = 0.12f;

    public override void Start()
    {
        _cell.MouseOverAction = this;
        if (_cell != null && _cell.ChipGameObject != null)
        {
            LeanTween.moveLocalY(_cell.ChipGameObject, 0.05f, CHIP_MOUSE_OVER_ANIM_TIME).setEase(LeanTweenType.easeInOutSine).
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
