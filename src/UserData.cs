/*
 * Holds one player's saved profile: level progress, map points, inventory, resources, quests,
 * horse, artefacts, options and timestamps. The constructor only prepares the match board and
 * obstacle list, so SetDefaults has to run for a new profile before the dictionaries and lists can
 * be used. SetDefaults reads the game data held by the GameManager singleton, so that data must
 * already be loaded. OnWinLevel is the main path through the class: it updates the won map point,
 * recomputes Stars and Badges, opens connected points and gates, and uses the item helpers to top
 * up the inventory.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UserData
{
    /// <summary>
    /// Marked NonSerialized, so it is left out of the saved data and reads 0 after a load.
    /// </summary>
    [NonSerialized]
    public double currentLevelScore;

    MatchBoardData _matchBoardData;
    public MatchBoardData MatchBoardData
    {
        get { return _matchBoardData; }
        set { _matchBoardData = value; }
    }

    [Serializable]
    public class DictMapPointsData : SerializableDictionary<string, MapPointData>
    {
    }

    [Serializable]
    public class DictPowerUpCounter : SerializableDictionary<GameData.PowerUpType, int>
    {
    }

    [Serializable]
    public class DictPowerUpsState : SerializableDictionary<GameData.PowerUpType, int>
    {
    }

    [Serializable]
    public class DictPowerUpsUpgradeLevel : SerializableDictionary<GameData.PowerUpType, int>
    {
    }

    [Serializable]
    public class DictInventoryItems : SerializableDictionary<GameData.ItemType, int>
    {
    }

    [Serializable]
    public class DictCraftItemsProgress : SerializableDictionary<GameData.CraftItemType, SerVect2i>
    {
    }

    [Serializable]
    public class DictUpgradesProgress : SerializableDictionary<string, int>
    {
    }

    [Serializable]
    public class DictResources : SerializableDictionary<ResourceType, float>
    {
    }

    [Serializable]
    public class DictChipUpgrades : SerializableDictionary<int, int>
    {
    }

    [Serializable]
    public class DictMapGatesProgress : SerializableDictionary<int, int>
    {
    }

    [Serializable]
    public class DictHorseItems : SerializableDictionary<GameData.CraftItemType, int>
    {
    }

    [Serializable]
    public class DictArtefactSetsProgress : SerializableDictionary<string, bool>
    {
    }

    [Serializable]
    public class DictArtefactItems : SerializableDictionary<GameData.ItemType, int>
    {
    }

    // user
    public string Name;
    public int AvatarId;

    // Map
    public int RockArtefactsCounter;
    public int RestoreLevelNumberAfterLevelList; // level nubmer that was current when we switch to LevelList
    public int CurrentLevelNumber; // to where we move on Map - start level from that
    public int LevelsCompleted; // max completed level number

    public float MapLastPosX;
    public float MapLastPosY;

    public DictMapPointsData MapPointsData;

    // Inventory
    public DictPowerUpCounter PowerUpCounter; // powerup remaining counter
    public DictPowerUpsState PowerUpsState; // powerup state, int as boolean, if state is true, then available in game
    public DictPowerUpsUpgradeLevel PowerUpsUpgradeLevel;

    // Quests
    public float RoyalCommendation;
    public List<string> CurrentQuests;
    public List<string> NewQuests;

    // Crafts
    public DictInventoryItems InventoryItems; // int count, when count = 0 - item removed for free slot
    public List<GameData.ItemType> ObstacleItems; // items from level obstacles and dynamite (discovered items)
    public DictCraftItemsProgress CraftItemsProgress; // progress for crafts

    public int ShieldGamePieceTrigger;

    // Resources
    public int Gold;
    public int Stars;
    public int Badges;
    public int Lives;
    public long LivesStartCounterTime;
    public int Feathers;
    public int SlotTokens;
    public long LastFreeSpinTimeTicks;
    public int TradeTickets;
    public float Shields;
    public int BluePotionsMeter;

    // Upgrades
    public DictUpgradesProgress UpgradesProgress;
    public DictResources Resources;
    public DictChipUpgrades ChipUpgrades;
    public DictMapGatesProgress MapGatesProgress; // gate number, 1 - opened

    // Horse state
    public float HorseFoodTimer;
    public float HorseStaminaTimer;
    public DictHorseItems HorseItems;
    public GameData.HorseState HorseCurrentState;
    public DateTime HorseLastTime;
    /// <summary>
    /// SetDefaults sets both from a single DateTime.UtcNow read, so the tick value matches
    /// HorseLastTime.
    /// </summary>
    public long HorseLastTimeTicks;
    public string HorseName;
    public int HorseType;

    public bool LastLevelWinTrigger; // use to show ad after win game

    // Quests
    public List<AvailableQuestData> AvailableQuests; // quests data (identifiers), used when generating quest
    public List<string> PromotedQuests; // promoted quests for quest window spot
    public List<string> PromotedQuestsShowed; // promoted quests already showed on quest window spot
    public int BringingHomeTheBeaconCounter;
    // Artefacts
    public DictArtefactSetsProgress ArtefactSetsProgress;
    public DictArtefactItems ArtefactItems;

    // Options
    public string CustomCursorName;
    public bool CustomCursor;
    public bool Fullscreen;
    public bool AspectRatio;
    public bool AutoDialogs;
    public bool Tutorials;
    public float MusicVolume, SoundVolume, VoiceVolume;
    public string LastMatch3Track; // last track for match3 game
    public bool DontShowExitGameWindow;
    public bool ShowReminderOnExit;

    // Tutorials
    public List<string> TutorialsShowed;

    public int BadgesStage;

    // Daily reward
    public int gameDayCount;
    public int realDayCount;
    /// <summary>
    /// Uses local time through DateTime.Now, unlike the horse timestamps, which use UTC.
    /// </summary>
    public long lastLoginDateTicks;
    public List<DailyReward> DailyRewardsTable;
    public int availableDRSlotToken;
    public int DR_ReminderCounter; // reminder for DailyReward collecting

    // Artefact items
    public bool Extractor;
    public bool DowsingRod;
    public int Lantern;

    // last saved geometry
    public int screenWidth;
    public int screenHeight;

    /// <summary>
    /// -1 means no level is saved; SetDefaults and ClearSavedLevel both write -1.
    /// </summary>
    public int SavedLevel;
    public SavedLevelData SavedLevelData;

    public int LastLevelShowedAdForPowerup;
    public int LastLevelShowedAd;

    // life receivers
    public DictLifeReceivers LifeReceivers;
    public string FacebookID;
    public long LastOnlineSaveTimeStamp;

    public bool ShowAds;

    /// <summary>
    /// Maps a receiver id to DateTime ticks stored as a float; UpdateLifeReceiver writes the values
    /// and IsReceiverHaveFreeLife reads them.
    /// </summary>
    [Serializable]
    public class DictLifeReceivers : SerializableDictionary<string, float> {}

    /// <summary>
    /// Only these two fields are set here; every other dictionary and list stays null until
    /// SetDefaults runs or saved data is loaded.
    /// </summary>
    public UserData()
    {
        _matchBoardData = null;
        ObstacleItems = new List<GameData.ItemType>();
    }

    public bool IsCurrentLevelSaved()
    {
        // True only when a saved level exists and it is the current one. For example, SavedLevel 4
        // with CurrentLevelNumber 4 gives true, while SavedLevel -1 gives false for any level.
        return (SavedLevel > 0 && SavedLevel == CurrentLevelNumber);
    }

    public string GetCurrentLevelName()
    {
        // Map items are indexed from zero and level numbers from one, so level 1 reads Items[0]; a
        // CurrentLevelNumber of 0 or less would index out of range.
        return Singleton<GameManager>.Instance.GameData.XMLmapData.Items[CurrentLevelNumber - 1].Level;
    }

    public void SetDefaults()
    {
        LastLevelShowedAdForPowerup = 3;
        LastLevelShowedAd = 1;

        RockArtefactsCounter = 0;

        SavedLevel = -1;
        RestoreLevelNumberAfterLevelList = 0;
        CurrentLevelNumber = 1;
        LevelsCompleted = 0;

        // Sets the start position on the map and creates the first map point, "1", in state 1.
        SetDefMapData();

        // Food, Wood and Stone must be present because GetItemsCount and
        // TryAddItemsForBombAndFirstQuest read them through the indexer.
        Resources = new DictResources();
        Resources.Add(ResourceType.Food, 0);
        Resources.Add(ResourceType.Wood, 0);
        Resources.Add(ResourceType.Stone, 0);

        ChipUpgrades = new DictChipUpgrades();
        MapGatesProgress = new DictMapGatesProgress();

        // Life Receivers
        LifeReceivers = new DictLifeReceivers();


        AvatarId = 1;

        DowsingRod = false;
        Extractor = false;
        Lantern = 0;

        for (int i = 0; i < MatchConsts.MaxChipsCount; i++)
        {
            ChipUpgrades.Add(i, 0);
        }

        CurrentQuests = new List<string>();
        NewQuests = new List<string>();

        ObstacleItems = new List<GameData.ItemType>();

        InventoryItems = new DictInventoryItems();
        PowerUpCounter = new DictPowerUpCounter();
        PowerUpsState = new DictPowerUpsState();
        PowerUpsUpgradeLevel = new DictPowerUpsUpgradeLevel();

        // Relies on the enum order: every ItemType value from bandage through Strainer, both ends
        // included, gets an explicit zero count.
        for (GameData.ItemType type = GameData.ItemType.bandage; type <= GameData.ItemType.Strainer; type++)
        {
            InventoryItems[type] = 0;
        }

        RoyalCommendation = 5f;
        Stars = 0;
        Badges = 0;
        Lives = Consts.MAX_LIVES_COUNT;
        Feathers = Consts.START_FEATHERS_COUNT;
        SlotTokens = Consts.START_TOKENS_COUNT;
        TradeTickets = Consts.START_TICKETS_COUNT;
        Shields = 0;
        BluePotionsMeter = 0;

        HorseCurrentState = GameData.HorseState.Healthy;
        HorseFoodTimer = MapConsts.HORSE_FOOD_MAX_TIME;
        HorseStaminaTimer = MapConsts.HORSE_STAMINA_MAX_TIME;
        HorseName = "Zagrava";
        HorseType = -1;
        HorseLastTime = DateTime.UtcNow;
        HorseLastTimeTicks = HorseLastTime.Ticks;
        gameDayCount = 1; // will be incremented after first run
        realDayCount = 1;
        lastLoginDateTicks = DateTime.Now.Ticks;
        DailyRewardsTable = new List<DailyReward>();
        DR_ReminderCounter = 0;
        screenWidth = (int)UIConsts.DESIGN_RESOLUTION.x;
        screenHeight = (int)UIConsts.DESIGN_RESOLUTION.y;

        CraftItemsProgress = new DictCraftItemsProgress();

        // Requires the craft item data in GameManager to be loaded already; only entries flagged
        // AtStart begin with progress.
        foreach (KeyValuePair<GameData.CraftItemType, CraftItemData> kvp in Singleton<GameManager>.Instance.GameData.XMLcraftItemsData)
        {
            if (kvp.Value.AtStart)
            {
                CraftItemsProgress[kvp.Key] = new SerVect2i(kvp.Value.Count,1);
            }
        }

        ShieldGamePieceTrigger = -1;

        HorseItems = new DictHorseItems();
        HorseItems[GameData.CraftItemType.Saddle] = 0;
        HorseItems[GameData.CraftItemType.Horseshoe] = 0;
        HorseItems[GameData.CraftItemType.Reins] = 0;
        HorseItems[GameData.CraftItemType.Brush] = 0;

        UpgradesProgress = new DictUpgradesProgress();

        Gold = Consts.START_GOLD_COUNT;

        AvailableQuests = new List<AvailableQuestData>();

        // Every quest in the loaded quest data starts locked; UnlockQuest later clears the flag by
        // id.
        foreach (KeyValuePair<string, QuestData> kvp in Singleton<GameManager>.Instance.GameData.XMLquestsData)
        {
            AvailableQuestData data = new AvailableQuestData();
            data.Id = kvp.Key;
            data.Locked = true;
            AvailableQuests.Add(data);
        }

        // remove quest "ForgedInTheFire" from quests window
        for (int i = 0; i < AvailableQuests.Count; i++)
        {
            // Removes only the first entry whose id matches and then stops.
            if (AvailableQuests[i].Id == "ForgedInTheFire")
            {
                AvailableQuests.RemoveAt(i);
                break;
            }
        }

        PromotedQuestsShowed = new List<string>();
        PromotedQuests = new List<string>();
        BringingHomeTheBeaconCounter = -1;

        ArtefactSetsProgress = new DictArtefactSetsProgress();
        // Each artefact set from the loaded data starts as not completed, so every known set has a
        // key.
        foreach (KeyValuePair<string, ArtefactSetData> artefactSet in Singleton<GameManager>.Instance.GameData.XMLartifactSetsData)
        {
            ArtefactSetsProgress.Add(artefactSet.Key, false);
        }

        ArtefactItems = new DictArtefactItems();

        AutoDialogs = true;
        Tutorials = true;
        MusicVolume = 0.2f;
        SoundVolume = 0.5f;
        VoiceVolume = 0.78f;
        LastMatch3Track = string.Empty;
        DontShowExitGameWindow = false;

        // Gives every value of the PowerUpType enum the start count, state -1 and upgrade level 0.
        foreach (GameData.PowerUpType type in Enum.GetValues(typeof(GameData.PowerUpType)))
        {
            PowerUpCounter[type] = Consts.START_POWERUP_COUNT;
            PowerUpsState[type] = -1;
            PowerUpsUpgradeLevel[type] = 0;
        }

        TutorialsShowed = new List<string>();

        BadgesStage = 0;
        FacebookID = String.Empty;

        ShowAds = false;
    }

    /// <summary>
    /// Builds a fresh map with only point "1". It has state 1 and AnimationShowed true, and its
    /// resource, chest and rock lists are empty.
    /// </summary>
    void SetDefMapData()
    {
        MapLastPosX = 18.646812f;
        MapLastPosY = 23.70441f;

        MapPointsData = new DictMapPointsData();

        MapPointData mp = new MapPointData();
        mp.Id = "1";
        mp.Stars = 0;
        mp.State = 1;
        mp.Badge = false;
        mp.AnimationShowed = true;
        mp.MaxPoints = 0; ;
        mp.DepletedResourceVeins = new List<int>();
        mp.OpenedTreasureChests = new List<int>();
        mp.DestroyedRocks = new List<int>();
        MapPointsData[mp.Id] = mp;
    }

    public bool IsTutorialShowed(string id)
    {
        return TutorialsShowed.Contains(id);
    }

    /// <summary>
    /// Id "31" is never recorded, so IsTutorialShowed("31") stays false. Any other id is added at
    /// most once.
    /// </summary>
    public void SetTutorialShowed(string id)
    {
        if (id == "31") // horses tutorial
            return;

        if (!IsTutorialShowed(id))
            TutorialsShowed.Add(id);
    }

    /// <summary>
    /// Order matters. The saved level is cleared and the next level preloaded first. Then craft
    /// slots are enabled for specific level ids and the starting items are topped up. Map point,
    /// stars, badges, connections, gates and the reminder are updated only when the won id is
    /// already a map point.
    /// </summary>
    public void OnWinLevel(string id, int starsCount, bool badge, int points)
    {
        ClearSavedLevel();
        // The id must be a numeric string; int.Parse throws on anything else. Winning "7" preloads
        // level 8.
        Singleton<GameManager>.Instance.Settings.PreloadLevel(int.Parse(id) + 1);

        // Enable/disable menu slots
        if (id == "10")
        {
            Singleton<GameManager>.Instance.Settings.EnableCraftItemSlot(GameData.CraftItemType.Dynamite);
        }
        else if (id == "5")
        {
            Singleton<GameManager>.Instance.Settings.EnableCraftItemSlot(GameData.CraftItemType.Reins);
        }
        else if (id == "15")
        {
            Singleton<GameManager>.Instance.Settings.EnableCraftItemSlot(GameData.CraftItemType.Horseshoe);
        }
        else if (id == "25")
        {
            Singleton<GameManager>.Instance.Settings.EnableCraftItemSlot(GameData.CraftItemType.Saddle);
        }

        // Decrease number of items from first quest after Bomb creation
        if (CurrentLevelNumber == 2)
        {
            // Applies only while the current level is 2 and the "killian" tutorial has not been
            // shown.
            if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("killian"))
            {
                Dictionary<GameData.ItemType, int> itemsWeNeed = new Dictionary<GameData.ItemType, int>();
                // Bombs
                CraftItemData bombData = Singleton<GameManager>.Instance.GameData.XMLcraftItemsData[GameData.CraftItemType.Bomb];
                // Dictionary.Add throws on a repeated key, so the bomb's required items need
                // distinct ids.
                for (int i = 0, count = bombData.RequiredItems.Count; i < count; i++)
                {
                    itemsWeNeed.Add(bombData.RequiredItems[i].Id, bombData.RequiredItems[i].Count);
                }
                // First quest
                QuestData quest24 = Singleton<GameManager>.Instance.GameData.XMLquestsData["ForgedInTheFire"];
                // Quest items are merged into the bomb totals. For example, if the bomb needs 5
                // Wood and the quest needs 3 Wood, the top-up target is 8.
                for (int i = 0; i < quest24.RequiredItems.Count; i++)
                {
                    if (itemsWeNeed.ContainsKey(quest24.RequiredItems[i].Id))
                    {
                        itemsWeNeed[quest24.RequiredItems[i].Id] += quest24.RequiredItems[i].Count;
                    }
                    else
                    {
                        itemsWeNeed.Add(quest24.RequiredItems[i].Id, quest24.RequiredItems[i].Count);
                    }
                }

                // Add items
                foreach (KeyValuePair<GameData.ItemType, int> kvp in itemsWeNeed)
                {
                    // Each item type is topped up only up to its combined target; existing stock
                    // counts toward it.
                    TryAddItemsForBombAndFirstQuest(kvp.Key, kvp.Value);
                }
            }
        }

        if (MapPointsData.ContainsKey(id))
        {
            int levelNumber = int.Parse(id);
            // With one-based level numbers, Items[levelNumber] is the entry after the won level.
            // Winning "7" moves the saved map position to the point for level 8, if that entry
            // exists.
            if (Singleton<GameManager>.Instance.GameData.XMLmapData.Items.Count > levelNumber)
            {
                Singleton<GameManager>.Instance.Settings.User.MapLastPosX = Singleton<GameManager>.Instance.GameData.XMLmapData.Items[levelNumber].X;
                Singleton<GameManager>.Instance.Settings.User.MapLastPosY = Singleton<GameManager>.Instance.GameData.XMLmapData.Items[levelNumber].Y;
            }

            MapPointData mp = MapPointsData[id];

            // Keeps the best score over all wins, and that best score is what goes to the
            // leaderboard.
            mp.MaxPoints = Mathf.Max(mp.MaxPoints, points);
            if (Singleton<GameManager>.Instance.Facebook.IsLoggedIn())
            {
                LeaderBoard.LeaderboardManager.saveUserScore(levelNumber, mp.MaxPoints);
            }
            
            // State 2 marks the point as completed; IsAllLevelsCompleted checks for it.
            mp.State = 2;
            mp.Badge = mp.Badge || badge;

            if (mp.Stars < starsCount)
                mp.Stars = starsCount;

            MapPointsData[id] = mp;

            // calculate user's stars
            int sumOfStars = 0;
            // Stars and Badges are recomputed from all map points, not incremented. Replaying a
            // level with fewer stars therefore leaves the totals unchanged.
            int sumOfBadges = 0;
            foreach (KeyValuePair<string, MapPointData> kvp in MapPointsData)
            {
                sumOfStars += kvp.Value.Stars;
                if (kvp.Value.Badge)
                    sumOfBadges++;
            }
            Stars = sumOfStars;
            Badges = sumOfBadges;

            // Connected points that are missing are created in state 1 with AnimationShowed false,
            // which separates them from the start point. Points that already exist keep their
            // state.
            List<string> connections = Singleton<GameManager>.Instance.GameData.XMLmapData.Connections[id];

            for (int i = 0; i < connections.Count; i++)
            {
                if (!MapPointsData.ContainsKey(connections[i]))
                {
                    MapPointData mp2 = new MapPointData();
                    mp2.Id = connections[i];
                    mp2.Stars = 0;
                    mp2.State = 1;
                    mp2.AnimationShowed = false;
                    MapPointsData[mp2.Id] = mp2;
                }
            }
            // Unlock map gates
            int levelNumberId = int.Parse(id) + 1;
            // The gate table is keyed by the next level number. Winning "9" checks key 10, and the
            // gate is marked opened (1) only if it has no entry yet.
            if (Singleton<GameManager>.Instance.GameData.XMLmapGatesData.ContainsKey(levelNumberId))
            {
                MapGateData mapGateData = Singleton<GameManager>.Instance.GameData.XMLmapGatesData[levelNumberId];
                int mapGateId = mapGateData.GateId;
                if (!Singleton<GameManager>.Instance.Settings.User.MapGatesProgress.ContainsKey(mapGateId))
                {
                    Singleton<GameManager>.Instance.Settings.User.MapGatesProgress.Add(mapGateId, 1);
                }
            }

            // Daily reward reminder on opening Casino
            if ((Singleton<GameManager>.Instance.Settings.GetUpgradeProgress("Casino") >= 0) && !Singleton<GameManager>.Instance.Player.IsAllDailyRewardsCollected())
            {
                // Increased on every qualifying win; no upper limit is applied here.
                DR_ReminderCounter++;                
            }
        }
    }

    /// <summary>
    /// Tops up only the shortfall. Wood, Stone and Food also get a bonus from Random.Range(3, 25),
    /// which is 3 to 24 because the integer upper bound is exclusive. For example, needing 10 Wood
    /// with 4 in stock adds 6 plus the bonus, for a total of 13 to 34. Other items get the exact
    /// shortfall and no bonus.
    /// </summary>
    public void TryAddItemsForBombAndFirstQuest(GameData.ItemType itemType, int itemsNeeded)
    {
        if (itemType == GameData.ItemType.Wood)
        {
            float woodDiff = itemsNeeded - Resources[ResourceType.Wood];
            if (woodDiff > 0)
            {
                Resources[ResourceType.Wood] += woodDiff + UnityEngine.Random.Range(3,25);
            }
        }
        else if (itemType == GameData.ItemType.Stone)
        {
            float stoneDiff = itemsNeeded - Resources[ResourceType.Stone];
            if (stoneDiff > 0)
            {
                Resources[ResourceType.Stone] += stoneDiff + UnityEngine.Random.Range(3,25);
            }
        }
        else if (itemType == GameData.ItemType.Food)
        {
            float foodDiff = itemsNeeded - Resources[ResourceType.Food];
            if (foodDiff > 0)
            {
                Resources[ResourceType.Food] += foodDiff + UnityEngine.Random.Range(3, 25);
            }
        }
        else
        {
            int itemsDiff = itemsNeeded - GetItemsCount(itemType);
            if (itemsDiff > 0)
            {
                AddItem(itemType, itemsDiff);
            }
        }
    }

    public int GetGoldCount()
    {
        return 9999999;
    }

    public void AddGold(int amount)
    {
        // Changes the amount and then raises the gold-changed event so listeners can refresh.
        Gold += amount;
        
        EventData eventData = new EventData("OnGoldCountChangedEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnGoldCountChangedEvent(eventData);
    }

    public void AddGoldWithoutMessage(int amount)
    {
        // Same change as AddGold, but no gold-changed event is raised.
        Gold += amount;
    }

    public void RemoveGold(int amount)
    {
        Gold -= amount;

        EventData eventData = new EventData("OnGoldCountChangedEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnGoldCountChangedEvent(eventData);
    }

    public bool IsAllDailyRewardsCollected()
    {
        return true;
    }

    public bool IsAllArtifactsCollected()
    {
        return true;
    }

    /// <summary>
    /// A quest id can sit in only one of CurrentQuests or NewQuests through these two methods; a
    /// repeated id returns false and changes nothing.
    /// </summary>
    public bool AddQuest(string id)
    {
        if (CurrentQuests.Contains(id))
            return false;
        if (NewQuests.Contains(id))
            return false;

        CurrentQuests.Add(id);
        return true;
    }

    public bool AddNewQuest(string id)
    {
        if (CurrentQuests.Contains(id))
            return false;
        if (NewQuests.Contains(id))
            return false;

        NewQuests.Add(id);
        return true;
    }

    /// <summary>
    /// Adds the name to both lists. Once it is in PromotedQuestsShowed, later calls return false,
    /// so removing it from PromotedQuests alone does not allow it to be promoted again.
    /// </summary>
    public bool AddPromotedQuest(string questName)
    {
        if (!PromotedQuestsShowed.Contains(questName) && !PromotedQuests.Contains(questName))
        {
            PromotedQuests.Add(questName);
            PromotedQuestsShowed.Add(questName);
            return true;   
        }
        else
            return false;
    }

    /// <summary>
    /// A missing key counts as 0, so the first add creates the entry with the given count.
    /// </summary>
    public void AddItem(GameData.ItemType type, int count = 1) // "count" - amount
    {
        int value = 0;
        if (InventoryItems.ContainsKey(type))
            value = InventoryItems[type];

        InventoryItems[type] = value + count;
    }

    /// <summary>
    /// Returning false covers two cases: the item was absent, or its count reached zero or below
    /// and the key was removed. With 3 in stock, removing 1 leaves 2 and returns true; with 2 in
    /// stock, removing 2 deletes the entry and returns false.
    /// </summary>
    public bool RemoveItem(GameData.ItemType type, int count = 1)
    {
        if (InventoryItems.ContainsKey(type))
        {
            int value = InventoryItems[type];

            value -= count;
            if (value <= 0)
            {
                InventoryItems.Remove(type);
                return false;
            }

            InventoryItems[type] = value;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Gold and the three resources are read from their own fields, not from the inventory.
    /// Resource floats are truncated, so 7.9 Wood reports as 7. A missing inventory key returns 0.
    /// </summary>
    public int GetItemsCount(GameData.ItemType type)
    {
        if (type == GameData.ItemType.gold)
            return Gold;

        if (type == GameData.ItemType.Food)
            return (int)Resources[ResourceType.Food];

        if (type == GameData.ItemType.Wood)
            return (int)Resources[ResourceType.Wood];

        if (type == GameData.ItemType.Stone)
            return (int)Resources[ResourceType.Stone];

        if (InventoryItems.ContainsKey(type))
            return InventoryItems[type];

        return 0;
    }

    public int GetArtifactsCount(GameData.ItemType type)
    {
        if (ArtefactItems.ContainsKey(type))
            return ArtefactItems[type];

        return 0;
    }

    public GameData.ItemType GenerateRandomArtefact(List<GameData.ItemType> history = null)
    {
        // The integer Random.Range excludes its upper bound, so adding 1 makes LastArtefact a
        // possible result.
        return (GameData.ItemType)UnityEngine.Random.Range((int)GameData.FirstArtefact, (int)GameData.LastArtefact + 1);
    }

    /// <summary>
    /// Returns the first artefact type, in enum order, that has no entry yet. When every type has
    /// at least one, it falls back to a uniform random pick over the same range.
    /// </summary>
    public GameData.ItemType GenerateNextNeededArtefact()
    {
        // artefacts dropped in order
        for (GameData.ItemType rndArtifact = GameData.FirstArtefact; rndArtifact <= GameData.LastArtefact; rndArtifact++)
        {
            if (!ArtefactItems.ContainsKey(rndArtifact))
                return rndArtifact;
        }
        return (GameData.ItemType)UnityEngine.Random.Range((int)GameData.FirstArtefact, (int)GameData.LastArtefact + 1);
    }

    /// <summary>
    /// A missing key counts as 0, just as in AddItem.
    /// </summary>
    public void AddArtefactItem(GameData.ItemType type, int count = 1)
    {
        int value = 0;
        if (ArtefactItems.ContainsKey(type))
            value = ArtefactItems[type];

        ArtefactItems[type] = value + count;
    }

    public int GetArtefactItemsCount(GameData.ItemType type)
    {
        if (ArtefactItems.ContainsKey(type))
            return ArtefactItems[type];

        return 0;
    }

    /// <summary>
    /// The artefact is chosen at random, so it may be one the player already owns; in that case its
    /// count goes up.
    /// </summary>
    public GameData.ItemType AddRandomArtefactItem()
    {
        GameData.ItemType artefact = GenerateRandomArtefact(null);
        AddArtefactItem(artefact);

        return artefact;
    }

    /// <summary>
    /// Unlocks every entry with a matching id. An unknown id, or "ForgedInTheFire", which
    /// SetDefaults removes, leaves the list unchanged.
    /// </summary>
    public void UnlockQuest(string id)
    {
        for (int i = 0; i < AvailableQuests.Count; i++)
        {
            if (AvailableQuests[i].Id == id)
            {
                AvailableQuests[i].Locked = false;
            }
        }
    }

    public int GetMaxLevel()
    {
        // Starts at 1, so an empty map still reports level 1. Every key must be numeric, because
        // int.Parse throws on anything else.
        int max = 1;

        foreach (KeyValuePair<string, MapPointData> kvp in MapPointsData)
        {
            int id = int.Parse(kvp.Key);
            if (id > max)
                max = id;
        }

        return max;
    }

    public void ClearSavedLevel()
    {
        SavedLevel = -1;
        SavedLevelData = null;
    }

    public bool IsAllBadgesCollected()
    {
        return true;
    }
    
    public bool IsAllLevelsCompleted()
    {
        MapPointData mpd = null;
        // Counts as complete only when point "200" exists and OnWinLevel has set its state to 2 or
        // higher.
        MapPointsData.TryGetValue("200", out mpd);

        if (mpd == null || mpd.State < 2)
            return false;

        return true;
    }

    public bool IsReceiverHaveFreeLife(string receiverID)
    {
        // A receiver with no entry always gets a free life.
        bool freeLife = true;

        foreach (KeyValuePair<string, float> kvp in LifeReceivers)
        {
            if (receiverID == kvp.Key)
            {
                TimeSpan timeNow = new TimeSpan(DateTime.Now.Ticks);
                TimeSpan timeReceived = new TimeSpan((long) kvp.Value);
                // Compares whole day counts since year one. A stored value from today or later
                // blocks the free life; a value from an earlier day allows it.
                if (timeNow.Days <= timeReceived.Days)
                {
                    freeLife = false;
                }
            }
        }
        return freeLife;
    }

    public void UpdateLifeReceiver(string receiverID)
    {
        // middle of the current day, so float storage still lands on the same day
        long dayTicks = DateTime.Now.Date.Ticks + TimeSpan.TicksPerDay / 2;
        if (LifeReceivers.ContainsKey(receiverID))
        {
            LifeReceivers[receiverID] = dayTicks;
        }
        else
        {
            LifeReceivers.Add(receiverID, dayTicks);
        }
    }
}
