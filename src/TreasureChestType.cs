/// <summary>
/// Treasure chest kinds; TCT_ItemGold is 0 and so is the default value.
/// </summary>
public enum  TreasureChestType
{
	TCT_ItemGold = 0,
	TCT_ItemSilver
}
