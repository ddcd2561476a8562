/*
 * One jagged lightning bolt between two points that fades out. Initialize sets how many segments
 * it has; ActivateBolt lays out the jagged points from start to end with a colour and thickness.
 * Each UpdateBolt lowers the alpha, and the bolt is complete once it has faded. GetPoint gives a
 * point along the straight line of the bolt. Draw centres the object on the bolt and tints its
 * sprite, if it has one, with the bolt's colour at the current alpha.
 */
using System.Collections.Generic;
using UnityEngine;

public class LightningBolt : MonoBehaviour
{
    /// <summary>
    /// Alpha lost on each UpdateBolt, so a bolt lasts about 30 updates.
    /// </summary>
    public float FadeOutRate = 0.033f;

    private int _segments = 5;
    private Vector2 _start;
    private Vector2 _end;
    private Color _color = Color.white;
    private float _thickness = 1f;
    private float _alpha;
    private List<Vector2> _points = new List<Vector2>();

    public bool IsComplete
    {
        get { return _alpha <= 0f; }
    }

    public void Initialize(int segments)
    {
        _segments = Mathf.Max(1, segments);
        _alpha = 0f;
        _points.Clear();
    }

    public void ActivateBolt(Vector2 start, Vector2 end, Color color, float thickness)
    {
        _start = start;
        _end = end;
        _color = color;
        _thickness = thickness;
        _alpha = 1f;

        _points.Clear();
        Vector2 dir = end - start;
        Vector2 normal = new Vector2(-dir.y, dir.x).normalized;
        float sway = dir.magnitude / (_segments * 4f);
        _points.Add(start);
        for (int i = 1; i < _segments; i++)
        {
            float t = (float)i / _segments;
            _points.Add(start + dir * t + normal * Random.Range(-sway, sway));
        }
        _points.Add(end);
    }

    /// <summary>
    /// Point at fraction t (0..1) of the way from the start to the end of the bolt.
    /// </summary>
    public Vector2 GetPoint(float t)
    {
        return _start + (_end - _start) * t;
    }

    public void UpdateBolt()
    {
        _alpha -= FadeOutRate;
        if (_alpha < 0f)
            _alpha = 0f;
    }

    public void Draw()
    {
        transform.position = (Vector3)GetPoint(0.5f);
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        if (sprite == null)
            return;
        Color c = _color;
        c.a = _alpha;
        sprite.color = c;
    }
}
