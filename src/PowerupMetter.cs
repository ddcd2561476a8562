/*
 * The blue-potion meter of the power-up dock: when the player's BluePotionsMeter reaches
 * MAX_FILLER_VALUE, a power-up button can be filled from it.
 */
public class PowerupMetter
{
	public const int MAX_FILLER_VALUE = 100;
}
