/*
 * Contract for a behaviour plugged into a MapScript. It gets create and init hooks, per-frame
 * updates, MapValueType events with number, string and position data, and pointer down, move and
 * up positions.
 */
using UnityEngine;

public interface IMapStrategy
{
    void Update(MapScript map, float dt);
    void OnCreate(MapScript map);
    void OnInit(MapScript map);
    void OnSetValue(MapScript map, MapValueType type, int id, float value, string str, Vector2 pos);
    void OnMouseDown(MapScript map, Vector2 pos);
    void OnMouseMove(MapScript map, Vector2 pos);
    void OnMouseUp(MapScript map, Vector2 pos);
}
