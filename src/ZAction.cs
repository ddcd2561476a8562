/*
 * One step of a timed action queue (ZActionWorker). The worker calls Start on the first update
 * after the action was added, then Update each frame until something calls SetComplete, then End.
 * An action completed before it started gets neither Start nor End, so paired counters raised in
 * Start and lowered in End stay balanced. Actions chained with AddAction run, one after another,
 * once this one has ended. SetDuration gives an action a time after which it completes by itself.
 */
using System.Collections.Generic;

public class ZAction
{
    /// <summary>
    /// Board area the action belongs to; set by the subclasses from their cell or the active area.
    /// </summary>
    public int BoardArea = -1;

    private bool _started;
    private bool _complete;
    private bool _ended;
    private float _duration = -1f;
    private float _elapsed;
    private List<ZAction> _next;

    public virtual void Start()
    {
    }

    public virtual void Update(float dt)
    {
    }

    public virtual void End()
    {
    }

    /// <summary>
    /// Stops the action early; by default it simply completes.
    /// </summary>
    public virtual void Break()
    {
        SetComplete();
    }

    public void SetComplete()
    {
        _complete = true;
    }

    public bool IsComplete()
    {
        return _complete;
    }

    /// <summary>
    /// Seconds after its start at which the action completes on its own; negative means never.
    /// </summary>
    public virtual void SetDuration(float duration)
    {
        _duration = duration;
    }

    /// <summary>
    /// Queues an action to run after this one ends (after the actions chained before it), and
    /// returns this action so more can be chained.
    /// </summary>
    public ZAction AddAction(ZAction action)
    {
        if (action == null)
            return this;
        if (_next == null)
            _next = new List<ZAction>();
        _next.Add(action);
        return this;
    }

    internal bool IsStarted
    {
        get { return _started; }
    }

    /// <summary>
    /// Runs one worker tick: start if needed, update, and end once complete. Returns true when the
    /// action is over and may leave the worker.
    /// </summary>
    internal bool Tick(float dt)
    {
        if (_ended)
            return true;
        if (!_started)
        {
            if (_complete)
            {
                // Completed before it ever ran: neither Start nor End.
                _ended = true;
                return true;
            }
            _started = true;
            _elapsed = 0f;
            Start();
        }
        if (!_complete)
        {
            Update(dt);
            _elapsed += dt;
            if (_duration >= 0f && _elapsed >= _duration)
                _complete = true;
        }
        if (_complete)
        {
            _ended = true;
            End();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Hands over the actions chained to this one and forgets them.
    /// </summary>
    internal List<ZAction> TakeNext()
    {
        List<ZAction> next = _next;
        _next = null;
        return next;
    }
}
