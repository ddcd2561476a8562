/*
 * Holds global UI constants: a text colour, slide positions and easing for window tweens, timings
 * for flying obstacle effects, and three lookup sets. FORM_ID, POP_UP_ID and SCENE_ID start with
 * NONE = -1 and then count from 0. Each real value is therefore the index into its name array and,
 * for forms and popups, into its type array as well. Adding an entry means appending it to the
 * enum and to every parallel array at the same position.
 */
using UnityEngine;

public class UIConsts 
{
	/// <summary>
	/// The 0-255 channel values are divided by 255 to get Unity's 0-1 range.
	/// </summary>
	public static Color MATCH_POPUP_TEXT_COLOR = new Color(51.0f / 255.0f, 46.0f / 255.0f, 34.0f / 255.0f);
	/// <summary>
	/// A Vector2 is stored in a Vector3, so z is 0; only y is read below.
	/// </summary>
	public static Vector3 DESIGN_RESOLUTION = new Vector2(1366, 768);

	/// <summary>
	/// START sits one design height, 768, above STOP, so tweens between the two slide a window down
	/// into place or up out of view.
	/// </summary>
	public static Vector3 START_POSITION = new Vector3(0, DESIGN_RESOLUTION.y, 0);
	public static Vector3 STOP_POSITION = new Vector3(0, 0, 0);

	/// <summary>
	/// Back easing overshoots: easeOutBack runs past the end when showing, and easeInBack pulls
	/// back before moving when hiding.
	/// </summary>
	public static LeanTweenType SHOW_EASE = LeanTweenType.easeOutBack;
	public static LeanTweenType HIDE_EASE = LeanTweenType.easeInBack;
	
	/// <summary>
	/// In seconds: a show waits 0.1 s and then takes 0.35 s; a hide starts at once and also takes
	/// 0.35 s.
	/// </summary>
	public static float SHOW_DELAY_TIME = 0.1f;
	public static float HIDE_DELAY_TIME = 0;
	public static float SHOW_TWEEN_TIME = 0.35f;
	public static float HIDE_TWEEN_TIME = 0.35f;
	
	public static float SCROLL_TIME = 0.2f;
	public static LeanTweenType SCROLL_EASE = LeanTweenType.easeOutCubic;
	
	public static float ANTI_MULTI_CKLICK_TIMEOUT = 0.4f; // 400ms
	
	public static bool ENABLED_INTERACTABLE = true;

	/// <summary>
	/// NONE = -1 never indexes the arrays; SHOP is 0 and each later member is one higher, e.g.
	/// TUTOR is 23, matching "tutor" at FORM_NAMES[23].
	/// </summary>
	public enum FORM_ID : int
	{
		NONE = -1,
		SHOP = 0,
		MAIN_MENU,
		OPTIONS_WINDOW,
		EXIT_GAME_WINDOW,
		MATCH3_MAIN_MENU,
		BLACKSMITH,
		INVENTORY,
		MAP_MAIN_MENU,
		STATISTIC_WINDOW,
		PLAY_WINDOW,
		QUEST_WINDOW,
		NOMOVE_WINDOW,
		ARTEFACTS_WINDOW,
		HORSE_SELECTION,
		INPUT_WINDOW,
		NEW_USER_WINDOW,
		USER_SELECTION_WINDOW,
		CONFIRM_WINDOW,
		CREDITS,
		/// <summary>
		/// The name string for this member is reshuffle_text_animation, not a lower-cased copy of
		/// the member name.
		/// </summary>
		RESHUFFLE_ANIMATION,
		HELP,
		AFTERQUEST_WINDOW,
		SLOT_MACHINE,
		TUTOR,
		DAILY_REWARDS,
		FINISHLEVEL_WINDOW,
		POWERUP_BUY,
		SPECIAL_PLAY_WINDOW,
		TEMP_WINDOW,
		SPLASH_WINDOW,
		RESURRECT_WINDOW,
		CHALLENGE_PLAY_WINDOW,
		CHALLENGE_STATISTIC_WINDOW,
		CAVE_STATISTIC_WINDOW,
		MORE_GAMES,
		ARTIFACT_COLLECTED,
		CHALLENGE_MAIN_MENU,
		LEADERBOARD,
		HORSE_STATE,
		OUTRO,
		SIMPLE_SLOT_MACHINE,
		SELECTFRIENDS_WINDOW,
		CONNECTFACEBOOK_WINDOW,
		CONFIRM_WINDOW_BIG,
		PURCHASE_FADER,
		REMOVE_ADS_WINDOW
	}

	/// <summary>
	/// Indexed by FORM_ID, e.g. MATCH3_MAIN_MENU at 4 gives match_3_main_menu, the name the
	/// treasure chest popup looks up.
	/// </summary>
	public static string[] FORM_NAMES = {
		"shop",
		"main_menu",
		"options_window",
		"exit_game_window",
		"match_3_main_menu",
		"blacksmith",
		"inventory",
		"map_main_menu",
		"statistic_window",
		"play_window",
		"quest_window",
		"nomove_window",
		"artefacts_window",
		"horse_selection",
		"input_window",
		"new_user_window",
		"user_selection_window",
		"confirm_window",
		"credits",
		"reshuffle_text_animation",
		"help",
		"afterquest_window",
		"slot_machine",
		"tutor",
		"daily_rewards",
		"finishlevel_window",
		"powerup_buy",
		"special_play_window",
		"temp_window",
		"splash_window",
		"resurrect_window",
		"challenge_play_window",
		"challenge_statistic_window",
		"cave_statistic_window",
		"more_games",
		"artifact_collected",
		"challenge_main_menu",
		"leaderboard",
		"horse_state",
		"outro",
		"simple_slot_machine",
		"select_friends_window",
		"connect_facebook_window",
		"confirm_window_big",
		"purchase_fader",
		"remove_ads_window"
	};

	/// <summary>
	/// Controller type for each FORM_ID in the same order; TutorUIController sits at index 23.
	/// </summary>
	public static System.Type[] CLASS_NAMES = { 
		typeof(ShopUIController),
		typeof(MainMenuUIController),
		typeof(OptionsWindowUIController),
		typeof(ExitGameWindowUIController),
		typeof(Match3MainMenuWindowUIController),
		typeof(BlacksmithUIController),
		typeof(InventoryUIController),
		typeof(MapMainMenuWindowUIController),
		typeof(StatisticWindowUIController),
		typeof(PlayWindowUIController),
		typeof(QuestWindowUIController),
		typeof(NoMoveWindowUIController),
		typeof(ArtefactsWindowUIController),
		typeof(HorseSelectionUIController),
		typeof(InputWindowUIController),
		typeof(NewUserWindowUIController),
		typeof(UserSelectionWindowUIController),
		typeof(ConfirmWindowUIController),
		typeof(CreditsUIController),
		typeof(ReshuffleAnimationController),
		typeof(HelpUIController),
		typeof(AfterQuestWindowUIController),
		typeof(SlotMachineUIController),
		typeof(TutorUIController),
		typeof(DailyRewardsUIController),
		typeof(FinishLevelWindowController),
		typeof(PowerupBuyWindowUIController),
		typeof(SpecialPlayWindowUIController),
		typeof(TempWindowUIController),
		typeof(SplashWindowUIController),
		typeof(ResurrectWindowUIController),
		typeof(ChallengePlayWindowController),
		typeof(ChallengeStatisticWindowController),
		typeof(CaveStatisticWindowUIController),
		typeof(MoreGamesUIController),
		typeof(ArtifactCollectedUIController),
		typeof(ChallengeMainMenuWindowUIController),
		typeof(LeaderboardUIController),
		typeof(HorseStateUIController),
		typeof(OutroUIController),
		typeof(SimpleSlotMachineUIController),
		typeof(SelectFriendsUIController),
		typeof(ConnectFacebookWindowUIController),
		typeof(ConfirmWindowBigUIController),
		typeof(PurchaseFaderUIController),
		typeof(RemoveAdsWindowUIController)
	};


	/// <summary>
	/// Flight timing for obstacle effects, in seconds and with no delay; the treasure chest popup
	/// sums delay and tween time for its bag event.
	/// </summary>
	public static float EFFECTS_FLY_OBSTACLE_TWEEN_TIME = 0.9f;
	public static float EFFECTS_FLY_OBSTACLE_DELAY_TIME = 0;
	public static float EFFECTS_FLY_OBSTACLE_DELTA_HEIGHT = 10;
	public static LeanTweenType EFFECTS_FLY_OBSTACLE_EASE = LeanTweenType.easeInCubic;
	/// <summary>
	/// Relocation is a shorter 0.3 s move with the same cubic ease-in.
	/// </summary>
	public static float EFFECTS_RELOCATION_OBSTACLE_TWEEN_TIME = 0.3f;
	public static float EFFECTS_RELOCATION_OBSTACLE_DELAY_TIME = 0;
	public static LeanTweenType EFFECTS_RELOCATION_OBSTACLE_EASE = LeanTweenType.easeInCubic;

	/// <summary>
	/// Same -1 NONE scheme: TREASURE_CHEST_POP_UP is 1, which selects treasure_chest_pop-up and
	/// TreasureChestPopUpUIController at index 1 of the two arrays below.
	/// </summary>
	public enum POP_UP_ID : int
	{
		NONE = -1,
		OBSTACLE_POP_UP = 0,
		TREASURE_CHEST_POP_UP,
		GATES_POP_UP,
		CAUTION_POP_UP 
	}
	
	
	
	public static string[] POP_UP_NAMES = {
		"obstacle_pop-up",
		"treasure_chest_pop-up",
		"gates_pop-up",
		"caution_pop-up"
	};
	
	public static System.Type[] CLASS_POP_UP_NAMES = {
		typeof(ObstaclePopUpUIController),
		typeof(TreasureChestPopUpUIController),
		typeof(GatesPopUpUIController),
		typeof(CautionPopUpUIController)
	};

	/// <summary>
	/// Scene ids index SCENE_NAMES, e.g. MATCH3 is 3, which names GameBoardScene; this set has no
	/// type array.
	/// </summary>
	public enum SCENE_ID : int
	{
		NONE = -1,
		STARTSCENE=0,
		MAINMENU,
		MAP,
		MATCH3,
		MATCH3_CHALLANGE,
		DEBUG_LEVELLIST,
		MAP_EDITOR_SCENE,
		CREDITS_SCENE,
		TEMP_SCENE,
		SPLASH_SCENE
	}
	
	public static string[] SCENE_NAMES = {
		"StartGameScene",
		"MainMenu",
		"MapScene",
		"GameBoardScene",
		"GameBoardChallengeScene",
		"LevelsListScene",
		"MapeditorScene",
		"CreditsScene",
		"TempScene",
		"SplashScene"
	};
}
