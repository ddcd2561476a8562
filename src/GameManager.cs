/*
 * The object that holds the game together. Made in StartGameScene and kept across scene loads, it
 * owns the services the rest of the code reaches through GameManager.Instance (the same object as
 * Singleton<GameManager>.Instance): the saved settings and current player, the event manager, the
 * game data tables, the scene and window flow, the social network, the store, the stats session,
 * and the sprite and prefab caches. On start it loads the saved settings (or makes and saves new
 * ones) and goes on to the main menu. It also routes tutorial hint requests to the tutor window and
 * handles leaving the game.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class GameManager : Singleton<GameManager>
{
	#region Services

	/// <summary>
	/// Saved settings: every user, the current one, level facts; loaded on start.
	/// </summary>
	public ZPlayerSettings Settings { get; private set; }

	/// <summary>
	/// The current user, the same object as Settings.User.
	/// </summary>
	public UserData Player
	{
		get { return Settings != null ? Settings.User : null; }
	}

	public EventManager EventManager { get; private set; }
	public GameData GameData { get; private set; }
	public GameFlow GameFlow { get; private set; }
	public FacebookManager Facebook { get; private set; }
	public IAPManager IAPManager { get; private set; }
	public ZStat ServerStatistic { get; private set; }
	public AtlasFramesCache AtlasFramesCache { get; private set; }

	/// <summary>
	/// The match-3 scene's prefab cache, set by MatchManager when a level scene starts.
	/// </summary>
	public MatchPrefabsCache PrefabsCache;

	#endregion

	#region State

	/// <summary>
	/// Set once the saved settings were read from this device.
	/// </summary>
	public bool LocalSettingsLoaded = false;

	/// <summary>
	/// True until the main menu has started once; the first start skips its save.
	/// </summary>
	public bool MainMenuFirstStart = true;

	/// <summary>
	/// A reminder is shown before the game closes (set from the user's ShowReminderOnExit).
	/// </summary>
	public bool isNeedReminder = false;

	/// <summary>
	/// The player confirmed leaving; TryApplicationQuit closes the game only when it is set.
	/// </summary>
	public bool allowQuit = false;

	#endregion

	protected GameManager()
	{
	}

	void Awake()
	{
		if (!RegisterInstance(this))
		{
			// A second GameManager (StartGameScene loaded again) gives way to the first.
			Destroy(gameObject);
			return;
		}

		DontDestroyOnLoad(gameObject);
		CreateServices();
	}

	void Start()
	{
		if (Instance != this)
		{
			return;
		}

		LoadSettings();

		// Started from the start scene (the game's first), the game goes on to the main menu; made
		// on first use anywhere else, it stays where it is.
		if (SceneManager.GetActiveScene().name == UIConsts.SCENE_NAMES[(int)UIConsts.SCENE_ID.STARTSCENE])
		{
			GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
		}
	}

	/// <summary>
	/// Makes every service: the data tables before the settings, which read them, and the window
	/// flow last, so that everything it reaches exists.
	/// </summary>
	private void CreateServices()
	{
		if (EventManager != null)
		{
			return;
		}

		EventManager = new EventManager();
		GameData = new GameData();
		AtlasFramesCache = new AtlasFramesCache();
		ServerStatistic = new ZStat();
		Facebook = new FacebookManager();
		IAPManager = new IAPManager();
		Settings = new ZPlayerSettings();

		if (GetComponent<MusicManager>() == null)
		{
			gameObject.AddComponent<MusicManager>();
		}

		GameFlow = gameObject.AddComponent<GameFlow>();
	}

	/// <summary>
	/// Reads the saved settings from this device, or makes, saves and reads back new ones.
	/// </summary>
	public void LoadSettings()
	{
		CreateServices();
		Settings.LoadLocal();
	}

	#region Tutorials

	/// <summary>
	/// Asks the tutor window to show hint id. While the tutor window is open the hint waits in its
	/// queue; while another window is open it waits until that window closes. An exclusive hint is
	/// shown only when no other hint is showing or waiting.
	/// </summary>
	public void ShowTutorial(string id, bool exclusive = false)
	{
		if (IsTutorWindowOpen())
		{
			SendShowTutorial(id, exclusive, true);
			return;
		}

		if (GameFlow != null && GameFlow.IsSomeWindow())
		{
			StartCoroutine(ShowTutorialWhenNoWindow(id, exclusive));
			return;
		}

		SendShowTutorial(id, exclusive, false);
	}

	/// <summary>
	/// ShowTutorial after delay seconds.
	/// </summary>
	public void ShowTutorialDelayed(string id, float delay, bool exclusive = false)
	{
		StartCoroutine(ShowTutorialAfter(id, delay, exclusive));
	}

	/// <summary>
	/// Shows hint id at once, over any window that is open.
	/// </summary>
	public void ShowTutorialOnTopOfWindow(string id)
	{
		SendShowTutorial(id, false, false);
	}

	/// <summary>
	/// Closes hint id if it is the one showing.
	/// </summary>
	public void HideTutorial(string id)
	{
		EventData eData = new EventData("OnOpenFormNeededEvent");
		eData.Data["form"] = UIConsts.FORM_ID.TUTOR;
		eData.Data["id"] = id;
		eData.Data["hide"] = true;
		EventManager.CallOnOpenFormNeededEvent(eData);
	}

	private void SendShowTutorial(string id, bool exclusive, bool toQueue)
	{
		EventData eData = new EventData("OnOpenFormNeededEvent");
		eData.Data["form"] = UIConsts.FORM_ID.TUTOR;
		eData.Data["id"] = id;
		eData.Data["exclusive"] = exclusive;
		eData.Data["toqueue"] = toQueue;
		EventManager.CallOnOpenFormNeededEvent(eData);
	}

	private bool IsTutorWindowOpen()
	{
		if (GameFlow == null)
		{
			return false;
		}
		GameObject tutor = GameFlow.GetFormFromID(UIConsts.FORM_ID.TUTOR);
		return tutor != null && tutor.activeSelf;
	}

	private IEnumerator ShowTutorialAfter(string id, float delay, bool exclusive)
	{
		yield return new WaitForSeconds(delay);
		ShowTutorial(id, exclusive);
	}

	private IEnumerator ShowTutorialWhenNoWindow(string id, bool exclusive)
	{
		while (GameFlow != null && GameFlow.IsSomeWindow() && !IsTutorWindowOpen())
		{
			yield return null;
		}
		ShowTutorial(id, exclusive);
	}

	#endregion

	#region Quit

	/// <summary>
	/// Leaves the game once the player confirmed it (allowQuit). When a reminder is due it is shown
	/// first, and its Yes leaves. The settings are saved before the game closes.
	/// </summary>
	public void TryApplicationQuit()
	{
		if (!allowQuit)
		{
			EventData exitData = new EventData("OnOpenFormNeededEvent");
			exitData.Data["form"] = UIConsts.FORM_ID.EXIT_GAME_WINDOW;
			EventManager.CallOnOpenFormNeededEvent(exitData);
			return;
		}

		if (isNeedReminder)
		{
			isNeedReminder = false;

			EventData eData = new EventData("OnOpenFormNeededEvent");
			eData.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW_BIG;
			eData.Data["caption"] = Localer.GetText("ExitReminder");
			eData.Data["textYes"] = Localer.GetText("ExitReminderYes");
			eData.Data["textNo"] = Localer.GetText("ExitReminderNo");
			eData.Data["callbackYes"] = (UnityAction)TryApplicationQuit;
			eData.Data["callbackNo"] = (UnityAction)(() => { allowQuit = false; });
			EventManager.CallOnOpenFormNeededEvent(eData);
			return;
		}

		if (Settings != null && Settings.User != null)
		{
			Settings.Save((success) => { }, true);
		}
		Application.Quit();
	}

	#endregion
}
