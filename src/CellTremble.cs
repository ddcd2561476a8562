/*
 * A small random shake for a chip or blocker. StartTremble sets its strength and how long it lasts;
 * each Update picks a new random Offset within the strength until the time runs out, when the
 * offset returns to zero and IsDone turns true.
 */
using UnityEngine;

public class CellTremble
{
    private float _strength;
    private float _time;
    private float _duration;
    private bool _done = true;

    /// <summary>
    /// Current shake offset in local units; zero once done.
    /// </summary>
    public Vector2 Offset;

    public void StartTremble(float strength, float duration)
    {
        _strength = strength;
        _duration = duration;
        _time = 0f;
        _done = duration <= 0f;
        Offset = Vector2.zero;
    }

    public void SetStrength(float strength)
    {
        _strength = strength;
    }

    public bool IsDone()
    {
        return _done;
    }

    public void Update(float dt)
    {
        if (_done)
            return;
        _time += dt;
        if (_time >= _duration)
        {
            _done = true;
            Offset = Vector2.zero;
            return;
        }
        Offset = new Vector2(Random.Range(-_strength, _strength), Random.Range(-_strength, _strength));
    }
}
