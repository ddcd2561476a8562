/*
 * Pulses a selected chip's scale while the action runs, and ends any hover lift on it first.
 * Update advances _time at twice real time, so scale = sin(_time)/10 + 1 swings between 0.9 and
 * 1.1, first peaking at 1.1 after about 0.79 s; End restores scale 1.
 */
using UnityEngine;

public class DefaultSelectCellAction : ZAction
{
    private Cell _cell;
    private float _time;

    public DefaultSelectCellAction(Cell cell) : base()
    {
        BoardArea = cell.AreaIndex;
        _cell = cell;
        _time = 0;
    }

    public override void Start()
    {
        if (_cell.IsChip())
        {
            if (_cell.MouseOverAction != null)
            {
                _cell.MouseOverAction.SetComplete();
                _cell.MouseOverAction = null;
            }
            _cell.ChipGameObject.transform.localScale = Vector3.one;
        }
    }

    public override void End()
    {
        if (_cell.IsChip() && _cell.ChipGameObject != null)
            _cell.ChipGameObject.transform.localScale = Vector3.one;
        _cell = null;
    }

    public override void Update(float dt)
    {
        _time += dt * 2;
        float scale = Mathf.Sin(_time) / 10 + 1;
        if (_cell.IsChip())
        {
            _cell.ChipGameObject.transform.localScale = new Vector3(scale, scale, 1);
        }
    }
}
