/*
 * Grants 20 extra moves as a timed power-up. Start queues GiveMoves on a private worker and fires
 * a move-change event flagged for the power-up effect. GiveMoves adds the moves and fires a plain
 * move-change event, and End reports the use and plays its sound.
 */
using UnityEngine;

public class Boots : PowerUpsBase
{
    private float _time = 0;
    private float _endTime = 0.6f;
    private ZActionWorker _worker;

    public Boots()
    {
        _worker = new ZActionWorker();
    }

    public override void Start()
    {
        base.Start();

        _worker.AddAction(new ExecuteAction(() =>
        {
            GiveMoves();
        }, 0.5f));

        EventData e = new EventData("OnChangeMovesEvent");
        e.Data["UsePowerUpEffect"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnChangeMovesEvent(e);
    }

    public override void End()
    {
        base.End();

        EventData e = new EventData("OnPowerUpUsedEvent");
        e.Data["type"] = (int)_type;
        Singleton<GameManager>.Instance.EventManager.CallOnPowerUpUsedEvent(e);

        MusicManager.playSound("use_boots_power-up");
    }

    public override void Update(float dt)
    {
        _time += dt;
        // After more than 0.6 seconds of summed dt the power-up completes and the worker stops
        // being advanced, so anything it has not run by then never runs.
        if (_time > _endTime)
        {
            SetComplete();
            return;
        }

        _worker.UpdateActions(dt);
    }

    public override bool CanRunBonus()
    {
        return true;
    }

    void GiveMoves()
    {
        Singleton<GameManager>.Instance.Player.MatchBoardData.MoveCount += 20;

        EventData e = new EventData("OnChangeMovesEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnChangeMovesEvent(e);
    }
}
