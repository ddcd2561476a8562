/*
 * A short squash of a chip that has just landed: its scale dips to 0.85 high and 1.1 wide and
 * comes back over SQUEEZE_TIME seconds. End leaves the chip at scale 1.
 */
using UnityEngine;

public class SqueezeChipAction : ZAction
{
    public const float SQUEEZE_TIME = 0.15f;

    private MatchBoard _board;
    private Cell _cell;
    private GameObject _chip;
    private float _time;

    public SqueezeChipAction(MatchBoard board, Cell cell)
    {
        BoardArea = cell.AreaIndex;
        _board = board;
        _cell = cell;
    }

    public override void Start()
    {
        _time = 0f;
        _chip = _cell.ChipGameObject;
        if (_chip == null)
            SetComplete();
    }

    public override void Update(float dt)
    {
        _time += dt;
        float p = Mathf.Clamp01(_time / SQUEEZE_TIME);
        float s = Mathf.Sin(p * Mathf.PI);
        // The chip may have been removed or moved on meanwhile; only its own object is touched.
        if (_chip != null && _cell.ChipGameObject == _chip)
            _chip.transform.localScale = new Vector3(1f + 0.1f * s, 1f - 0.15f * s, 1f);
        if (p >= 1f)
            SetComplete();
    }

    public override void End()
    {
        if (_chip != null)
            _chip.transform.localScale = Vector3.one;
        _chip = null;
    }
}
