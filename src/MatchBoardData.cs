/*
 * Holds the state of one match-3 level: area data, obstacles, chests, resource veins, collected
 * and starting resources, scores, move counters, match tallies and the board-wide badge counters.
 * InitData must run before use, since it creates every collection and seeds resources from the
 * player's current Food, Stone, Wood and shields in the GameManager settings. ActiveAreaData then
 * reads the area chosen by ActiveArea, and CheckBadge reevaluates the board-wide badge.
 */
using System;
using System.Collections.Generic;

public class MatchBoardData
{
    // dictionary stuff
    [Serializable]
    public class DictAreaData : SerializableDictionary<int, FieldAreaData>{}
    [Serializable]
    public class DictObstaclesData : SerializableDictionary<int, ObstacleUnlockingData>{}
    [Serializable]
    public class DictCollectedResources : SerializableDictionary<ResourceType, float>{}
    [Serializable]
    public class DictStartResources : SerializableDictionary<ResourceType, float>{}

    public bool                                  FlyingItemToInventory;
    public bool                                  RestoreLevelFromSavedState;
    public LevelType                             LevelType;
    public DictAreaData                          AreaData;
    public DictObstaclesData                     ObstaclesData;
    
    public List<TreasureChest>                   TreasureChestsData;
    public List<ResourceVein>                    ResourceVeinsData;

    /// <summary>
    /// Running resource totals by type. InitData seeds them with the player's amounts and also adds
    /// Powerup and Shield entries.
    /// </summary>
    public DictCollectedResources                CollectedResources;
    /// <summary>
    /// Separate copy of Food, Stone and Wood as they stood when InitData ran.
    /// </summary>
    public DictStartResources                    StartResources;
    
    public List<GameData.PowerUpType>            UsedPowerupsHistory;
    public bool                                  IsChestWorks;
    
    public ScoresData                            Scores;
    public int                                   ExtraMoveCount;
    public int                                   MoveCount;
    public int                                   MovesUsed;
    public int                                   PrevArea;
    public int                                   ActiveArea;
    public int                                   GoldTreasureChestKeysAvailable;
    public int                                   SilverTreasureChestKeysAvailable;
    
    public BadgeStatistic                        BadgeStatistic;
    public int                                   Match3, Match4, Match5, Match6, Match7;

    public int                                   FewestMoves;

    /// <summary>
    /// Marked NonSerialized, so it is left out when this data is serialized.
    /// </summary>
    [NonSerialized]
    public bool                                  AddedLastLevelTilesHint;
    public bool                              Initialized;


    #region Properties
    /// <summary>
    /// Treats area keys as dense indexes from 0 to Count - 1. With 3 areas, ActiveArea 2 returns
    /// AreaData[2] and ActiveArea 3 returns null.
    /// </summary>
    public FieldAreaData ActiveAreaData
    {
        get
        {
            return ActiveArea < AreaData.Count ? AreaData[ActiveArea] : null;
        }
    }
    #endregion Properties


    /// <summary>
    /// Resets the level state. Initialized is set first, then BadgeStatistic and Scores are
    /// rebuilt, with scores passed to ScoresData for the star thresholds. Every collection is
    /// created fresh, so none of the Add calls meets a duplicate key.
    /// </summary>
    public void InitData(int scores)
    {
        Initialized = true;
        FlyingItemToInventory                   = false;
        BadgeStatistic                          = new BadgeStatistic();

        BadgeStatistic.InitData();

        Scores                                  = new ScoresData(scores);

        // init current resource state
        CollectedResources                      = new DictCollectedResources();
        CollectedResources.Add(ResourceType.Food , Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Food]);
        CollectedResources.Add(ResourceType.Stone, Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Stone]);
        CollectedResources.Add(ResourceType.Wood , Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Wood]);

        StartResources                          = new DictStartResources();
        StartResources.Add(ResourceType.Food, Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Food]);
        StartResources.Add(ResourceType.Stone, Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Stone]);
        StartResources.Add(ResourceType.Wood, Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Wood]);
        
        // add powerups
        CollectedResources.Add(ResourceType.Powerup, 0);
        // add shield
        CollectedResources.Add(ResourceType.Shield, Singleton<GameManager>.Instance.Settings.User.Shields);
            
        
        AreaData                                = new DictAreaData();
        ObstaclesData                           = new DictObstaclesData();
        
        TreasureChestsData                      = new List<TreasureChest>();
        ResourceVeinsData                       = new List<ResourceVein>();
        
        // Moves start at 1000; keys, match tallies, extra moves and fewest moves start at zero.
        // PrevArea is not assigned here and keeps its earlier value.
        MoveCount                               = 1000;
        MovesUsed                               = 0;
        ActiveArea                              = 0;
        GoldTreasureChestKeysAvailable          = 0;
        SilverTreasureChestKeysAvailable        = 0;
        
        Match3  = Match4  = Match5  = Match6  = Match7 = 0;
        
        ExtraMoveCount                          = 0;
        FewestMoves                             = 0;
        LevelType                               = LevelType.Normal;
        
        UsedPowerupsHistory                     = new List<GameData.PowerUpType>();
        IsChestWorks                            = false;
        
        RestoreLevelFromSavedState              = false;
        AddedLastLevelTilesHint                 = false;
    }


    /// <summary>
    /// Only the board-wide counters are checked; each area's own BadgeStatistic in AreaData is left
    /// alone.
    /// </summary>
    public void CheckBadge()
    {
        BadgeStatistic.CheckBadge();
    }
}
