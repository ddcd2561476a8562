/*
 * Scene and window flow, a component on the GameManager object (kept across scene loads).
 * TransitToScene goes to a scene through the loading scene (TempScene, whose LoadingScene loads
 * SceneToTransit); the first transit from the start scene passes the splash scene first. When a
 * scene has loaded, its forms and popups are made under the scene's "UICanvas" from UIConsts: the prefab
 * "Prefabs/UI/" + FORM_NAMES[id] (or POP_UP_NAMES[id]) named after its entry, with the
 * CLASS_NAMES (CLASS_POP_UP_NAMES) component on it; the scene's main form is shown, and the scene's
 * windows that hide themselves after their setup are made with it, so that they are ready before
 * their first event (an open request that comes before their setup waits for it). Other forms are
 * made the first time an OnOpenFormNeededEvent asks for them. An open request calls the form's
 * OpenForm with the event data and, when it agrees, shows it; the windows shown are tracked until
 * their OnHideWindowEvent, for IsSomeWindow and CurrentActiveWindowId. On the map, after the
 * narrated intro and its dialogue, a player without a horse gets the horse selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameFlow : MonoBehaviour
{
	/// <summary>
	/// The scene the loading scene loads next.
	/// </summary>
	public static string SceneToTransit = string.Empty;

	/// <summary>
	/// The scene between two others: its LoadingScene shows the load's progress and loads
	/// SceneToTransit.
	/// </summary>
	public static readonly UIConsts.SCENE_ID LOADING_SCENE = UIConsts.SCENE_ID.TEMP_SCENE;

	private const string UI_CANVAS_NAME = "UICanvas";
	private const string UI_PREFABS_PATH = "Prefabs/UI/";

	/// <summary>
	/// The top window shown, NONE when no window is open.
	/// </summary>
	public static UIConsts.FORM_ID CurrentActiveWindowId
	{
		get
		{
			if (_instance == null)
			{
				return UIConsts.FORM_ID.NONE;
			}
			_instance.PruneWindows();
			int n = _instance._openWindows.Count;
			return n > 0 ? _instance._openWindows[n - 1] : UIConsts.FORM_ID.NONE;
		}
	}

	private static GameFlow _instance;

	/// <summary>
	/// Forms that are the scene's own screen rather than a window over it.
	/// </summary>
	private static readonly UIConsts.FORM_ID[] MAIN_FORMS = {
		UIConsts.FORM_ID.MAIN_MENU,
		UIConsts.FORM_ID.MAP_MAIN_MENU,
		UIConsts.FORM_ID.MATCH3_MAIN_MENU,
		UIConsts.FORM_ID.CHALLENGE_MAIN_MENU,
		UIConsts.FORM_ID.CREDITS,
		UIConsts.FORM_ID.TEMP_WINDOW,
		UIConsts.FORM_ID.SPLASH_WINDOW,
		UIConsts.FORM_ID.RESHUFFLE_ANIMATION
	};

	/// <summary>
	/// Windows the back key does not close.
	/// </summary>
	private static readonly UIConsts.FORM_ID[] STAYING_WINDOWS = {
		UIConsts.FORM_ID.NEW_USER_WINDOW,
		UIConsts.FORM_ID.INPUT_WINDOW,
		UIConsts.FORM_ID.HORSE_SELECTION,
		UIConsts.FORM_ID.PURCHASE_FADER,
		UIConsts.FORM_ID.TUTOR
	};

	private readonly Dictionary<UIConsts.FORM_ID, BaseUIController> _forms = new Dictionary<UIConsts.FORM_ID, BaseUIController>();
	private readonly Dictionary<UIConsts.POP_UP_ID, BasePopUpController> _popups = new Dictionary<UIConsts.POP_UP_ID, BasePopUpController>();
	private readonly List<UIConsts.FORM_ID> _openWindows = new List<UIConsts.FORM_ID>();
	/// <summary>
	/// Open requests waiting for the form made for the first of them.
	/// </summary>
	private readonly Dictionary<UIConsts.FORM_ID, List<EventData>> _pending = new Dictionary<UIConsts.FORM_ID, List<EventData>>();

	private UIConsts.SCENE_ID _currentScene = UIConsts.SCENE_ID.NONE;
	private bool _uiReady = false;
	private bool _splashShown = false;
	private int _sceneSerial = 0;
	private bool _escapeHeld = false;

	void Awake()
	{
		_instance = this;
		SceneManager.sceneLoaded += OnSceneLoaded;
		EventManager.OnOpenFormNeededEvent += OnOpenFormNeeded;
		EventManager.OnShowWindowEvent += OnShowWindow;
		EventManager.OnHideWindowEvent += OnHideWindow;
		EventManager.OnShowPopUpEvent += OnShowPopUp;
		EventManager.OnHidePopUpEvent += OnHidePopUp;
		EventManager.OnIntroCompleteEvent += OnIntroComplete;
	}

	void Start()
	{
		// Made inside a scene's builder, the sceneLoaded of that scene may have been raised before
		// this component subscribed.
		if (_currentScene == UIConsts.SCENE_ID.NONE)
		{
			OnSceneLoaded(SceneManager.GetActiveScene(), LoadSceneMode.Single);
		}
	}

	/// <summary>
	/// The back key (Escape) closes the top window; with none open it asks to leave the game (the
	/// exit window). The windows of a new player's first steps stay.
	/// </summary>
	void Update()
	{
		bool escape = Input.GetKey("escape");
		bool pressed = escape && !_escapeHeld;
		_escapeHeld = escape;
		if (!pressed || !_uiReady)
		{
			return;
		}

		UIConsts.FORM_ID top = CurrentActiveWindowId;
		if (top == UIConsts.FORM_ID.NONE)
		{
			Singleton<GameManager>.Instance.TryApplicationQuit();
			return;
		}
		if (Array.IndexOf(STAYING_WINDOWS, top) >= 0)
		{
			return;
		}
		BaseUIController form;
		if (_forms.TryGetValue(top, out form) && form != null)
		{
			form.Hide();
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
		SceneManager.sceneLoaded -= OnSceneLoaded;
		EventManager.OnOpenFormNeededEvent -= OnOpenFormNeeded;
		EventManager.OnShowWindowEvent -= OnShowWindow;
		EventManager.OnHideWindowEvent -= OnHideWindow;
		EventManager.OnShowPopUpEvent -= OnShowPopUp;
		EventManager.OnHidePopUpEvent -= OnHidePopUp;
		EventManager.OnIntroCompleteEvent -= OnIntroComplete;
	}

	#region Scenes

	/// <summary>
	/// Goes to the scene through the loading scene; the first transit from the start scene shows
	/// the splash scene first, which then goes on to the main menu.
	/// </summary>
	public void TransitToScene(UIConsts.SCENE_ID id)
	{
		if (id == UIConsts.SCENE_ID.NONE)
		{
			return;
		}

		if (!_splashShown && _currentScene == UIConsts.SCENE_ID.STARTSCENE && id != UIConsts.SCENE_ID.SPLASH_SCENE)
		{
			_splashShown = true;
			if (TryLoadScene(UIConsts.SCENE_NAMES[(int)UIConsts.SCENE_ID.SPLASH_SCENE]))
			{
				return;
			}
		}
		_splashShown = true;

		SceneToTransit = UIConsts.SCENE_NAMES[(int)id];
		_uiReady = false;
		CloseAllWindows();

		if (id != LOADING_SCENE && TryLoadScene(UIConsts.SCENE_NAMES[(int)LOADING_SCENE]))
		{
			return;
		}

		// No loading scene built: load the target directly, with the loader overlay.
		AsyncOperation op = SceneManager.LoadSceneAsync(SceneToTransit);
		EventData e = new EventData("OnSceneLoadEvent");
		e.Data["loadAsync"] = op;
		Singleton<GameManager>.Instance.EventManager.CallOnSceneLoadEvent(e);
	}

	private static bool TryLoadScene(string sceneName)
	{
		try
		{
			SceneManager.LoadScene(sceneName);
			return true;
		}
		catch (ArgumentException)
		{
			return false;
		}
	}

	public UIConsts.SCENE_ID GetCurrentScene()
	{
		return _currentScene;
	}

	private static UIConsts.SCENE_ID SceneIdFromName(string sceneName)
	{
		for (int i = 0; i < UIConsts.SCENE_NAMES.Length; i++)
		{
			if (string.Equals(UIConsts.SCENE_NAMES[i], sceneName, StringComparison.OrdinalIgnoreCase))
			{
				return (UIConsts.SCENE_ID)i;
			}
		}
		return UIConsts.SCENE_ID.NONE;
	}

	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		_forms.Clear();
		_popups.Clear();
		_openWindows.Clear();
		_pending.Clear();
		_sceneSerial++;

		UIConsts.SCENE_ID id = SceneIdFromName(scene.name);
		if (id == UIConsts.SCENE_ID.NONE)
		{
			// The loading scene (or one the game does not know) keeps the previous scene id.
			_uiReady = false;
			return;
		}

		_currentScene = id;
		_uiReady = false;
		StartCoroutine(CreateSceneUI(id, _sceneSerial));
	}

	/// <summary>
	/// Forms made with each scene; the first is the scene's main form, which is shown.
	/// </summary>
	private static UIConsts.FORM_ID[] SceneForms(UIConsts.SCENE_ID id)
	{
		switch (id)
		{
			case UIConsts.SCENE_ID.MAINMENU:
				return new UIConsts.FORM_ID[] { UIConsts.FORM_ID.MAIN_MENU, UIConsts.FORM_ID.PURCHASE_FADER };
			case UIConsts.SCENE_ID.MAP:
				return new UIConsts.FORM_ID[] { UIConsts.FORM_ID.MAP_MAIN_MENU, UIConsts.FORM_ID.PURCHASE_FADER };
			case UIConsts.SCENE_ID.MATCH3:
				return new UIConsts.FORM_ID[] { UIConsts.FORM_ID.MATCH3_MAIN_MENU, UIConsts.FORM_ID.PURCHASE_FADER };
			case UIConsts.SCENE_ID.MATCH3_CHALLANGE:
				return new UIConsts.FORM_ID[] { UIConsts.FORM_ID.CHALLENGE_MAIN_MENU, UIConsts.FORM_ID.PURCHASE_FADER };
			case UIConsts.SCENE_ID.CREDITS_SCENE:
				return new UIConsts.FORM_ID[] { UIConsts.FORM_ID.CREDITS };
			case UIConsts.SCENE_ID.TEMP_SCENE:
				return new UIConsts.FORM_ID[] { UIConsts.FORM_ID.TEMP_WINDOW };
			case UIConsts.SCENE_ID.SPLASH_SCENE:
				return new UIConsts.FORM_ID[] { UIConsts.FORM_ID.SPLASH_WINDOW };
			default:
				return new UIConsts.FORM_ID[0];
		}
	}

	/// <summary>
	/// Windows made hidden with each scene: the ones whose controller hides itself after its setup
	/// when it was not made on demand (Dynamic false), so that they have done their setup before
	/// their first open request or the events that follow it.
	/// </summary>
	private static UIConsts.FORM_ID[] SceneWindows(UIConsts.SCENE_ID id)
	{
		switch (id)
		{
			case UIConsts.SCENE_ID.MAINMENU:
				return new UIConsts.FORM_ID[] {
					UIConsts.FORM_ID.OPTIONS_WINDOW, UIConsts.FORM_ID.EXIT_GAME_WINDOW, UIConsts.FORM_ID.HELP,
					UIConsts.FORM_ID.CONFIRM_WINDOW, UIConsts.FORM_ID.INPUT_WINDOW, UIConsts.FORM_ID.USER_SELECTION_WINDOW,
					UIConsts.FORM_ID.MORE_GAMES, UIConsts.FORM_ID.REMOVE_ADS_WINDOW
				};
			case UIConsts.SCENE_ID.MAP:
				return new UIConsts.FORM_ID[] {
					UIConsts.FORM_ID.PLAY_WINDOW, UIConsts.FORM_ID.SPECIAL_PLAY_WINDOW, UIConsts.FORM_ID.CHALLENGE_PLAY_WINDOW,
					UIConsts.FORM_ID.HORSE_SELECTION, UIConsts.FORM_ID.INPUT_WINDOW, UIConsts.FORM_ID.AFTERQUEST_WINDOW,
					UIConsts.FORM_ID.SLOT_MACHINE, UIConsts.FORM_ID.SIMPLE_SLOT_MACHINE,
					UIConsts.FORM_ID.SELECTFRIENDS_WINDOW, UIConsts.FORM_ID.OPTIONS_WINDOW, UIConsts.FORM_ID.HELP,
					UIConsts.FORM_ID.CONFIRM_WINDOW, UIConsts.FORM_ID.EXIT_GAME_WINDOW, UIConsts.FORM_ID.REMOVE_ADS_WINDOW
				};
			case UIConsts.SCENE_ID.MATCH3:
			case UIConsts.SCENE_ID.MATCH3_CHALLANGE:
				return new UIConsts.FORM_ID[] {
					UIConsts.FORM_ID.NOMOVE_WINDOW, UIConsts.FORM_ID.SELECTFRIENDS_WINDOW, UIConsts.FORM_ID.OPTIONS_WINDOW,
					UIConsts.FORM_ID.HELP, UIConsts.FORM_ID.CONFIRM_WINDOW, UIConsts.FORM_ID.EXIT_GAME_WINDOW
				};
			default:
				return new UIConsts.FORM_ID[0];
		}
	}

	/// <summary>
	/// Popups made with each scene.
	/// </summary>
	private static UIConsts.POP_UP_ID[] ScenePopUps(UIConsts.SCENE_ID id)
	{
		switch (id)
		{
			case UIConsts.SCENE_ID.MAP:
				return new UIConsts.POP_UP_ID[] { UIConsts.POP_UP_ID.GATES_POP_UP, UIConsts.POP_UP_ID.CAUTION_POP_UP };
			case UIConsts.SCENE_ID.MATCH3:
				return new UIConsts.POP_UP_ID[] { UIConsts.POP_UP_ID.OBSTACLE_POP_UP, UIConsts.POP_UP_ID.TREASURE_CHEST_POP_UP };
			case UIConsts.SCENE_ID.MATCH3_CHALLANGE:
				return new UIConsts.POP_UP_ID[] { UIConsts.POP_UP_ID.OBSTACLE_POP_UP };
			default:
				return new UIConsts.POP_UP_ID[0];
		}
	}

	private IEnumerator CreateSceneUI(UIConsts.SCENE_ID id, int serial)
	{
		Transform canvas = FindCanvas();
		List<UIConsts.FORM_ID> windows = new List<UIConsts.FORM_ID>();
		if (canvas != null)
		{
			UIConsts.FORM_ID[] forms = SceneForms(id);
			for (int i = 0; i < forms.Length; i++)
			{
				BaseUIController form = CreateForm(forms[i], canvas, false);
				if (i == 0 && form != null)
				{
					form.gameObject.SetActive(true);
					form.Show();
				}
			}
			foreach (UIConsts.FORM_ID window in SceneWindows(id))
			{
				if (!_forms.ContainsKey(window) && CreateForm(window, canvas, false) != null)
				{
					// Open requests wait for the window's setup.
					_pending[window] = new List<EventData>();
					windows.Add(window);
				}
			}
			foreach (UIConsts.POP_UP_ID popup in ScenePopUps(id))
			{
				CreatePopUp(popup, canvas);
			}
		}

		// One frame for the new forms' Start.
		yield return null;

		if (serial == _sceneSerial)
		{
			_uiReady = true;
			foreach (UIConsts.FORM_ID window in windows)
			{
				List<EventData> requests;
				BaseUIController form;
				if (_pending.TryGetValue(window, out requests) && _forms.TryGetValue(window, out form) && form != null)
				{
					_pending.Remove(window);
					foreach (EventData e in requests)
					{
						OpenForm(form, e);
					}
				}
			}
		}
	}

	public bool IsUICreatorReady()
	{
		return _uiReady;
	}

	#endregion

	#region Forms

	private static Transform FindCanvas()
	{
		GameObject canvas = GameObject.Find(UI_CANVAS_NAME);
		return canvas != null ? canvas.transform : null;
	}

	private static bool IsMainForm(UIConsts.FORM_ID id)
	{
		return Array.IndexOf(MAIN_FORMS, id) >= 0;
	}

	/// <summary>
	/// Makes the form from its prefab under the canvas, with its controller added once FormID and
	/// Dynamic are set (the object is inactive until then, so Awake sees them).
	/// </summary>
	private BaseUIController CreateForm(UIConsts.FORM_ID id, Transform canvas, bool dynamic)
	{
		int index = (int)id;
		if (index < 0 || index >= UIConsts.FORM_NAMES.Length)
		{
			return null;
		}

		GameObject go = MakeFromPrefab(UIConsts.FORM_NAMES[index], canvas);
		BaseUIController form = go.GetComponent(UIConsts.CLASS_NAMES[index]) as BaseUIController;
		if (form == null)
		{
			form = go.AddComponent(UIConsts.CLASS_NAMES[index]) as BaseUIController;
		}
		form.FormID = id;
		form.Dynamic = dynamic;
		_forms[id] = form;

		go.SetActive(true);
		return form;
	}

	private BasePopUpController CreatePopUp(UIConsts.POP_UP_ID id, Transform canvas)
	{
		int index = (int)id;
		if (index < 0 || index >= UIConsts.POP_UP_NAMES.Length)
		{
			return null;
		}

		GameObject go = MakeFromPrefab(UIConsts.POP_UP_NAMES[index], canvas);
		BasePopUpController popup = go.GetComponent(UIConsts.CLASS_POP_UP_NAMES[index]) as BasePopUpController;
		if (popup == null)
		{
			popup = go.AddComponent(UIConsts.CLASS_POP_UP_NAMES[index]) as BasePopUpController;
		}
		popup.PopUpID = id;
		_popups[id] = popup;

		go.SetActive(true);
		return popup;
	}

	/// <summary>
	/// An inactive copy of the prefab "Prefabs/UI/NAME", named NAME, under the canvas.
	/// </summary>
	private static GameObject MakeFromPrefab(string formName, Transform canvas)
	{
		UnityEngine.Object prefab = Resources.Load(UI_PREFABS_PATH + formName);
		GameObject go = prefab != null ? UnityEngine.Object.Instantiate(prefab) as GameObject : null;
		if (go == null)
		{
			go = new GameObject(formName, typeof(RectTransform));
		}
		go.SetActive(false);
		go.name = formName;
		go.transform.SetParent(canvas, false);
		return go;
	}

	/// <summary>
	/// The form's object, or null when the scene has not made it (yet).
	/// </summary>
	public GameObject GetFormFromID(UIConsts.FORM_ID id)
	{
		BaseUIController form;
		if (_forms.TryGetValue(id, out form) && form != null)
		{
			return form.gameObject;
		}
		return null;
	}

	/// <summary>
	/// Opens the form as an open request without data would.
	/// </summary>
	public void ShowFormFromID(UIConsts.FORM_ID id)
	{
		EventData e = new EventData("OnOpenFormNeededEvent");
		e.Data["form"] = id;
		OnOpenFormNeeded(e);
	}

	/// <summary>
	/// A window (not the scene's main form) is open.
	/// </summary>
	public bool IsSomeWindow()
	{
		PruneWindows();
		return _openWindows.Count > 0;
	}

	/// <summary>
	/// Drops windows that were closed without their hide event.
	/// </summary>
	private void PruneWindows()
	{
		for (int i = _openWindows.Count - 1; i >= 0; i--)
		{
			BaseUIController form;
			if (!_forms.TryGetValue(_openWindows[i], out form) || form == null || !form.gameObject.activeSelf)
			{
				_openWindows.RemoveAt(i);
			}
		}
	}

	private void CloseAllWindows()
	{
		foreach (UIConsts.FORM_ID id in new List<UIConsts.FORM_ID>(_openWindows))
		{
			BaseUIController form;
			if (_forms.TryGetValue(id, out form) && form != null)
			{
				form.Hide();
			}
		}
		_openWindows.Clear();
	}

	private void OnOpenFormNeeded(EventData e)
	{
		if (e == null || !e.Data.ContainsKey("form"))
		{
			return;
		}
		UIConsts.FORM_ID id = ToFormId(e.Data["form"]);
		if (id == UIConsts.FORM_ID.NONE)
		{
			return;
		}
		List<EventData> waiting;
		if (_pending.TryGetValue(id, out waiting))
		{
			waiting.Add(e);
			return;
		}

		BaseUIController form;
		if (_forms.TryGetValue(id, out form) && form != null)
		{
			OpenForm(form, e);
			return;
		}

		Transform canvas = FindCanvas();
		if (canvas == null)
		{
			Debug.LogWarning("GameFlow: no " + UI_CANVAS_NAME + " for " + id);
			return;
		}

		form = CreateForm(id, canvas, true);
		if (form == null)
		{
			return;
		}
		// The new form opens after its Start has run.
		_pending[id] = new List<EventData> { e };
		StartCoroutine(OpenAfterStart(form, _sceneSerial));
	}

	private IEnumerator OpenAfterStart(BaseUIController form, int serial)
	{
		yield return null;
		if (serial != _sceneSerial || form == null)
		{
			yield break;
		}
		List<EventData> requests = _pending[form.FormID];
		_pending.Remove(form.FormID);
		for (int i = 0; i < requests.Count; i++)
		{
			OpenForm(form, requests[i], i == 0);
		}
	}

	/// <summary>
	/// OpenForm with the request; a form made for it (fresh) counts as closed before.
	/// </summary>
	private void OpenForm(BaseUIController form, EventData e, bool fresh = false)
	{
		GameObject go = form.gameObject;
		bool wasActive = go.activeSelf && !fresh;
		go.SetActive(true);

		bool opened;
		try
		{
			opened = form.OpenForm(e);
		}
		catch (Exception)
		{
			// A form that could not take the request is not left open and untracked.
			if (!wasActive && !IsShownWindow(form.FormID) && !IsMainForm(form.FormID))
			{
				go.SetActive(false);
			}
			throw;
		}

		if (!opened)
		{
			// A form that refused keeps its place unless it opened itself.
			if (!wasActive && !IsShownWindow(form.FormID) && !IsMainForm(form.FormID))
			{
				go.SetActive(false);
			}
			return;
		}

		go.SetActive(true);
		go.transform.SetAsLastSibling();
		// As a message, so that a form's own Show runs even when it hides the base one rather than
		// overriding it (the reshuffle text's, which hides the text after its animation).
		form.SendMessage("Show");
		MarkShown(form.FormID);
	}

	private bool IsShownWindow(UIConsts.FORM_ID id)
	{
		return _openWindows.Contains(id);
	}

	private void MarkShown(UIConsts.FORM_ID id)
	{
		if (IsMainForm(id))
		{
			return;
		}

		bool wasEmpty = _openWindows.Count == 0;
		_openWindows.Remove(id);
		_openWindows.Add(id);
		if (wasEmpty)
		{
			SetMainFormsActive(false);
		}

		EventData e = new EventData("OnShowWindowEvent");
		e.Data["form"] = id;
		e.Data["flow"] = true;
		Singleton<GameManager>.Instance.EventManager.CallOnShowWindowEvent(e);
	}

	private void SetMainFormsActive(bool on)
	{
		foreach (KeyValuePair<UIConsts.FORM_ID, BaseUIController> pair in new List<KeyValuePair<UIConsts.FORM_ID, BaseUIController>>(_forms))
		{
			if (pair.Value != null && IsMainForm(pair.Key))
			{
				// A main form that fails here must not stop the window's opening or closing.
				try
				{
					pair.Value.SetFormActive(on);
				}
				catch (Exception ex)
				{
					Debug.LogError(ex);
				}
			}
		}
	}

	private static UIConsts.FORM_ID ToFormId(object value)
	{
		if (value is UIConsts.FORM_ID)
		{
			return (UIConsts.FORM_ID)value;
		}
		if (value is int)
		{
			return (UIConsts.FORM_ID)(int)value;
		}
		if (value is string)
		{
			int index = Array.IndexOf(UIConsts.FORM_NAMES, (string)value);
			return index >= 0 ? (UIConsts.FORM_ID)index : UIConsts.FORM_ID.NONE;
		}
		return UIConsts.FORM_ID.NONE;
	}

	/// <summary>
	/// A window that showed itself (not through an open request) is tracked as open.
	/// </summary>
	private void OnShowWindow(EventData e)
	{
		if (e == null || e.Data.ContainsKey("flow") || !e.Data.ContainsKey("form"))
		{
			return;
		}
		UIConsts.FORM_ID id = ToFormId(e.Data["form"]);
		if (_forms.ContainsKey(id) && !IsMainForm(id) && !_openWindows.Contains(id))
		{
			bool wasEmpty = _openWindows.Count == 0;
			_openWindows.Add(id);
			if (wasEmpty)
			{
				SetMainFormsActive(false);
			}
		}
	}

	private void OnHideWindow(EventData e)
	{
		if (e == null || !e.Data.ContainsKey("form"))
		{
			return;
		}
		UIConsts.FORM_ID id = ToFormId(e.Data["form"]);
		if (_openWindows.Remove(id) && _openWindows.Count == 0)
		{
			SetMainFormsActive(true);
		}
	}

	#endregion

	#region Intro

	/// <summary>
	/// After the intro and the dialogue that the map's main form plays after it, a player without a
	/// horse chooses one (the horse selection, then its name in the input window).
	/// </summary>
	private void OnIntroComplete(EventData e)
	{
		StartCoroutine(OpenHorseSelectionAfterIntro(_sceneSerial));
	}

	private IEnumerator OpenHorseSelectionAfterIntro(int serial)
	{
		// The dialogue starts on the same event.
		yield return null;
		while (serial == _sceneSerial && IsDialogShowing())
		{
			yield return null;
		}
		if (serial != _sceneSerial || Singleton<GameManager>.Instance.Settings.User.HorseType >= 0)
		{
			yield break;
		}
		ShowFormFromID(UIConsts.FORM_ID.HORSE_SELECTION);
	}

	private static bool IsDialogShowing()
	{
		MapScript map = Camera.main != null ? Camera.main.GetComponent<MapScript>() : null;
		return map != null && map.DialogsViewer != null && map.DialogsViewer.IsShowing();
	}

	#endregion

	#region Popups

	private static UIConsts.POP_UP_ID ToPopUpId(object value)
	{
		if (value is UIConsts.POP_UP_ID)
		{
			return (UIConsts.POP_UP_ID)value;
		}
		if (value is int)
		{
			return (UIConsts.POP_UP_ID)(int)value;
		}
		return UIConsts.POP_UP_ID.NONE;
	}

	/// <summary>
	/// Data: "popup" (POP_UP_ID), optional "x" and "y" (floats) for where it shows.
	/// </summary>
	private void OnShowPopUp(EventData e)
	{
		if (e == null || !e.Data.ContainsKey("popup"))
		{
			return;
		}
		UIConsts.POP_UP_ID id = ToPopUpId(e.Data["popup"]);
		BasePopUpController popup;
		if (!_popups.TryGetValue(id, out popup) || popup == null)
		{
			Transform canvas = FindCanvas();
			if (canvas == null || id == UIConsts.POP_UP_ID.NONE)
			{
				return;
			}
			popup = CreatePopUp(id, canvas);
			if (popup == null)
			{
				return;
			}
		}

		Vector3 pos = UIConsts.STOP_POSITION;
		if (e.Data.ContainsKey("x") && e.Data.ContainsKey("y"))
		{
			pos = new Vector3(Convert.ToSingle(e.Data["x"]), Convert.ToSingle(e.Data["y"]), 0f);
		}
		popup.transform.SetAsLastSibling();
		popup.Show(pos);
	}

	private void OnHidePopUp(EventData e)
	{
		if (e == null || !e.Data.ContainsKey("popup"))
		{
			foreach (BasePopUpController each in _popups.Values)
			{
				if (each != null && each.gameObject.activeSelf)
				{
					each.Hide();
				}
			}
			return;
		}
		BasePopUpController popup;
		if (_popups.TryGetValue(ToPopUpId(e.Data["popup"]), out popup) && popup != null)
		{
			popup.Hide();
		}
	}

	#endregion
}
