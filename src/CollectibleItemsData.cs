/*
 * The items a level may hide, by the place that holds them (from Resources/Data/items).
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CollectibleItemsData
{
    public List<GameData.ItemType> ItemsInSilverTreasureChest = new List<GameData.ItemType>();
    public List<GameData.ItemType> ItemsInGoldTreasureChest = new List<GameData.ItemType>();
    public List<GameData.ItemType> ItemsInRocks = new List<GameData.ItemType>();
    public List<GameData.ItemType> ItemsInGroundTiles = new List<GameData.ItemType>();
    public List<GameData.ItemType> ItemsInCrates = new List<GameData.ItemType>();
}
