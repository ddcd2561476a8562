/// <summary>
/// TT_None is -1, so TT_Normal_1 is 0 and default(TileType) is TT_Normal_1, not TT_None.
/// </summary>
public enum TileType
{
	TT_None = -1,
	TT_Normal_1 = 0,
	TT_Normal_2,
	TT_Dirt,
	TT_TopDirt, // delete grass too
	TT_Ground,
	TT_Grass,
	TT_Sand,
	TT_Crate,
	TT_LevelTile,
    TT_ItemRock,
	// Range bounds: the ground layers lie above TT_Empty and below TT_Bonus.
	TT_Empty = TT_Normal_2,
	TT_Bonus = TT_LevelTile,
	TT_MaxDontBlowUpTypes = TT_LevelTile
}
