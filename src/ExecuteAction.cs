/*
 * Runs a callback once a delay has passed, then completes. A delay of 0 runs it on the action's
 * first update.
 */
using System;

public class ExecuteAction : ZAction
{
    private Action _callback;
    private float _delay;
    private float _time;

    public ExecuteAction(Action callback, float delay)
    {
        _callback = callback;
        _delay = delay;
        _time = 0f;
    }

    public override void Start()
    {
        _time = 0f;
    }

    public override void Update(float dt)
    {
        _time += dt;
        if (_time >= _delay)
        {
            Action callback = _callback;
            _callback = null;
            SetComplete();
            if (callback != null)
                callback();
        }
    }
}
