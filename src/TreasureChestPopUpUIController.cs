/*
 * Drives the popup shown for a treasure chest on the match board. A show event picks the key type
 * from the chest, stores where a flying key should land, and places the popup. Show then sets the
 * button state and builds or reuses an icon and a count label. Pressing the button either raises a
 * key-used event and flies a key image from the inventory button to the chest, or, with no keys,
 * asks for the shop form on its misc tab. Chest id, item type, key count and fly target are shared
 * fields, so a show event must come before a click.
 */
using UnityEngine;
using UnityEngine.UI;

public class TreasureChestPopUpUIController : BasePopUpController
{

	/// <summary>
	/// Local positions inside the popup: the key icon sits 100 left of centre, and its count label
	/// sits 50 right and 28 up.
	/// </summary>
	private Vector3 _iconItemPos = new Vector3(-100,0,0);
	private Vector3 _iconLabelPos = new Vector3(50,28,0);
	
	private int _chestId;
	/// <summary>
	/// Only Show sets this, so a click acts on the inventory count at the moment the popup opened,
	/// not at click time.
	/// </summary>
	private int _keysCount = 0;
	
	string _itemName;
	GameData.ItemType _itemType;
	
	/// <summary>
	/// Icon and label are created on the first Show and reused afterwards; _buttonOk is found in
	/// ReInit.
	/// </summary>
	GameObject _iconItem;
	GameObject _labelItem;
	GameObject _buttonOk;

	/// <summary>
	/// Landing point and mirroring for the flying key, both taken from the show event.
	/// </summary>
	Vector3 _finalPos;
	bool _flipped;

	/// <summary>
	/// Start point of the flying key, found in ReInit through the parent, so the popup must sit
	/// beside match_3_main_menu under the same parent.
	/// </summary>
	GameObject _btnInventory;

	// Use this for initialization
	void Start () 
	{
		MouseOutside = true;
		ReInit();

		// The popup starts hidden, and only the show event turns it on.
		gameObject.SetActive (false);
		
	}

	void Update()
	{
		UpdateInput();
	}

	public void TCButtonOkOnClick()
	{
		// Hide runs first, so the popup closes whether a key is spent or the shop opens.
		Hide();
		
		// The key-used event carries the chest id and the key type cast to int; flayTreasure only
		// adds the visual.
		if (_keysCount > 0) {
			EventData e1 = new EventData("OnChestKeyUsedEvent");
			e1.Data["chestId"] = _chestId;
			e1.Data["itemType"] = (int)_itemType;
			GameManager.Instance.EventManager.CallOnChestKeyUsedEvent(e1);

			flayTreasure();
		} else {
			EventData e2 =new EventData("OnOpenFormNeededEvent");
			e2.Data["tab"] = "misc";
			e2.Data["form"] = UIConsts.FORM_ID.SHOP;
			GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e2);
		}
	}

	public override void Show(Vector3 pos)
	{
		gameObject.SetActive(true);


		Text buttonLabel = HelperFunctions.GetChildGameObject(_buttonOk, "Label").GetComponent<Text>();
		Color color = buttonLabel.color;

		// With zero gold keys the button stays clickable but shows the key image and the
		// key-button label, so a click opens the shop.
		if (_itemType == GameData.ItemType.gold_treasure_chest_key) {
			_buttonOk.GetComponent<Button>().interactable  = true;
			color.a = 1;
			buttonLabel.color = color;
			if(GameManager.Instance.Player.InventoryItems.ContainsKey(_itemType) &&
				GameManager.Instance.Player.InventoryItems[_itemType] > 0) {
				
				_keysCount = GameManager.Instance.Player.InventoryItems[_itemType];
				(_buttonOk.transform.Find("KeyImage")).GetComponent<CanvasGroup>().alpha = 0;
				_buttonOk.GetComponent<UIButton>().Label = Localer.GetText("ObstaclePopupUseButton");
			} else {
				_keysCount = 0;
				(_buttonOk.transform.Find("KeyImage")).GetComponent<CanvasGroup>().alpha = 1;
				_buttonOk.GetComponent<UIButton>().Label = Localer.GetText("ObstaclePopupKeyButton");
			}
		} else {
			(_buttonOk.transform.Find("KeyImage")).GetComponent<CanvasGroup>().alpha = 0;
			// Silver keys always show the use label; with none, the button is disabled and its
			// label is dimmed to half alpha, so the shop branch is never reached for silver.
			_buttonOk.GetComponent<UIButton>().Label = Localer.GetText("ObstaclePopupUseButton");
			
			if(GameManager.Instance.Player.InventoryItems.ContainsKey(_itemType) &&
				GameManager.Instance.Player.InventoryItems[_itemType] > 0) {
				
				_keysCount = GameManager.Instance.Player.InventoryItems[_itemType];
				_buttonOk.GetComponent<Button>().interactable  = true;
				color.a = 1;
			} else {
				_keysCount = 0;
				_buttonOk.GetComponent<Button>().interactable  = false;
				color.a = 0.5f;
			}
			
			
			// The local colour copy is written back once for both silver outcomes.
			buttonLabel.color = color;
		}

		addIconImage(_iconItemPos);
		addIconLabel(_iconLabelPos);

		gameObject.GetComponent<RectTransform>().anchoredPosition3D = pos;
	}

	private void addIconLabel (Vector3 pos)
	{
		RectTransform _transform;
		Text text;
		// The first call builds the text with its font, size and colour; later calls only
		// reposition it and refresh the text.
		if (_labelItem == null) {
			_labelItem = new GameObject ();
			_labelItem.name = "labrlItem";
			_labelItem.transform.parent = gameObject.transform;
			_transform = _labelItem.AddComponent<RectTransform> ();
			text = _labelItem.AddComponent<Text> ();
			text.font = (Font)Resources.Load("Fonts/MinionPro-Bold");
			text.fontSize = 26;
			text.alignment = TextAnchor.MiddleCenter;
			text.color = UIConsts.MATCH_POPUP_TEXT_COLOR;
		} else {
			_transform = _labelItem.GetComponent<RectTransform> ();
			text = _labelItem.GetComponent<Text> ();
		}
		
		_transform.anchoredPosition3D = new Vector3 (0f, 0f, 0f);
		// Centre anchors and pivot make pos an offset from the popup's middle.
		_transform.pivot = new Vector2 (0.5f, 0.5f);
		_transform.anchorMin = new Vector2 (0.5f, 0.5f);
		_transform.anchorMax = new Vector2 (0.5f, 0.5f);
		_transform.sizeDelta = new Vector2 (200, 50);
		_transform.anchoredPosition3D = pos;
		
		// The text is the localized string for "popup_" plus the item name, then a space and the
		// count, e.g. three keys give the localized name followed by " 3".
		text.text = Localer.GetText("popup_" + _itemName) + " " + _keysCount;
		text.transform.localScale = new Vector3 (1f, 1f, 1f);
	}

	private void addIconImage (Vector3 pos)
	{

		RectTransform _transform;
		Image image;
		if (_iconItem == null) {
			_iconItem = new GameObject ();
			_iconItem.name = "iconItem";
			_iconItem.transform.parent = gameObject.transform;
			_transform = _iconItem.AddComponent<RectTransform> ();
			image = _iconItem.AddComponent<Image> ();
		} else {
			_transform = _iconItem.GetComponent<RectTransform> ();
			image = _iconItem.GetComponent<Image> ();
		}
		
		// The frame name is the item name plus ".png" in the items atlas; it is fetched on every
		// Show because the key type can change between chests.
		Sprite sprite = GameManager.Instance.AtlasFramesCache.CreateSpriteFromAtlas (MatchConsts.ITEMS_ATLAS, _itemName + ".png");
		image.sprite = sprite;

		_transform.anchoredPosition3D = new Vector3 (0f, 0f, 0f);
		_transform.pivot = new Vector2 (0.5f, 0.5f);
		_transform.anchorMin = new Vector2 (0.5f, 0.5f);
		_transform.anchorMax = new Vector2 (0.5f, 0.5f);
		// A zero size followed by SetNativeSize leaves the rect at the sprite's own pixel size.
		_transform.sizeDelta = new Vector2 (0, 0);
		_transform.anchoredPosition3D = pos;
		image.SetNativeSize ();
		
		image.transform.localScale = new Vector3 (1f, 1f, 1f);
	}

	public override void Hide()
	{
		// The popup is parked at START_POSITION, 768 up at design height, before it is
		// deactivated.
		gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
		gameObject.SetActive(false);
	}

	// Listen events
	private void OnShowTreasureChestPopupEvent(EventData e)
	{
		// The payload must also hold float x, y, finalX and finalY and a bool flipped, or the
		// casts throw; chestId must be a valid key of TreasureChestsData.
		_chestId = (int)e.Data["chestId"];

		TreasureChestType type = GameManager.Instance.Player.MatchBoardData.TreasureChestsData[_chestId].Type;
		// Every chest type other than TT_Silver uses the gold key.
		_itemType = GameData.ItemType.gold_treasure_chest_key;
		if (type == TreasureChestType.TCT_ItemSilver) {
			_itemType = GameData.ItemType.silver_treasure_chest_key;
		}
		_itemName = GameData.GetStringFromInventoryItem(_itemType);

		_finalPos = new Vector3((float)e.Data["finalX"], (float)e.Data["finalY"], 0);
		_flipped = (bool)e.Data ["flipped"];

		Vector3 pos = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0);
		pos = UiCorrect(pos);

		Show (pos);
	}
	
	private void OnHideTreasureChestPopupEvent(EventData e)
	{
		Hide();
	}

	public override void ReInit()
	{
		// required for auto enabling "transparent click"
		FonGameObject = HelperFunctions.GetChildGameObject(gameObject, "TreasureChestPopUpFon");
		// The popup's own rect takes the size of the background child.
		GetComponent<RectTransform> ().sizeDelta = FonGameObject.GetComponent<RectTransform> ().sizeDelta;

		_btnInventory = transform.parent.Find("match_3_main_menu").transform.Find("ButtonInventory").gameObject;


		base.ReInit();
		// -1 stands for no chest until a show event sets one.
		_chestId = -1;
		_buttonOk = HelperFunctions.GetChildGameObject(gameObject, "TCButtonOk");
	}

	private void flayTreasure() {
		Vector3 from = _btnInventory.transform.localPosition;
		Vector3 to = _finalPos;

		// The key image is parented beside the popup rather than inside it, so it keeps flying
		// after Hide deactivates the popup.
		GameObject currentTreasureImage = addTreasureImage(from);
		if (_flipped) {
			// Mirroring is a 180 degree turn about the Y axis.
			currentTreasureImage.transform.Rotate(new Vector3 (0f, 1f, 0f), 180f);
		}

		// The key flies from the inventory button's local position to _finalPos over 0.9 s, after
		// a 0 s delay, with cubic ease-in.
		LeanTween.value(currentTreasureImage, from, to, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE).setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME).setOnUpdate(
			(Vector3 val)=> 
			{
				currentTreasureImage.GetComponent<RectTransform>().anchoredPosition3D = val;
			}
		).setOnComplete(
			()=> 
			{

				// Rebind resets the Animator before the clip for the key colour plays, and the
				// object is destroyed 3 s later.
				currentTreasureImage.GetComponent<Animator>().Rebind();

				if (_itemType == GameData.ItemType.gold_treasure_chest_key) {
					currentTreasureImage.GetComponent<Animator>().Play("GoldKeyRotation");
				} else {
					currentTreasureImage.GetComponent<Animator>().Play("SilverKeyRotation");
				}

				GameObject.Destroy(currentTreasureImage, 3f);
			}
		);

		EventData badgeEvent = new EventData("OnNeedAddItemToBagEvent");
		// The bag event is sent now but carries 0 + 0.9 = 0.9 s, the time until the key lands.
		badgeEvent.Data ["time"] = (UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME + UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME);
		GameManager.Instance.EventManager.CallOnNeedAddItemToBagEvent (badgeEvent);
	}

	private GameObject addTreasureImage(Vector3 pos) {
		// A new copy is loaded and instantiated on every use, and each copy destroys itself after
		// its animation.
		GameObject iconGameObject = (GameObject)Instantiate (Resources.Load ("Prefabs/Match3/ObstaclesAnims/keyRotation"));
		iconGameObject.name = "_iconTreasure";
		iconGameObject.transform.parent = gameObject.transform.parent.transform;
		RectTransform transform = iconGameObject.AddComponent<RectTransform> ();
		Image image = iconGameObject.AddComponent<Image> ();

		Sprite sprite;
		if (_itemType == GameData.ItemType.gold_treasure_chest_key) {
			sprite = Resources.Load<Sprite>("art/match3/obstacles_animations/TC_Gold_Key");
		} else {
			sprite = Resources.Load<Sprite>("art/match3/obstacles_animations/TC_Silver_Key");
		}
		image.sprite = sprite;
		
		transform.anchoredPosition3D = new Vector3 (0f, 0f, 0f);
		transform.pivot = new Vector2 (0.5f, 0.5f);
		transform.anchorMin = new Vector2 (0.5f, 0.5f);
		transform.anchorMax = new Vector2 (0.5f, 0.5f);
		transform.sizeDelta = new Vector2 (0, 0);
		transform.anchoredPosition3D = pos;
		image.SetNativeSize ();

		// The native size is scaled by DEFAULT_CAMERA_SIZE divided by the current orthographic
		// size, e.g. a camera at twice the default size halves the key.
		float scalingDelta = BoardCameraScaler.DEFAULT_CAMERA_SIZE / Camera.main.orthographicSize;
		transform.sizeDelta *= scalingDelta;
		
		image.transform.localScale = new Vector3 (1f, 1f, 1f);

		return iconGameObject;
	}

	void Awake()
	{
		// Handlers attach in Awake, before Start hides the object, so the hidden popup still
		// receives show events.
		EventManager.OnShowTreasureChestPopupEvent += OnShowTreasureChestPopupEvent;
		EventManager.OnHideTreasureChestPopupEvent += OnHideTreasureChestPopupEvent;
	}

	void OnDestroy()
	{
		EventManager.OnShowTreasureChestPopupEvent -= OnShowTreasureChestPopupEvent;
		EventManager.OnHideTreasureChestPopupEvent -= OnHideTreasureChestPopupEvent;
	}
}
