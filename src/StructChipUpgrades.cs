/*
 * Indices into UserData.ChipUpgrades: one upgrade level per chip kind, in the order of the chip
 * types (food, wood, stone, power-up, then the shield piece).
 */
public enum StructChipUpgrades
{
	FOOD = 0,
	WOOD = 1,
	STONE = 2,
	POWERUP = 3,
	OLDSHIELDPIECE = 4
}
