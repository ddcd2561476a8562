/*
 * Runs the menu bar shown over the map. Start records the resting Y used by the slide tweens and
 * calls ReInit, which picks the buttons for the current scene. It then checks for the intro, shown
 * when HorseType is -1, and for one of two finale windows. Interactivity is switched through
 * ActivateAll and DeactivateAll, which set Active and CanvasGroup raycast blocking together,
 * driven by the toggle-map-UI event. Update syncs the level-select button with the cheat flag
 * every frame. Awake must run first, because it creates the CanvasGroup and finds the home button.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapMainMenuWindowUIController : BaseUIController {

	private GameObject _intro;
	/// <summary>
	/// Set in Start. SlideDown returns here, while SlideUp and SlideUpForce target 100 units above
	/// it.
	/// </summary>
	private float _startPosY;
	private GameObject _homeButton;
	private GameObject _levelSelectButton;
	/// <summary>
	/// Added in Awake; its blocksRaycasts decides whether this bar catches clicks or lets them
	/// through to what lies behind.
	/// </summary>
	private CanvasGroup _CanvasGroup;

	private void Start() {
		_startPosY = transform.localPosition.y;
		ReInit();
		TryShowIntro();
		TryShowOutro();
	}

	private void TryShowIntro() {
		// The intro is placed under this bar's parent, centered, and made the last sibling so it
		// draws above its siblings. The bar jumps up out of view without a tween.
		if (Singleton<GameManager>.Instance.Settings.User.HorseType == -1) {
			_intro = (GameObject)Instantiate(Resources.Load("Prefabs/UI/map_main_menu/intro"));
			_intro.transform.SetParent(transform.parent, false);
			_intro.transform.localPosition = new Vector3(0, 0, 0);
			_intro.transform.SetAsLastSibling();
			SlideUpForce();
			ActivateAll();
		}
		else if (Consts.SWITCH_MUSIC_IN_START) {
			MusicManager.PlayMapTrack();
		}
	}

	private void TryShowOutro() {
		// The finales are checked in order: final_200 is only considered once final_king has been
		// shown, so at most one is queued per Start. Each Call method marks its tutorial as shown
		// before opening the form, so it does not come back on the next Start.
		if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("final_king")) {
			if (Singleton<GameManager>.Instance.Settings.User.IsAllLevelsCompleted()) {
				ActivateAll();
				Invoke("CallOutro", 0.5f);
			}
		}
		else if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("final_200")) {
			if (Singleton<GameManager>.Instance.Settings.User.IsAllBadgesCollected()) {
				ActivateAll();
				Invoke("CallFinal_200", 0.5f);
			}

		}
	}

	private void CallOutro() {
		Singleton<GameManager>.Instance.Settings.User.SetTutorialShowed("final_king");
		EventData eData = new EventData("OnOpenFormNeededEvent");
		eData.Data["form"] = UIConsts.FORM_ID.OUTRO;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
	}

	private void CallFinal_200() {
		Singleton<GameManager>.Instance.Settings.User.SetTutorialShowed("final_200");
		EventData eData = new EventData("OnOpenFormNeededEvent");
		eData.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
		eData.Data["type"] = "final_200";
		eData.Data["parameter"] = string.Empty;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);

	}
	
	/// <summary>
	/// A time of 0, the default, means 0.5 s; SlideUp's default is 1.5 s. Both tween to an absolute
	/// target, so repeated calls do not add up offsets.
	/// </summary>
	public void SlideDown(float time = 0) {
		if (time == 0) {
			LeanTween.moveLocalY(gameObject, _startPosY, 0.5f).setEase(LeanTweenType.easeInOutQuad);
		}
		else {
			LeanTween.moveLocalY(gameObject, _startPosY, time).setEase(LeanTweenType.easeInOutQuad);
		}

	}

	public void SlideUp(float time = 0) {
		if (time == 0) {
			LeanTween.moveLocalY(gameObject, _startPosY + 100, 1.5f).setEase(LeanTweenType.easeInOutQuad);
		}
		else {
			LeanTween.moveLocalY(gameObject, _startPosY + 100, time).setEase(LeanTweenType.easeInOutQuad);
		}
	}

	/// <summary>
	/// Sets the same position SlideUp tweens to, but instantly. It relies on _startPosY already
	/// being recorded in Start.
	/// </summary>
	public void SlideUpForce() {
		Vector3 tmp = transform.localPosition;
		tmp.y = _startPosY;
		tmp.y += 100;
		transform.localPosition = tmp;
	}
	
	private void OnIntroComplete(EventData e) {
		// Expects a MapScript on the main camera.
		Camera.main.transform.GetComponent<MapScript>().DialogsViewer.ShowDialog("Intro_1");
	}

	private void OnShowUINeeded(EventData e) {
		SlideDown();
	}
	
	public void ButtonInventoryOnClick() {
		EventData eData = new EventData("OnOpenFormNeededEvent");
		eData.Data["form"] = UIConsts.FORM_ID.INVENTORY;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
		// The inventory hint arrow on the map is hidden once the inventory form has been
		// requested.
		MapScript mapController = Camera.main.transform.GetComponent<MapScript>();
		mapController.HideArrowAtInventory();
	}

	public void ButtonMenuOnClick() {
		EventData eData = new EventData("OnOpenFormNeededEvent");
		eData.Data["form"] = UIConsts.FORM_ID.OPTIONS_WINDOW;
		eData.Data["scene"] = "map";
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
	}

	public void MapButtonHomeOnClick() {
		Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
	}
	
	public override void Show() {
		GetComponent<RectTransform>().anchoredPosition3D = UIConsts.STOP_POSITION;
	}

	public override void Hide() {
		GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
	}
	
	protected override void OnDeactivate() {
		_homeButton.GetComponent<PopupTrigger>().SetActive(false);
	}

	protected override void OnActivate() {
		_homeButton.GetComponent<PopupTrigger>().SetActive(true);
	}
	
	private void OnInvenoryItemCollectedEvent(EventData e) {
		// The "x" and "y" values must be boxed floats, because unboxing any other type throws. The
		// destination is 50 units in from the right and top edges of the design resolution.
		Vector3 pos = localToFixed(new Vector3((float)e.Data["x"], (float)e.Data["y"], 0.0f));
		Vector3 destPos = localToFixed(new Vector3(UIConsts.DESIGN_RESOLUTION.x - 50, 50, 0.0f));
		GameObject currentTreasureImage = addTreasureImage(pos, (string)e.Data["itemName"]);
		
		LeanTween.value(currentTreasureImage, pos, destPos, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
	        .setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE)
	        .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
	        .setOnUpdate( (Vector3 val)=>{
	        	currentTreasureImage.GetComponent<RectTransform>().anchoredPosition3D = val;
	        }) 
			.setOnComplete(()=>{
				currentTreasureImage.transform.SetParent(null);
				Destroy(currentTreasureImage);
			});

		EventData eData = new EventData("OnNeedAddItemToBagEvent");
		// Passes the icon's total flight time (delay plus tween), so the bag can time its own
		// reaction to the icon's arrival.
		eData.Data["time"] = UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME + UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME;
		Singleton<GameManager>.Instance.EventManager.CallOnNeedAddItemToBagEvent(eData);
	}
	
	/// <summary>
	/// Centered anchors and pivot make anchoredPosition3D measure from the parent's center, which
	/// matches what localToFixed returns. SetNativeSize then sizes the image to its sprite.
	/// </summary>
	private GameObject addTreasureImage(Vector3 pos, string itemName) {
		GameObject _iconTreasure = new GameObject();
		_iconTreasure.name = "_iconTreasure";
		_iconTreasure.transform.parent = gameObject.transform;
		RectTransform place = _iconTreasure.AddComponent<RectTransform>();
		Image img = _iconTreasure.AddComponent<Image>();
		Sprite _itemImage = Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas(MatchConsts.ITEMS_ATLAS, itemName + ".png");
		img.sprite = _itemImage;
		
		place.anchoredPosition3D = new Vector3(0, 0, 0);
		place.pivot = new Vector2(0.5f, 0.5f);
		place.anchorMin = new Vector2(0.5f, 0.5f);
		place.anchorMax = new Vector2(0.5f, 0.5f);
		place.sizeDelta = new Vector2(0, 0);
		place.anchoredPosition3D = pos;
		img.SetNativeSize();
		img.transform.localScale = new Vector3(1,1,1);
		
		return _iconTreasure;
	}
	
	private void RestartCLButtonOnClick() {
		EventData eData = new EventData("OnQuickRestartLevelPressed");
		Singleton<GameManager>.Instance.EventManager.CallOnQuickRestartLevelPressed(eData);
	}

	/// <summary>
	/// Outside the challenge scene the level-select and menu buttons are hidden and home stays. In
	/// the challenge scene, menu shows and home hides.
	/// </summary>
	public override void ReInit() {
		base.ReInit();
		
		GameObject btnSL = transform.Find("ButtonSelectLevel").gameObject;
		GameObject btnMapHome = transform.Find("MapButtonHome").gameObject;
		GameObject btnMenu = transform.Find("MapButtonMenu").gameObject;

		if (Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() != UIConsts.SCENE_ID.MATCH3_CHALLANGE) {
			btnSL.SetActive(false);
			btnMenu.SetActive(false);
		}
		else {
			btnMenu.SetActive(true);
			btnMapHome.SetActive(false);
		}
		
		_levelSelectButton = btnSL;
		// Hidden whatever the scene; Update turns it on while cheats are enabled.
		_levelSelectButton.SetActive(false); //show on cheats on
	}

	public void ButtonSelectLevelOnClick() {
		Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.DEBUG_LEVELLIST);
	}

	protected override void Awake() {
		base.Awake();
		_CanvasGroup = gameObject.AddComponent<CanvasGroup>();
		_homeButton = transform.Find("MapButtonHome").gameObject;

		EventManager.OnIntroCompleteEvent += OnIntroComplete;
		EventManager.OnShowUINeededEvent += OnShowUINeeded;
		EventManager.OnToggleMapUINeededEvent += OnToggleMapUINeeded;
		// Until ReInit assigns it in Start, this null keeps Update from touching the button.
		_levelSelectButton = null;//на всякий случай
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		EventManager.OnIntroCompleteEvent -= OnIntroComplete;
		EventManager.OnShowUINeededEvent -= OnShowUINeeded;
		EventManager.OnToggleMapUINeededEvent -= OnToggleMapUINeeded;
	}

	private Vector3 localToFixed(Vector3 pos) {
		// Converts a top-left, y-down point to a center-origin, y-up one. With a 1000x800 design
		// resolution, (50, 50) becomes (-450, 350).
		pos.x = (UIConsts.DESIGN_RESOLUTION.x/2 - pos.x) * -1;
		pos.y = UIConsts.DESIGN_RESOLUTION.y/2 - pos.y;
		return pos;
	}
	
	bool _isOver = false;
	void Update() {
		// Cleared whenever no touches remain.
		if (_isOver && Input.touchCount == 0) {
			_isOver = false;
		}

		if (MatchCheats.IsCheatEnabled && _levelSelectButton != null && !_levelSelectButton.activeSelf) {
			_levelSelectButton.SetActive(true);
		}

		if (!MatchCheats.IsCheatEnabled && _levelSelectButton != null && _levelSelectButton.activeSelf) {
			_levelSelectButton.SetActive(false);
		}
	}
	
	private void OnToggleMapUINeeded(EventData e) {
		// "on" must hold a boxed bool, or the cast throws.
		bool on = (bool)e.Data["on"];

		if (on) {
			ActivateAll();
		}
		else {
			DeactivateAll();
		}
	}

	private void ActivateAll() {
		//show buttons
		Active = true;
		_CanvasGroup.blocksRaycasts = true;
	}

	private void DeactivateAll() {
		//hide for other windows
		Active = false;
		_CanvasGroup.blocksRaycasts = false;
	}
}
