/*
 * Holds map, tutorial, horse, music and name-length tuning values in one class. Const members are
 * copied into calling code when it is compiled, while static fields are read at run time and can
 * be reassigned while the game runs.
 */
using UnityEngine;

public class MapConsts
{
	public const float CREDITS_SCROLL_SPEED = 60f;
	public const float CREDITS_SWITCH_DELAY = 5f;
	public const float CREDITS_SWITCH_SPEED = 1f;
	
	public const float DIALOGS_BLUR_SIZE = 2f;
	
	/// <summary>
	/// Level ids are strings, so they compare against level data by exact text.
	/// </summary>
	public const string TUTOR_19_LEVEL = "7";
	public const string TUTOR_20_LEVEL = "14";
	
	public const string TUTOR_29_LEVEL = "9";
	
	public const float ARROW_AT_POINT_X = 0f;
	public const float ARROW_AT_POINT_Y = 1.5f;
	
	/// <summary>
	/// These pairs are x/y offsets; the small values and the values in the hundreds are on
	/// different scales, so they are not interchangeable.
	/// </summary>
	public const float ARROW_AT_INVENTORY_DY = -110f;

	public const float ARROW_AT_RIGHT_X = 470f;
	public const float ARROW_AT_RIGHT_Y = 0f;
	
	public const float ARROW_AT_SLOT_MACHINE_X = 2f;
	public const float ARROW_AT_SLOT_MACHINE_Y = 1.61f;	
	
	public const float ARROW_AT_QUEST_X = 1.5f;
	public const float ARROW_AT_QUEST_Y = 0f;
	
	public const float ARROW_AT_PORTAL_X = 1f;
	public const float ARROW_AT_PORTAL_Y = 0f;
	
	public const float ARROW_AT_BOMB_X = -270f;
	public const float ARROW_AT_BOMB_Y = 140f;

	public const float ARROW_AT_BLACKSMITH_BOTTOM_X = 320f;
	public const float ARROW_AT_BLACKSMITH_BOTTOM_Y = -270f;

	public const float ARROW_AT_SLOT_MACHINE_BUTTON_X = 260f;
	public const float ARROW_AT_SLOT_MACHINE_BUTTON_Y = -100f;

	public const float ARROW_AT_TUTOR_37_X = 384f;
	public const float ARROW_AT_TUTOR_37_Y = 240f;
	
	/// <summary>
	/// UPGRADE_START_Z and UPGRADE_DZ are negative, so each step moves further toward the camera
	/// under Unity's default view.
	/// </summary>
	public static float UNLOCK_UPGRADE_SPEED = 0.5f;
	public static float UPGRADE_START_Z = -1f;
	public static float UPGRADE_DZ = -0.025f;
	
	public static float SCREEN_DX = 2903f;
	public static float SCREEN_DY = 2048f;
	
	public static float MAP_MOVE_TIME = 1.5f;

	/// <summary>
	/// The maximum is exactly 15 times HORSE_DEPLETE_PER_LEVEL (648000 / 43200 = 15).
	/// </summary>
	public static float HORSE_FOOD_MAX_TIME = 648000f;
	public static float HORSE_STAMINA_MAX_TIME = 648000f;
	public static float HORSE_DEPLETE_PER_LEVEL = 43200f;

	public static int MAX_FOOD_TO_FEED_HORSE = 150;
	public static float HORSE_FEED_SPEED = 0.15f; // %/min

	public static float HORSE_STAMINA_SPEED_HORSESHOE = 0.4f;  // %/min
	public static float HORSE_STAMINA_SPEED_SADDLE = 0.5f;  // %/min
	public static float HORSE_STAMINA_SPEED_REINS = 0.3f;  // %/min
	public static float HORSE_STAMINA_SPEED_BRUSH = 0.2f;  // %/min

	/// <summary>
	/// These limits fall in order from healthy through normal to malnourished. A value is meant to
	/// be checked against the highest limit first.
	/// </summary>
	public static float HORSE_HEALTHY_STATE_LIMIT = 0.73333335f;
	public static float HORSE_NORMAL_STATE_LIMIT = 0.4666667f;
	public static float HORSE_MALNOURISHED_STATE_LIMIT = 0.2f;

	/// <summary>
	/// All three positions share z = -5, putting them on one depth layer.
	/// </summary>
	public static Vector3 BLACKSMITH_POSITION = new Vector3(16.06f, 20.31f, -5f);
	public static Vector3 ARTIFACTS_POSITION = new Vector3(19.49f, 24.26f, -5f);
	public static Vector3 SLOT_MACHINE_POSITION = new Vector3(22.65f, 25.86f, -5f);

	public static float QUEST_ADDING_CHANCE = 50f;
	public static float DIALOGS_MUSIC_VOLUME = 0.1f;
	public static float INTRO_MUSIC_VOLUME = 0.25f;
	
	public static int HORSE_NAME_MAX_LENGTH = 15;
	/// <summary>
	/// An integer count, so any comparison against it is exact.
	/// </summary>
	public static int SHIELDS_FOR_ROYAL_COMMENDATION = 500;
	public static float MAP_POINTS_SCALE = 0.6f;
	
	public static int USER_NAME_MAX_LENGTH = 9;

	// Map point states, in the order a point goes through them, and the point types of the map data.
	public const int MPS_BLOCKED = 0;
	public const int MPS_UNLOCKED = 1;
	public const int MPS_ACTIVE = 2;
	public const int MPS_WIN = 3;
	public const string MPT_CAVE = "cave";
	public const string MPT_CHALLENGE = "challenge";
	public const int STARS_TO_WIN = 3;
	
}
