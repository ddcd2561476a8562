/*
 * Flies an object (a star, a trail, a fly effect) along a curved path in its parent's space over a
 * given time. The path's shape comes from a list of points (a spline from the game data, run as a
 * Catmull-Rom curve); the object starts at the start position and ends at the end position, the
 * shape being bent linearly so its ends land there. The action completes at the end of the time, or
 * at once if the object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoveSplineAction : ZAction
{
    private GameObject _object;
    private List<Vector3> _points;
    private Vector3 _start;
    private Vector3 _end;
    private float _moveTime;
    private float _time;

    public MoveSplineAction(GameObject obj, List<Vector3> points, Vector3 start, Vector3 end, float moveTime)
    {
        _object = obj;
        _points = points != null ? new List<Vector3>(points) : new List<Vector3>();
        _start = start;
        _end = end;
        _moveTime = moveTime > 0f ? moveTime : 0.0001f;
    }

    public override void Start()
    {
        _time = 0f;
        Place(0f);
    }

    public override void Update(float dt)
    {
        if (_object == null)
        {
            SetComplete();
            return;
        }
        _time += dt;
        float p = Mathf.Clamp01(_time / _moveTime);
        Place(p);
        if (p >= 1f)
            SetComplete();
    }

    private void Place(float p)
    {
        if (_object == null)
            return;
        _object.transform.localPosition = GetPosition(p);
    }

    /// <summary>
    /// Position at progress p (0..1): the shape's offset from its first point, plus a linear
    /// correction that brings its last point onto the end position.
    /// </summary>
    public Vector3 GetPosition(float p)
    {
        if (_points.Count < 2)
            return Vector3.Lerp(_start, _end, p);
        Vector3 first = _points[0];
        Vector3 last = _points[_points.Count - 1];
        Vector3 shape = CurvePoint(p) - first;
        Vector3 correction = (_end - _start) - (last - first);
        return _start + shape + correction * p;
    }

    private Vector3 CurvePoint(float p)
    {
        int segments = _points.Count - 1;
        float f = p * segments;
        int i = Mathf.Min((int)f, segments - 1);
        float t = f - i;
        Vector3 p0 = _points[Mathf.Max(i - 1, 0)];
        Vector3 p1 = _points[i];
        Vector3 p2 = _points[i + 1];
        Vector3 p3 = _points[Mathf.Min(i + 2, segments)];
        float t2 = t * t;
        float t3 = t2 * t;
        return 0.5f * ((2f * p1) + (-p0 + p2) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (-p0 + 3f * p1 - 3f * p2 + p3) * t3);
    }
}
