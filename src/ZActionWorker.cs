/*
 * Runs ZActions over time. Parallel actions all advance on each UpdateActions call; actions added
 * with AddAction form one sequence, of which only the first runs, the next starting once it ends.
 * An action that ends hands its chained follow-ups (ZAction.AddAction) to the worker as one more
 * sequence, started on the following update. ResetActions drops everything without ending it.
 */
using System.Collections.Generic;

public class ZActionWorker
{
    private List<ZAction> _parallel = new List<ZAction>();
    private List<ZAction> _sequence = new List<ZAction>();
    /// <summary>
    /// Follow-up chains of ended actions, each run in order, side by side with the rest.
    /// </summary>
    private List<List<ZAction>> _chains = new List<List<ZAction>>();
    /// <summary>
    /// Raised by ResetActions, so an update that is running stops touching dropped actions.
    /// </summary>
    private int _resets;

    public ZActionWorker()
    {
    }

    /// <summary>
    /// Adds an action that runs beside all the others; returns it so follow-ups can be chained.
    /// </summary>
    public ZAction AddParalelAction(ZAction action)
    {
        if (action != null)
            _parallel.Add(action);
        return action;
    }

    /// <summary>
    /// Adds an action to the worker's sequence: it starts after the ones added before it end.
    /// </summary>
    public ZAction AddAction(ZAction action)
    {
        if (action != null)
            _sequence.Add(action);
        return action;
    }

    /// <summary>
    /// Every action that is waiting or running, parallel ones first.
    /// </summary>
    public List<ZAction> GetAAction()
    {
        List<ZAction> all = new List<ZAction>(_parallel);
        all.AddRange(_sequence);
        foreach (var chain in _chains)
            all.AddRange(chain);
        return all;
    }

    public void ResetActions()
    {
        _parallel.Clear();
        _sequence.Clear();
        _chains.Clear();
        _resets++;
    }

    public void UpdateActions(float dt)
    {
        int resets = _resets;
        // Work on a snapshot: actions may add actions while they run; those start next update.
        if (_parallel.Count > 0)
        {
            ZAction[] snapshot = _parallel.ToArray();
            foreach (ZAction action in snapshot)
            {
                if (resets != _resets)
                    return;
                if (action.Tick(dt))
                {
                    _parallel.Remove(action);
                    Follow(action);
                }
            }
        }

        if (resets != _resets)
            return;
        if (_sequence.Count > 0)
        {
            ZAction head = _sequence[0];
            if (head.Tick(dt))
            {
                _sequence.Remove(head);
                Follow(head);
            }
        }

        if (_chains.Count > 0)
        {
            List<ZAction>[] chains = _chains.ToArray();
            foreach (var chain in chains)
            {
                if (resets != _resets)
                    return;
                if (chain.Count == 0)
                {
                    _chains.Remove(chain);
                    continue;
                }
                ZAction head = chain[0];
                if (head.Tick(dt))
                {
                    chain.Remove(head);
                    Follow(head);
                    if (chain.Count == 0)
                        _chains.Remove(chain);
                }
            }
        }
    }

    private void Follow(ZAction ended)
    {
        List<ZAction> next = ended.TakeNext();
        if (next != null && next.Count > 0)
            _chains.Add(next);
    }
}
