/*
 * Map strategy: The map points of the levels, with their stars, states and gates.
 * Declared for the build; its work comes with the map issue.
 */
using System;
using UnityEngine;

public class MapPointsStrategy : IMapStrategy
{
    public void OnCreate(MapScript map)
    {
        throw new NotImplementedException("MapPointsStrategy.OnCreate");
    }

    public void OnInit(MapScript map)
    {
        throw new NotImplementedException("MapPointsStrategy.OnInit");
    }

    public void Update(MapScript map, float dt)
    {
        throw new NotImplementedException("MapPointsStrategy.Update");
    }

    public void OnSetValue(MapScript map, MapValueType type, int id, float value, string str, Vector2 pos)
    {
        throw new NotImplementedException("MapPointsStrategy.OnSetValue");
    }

    public void OnMouseDown(MapScript map, Vector2 pos)
    {
        throw new NotImplementedException("MapPointsStrategy.OnMouseDown");
    }

    public void OnMouseMove(MapScript map, Vector2 pos)
    {
        throw new NotImplementedException("MapPointsStrategy.OnMouseMove");
    }

    public void OnMouseUp(MapScript map, Vector2 pos)
    {
        throw new NotImplementedException("MapPointsStrategy.OnMouseUp");
    }
}
