/*
 * Map strategy: The dialogues on the map, shown through DialogsViewer and the characters.
 * Declared for the build; its work comes with the map issue.
 */
using System;
using UnityEngine;

public class MapDialogsStrategy : IMapStrategy
{
    public void OnCreate(MapScript map)
    {
        throw new NotImplementedException("MapDialogsStrategy.OnCreate");
    }

    public void OnInit(MapScript map)
    {
        throw new NotImplementedException("MapDialogsStrategy.OnInit");
    }

    public void Update(MapScript map, float dt)
    {
        throw new NotImplementedException("MapDialogsStrategy.Update");
    }

    public void OnSetValue(MapScript map, MapValueType type, int id, float value, string str, Vector2 pos)
    {
        throw new NotImplementedException("MapDialogsStrategy.OnSetValue");
    }

    public void OnMouseDown(MapScript map, Vector2 pos)
    {
        throw new NotImplementedException("MapDialogsStrategy.OnMouseDown");
    }

    public void OnMouseMove(MapScript map, Vector2 pos)
    {
        throw new NotImplementedException("MapDialogsStrategy.OnMouseMove");
    }

    public void OnMouseUp(MapScript map, Vector2 pos)
    {
        throw new NotImplementedException("MapDialogsStrategy.OnMouseUp");
    }
}
