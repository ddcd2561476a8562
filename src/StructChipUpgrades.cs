/*
 * Indices into UserData.ChipUpgrades: one upgrade level per chip kind, in the order of the chip
 * types (food, wood, stone, power-up, then the shield piece).
 */
public enum StructChipUpgrades
{
	OLDSHIELDPIECE = 4
}
