/*
 * Counts goals for an area or a level, each as a total and a done number: chests, veins, crates,
 * level tiles, items, items in stones and ground tiles. It derives a Badge flag from them. Callers
 * fill the counters and then call CheckBadge, which sets Badge when every done count has reached
 * its total and raises TriggeredBadge when Badge flips. InitData zeroes every counter and clears
 * all three flags.
 */
using System;

[Serializable]
public class BadgeStatistic
{
    public int     TrasureChestsTotal;
    public int     TrasureChestsOpened;
    public int     ResourceVeinsTotal;
    public int     ResourceVeinsDepleted;
    public int     ClearedCrates;
    public int     TotalCrates;
    public int     ClearedLevelTiles;
    public int     TotalLevelTiles;
    public int     TotalItems;
    public int     CollectedItems;
    public int     ItemsInStonesTotal;
    public int     ItemsInStonesCollected;
    public int     GroundTilesTotal;
    public int     GroundTilesCollected;

    public bool    Badge;
    /// <summary>
    /// Set by CheckBadge whenever Badge changes, in either direction, and cleared only by InitData,
    /// so it stays set until a reset.
    /// </summary>
    public bool    TriggeredBadge;
    public bool    TriggeredLevelTilesCleared;


    public void InitData()
    {
        Badge                       = false;
        ClearedLevelTiles           = 0;
        TotalLevelTiles             = 0;
        ClearedCrates               = 0;
        TotalCrates                 = 0;
        TrasureChestsTotal          = 0;
        TrasureChestsOpened         = 0;
        TotalItems                  = 0;
        CollectedItems              = 0;
        ItemsInStonesCollected      = 0;
        ItemsInStonesTotal          = 0;
        ResourceVeinsTotal          = 0;
        ResourceVeinsDepleted       = 0;
        GroundTilesTotal            = 0;
        GroundTilesCollected        = 0;
        TriggeredBadge              = false;
        TriggeredLevelTilesCleared  = false;
    }


    /// <summary>
    /// True while some level tiles remain uncleared. With 3 of 5 cleared it returns true; with 5 of
    /// 5, or 0 of 0, it returns false.
    /// </summary>
    public bool ContainsLevelTile()
    {
        return ClearedLevelTiles < TotalLevelTiles;
    }


    public void CheckBadge()
    {
        bool hadBadge = Badge;

        // badge is earned when every goal of the area is done
        Badge = ClearedLevelTiles      >= TotalLevelTiles     &&
                TrasureChestsOpened    >= TrasureChestsTotal  &&
                ResourceVeinsDepleted  >= ResourceVeinsTotal  &&
                ItemsInStonesCollected >= ItemsInStonesTotal  &&
                ClearedCrates          >= TotalCrates         &&
                GroundTilesCollected   >= GroundTilesTotal;

        // With every counter still zero, each comparison is 0 >= 0, so Badge comes out true.
        // TriggeredBadge is set only on a change, for example from false to true when the last
        // open goal is met.
        if (Badge != hadBadge)
            TriggeredBadge = true;
    }
}
