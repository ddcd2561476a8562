/*
 * Describes a treasure chest on the board: its cells, position, type, opened flag and owning area.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TreasureChest
{
    public int            Id;
    public TreasureChestType Type;
    public List<Cell>     Cells;
    public BoardPos       Pos;
    public bool           IsOpened;
    public int            AreaIndex;
    public bool           Flipped;

    /// <summary>
    /// Id and AreaIndex start at -1, and a new chest is a closed TCT_ItemSilver chest at
    /// BoardPos.Zero.
    /// </summary>
    public TreasureChest()
    {
        AreaIndex = -1;
        Id        = -1;
        Cells     = new List<Cell>();
        Pos       = BoardPos.Zero;
        IsOpened  = false;
        Type      = TreasureChestType.TCT_ItemSilver;
        Flipped = false;
    }
}
