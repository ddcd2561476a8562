/*
 * Describes a resource vein on the board: its cells, position, shake settings, remaining Capacity
 * and owning area.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ResourceVein
{
    public int             Id;
    public ResourceType    Type;
    public List<Cell>      Cells;
    public BoardPos        Pos;
    public float           ShakeStrength;
    public float           ShakeTime;
    // resources left in vein
    public int             Capacity;
    public bool            Flipped;
    public int             AreaIndex;

    /// <summary>
    /// Id and AreaIndex start at -1 and Capacity at 0, so a new vein counts as empty.
    /// </summary>
    public ResourceVein()
    {
        Cells                  = new List<Cell>();
        ShakeTime              = 0;
        ShakeStrength          = 0;
        Capacity               = 0;
        AreaIndex              = -1;
        Flipped                = false;
        Id                     = -1;
    }


    /// <summary>
    /// A Capacity of zero or below counts as empty.
    /// </summary>
    public bool IsEmpty()
    {
        return Capacity <= 0;
    }


    public BoardPos CenterPos()
    {
        return Pos + MatchConsts.ResourceVeinSize / 3;
    }
}
