/*
 * One required entry of a quest or a craft recipe: an item and how many of it.
 */
using System;

[Serializable]
public class QuestItemData
{
    public GameData.ItemType Id;
    public int Count;
}
