/*
 * Serializable per-power-up settings, defaulting to no type, zero gold-bar cost and both flags
 * off.
 */
using System;

[Serializable]
public class PowerUpData
{
	public GameData.PowerUpType Type = GameData.PowerUpType.None;
	public bool AttachIconToCursor = false;
	public int GoldBarsCosts = 0;
	public bool RunWithoutClick = false;
}
