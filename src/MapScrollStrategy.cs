/*
 * Map strategy: Scrolls the world map with the mouse, within the map's bounds.
 * Declared for the build; its work comes with the map issue.
 */
using System;
using UnityEngine;

public class MapScrollStrategy : IMapStrategy
{
    public void OnCreate(MapScript map)
    {
        throw new NotImplementedException("MapScrollStrategy.OnCreate");
    }

    public void OnInit(MapScript map)
    {
        throw new NotImplementedException("MapScrollStrategy.OnInit");
    }

    public void Update(MapScript map, float dt)
    {
        throw new NotImplementedException("MapScrollStrategy.Update");
    }

    public void OnSetValue(MapScript map, MapValueType type, int id, float value, string str, Vector2 pos)
    {
        throw new NotImplementedException("MapScrollStrategy.OnSetValue");
    }

    public void OnMouseDown(MapScript map, Vector2 pos)
    {
        throw new NotImplementedException("MapScrollStrategy.OnMouseDown");
    }

    public void OnMouseMove(MapScript map, Vector2 pos)
    {
        throw new NotImplementedException("MapScrollStrategy.OnMouseMove");
    }

    public void OnMouseUp(MapScript map, Vector2 pos)
    {
        throw new NotImplementedException("MapScrollStrategy.OnMouseUp");
    }
}
