/*
 * Map strategy: Map upgrades bought through quests, shown on the map.
 * Declared for the build; its work comes with the map issue.
 */
using System;
using UnityEngine;

public class MapUpgradesStrategy : IMapStrategy
{
    public void OnCreate(MapScript map)
    {
        throw new NotImplementedException("MapUpgradesStrategy.OnCreate");
    }

    public void OnInit(MapScript map)
    {
        throw new NotImplementedException("MapUpgradesStrategy.OnInit");
    }

    public void Update(MapScript map, float dt)
    {
        throw new NotImplementedException("MapUpgradesStrategy.Update");
    }

    public void OnSetValue(MapScript map, MapValueType type, int id, float value, string str, Vector2 pos)
    {
        throw new NotImplementedException("MapUpgradesStrategy.OnSetValue");
    }

    public void OnMouseDown(MapScript map, Vector2 pos)
    {
        throw new NotImplementedException("MapUpgradesStrategy.OnMouseDown");
    }

    public void OnMouseMove(MapScript map, Vector2 pos)
    {
        throw new NotImplementedException("MapUpgradesStrategy.OnMouseMove");
    }

    public void OnMouseUp(MapScript map, Vector2 pos)
    {
        throw new NotImplementedException("MapUpgradesStrategy.OnMouseUp");
    }
}
