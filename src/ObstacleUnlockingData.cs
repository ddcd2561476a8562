/*
 * Describes one obstacle on the field: its cells, centre, connected areas, the resource or item it
 * needs, its lock button and flags for unlock progress. CouldBeUnlocked checks the player's
 * obstacle items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObstacleUnlockingData 
{
    public int                      Id;
    public int                      MinimapIconId;
    public int                      ResourceCount;
    public int                      UnlockedFromArea;
    public bool                     Flipped;
    public ResourceType             ResourceType;
    public string                   Type;
    public string                   Item;
    public string                   Required;
    public string                   UnlockSound;
    public List<Cell>               Cells;
    public BoardPos                 Center;
    public BoardPos                 CellPosWithType;
    public bool                     Unlocked;
    public bool						Unlocking;
    public GameObject				LockedButton;
    public HashSet<int>             ConnectedAreas;
    public bool                     BlinkingLock;
	
    /// <summary>
    /// Id and UnlockedFromArea start at -1, Required starts as "Item", and the flags start false.
    /// </summary>
    public ObstacleUnlockingData()
    {
        Cells 	     = new List<Cell>();
        ConnectedAreas     = new HashSet<int>();

        Id 				       = -1;
        UnlockedFromArea       = -1;
        Required               = "Item";
        Unlocked               = false;
        Unlocking              = false;
        Flipped                = false;
        CellPosWithType        = BoardPos.Zero;
        BlinkingLock           = false;
    }


    /// <summary>
    /// An obstacle whose Type is exactly "portal" never qualifies. Any other type qualifies when
    /// the player's ObstacleItems contains the inventory item parsed from Item.
    /// </summary>
    public bool CouldBeUnlocked()
    {
        if (Type == "portal")
            return false;
        else
            return Singleton<GameManager>.Instance.Player.ObstacleItems.Contains(GameData.GetInventoryItemFromString(Item));
    }

}
