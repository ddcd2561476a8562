/*
 * One quest from Resources/Data/quests: who gives it, where its bubble sits on the map (X/Y, or
 * X2/Y2 with Flip), from which level it unlocks (After; Promoted quests are offered first), the
 * items it asks for and its reward.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class QuestData
{
    public string Id;
    public string Giver;
    public float X;
    public float Y;
    public float X2;
    public float Y2;
    public bool Flip;
    public int After;
    public bool Promoted;
    public GameData.RewardType Reward;
    public string RewardInfo = string.Empty;
    public string MapUpgrade = string.Empty;
    public List<QuestItemData> RequiredItems = new List<QuestItemData>();
}
