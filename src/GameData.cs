/*
 * The game's static data: the enums every system shares (items, power-ups, craft items, rewards,
 * shop items, daily rewards, horse states, chip upgrades), the item name helpers, and the tables
 * read once from the XML files under Resources/Data when GameManager makes its GameData.
 * Each XML element carries a record's public fields as attributes of the same names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;
using UnityEngine;

/// <summary>
/// Built once; the constructor fills every public table, and no method here changes them
/// afterwards, so the loaders run only at construction.
/// </summary>
public class GameData
{
    /// <summary>
    /// Order matters: bandage..Strainer are the inventory items a new user starts with at zero,
    /// bandage..main_quest_fail_asic are the ones the inventory window pages, and the artifacts
    /// run from HouseWinderfall (70) to HousRuins (111), the last before MAX_ITEM.
    /// </summary>
    public enum ItemType
    {
        None = -1,
        /// <summary>
        /// None takes -1, so bandage is 0 and each following name counts up by one, ending with
        /// OB_torch at 45.
        /// </summary>
        bandage,
        coal,
        arcane_cinders,
        iron_ore,
        rope,
        nails,
        herbs,
        candle,
        cloth,
        leather,
        honey,
        wheat,
        glass,
        ink,
        parchment,
        bell,
        gemstone,
        treasure_map,
        eye_of_all_seeing,
        silver_treasure_chest_key,
        gold_treasure_chest_key,
        OilCan,
        Dynamite,
        Strainer,
        main_quest_fail_asic,
        Wood,
        Stone,
        Food,
        gold,
        RP_food,
        RP_stone,
        RP_wood,
        Insta_jump,
        Insta_bomb,
        Insta_fire,
        Insta_lightning,
        Insta_morningstar,
        Insta_tornado,
        PhoenixFeather,
        SlotToken,
        TradeTicket,
        OB_pickaxe,
        OB_axe,
        OB_shovel,
        OB_key,
        OB_torch,

        // artifacts: MapQuestsStrategy draws them as Random.Range(70, 112)
        HouseWinderfall = 70,
        HouseMill,
        HouseBridge,
        HouseTower,
        HouseChapel,
        AncientCoin,
        AncientVase,
        AncientMask,
        AncientScroll,
        AncientIdol,
        KnightHelmet,
        KnightShield,
        KnightSword,
        KnightSpurs,
        KnightBanner,
        SeaShell,
        SeaCompass,
        SeaAnchor,
        SeaSpyglass,
        SeaPearl,
        StarAmulet,
        StarRing,
        StarCrown,
        StarScepter,
        StarOrb,
        ForestAcorn,
        ForestFeather,
        ForestHorn,
        ForestLeaf,
        ForestAntler,
        MinerLamp,
        MinerPick,
        MinerCart,
        HouseTavern,
        BardLute,
        BardFlute,
        BardDrum,
        BardHarp,
        HouseCastle,
        HouseWell,
        HouseGate,
        HousRuins,
        /// <summary>
        /// MAX_ITEM is 112, one past HousRuins at 111, so it can serve as an exclusive upper bound.
        /// </summary>
        MAX_ITEM
    }

    /// <summary>None first: the daily rewards and slot machines skip index 0.</summary>
    public enum PowerUpType
    {
        None = 0,
        Boots,
        Bomb,
        Lightning,
        Tornado,
        Morningstar,
        Fire,
        Wind
    }

    /// <summary>None and SomeLast mark empty blacksmith slots.</summary>
    public enum CraftItemType
    {
        None = 0,
        Bomb,
        Dynamite,
        OilCan,
        PhoenixFeather,
        GoldKey,
        SilverKey,
        Lantern,
        Morningstar,
        MorningstarUpgrade,
        Saddle,
        Horseshoe,
        Reins,
        Brush,
        ShieldGamePiece2,
        ShieldGamePiece3,
        ShieldGamePiece4,
        SomeLast
    }

    /// <summary>Best first; HorseAvatarDock indexes its buttons by the value.</summary>
    public enum HorseState
    {
        Healthy = 0,
        Normal,
        Malnourished,
        Dying
    }

    public enum RewardType
    {
        RT_Gold = 0,
        RT_HardCurrency,
        RT_Live,
        RT_SlotTocken,
        RT_PowerUp,
        RT_Bomb,
        RT_Morningstar,
        RT_MorningstarUpgrade,
        RT_CraftItem,
        RT_Artifact,
        RT_Piece,
        RT_Map,
        RT_Upgrade,
        RT_Blacksmith,
        RT_Casino,
        RT_DowsingRod,
        RT_Extractor,
        RT_Resource,
        RT_RoyalCommendation,
        RT_ShieldGamePiece2,
        RT_ShieldGamePiece3,
        RT_ShieldGamePiece4
    }

    /// <summary>
    /// ItemSlotUIController reads the kind from the value: 0..5 gold, 6..9 feathers, 10 the gold
    /// chest key, 11..13 slot tokens, 14..16 trade tickets.
    /// </summary>
    public enum ShopItemType
    {
        Gold1 = 0,
        Gold2,
        Gold3,
        Gold4,
        Gold5,
        Gold6,
        PhoenixFeather,
        PhoenixFeather2,
        PhoenixFeather3,
        PhoenixFeather4,
        GoldChestKey,
        SlotToken,
        SlotToken2,
        SlotToken3,
        TradeTicket,
        TradeTicket2,
        TradeTicket3
    }

    public enum DailyRewardType
    {
        DRT_Gold = 0,
        DRT_PhoenixFeather,
        DRT_SlotTocken,
        DRT_GoldKey,
        DRT_PowerUp,
        DRT_Artifact
    }

    /// <summary>The values are the ChipUpgrades slots (food 0, wood 1, stone 2, power-up 3).</summary>
    public enum UpgradeChipType
    {
        Food = 0,
        Wood,
        Stone,
        Powerup
    }

    /// <summary>Names of the events raised with an EventData of that name.</summary>
    public static class TriggerEventId
    {
        public const string OnOpenFormNeededEvent = "OnOpenFormNeededEvent";
        public const string OnIntroCompleteEvent = "OnIntroCompleteEvent";
    }

    /// <summary>
    /// IsItemArtefact tests against these two bounds, both inclusive: 70..111 gives 42 artifacts.
    /// </summary>
    public const ItemType FirstArtefact = ItemType.HouseWinderfall;
    public const ItemType LastArtefact = ItemType.HousRuins;

    /// <summary>
    /// Resources.Load paths are relative to a Resources folder and carry no extension, so "Data/" +
    /// "quests" loads Resources/Data/quests.xml as a TextAsset.
    /// </summary>
    public const string DATA_PATH = "Data/";

    public Dictionary<string, QuestData> XMLquestsData = new Dictionary<string, QuestData>();
    public Dictionary<CraftItemType, CraftItemData> XMLcraftItemsData = new Dictionary<CraftItemType, CraftItemData>();
    /// <summary>Per badge stage: x the badges needed, y the gold it gives.</summary>
    public List<Vector2> XMLbadgesData = new List<Vector2>();
    public MapData XMLmapData = new MapData();
    /// <summary>Gates by the number of the level they follow.</summary>
    public Dictionary<int, MapGateData> XMLmapGatesData = new Dictionary<int, MapGateData>();
    public Dictionary<PowerUpType, PowerUpData> XMLPowerUpData = new Dictionary<PowerUpType, PowerUpData>();
    public Dictionary<ShopItemType, ShopItemData> XMLshopItemsData = new Dictionary<ShopItemType, ShopItemData>();
    /// <summary>Per level (index level - 1): the made-up leaderboard scores.</summary>
    public List<FakePointsData> XMLfakePointsData = new List<FakePointsData>();
    public Dictionary<string, ArtefactSetData> XMLartifactSetsData = new Dictionary<string, ArtefactSetData>();
    public Dictionary<string, List<Vector3>> XMLSplineData = new Dictionary<string, List<Vector3>>();
    public Dictionary<string, DialogsData> XMLdialogsData = new Dictionary<string, DialogsData>();
    public CollectibleItemsData XMLItemsData = new CollectibleItemsData();
    public List<string> MoreGamesLinks = new List<string>();
    public List<string> CharactersNames = new List<string>();
    public bool ShowMoreGames;
    public bool ShowLogo;

    /// <summary>
    /// Each loader reads its own file into its own table. A missing file is logged and leaves that
    /// table empty. Malformed XML or a value Parse cannot read throws out of the constructor, and
    /// the loaders after it do not run.
    /// </summary>
    public GameData()
    {
        LoadSettings();
        LoadQuests();
        LoadCraftItems();
        LoadBadges();
        LoadMap();
        LoadMapGates();
        LoadPowerUps();
        LoadShopItems();
        LoadArtifactSets();
        LoadSplines();
        LoadDialogs();
        LoadCollectibleItems();
    }

    #region Item names

    /// <summary>The item named so (the enum name), or None when there is no such item.</summary>
    public static ItemType GetInventoryItemFromString(string name)
    {
        // Null becomes empty and the name is trimmed, so the first-letter check sees the first
        // real character: " coal" gives coal, null gives None.
        string trimmed = name == null ? string.Empty : name.Trim();
        ItemType result;
        // a name only: TryParse alone would also take numbers and comma lists
        if (trimmed.Length > 0 && char.IsLetter(trimmed[0]) && Enum.TryParse<ItemType>(trimmed, out result) &&
            Enum.IsDefined(typeof(ItemType), result))
        {
            // The generic TryParse used here is case-sensitive, so "Coal" or "BANDAGE" falls
            // through to None.
            return result;
        }
        return ItemType.None;
    }

    public static string GetStringFromInventoryItem(ItemType item)
    {
        // The enum name is returned, which GetInventoryItemFromString reads back. An unnamed value
        // such as 50 gives "50", and that maps back to None.
        return item.ToString();
    }

    public static bool IsItemArtefact(ItemType item)
    {
        // None (-1) and MAX_ITEM (112) both fall outside the range and give false.
        return item >= FirstArtefact && item <= LastArtefact;
    }

    public static bool IsItemArtefact(string name)
    {
        return IsItemArtefact(GetInventoryItemFromString(name));
    }

    public static bool IsItemInstaCharger(ItemType item)
    {
        // This covers the six Insta_ names, 32..37, from Insta_jump to Insta_tornado.
        return item >= ItemType.Insta_jump && item <= ItemType.Insta_tornado;
    }

    #endregion

    #region Loading

    private static XmlElement LoadRoot(string name)
    {
        // A missing asset or an empty text is logged and gives null. Children then yields nothing,
        // so that file's table stays empty instead of throwing.
        TextAsset asset = Resources.Load<TextAsset>(DATA_PATH + name);
        if (asset == null || string.IsNullOrEmpty(asset.text))
        {
            Debug.LogError("GameData: no data at Resources/" + DATA_PATH + name);
            return null;
        }
        XmlDocument doc = new XmlDocument();
        // LoadXml throws an XmlException on malformed text, which ends the GameData constructor.
        doc.LoadXml(asset.text);
        return doc.DocumentElement;
    }

    private static IEnumerable<XmlElement> Children(XmlElement parent, string name)
    {
        if (parent == null)
        {
            yield break;
        }
        // Only direct children are visited, and the name must match exactly, case included. Text
        // and comment nodes are skipped by the XmlElement cast.
        foreach (XmlNode node in parent.ChildNodes)
        {
            XmlElement element = node as XmlElement;
            if (element != null && element.Name == name)
            {
                yield return element;
            }
        }
    }

    private static object Parse(Type type, string value)
    {
        if (type == typeof(string))
            return value;
        if (type == typeof(int))
            return int.Parse(value, CultureInfo.InvariantCulture);
        if (type == typeof(float))
            return float.Parse(value, CultureInfo.InvariantCulture);
        // Only "1" or "true" in any case gives true. "yes", "0" and a missing attribute all give
        // false.
        if (type == typeof(bool))
            return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
        // Enum.Parse is case-sensitive, accepts a number such as "3", and throws an
        // ArgumentException on an unknown name.
        if (type.IsEnum)
            return Enum.Parse(type, value);
        // Lists and other field types cannot come from an attribute, so the loaders fill such
        // fields from child elements after Read.
        throw new FormatException("GameData: can't read a " + type.Name + " from \"" + value + "\"");
    }

    /// <summary>Sets each public field named by an attribute of the element; others keep their value.</summary>
    private static T Read<T>(XmlElement element) where T : new()
    {
        // The new record is boxed so that FieldInfo.SetValue changes this one object. It would
        // also do so for a struct T, which the unboxing cast at the end returns.
        object target = new T();
        foreach (XmlAttribute attribute in element.Attributes)
        {
            // The lookup matches public instance fields only, case included. A property or a
            // differently cased attribute lands in the logged branch and is skipped.
            FieldInfo field = typeof(T).GetField(attribute.Name, BindingFlags.Public | BindingFlags.Instance);
            if (field == null)
            {
                Debug.LogError("GameData: " + typeof(T).Name + " has no field " + attribute.Name);
                continue;
            }
            // A value that Parse rejects throws here. Earlier attributes of the same element are
            // already set, but the record is discarded with the exception.
            field.SetValue(target, Parse(field.FieldType, attribute.Value));
        }
        return (T)target;
    }

    private static List<QuestItemData> ReadItems(XmlElement parent)
    {
        List<QuestItemData> items = new List<QuestItemData>();
        foreach (XmlElement element in Children(parent, "item"))
        {
            items.Add(Read<QuestItemData>(element));
        }
        return items;
    }

    /// <summary>A list of item names split by spaces, commas or line breaks.</summary>
    private static List<ItemType> ReadItemNames(XmlElement element)
    {
        List<ItemType> items = new List<ItemType>();
        if (element == null)
        {
            return items;
        }
        // Splitting on spaces, commas, tabs and both line-break characters lets names be listed
        // freely. Example: "coal, rope\n gemstone" gives coal, rope, gemstone.
        foreach (string name in element.InnerText.Split(new char[] { ' ', ',', '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries))
        {
            ItemType item = GetInventoryItemFromString(name);
            // Unknown names are logged and dropped rather than stored as None, so the list holds
            // only real items.
            if (item == ItemType.None)
            {
                Debug.LogError("GameData: unknown item " + name);
                continue;
            }
            items.Add(item);
        }
        return items;
    }

    private void LoadSettings()
    {
        XmlElement root = LoadRoot("game");
        if (root == null)
        {
            return;
        }
        // A missing ShowMoreGames or ShowLogo attribute reads as false.
        ShowMoreGames = (bool)Parse(typeof(bool), root.GetAttribute("ShowMoreGames"));
        ShowLogo = (bool)Parse(typeof(bool), root.GetAttribute("ShowLogo"));
        foreach (XmlElement element in Children(root, "character"))
        {
            // Characters and links are appended in file order. A missing Name or Url attribute
            // adds an empty string.
            CharactersNames.Add(element.GetAttribute("Name"));
        }
        foreach (XmlElement element in Children(root, "moreGames"))
        {
            MoreGamesLinks.Add(element.GetAttribute("Url"));
        }
    }

    private void LoadQuests()
    {
        foreach (XmlElement element in Children(LoadRoot("quests"), "quest"))
        {
            QuestData quest = Read<QuestData>(element);
            // RequiredItems comes from the quest's item children, each read as a QuestItemData,
            // and replaces whatever Read left there.
            quest.RequiredItems = ReadItems(element);
            // The dictionary indexer lets a later quest with the same Id replace an earlier one
            // without an error. The same holds for every keyed table below.
            XMLquestsData[quest.Id] = quest;
        }
    }

    private void LoadCraftItems()
    {
        foreach (XmlElement element in Children(LoadRoot("craft_items"), "craftItem"))
        {
            CraftItemData craftItem = Read<CraftItemData>(element);
            craftItem.RequiredItems = ReadItems(element);
            XMLcraftItemsData[craftItem.Id] = craftItem;
        }
    }

    private void LoadBadges()
    {
        foreach (XmlElement element in Children(LoadRoot("badges"), "badge"))
        {
            // Both attributes are required, since an empty value throws. The ints are stored as
            // Vector2 floats: Badges="10" Gold="250" gives (10, 250).
            XMLbadgesData.Add(new Vector2((int)Parse(typeof(int), element.GetAttribute("Badges")),
                                          (int)Parse(typeof(int), element.GetAttribute("Gold"))));
        }
    }

    private void LoadMap()
    {
        XmlElement root = LoadRoot("map");
        if (root == null)
        {
            return;
        }
        // The root's own attributes replace the default MapData, so the child lists are filled
        // into this new instance.
        XMLmapData = Read<MapData>(root);
        foreach (XmlElement element in Children(root, "point"))
        {
            XMLmapData.AddItemData(Read<MapItemData>(element));
        }
        foreach (XmlElement element in Children(root, "back"))
        {
            XMLmapData.AddBackData(Read<MapBackData>(element));
        }
        foreach (XmlElement element in Children(root, "zone"))
        {
            XMLmapData.Zones.Add(Read<MapZoneData>(element));
        }
        foreach (XmlElement element in Children(root, "levelsBack"))
        {
            XMLmapData.BacksData.Add(Read<MapLevelsBackData>(element));
        }
        foreach (XmlElement element in Children(root, "fakePoints"))
        {
            FakePointsData fakePoints = Read<FakePointsData>(element);
            // The percentages come from the element's text, not from an attribute: "10 25.5,40"
            // gives 10, 25.5 and 40.
            fakePoints.Percentages = new List<float>();
            foreach (string value in element.InnerText.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                fakePoints.Percentages.Add((float)Parse(typeof(float), value));
            }
            // Records are appended in file order, so the XML must list them level by level for the
            // level - 1 index to hold.
            XMLfakePointsData.Add(fakePoints);
        }
        // This is called once, after every point, back, zone and levels-back element has been
        // added.
        XMLmapData.PrepareConnections();
    }

    private void LoadMapGates()
    {
        foreach (XmlElement element in Children(LoadRoot("map_gates"), "gate"))
        {
            MapGateData gate = Read<MapGateData>(element);
            // The gate is keyed by its LevelId attribute.
            XMLmapGatesData[gate.LevelId] = gate;
        }
    }

    private void LoadPowerUps()
    {
        foreach (XmlElement element in Children(LoadRoot("powerups"), "powerup"))
        {
            PowerUpData powerUp = Read<PowerUpData>(element);
            // The power-up is keyed by its Type attribute, read as a PowerUpType name.
            XMLPowerUpData[powerUp.Type] = powerUp;
        }
    }

    private void LoadShopItems()
    {
        foreach (XmlElement element in Children(LoadRoot("shop_items"), "shopItem"))
        {
            ShopItemData shopItem = Read<ShopItemData>(element);
            XMLshopItemsData[shopItem.Id] = shopItem;
        }
    }

    private void LoadArtifactSets()
    {
        foreach (XmlElement element in Children(LoadRoot("artifact_sets"), "set"))
        {
            ArtefactSetData set = Read<ArtefactSetData>(element);
            // The set's attributes come from Read, and its items come from the names in its text.
            set.RequiredItems = ReadItemNames(element);
            XMLartifactSetsData[set.Id] = set;
        }
    }

    private void LoadSplines()
    {
        foreach (XmlElement element in Children(LoadRoot("splines"), "spline"))
        {
            List<Vector3> points = new List<Vector3>();
            foreach (XmlElement point in Children(element, "point"))
            {
                // x and y are required. z is optional and defaults to 0, so 2D splines can omit
                // it.
                points.Add(new Vector3((float)Parse(typeof(float), point.GetAttribute("x")),
                                       (float)Parse(typeof(float), point.GetAttribute("y")),
                                       point.HasAttribute("z") ? (float)Parse(typeof(float), point.GetAttribute("z")) : 0f));
            }
            // A spline without an Id attribute is stored under the empty string.
            XMLSplineData[element.GetAttribute("Id")] = points;
        }
    }

    private void LoadDialogs()
    {
        foreach (XmlElement element in Children(LoadRoot("dialogs"), "dialog"))
        {
            DialogsData dialog = Read<DialogsData>(element);
            foreach (XmlElement speech in Children(element, "speech"))
            {
                // Speeches are appended in file order to the list on the new DialogsData, since
                // Read does not create that list.
                dialog.Speeches.Add(Read<Speech>(speech));
            }
            XMLdialogsData[dialog.Id] = dialog;
        }
    }

    private void LoadCollectibleItems()
    {
        XmlElement root = LoadRoot("items");
        if (root == null)
        {
            return;
        }
        // The element indexer returns the first child of that name, or null. ReadItemNames turns
        // null into an empty list, so an absent section means no items from that source.
        XMLItemsData.ItemsInSilverTreasureChest = ReadItemNames(root["ItemsInSilverTreasureChest"]);
        XMLItemsData.ItemsInGoldTreasureChest = ReadItemNames(root["ItemsInGoldTreasureChest"]);
        XMLItemsData.ItemsInRocks = ReadItemNames(root["ItemsInRocks"]);
        XMLItemsData.ItemsInGroundTiles = ReadItemNames(root["ItemsInGroundTiles"]);
        XMLItemsData.ItemsInCrates = ReadItemNames(root["ItemsInCrates"]);
    }

    #endregion
}
