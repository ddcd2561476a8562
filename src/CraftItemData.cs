/*
 * Serializable recipe for a craft item: its id, count, slot, start flag and the required items.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
public class CraftItemData
{
    public GameData.CraftItemType Id;
    public int Count;

    public int Slot;
    public bool AtStart;
    /// <summary>
    /// Each entry supplies the Id and Count that BlacksmithPopup shows in a material slot.
    /// </summary>
    public List<QuestItemData> RequiredItems = new List<QuestItemData>();
}
