/*
 * Game-wide constants: application and saved-settings versions, starting amounts for a new user,
 * lives, rewards, the number of leaderboard entries filled with friends or made-up players,
 * sorting layer names and the music switching rule.
 */
using UnityEngine;

public class Consts
{
	/// <summary>
	/// Written into every save; a save from a higher version logs that an update is available.
	/// </summary>
	public const int APP_VERSION = 100;

	/// <summary>
	/// Layout version of the saved settings; older saves are upgraded step by step up to it.
	/// </summary>
	public const int SETTINGS_STRUCTURE_VERSION = 84;

	/// <summary>
	/// Number of levels on the world map; the map narrows it to the zones already reached.
	/// </summary>
	public static int LEVELS_COUNT = 150;

	// Starting amounts for a new user
	public static int START_GOLD_COUNT = 100;
	public static int START_FEATHERS_COUNT = 1;
	public static int START_TOKENS_COUNT = 1;
	public static int START_TICKETS_COUNT = 0;
	public static int START_POWERUP_COUNT = 3;

	/// <summary>
	/// Lives refill up to this count.
	/// </summary>
	public static int MAX_LIVES_COUNT = 5;

	/// <summary>
	/// Slot tokens given when the slot machine is unlocked on the map.
	/// </summary>
	public static int UNLOCK_TOKENS_COUNT = 3;

	/// <summary>
	/// How many units of one resource the trader takes for one unit of another.
	/// </summary>
	public static int ConvertResourcesRate = 10;

	/// <summary>
	/// Gold paid instead of an artifact once every artifact is owned; a quest's reward info is text,
	/// so this is the amount as text.
	/// </summary>
	public static string REWARD_FOR_ARTIFACT = "50";

	/// <summary>
	/// Range, both ends included, of the resources a completed chip sequence pays.
	/// </summary>
	public static int SEQUENCE_REWARD_MIN = 5;
	public static int SEQUENCE_REWARD_MAX = 10;

	/// <summary>
	/// Entries of a level's leaderboard: friends first, made-up players for the rest.
	/// </summary>
	public static int FAKE_ACCAUNTS_COUNT = 5;

	/// <summary>
	/// Most friends one request (a life, an invite, an artifact) may go to.
	/// </summary>
	public static int FB_MAX_SELECTED_RECIPIENTS = 50;

	public static string SORTING_LAYER_TOPEFFECTS = "TopEffects";
	public static string SORTING_LAYER_UNDERUIEFFECTS = "UnderUIEffects";

	/// <summary>
	/// True: a scene's main window switches the music when it starts. False: the window that leaves
	/// the scene (play, statistic) switches it before the load.
	/// </summary>
	public static bool SWITCH_MUSIC_IN_START = true;
}
