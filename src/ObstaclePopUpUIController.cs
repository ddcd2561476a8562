/*
 * Shows a popup over a board obstacle that names the item the obstacle needs, and lets the player
 * spend that item on it. Show and hide requests arrive as events subscribed in Awake. The show
 * event sets _obstacleId, which Show uses to look up the item, build the icon and label, and dim
 * the OK button when the player lacks the item. Pressing OK hides the popup and broadcasts the
 * item name and obstacle id, and a tutorial lock can make the popup ignore hide events until OK is
 * pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.EventSystems;

public class ObstaclePopUpUIController : BasePopUpController 
{		

	private int _obstacleId;

	private string _itemName;
	private GameData.ItemType _itemType;

	private GameObject _iconItem;
	private GameObject _labelItem;

	GameObject _buttonOk;

	private	Vector3 _iconItemPos = new Vector3(-100.0f,0.0f,0.0f);
	private	Vector3 _iconLabelPos = new Vector3(50.0f,30.0f,0.0f);

    /// <summary>
    /// This lock is set by a tutorial event that has no "close" key. While it is true, hide events
    /// are ignored, and only ButtonOkOnClick clears it.
    /// </summary>
    private bool _tutor37lock; 

	// Use this for initialization
	void Start () 
	{
		// The popup starts hidden after ReInit and only becomes visible through Show.
		ClickOutside = true;
		MouseOutside = false;		
		ReInit();


		gameObject.SetActive(false);	
	}
	
	// Update is called once per frame
	void Update () 
	{
		UpdateInput();	
	}


	public void ButtonOkOnClick()
	{
        //tutorial 3-4. заблокирован второй раз. разрешение есть только в "неопределенном" состоянии
        if (PowerUpsDock._tutor_8_state != 0) { return; }

        // Clearing the lock before Hide lets later hide events close the popup again.
        _tutor37lock = false;
		Hide();

		EventData eventData = new EventData("OnObstacleItemUsedEvent");
		// Listeners get both the item name and the obstacle id, so they can tell which obstacle
		// the item was used on.
		eventData.Data["itemName"] = _itemName;
		eventData.Data["obstacleId"] = _obstacleId;
		Singleton<GameManager>.Instance.EventManager.CallOnObstacleItemUsedEvent(eventData);
	}

	
	public override void Show(Vector3 pos)  
	{								
		gameObject.SetActive(true);

        // _obstacleId must already have been set by the show event, because ReInit leaves it at
        // -1.
        _itemName = Singleton<GameManager>.Instance.Player.MatchBoardData.ObstaclesData[_obstacleId].Item;
        _itemType = GameData.GetInventoryItemFromString(_itemName);
			
		addIconImage (_iconItemPos);
		addIconLabel (_iconLabelPos);

		//DimButton
		Image itemIcon = _iconItem.GetComponent<Image>();
		Color iconColor = itemIcon.color;

		Text itemText = HelperFunctions.GetChildGameObject(_buttonOk, "Label").GetComponent<Text>();
		Color textColor = itemText.color;

		// If the player owns the item, the popup shows full opacity and a clickable OK button;
		// otherwise the icon and label text drop to half alpha and the button is disabled. The
		// colors are copied, changed and written back because Color is a struct.
		if(Singleton<GameManager>.Instance.Player.ObstacleItems.Contains(_itemType))
		{			
			iconColor.a = 1.0f;
			textColor.a = 1.0f; 

			_buttonOk.GetComponent<Button>().interactable = true;
		}
		else
		{
			iconColor.a = 0.5f;
			textColor.a = 0.5f;

			_buttonOk.GetComponent<Button>().interactable = false;			
		}

		itemIcon.color = iconColor;
		itemText.color = textColor;

		gameObject.GetComponent<RectTransform>().anchoredPosition3D = pos;
	}

	private void addIconLabel(Vector3 pos)
	{
		RectTransform _itemRect;
		Text itemText;
	

		// The label is built once and reused on later shows, and only its layout and text are
		// refreshed each time.
		if (_labelItem == null)
		{			
			_labelItem = new GameObject();
			_labelItem.name = "labrlItem";
			// Assigning transform.parent keeps the world transform, which is why the local scale
			// is reset to 1 at the end.
			_labelItem.transform.parent = gameObject.transform;
			_itemRect = _labelItem.AddComponent<RectTransform>();

			itemText = _labelItem.AddComponent<Text>();
			itemText.font =  (Font)Resources.Load("Fonts/MinionPro-Bold");
			itemText.fontSize = 26;
			itemText.alignment = TextAnchor.MiddleCenter;
			itemText.color = UIConsts.MATCH_POPUP_TEXT_COLOR;
		}
		else
		{
			_itemRect = _labelItem.GetComponent<RectTransform>();

			itemText = _labelItem.GetComponent<Text>();
		}


		_itemRect.pivot = new Vector2(0.5f, 0.5f);
		_itemRect.anchorMin 		= new Vector2(0.5f, 0.5f);
		_itemRect.anchorMax 		= new Vector2(0.5f, 0.5f);


		_itemRect.sizeDelta = new Vector2(200,70);
		_itemRect.anchoredPosition3D = pos;


		// The localized prefix and the localized item name are joined without adding any separator
		// here.
		itemText.text = Localer.GetText("ObstaclePopupRequiresText") + Localer.GetText(_itemName);

		itemText.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}

	private void addIconImage(Vector3 pos)
	{
		RectTransform _itemRect;
		Image iconItem;

		// The icon is created once, like the label, but its sprite is swapped on every show to
		// match the current item.
		if (_iconItem == null)
		{			
			_iconItem = new GameObject();
			_iconItem.name = "iconItem";
			_iconItem.transform.parent = gameObject.transform;
			_itemRect = _iconItem.AddComponent<RectTransform>();
			iconItem = _iconItem.AddComponent<Image>();

		}
		else
		{
			_itemRect = _iconItem.GetComponent<RectTransform>();
			iconItem = _iconItem.GetComponent<Image>();
		}

		// The sprite is looked up in the items atlas by the item name plus ".png".
		var spriteItem = Singleton<GameManager>.Instance.AtlasFramesCache.
			CreateSpriteFromAtlas(MatchConsts.ITEMS_ATLAS, _itemName + ".png");

		iconItem.sprite = spriteItem;


		_itemRect.anchoredPosition3D = new Vector3(0.0f, 0.0f, 0.0f);

		_itemRect.pivot = new Vector2(0.5f, 0.5f);
		_itemRect.anchorMin 		= new Vector2(0.5f, 0.5f);
		_itemRect.anchorMax 		= new Vector2(0.5f, 0.5f);


		_itemRect.anchoredPosition3D = pos; 
		// This sizes the image to the sprite's own pixel size.
		iconItem.SetNativeSize();
		iconItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}

	public override void Hide()
	{		
	
		// The popup moves back to the start position before it is deactivated, so the next Show
		// starts from a known spot.
		gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;

		gameObject.SetActive(false);
	}
	
	private void OnShowObstaclePopupEvent(EventData e)
	{
        //tutorial 3-4. заблокирован второй раз. разрешение есть только в "неопределенном" состоянии
        if (PowerUpsDock._tutor_8_state != 0) { return; }

		// The event data must hold an int "obstacleId" and float "x" and "y" values; boxed values
		// of other types make these casts throw.
		_obstacleId = (int)e.Data["obstacleId"];
		var pos = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0.0f);
		pos = UiCorrect(pos);				
		Show(pos);
	}	

	private void OnHideObstaclePopupEvent(EventData e)
	{
		// This is skipped while the tutorial lock is held.
		if (!_tutor37lock)
        Hide();
	}

	public override void ReInit()
	{		
		FonGameObject = HelperFunctions.GetChildGameObject(gameObject, "ObstaclePopUpFon");
		// The popup takes the size of its background child.
		GetComponent<RectTransform>().sizeDelta = FonGameObject.GetComponent<RectTransform>().sizeDelta;

		base.ReInit();

		_obstacleId = -1;	

		//Children
		_buttonOk = HelperFunctions.GetChildGameObject(gameObject, "ButtonOk");
		_buttonOk.GetComponent<UIButton>().Label = Localer.GetText("ObstaclePopupUseButton");
		// The button stays disabled until Show checks the inventory.
		_buttonOk.GetComponent<Button>().interactable = false;
	}	
	
	#region Awake, OnDestroy, OnDestroy

	private void Awake()
	{
        _tutor37lock = false;
        // Each subscription is removed in OnDestroy, so these events stop calling into a destroyed
        // popup.
        EventManager.OnShowObstaclePopupEvent += OnShowObstaclePopupEvent;
		EventManager.OnHideObstaclePopupEvent += OnHideObstaclePopupEvent;
        EventManager.OnNeedTutor37Event       += OnNeedTutor37;

    }

    private void OnDestroy()
	{
		EventManager.OnShowObstaclePopupEvent -= OnShowObstaclePopupEvent;
		EventManager.OnHideObstaclePopupEvent -= OnHideObstaclePopupEvent;
        EventManager.OnNeedTutor37Event       -= OnNeedTutor37;
    }
	

	private Vector3 LocalToFixed(Vector3 pos)
	{	
		pos.x = (UIConsts.DESIGN_RESOLUTION.x / 2.0f - pos.x) * -1.0f;
		pos.y = UIConsts.DESIGN_RESOLUTION.y/ 2.0f - pos.y ;

		return pos;
	}


    //tutorial 3-7. не имеет отношения к игровой механике, только для показа туториала
    private void OnNeedTutor37(EventData e)
    {
        bool isClose = e.Data.ContainsKey("close");

        // Close notifications leave the lock unchanged.
        if (!isClose) {
            _tutor37lock = true;
        }
    }

    #endregion //Awake, OnDestroy, OnDestroy
}
