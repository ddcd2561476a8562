/*
 * Describes one area of the field: its index, bounding rectangle, centre, its own badge counters,
 * sound flags, portal gem count and active flag.
 */
using System;
using UnityEngine;

[Serializable]
public class FieldAreaData 
{
    public int             Index;
    public BoardPos        Center;
    public BoardPos        BoundRectTL;
    public BoardPos        BoundRectRB;
    public BadgeStatistic  BadgeStatistic;

    public bool    PlayedLevelTilesClearedSound;
    public bool    PlayedBoardClearedSound;
    public int     PortalGems;

    public bool    Active;

    /// <summary>
    /// The top-left corner starts at FIELD_SIZE on both axes, and the bottom-right corner keeps its
    /// default value.
    /// </summary>
    public FieldAreaData()
    {
        BoundRectTL.x = MatchConsts.FIELD_SIZE;
        BoundRectTL.y = MatchConsts.FIELD_SIZE;
        BadgeStatistic =  new BadgeStatistic();

        PlayedBoardClearedSound        = false;
        PlayedLevelTilesClearedSound   = false;
        PortalGems                     = 0;
    }


    /// <summary>
    /// The centre is the midpoint of the bounding rectangle, truncated. TL (2, 3) and RB (7, 8)
    /// give (2, 3) + (2.5, 2.5) = (4.5, 5.5), stored as (4, 5).
    /// </summary>
    public void CalcCenter()
    {
        Vector2 size     = new Vector2(BoundRectRB.x - BoundRectTL.x , BoundRectRB.y - BoundRectTL.y);
        Vector2 calcPos  = new Vector2(BoundRectTL.x, BoundRectTL.y) + size / 2;
        Center           = new BoardPos((int)calcPos.x, (int)calcPos.y);
    }
}
