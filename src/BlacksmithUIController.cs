/*
 * Runs the blacksmith crafting panel: a 4-by-4 grid of slots filled from the player's craft
 * progress, a popup for the selected item, and a timed crafting sequence that spends one royal
 * commendation, waits about five seconds, removes the recipe's resources and grants the item.
 * Awake builds the slots, an after-quest reward popup and a voice AudioSource. OpenForm either
 * plays a random greeting or, on the first visit, starts a scripted dialog. That dialog advances
 * speech by speech on click or automatically, then makes the player craft the bomb, guided by
 * arrows; a second dialog follows once the bomb's reward popup closes. _isCraftingNow and
 * _isDialog block slot clicks while either is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class BlacksmithUIController : BaseUIController
{
	/// <summary>
	/// Grid shape and spacing: 4 rows by 4 columns gives 16 slots, each 111 units apart, laid out
	/// from the container's origin at (-314, 125) relative to this panel.
	/// </summary>
	private const int SLOTS_ROWS  = 4;
    private const int SLOTS_COLS  = 4;
    private const float SLOTS_DX_DY = 111.0f;
    private const float SLOTS_START_X = -314.0f;
    private const float SLOTS_START_Y = 125.0f;
    
    /// <summary>
    /// Item of the craft in progress. It is set in CraftItem and read by the delayed calls that
    /// follow, so only one craft can be tracked at a time.
    /// </summary>
    private GameData.CraftItemType _craftedType;
    
    private GameObject _slotsContainer;
    
    /// <summary>
    /// Slots in row-major order, filled by CreateSlots and assigned item types in dictionary order
    /// by InitSlots.
    /// </summary>
    private List<BlacksmithSlot> Slots {get; set;}
    private BlacksmithPopup _popup = null;
    private TradePopup _tradePopup = null;
    /// <summary>
    /// Set when a craft uses up the item's last remaining count, so OnCraftingEnded closes the
    /// popup instead of refreshing it.
    /// </summary>
    private bool _needClosePopup = false;
    /// <summary>
    /// True from CraftItem until OnCraftingEnded, and again while a reward popup is open;
    /// ClickOnSlot ignores clicks while it is set.
    /// </summary>
    private bool _isCraftingNow = false;
    private Transform _closeButton = null;
    private Transform _tradeButton = null;
    
    public AfterQuestPopup AAfterQuestPopup  {get; set;}
    
    protected DialogBubble m_Bubble = null;
    private List<Speech> _speeches = null;
    private int _currentSpeech = 0;
    /// <summary>
    /// True while a scripted dialog is running; it enables click-to-advance in Update and blocks
    /// slot clicks.
    /// </summary>
    private bool _isDialog = false;
    /// <summary>
    /// Becomes true only once the current speech's voice line has started, so early clicks cannot
    /// skip a line before it plays.
    /// </summary>
    private bool _canClick = false;
    /// <summary>
    /// When true, a newly created bubble is flipped before it is positioned.
    /// </summary>
    private bool _fliped = false;
    private string _dialogName = "";
    /// <summary>
    /// Set after the first tutorial dialog ends. While it is set, the popup is opened in forced
    /// mode for any item but the bomb, and the arrows steer the player to the bomb.
    /// </summary>
    private bool _forceCraftBomb = false;
    private ArrowScript _arrowAtBomb = null;
    private ArrowScript _arrowAtButton = null;
    private AudioSource _aSource;
    
    private void Awake()
    {
    	// Buttons are looked up by child name, so renaming these children in the prefab breaks the
    	// lookups.
    	_closeButton = this.transform.Find("ButtonClose");
    	_tradeButton = this.transform.Find("ButtonTrade");
    	_isDialog = false;
    	
    	GameObject blacksmithPopup = this.transform.Find("BlacksmithPopup").gameObject;
    	_popup = blacksmithPopup.GetComponent<BlacksmithPopup>();
    
    	GameObject tradePopup = this.transform.Find("TradePopup").gameObject;
    	_tradePopup = tradePopup.GetComponent<TradePopup>();
    	
        // Unlocks are checked only here in Awake, so levels completed later take effect only when
        // the panel is next created.
        UpdateItemsAvailability();
        
        CreateSlots();
        
        // The after-quest popup is built once and reused for every reward shown by
        // ShowRewardPopup.
        GameObject popup = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Quests/AfterQuestPopup"));
        // Scale is set both before and after parenting, because assigning transform.parent keeps
        // the world transform and can change localScale.
        popup.transform.localScale = new Vector3(1,1,1);
        popup.transform.parent = this.transform;
        popup.transform.localScale = new Vector3(1,1,1);
        popup.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);
        AAfterQuestPopup = popup.GetComponent<AfterQuestPopup>();
        AAfterQuestPopup.HidePopupForce();
        // When the reward popup closes, crafting is unblocked, and after a bomb craft the second
        // tutorial dialog starts.
        AAfterQuestPopup.onHide += OnCloseAfterQuestsPopup;
        
        if(!Dynamic)
            this.gameObject.SetActive(false);
        
        // A dedicated source plays greetings and dialog voice lines, so Stop in CompleteSpeech and
        // Hide affects only those sounds.
        _aSource = this.gameObject.AddComponent<AudioSource>();
        _aSource.volume = GameManager.Instance.Settings.User.VoiceVolume;
    }
    
    /// <summary>
    /// Opens the form by clearing every slot's selection, then either starting the first-visit
    /// tutorial or queueing a greeting. It always returns true.
    /// </summary>
    public override bool OpenForm(EventData e)
    {
        TryRescale();
        
        for (int i = 0; i < Slots.Count; i++)
        {
            Slots[i].UnSelectSlot();
        }
        
        // The tutorial is marked as shown before it runs, so closing the game mid-dialog does not
        // replay it.
        if(!GameManager.Instance.Settings.User.IsTutorialShowed("killian"))
		{
			GameManager.Instance.Settings.User.SetTutorialShowed("killian");
			_isDialog = true;
			this.gameObject.SetActive(true);
			// Close and trade stay disabled through the whole tutorial and are re-enabled only
			// when a dialog other than the first one ends in OnEndDialog.
			_closeButton.GetComponent<UIButton>().Disable();
			_tradeButton.GetComponent<UIButton>().Disable();
			
			
			Invoke("StartDialogs", 0.5f);
		}
		else
        {
            Invoke("Greeting", 0.25f);
		}
		
        // The volume is re-read on each open because the user may have changed the setting since
        // Awake.
        _aSource.volume = GameManager.Instance.Settings.User.VoiceVolume;
		
        return true;
    }
    
    /// <summary>
    /// Picks one of seven greeting clips: Random.Range with integers excludes the upper bound, so
    /// the suffix is 1 to 7, for example "blacksmith_greeting_3".
    /// </summary>
    private void Greeting()
    {
        int magic_number = UnityEngine.Random.Range(1, 8);
        AudioClip blacksmithGreeting = MusicManager.getSoundClip("blacksmith_greeting_" + magic_number.ToString());
        
        _aSource.clip = blacksmithGreeting;
        _aSource.Play();
    }
    
    
    private void StartDialogs()
    {
        ShowDialog("KillianDialog_1");
    }
    
    
    void Update() 
    { 
    	// Clicks advance a speech only during a dialog and only after its voice has started;
    	// CompleteSpeech clears _canClick at once, so a double click advances just one line.
    	if (_isDialog && _canClick)
        {
        	if (Input.GetMouseButtonDown(0))
        	{
        		CompleteSpeech();
        	}
        }
    }
    
    /// <summary>
    /// Handler for the reward popup's onHide. It clears the crafting block set by ShowRewardPopup,
    /// and after a bomb craft it continues the tutorial.
    /// </summary>
    public void OnCloseAfterQuestsPopup()
    {
        _isCraftingNow = false;
        if (_craftedType == GameData.CraftItemType.Bomb)
		{
		    ShowDialog("KillianDialog_2");
		}
    }
    
    /// <summary>
    /// Unlocks items by levels completed: 10 opens the phoenix feather, 15 the morningstar and 20
    /// the second shield piece. For example, 17 completed levels unlock the first two only.
    /// </summary>
    private void UpdateItemsAvailability()
    {
        //Morningstar
        int requiredLevelForMorningstar = GameManager.Instance.Settings.User.LevelsCompleted;
        if (requiredLevelForMorningstar >= 15)
            GameManager.Instance.Settings.EnableCraftItemSlot(GameData.CraftItemType.Morningstar);

        //Phoenix Feather
        if (GameManager.Instance.Settings.User.LevelsCompleted >= 10)
            GameManager.Instance.Settings.EnableCraftItemSlot(GameData.CraftItemType.PhoenixFeather);

        if (GameManager.Instance.Settings.User.LevelsCompleted >= 20)
            GameManager.Instance.Settings.EnableCraftItemSlot(GameData.CraftItemType.ShieldGamePiece2);


    }
    
    /// <summary>
    /// Builds a container under this panel and instantiates 16 slots into it. Each slot sits at
    /// (111*col, -111*row), so row 2, column 3 lands at (333, -222) within the container.
    /// </summary>
    private void CreateSlots()
    {
        Slots = new List<BlacksmithSlot>();
        
        _slotsContainer = new GameObject();
        _slotsContainer.name = "SlotsContainer";
        _slotsContainer.transform.SetParent(this.transform);
        _slotsContainer.transform.localPosition = new Vector3(SLOTS_START_X,SLOTS_START_Y,0);
        _slotsContainer.transform.localScale = new Vector3(1,1,1);
        
        UnityEngine.Object blacksmithSlotPrefab = Resources.Load("Prefabs/UI/blacksmith/BlacksmithSlot");
        for (int row = 0; row < SLOTS_ROWS; row++)
        {
            for (int col = 0; col < SLOTS_COLS; col++)
            {
                GameObject slotObj = (GameObject)GameObject.Instantiate(blacksmithSlotPrefab);
                slotObj.name = "BlacksmithSlot";
                slotObj.transform.SetParent(_slotsContainer.transform);
                slotObj.transform.localScale = new Vector3(1, 1, 1);
                slotObj.transform.localPosition = new Vector3(SLOTS_DX_DY * col, -(row * SLOTS_DX_DY), 0);
                BlacksmithSlot s = slotObj.GetComponent<BlacksmithSlot>();
                Slots.Add(s);
            }
        }
        
        // Item types are assigned only after all 16 slots exist, because InitSlots indexes Slots
        // directly.
        InitSlots();
    }
    
    /// <summary>
    /// Closes both popups, tells listeners to refresh the blacksmith bubble, then slides the panel
    /// out.
    /// </summary>
    public void ButtonCloseOnClick()
    {
    	_popup.HideForce();
    	_tradePopup.HideForce();
    	CallUpdateBubble();
        Hide();
    }
    
    /// <summary>
    /// Selects the clicked slot, clears its "new" mark, and opens the popup for its item. During
    /// the bomb tutorial it also moves the guide arrows.
    /// </summary>
    public void ClickOnSlot(object obj)
    {
    	
    	if (_isCraftingNow || _isDialog)
    		return;
    	
        // Every slot is unselected first, so at most one slot shows as selected.
        for (int i = 0; i < Slots.Count; i++)
        {
            Slots[i].UnSelectSlot();
        }
        
    	BlacksmithSlot s = (BlacksmithSlot)obj;
    	s.SelectSlot();
    	GameData.CraftItemType type = s.ItemType;
    	// Progress stores X as the item's remaining count and Y as its "new" flag; Y == 1 means
    	// unseen, and it is rewritten to -1 once seen.
    	bool isNew = ( GameManager.Instance.Settings.User.CraftItemsProgress[type].Y == 1);
    	int currentCircles = GameManager.Instance.Settings.User.CraftItemsProgress[type].X;
    	if (isNew)
        {
        	GameManager.Instance.Settings.User.CraftItemsProgress[type] = new SerVect2i(currentCircles, -1);
        	s.HideNewText();
        }
    	
    		
    		
    	
    	// The popup is moved to the top of the sibling order so it draws over the slots, and the
    	// button arrow is then moved above the popup.
    	_popup.transform.SetAsLastSibling();
    	if (_arrowAtButton != null)
    	{
    		_arrowAtButton.transform.SetAsLastSibling();
    	}
    	
    	// Forced mode applies only while the tutorial flag is set and the clicked item is not the
    	// bomb. Clicking the bomb while the flag is set moves the arrow to the button instead.
    	bool forceBomb = _forceCraftBomb && type != GameData.CraftItemType.Bomb;
    	_popup.ShowPopup(type, forceBomb);
        
        if (forceBomb)
        {
        	HideArrowAtButton();
    		ShowArrowAtBomb();
    	}
        else if (_forceCraftBomb)
        {
        	HideArrowAtBomb();
        	ShowArrowAtButton();
        }
    }
    
    
    /// <summary>
    /// Starts a craft: spends one royal commendation, blocks input and the close button, and
    /// schedules the result for 5.01 seconds later. No balance check happens here before the
    /// decrement.
    /// </summary>
    public void CraftItem(object obj)
    {
    	
    	GameManager.Instance.Settings.User.RoyalCommendation --;
    	
    
    	UpdateRoyalCommodation();
    	if (_arrowAtButton != null)
    		_arrowAtButton.HideArrow();
    	
        MusicManager.playSound ("crafting_item");
        _isCraftingNow = true;
        _needClosePopup = false;
    	
    	_craftedType = (GameData.CraftItemType)obj;
    	this.transform.Find("ButtonClose").GetComponent<Button>().enabled = false;
    	
    	
    	// OnCraftingEnded does the resource removal and reward; until it runs, _isCraftingNow
    	// blocks slot clicks and the close button stays disabled.
    	Invoke("OnCraftingEnded", 5.01f);
    	
    	int currentCount = GameManager.Instance.Settings.User.CraftItemsProgress[_craftedType].X;
    	
    	// Only a positive count is decremented. When the count reaches 0 the slot is hidden and
    	// the popup will close; a count of 0 or less is left as it is, and the slot stays shown.
    	if (currentCount > 0)
        {
        	GameManager.Instance.Settings.User.CraftItemsProgress[_craftedType] = new SerVect2i(currentCount - 1, -1);
    	    if (GameManager.Instance.Settings.User.CraftItemsProgress[_craftedType].X == 0)
    	    {
    	       _needClosePopup = true;
        	   HideSlot(_craftedType);
    	    }
    	}
    	
    	// The eight item types listed here are the ones OnCraftingEnded grants without a reward
    	// popup. For them, a flying icon starts at 4.9 s, just before the 5.01 s result.
    	if (_craftedType == GameData.CraftItemType.Brush ||
    	    _craftedType == GameData.CraftItemType.Dynamite || 
    	    _craftedType == GameData.CraftItemType.Horseshoe ||
    	    _craftedType == GameData.CraftItemType.Reins ||
    	    _craftedType == GameData.CraftItemType.PhoenixFeather ||
    	    _craftedType == GameData.CraftItemType.GoldKey ||
    	    _craftedType == GameData.CraftItemType.OilCan ||
    	    _craftedType == GameData.CraftItemType.Saddle)
    	{
    	    Invoke("CollectRewardAnim", 4.9f);
    	}
    	
    }  
    
    /// <summary>
    /// Takes the recipe's required items from the player, using the recipe of _craftedType. Wood,
    /// stone and food come out of the resource table, each followed by an event carrying the new
    /// total; anything else goes through RemoveItem.
    /// </summary>
    private void RemoveItemsFoCraft(GameData.CraftItemType cType)
    {
        int count = GameManager.Instance.GameData.XMLcraftItemsData[_craftedType].RequiredItems.Count;
        for (int i = 0; i < count; i++)
        {
            QuestItemData questItem = GameManager.Instance.GameData.XMLcraftItemsData[_craftedType].RequiredItems[i];
            GameData.ItemType type = questItem.Id;
            int removeCount = questItem.Count;
            if (type == GameData.ItemType.Wood)
            {
                GameManager.Instance.Settings.User.Resources[ResourceType.Wood] -= removeCount;
                EventData evWood = new EventData(EventConsts.OnResourceCollectedEvent);
                evWood.Data["type"] = (int)ResourceType.Wood;
                evWood.Data["amount"] = (int)GameManager.Instance.Settings.User.Resources[ResourceType.Wood];
                GameManager.Instance.EventManager.CallOnResourceCollectedEvent(evWood);
            }
            else if (type == GameData.ItemType.Stone)
            {
                GameManager.Instance.Settings.User.Resources[ResourceType.Stone] -= removeCount;
                EventData evStone = new EventData(EventConsts.OnResourceCollectedEvent);
                evStone.Data["type"] = (int)ResourceType.Stone;
                evStone.Data["amount"] = (int)GameManager.Instance.Settings.User.Resources[ResourceType.Stone];
                GameManager.Instance.EventManager.CallOnResourceCollectedEvent(evStone);
            }
            else if (type == GameData.ItemType.Food)
            {
                GameManager.Instance.Settings.User.Resources[ResourceType.Food] -= removeCount;
                EventData evFood = new EventData(EventConsts.OnResourceCollectedEvent);
                evFood.Data["type"] = (int)ResourceType.Food;
                evFood.Data["amount"] = (int)GameManager.Instance.Settings.User.Resources[ResourceType.Food];
                GameManager.Instance.EventManager.CallOnResourceCollectedEvent(evFood);
            }
            else
                GameManager.Instance.Settings.User.RemoveItem (type, removeCount);
        }
    }
    
    
    /// <summary>
    /// Flies a copy of the popup's current icon from this panel's position to (480, 348). Once the
    /// flight ends, it fades and shrinks the icon over about half a second, then destroys it, and
    /// it asks the bag to accept the item.
    /// </summary>
    private void CollectRewardAnim()
    {
        GameData.CraftItemType craftedItemType = _craftedType;
        // The icon is parented to this panel's parent, so this panel's localPosition is in the
        // same space as the icon's start point.
        Vector3 treasureFrom = this.transform.localPosition;
        Vector3 treasureTo = new Vector3(480.0f, 348.0f, 0.0f);

        GameObject currentTreasureImage = addRewardImage(treasureFrom, craftedItemType.ToString()) ;
            
        LeanTween.value(currentTreasureImage, treasureFrom, treasureTo, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
            .setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE)
            .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
            .setOnUpdate(
                delegate(Vector3 val) {
                    currentTreasureImage.transform.localPosition = val;
                });
            
        // A CanvasGroup is added so the alpha tween can fade the whole icon at once.
        CanvasGroup cg = currentTreasureImage.AddComponent<CanvasGroup>();
        
        LeanTween.value(currentTreasureImage, 1.0f, 0.0f, 0.5f)
            .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
            .setOnUpdate(
                delegate(float val) {
                    cg.alpha = val;
                });
        LeanTween.scale(currentTreasureImage, Vector3.zero, 0.55f)
            .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
            .setOnComplete(
                delegate() {
                    // The icon is detached, its tweens are cancelled, and it is destroyed one
                    // second later, so no tween callback touches it after the fade.
                    currentTreasureImage.transform.SetParent(null);
                    LeanTween.cancel(currentTreasureImage);
                    GameObject.Destroy(currentTreasureImage, 1.0f);
            });
            
        EventData ev = new EventData(EventConsts.OnNeedAddItemToBagEvent);
        // The bag event carries the flight's total duration, delay plus tween time, so the bag's
        // reaction can match the icon's arrival.
        ev.Data["time"] = UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME + UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME;
        GameManager.Instance.EventManager.CallOnNeedAddItemToBagEvent(ev);
    }
    
    private GameObject addRewardImage(Vector3 pos, string itemName)
    {
        GameObject iconTreasure = new GameObject();
        iconTreasure.name = "_iconTreasure";
        // The icon is parented beside this panel rather than inside it, so it stays visible while
        // this panel slides away.
        iconTreasure.transform.parent = this.gameObject.transform.parent;
        Image tImage = iconTreasure.AddComponent<Image>();
        // The sprite comes from the popup's icon, so this relies on the popup still showing the
        // crafted item when the animation starts.
        tImage.sprite = _popup.Icon.sprite;
        tImage.SetNativeSize();
        tImage.transform.localScale = new Vector3(1, 1, 1);
        
        iconTreasure.transform.SetAsLastSibling();
        
        return iconTreasure;
    }
    
    /// <summary>
    /// Shows the shared after-quest popup in blacksmith mode. It sets _isCraftingNow again so slots
    /// stay blocked until OnCloseAfterQuestsPopup clears it.
    /// </summary>
    private void ShowRewardPopup(GameData.CraftItemType craftedType)
    {
        _isCraftingNow = true;
        AAfterQuestPopup.transform.SetAsLastSibling();
        AAfterQuestPopup.SetBlacksmithType();
        AAfterQuestPopup.ShowAfterQuestPopup(craftedType);
        
    }
    
    /// <summary>
    /// Finishes a craft: clears the crafting block, removes resources, then applies the reward for
    /// the crafted type. It then refreshes map quest states, re-enables close, rebuilds the slots,
    /// and closes or refreshes the popup.
    /// </summary>
    private void OnCraftingEnded()
    {
        this._isCraftingNow = false;
        
        RemoveItemsFoCraft(_craftedType);
        
        // Crafting the morningstar resets the beacon counter, unlocks and shows the upgrade slot,
        // and resets the morningstar power-up state.
        if (_craftedType == GameData.CraftItemType.Morningstar)
        {
            ShowRewardPopup(_craftedType);
            GameManager.Instance.Settings.User.BringingHomeTheBeaconCounter = 0;
            GameManager.Instance.Settings.EnableCraftItemSlot(GameData.CraftItemType.MorningstarUpgrade);
            ShowSlot(GameData.CraftItemType.MorningstarUpgrade);
            GameManager.Instance.Settings.User.PowerUpsState[GameData.PowerUpType.Morningstar] = 0;
        }
        else if (_craftedType == GameData.CraftItemType.Bomb)
        {
            ShowRewardPopup(_craftedType);
            GameManager.Instance.Settings.User.PowerUpsState[GameData.PowerUpType.Bomb] = 0;
        }
        else if (_craftedType == GameData.CraftItemType.ShieldGamePiece2)
        {
            ShowRewardPopup(_craftedType);
            // Each shield piece raises the chip upgrade counter; the second and third pieces also
            // set the shield trigger to 3 and 4.
            GameManager.Instance.Settings.User.ShieldGamePieceTrigger = 3;
            GameManager.Instance.Settings.User.ChipUpgrades[(int)StructChipUpgrades.OLDSHIELDPIECE] ++;
        }
        else if (_craftedType == GameData.CraftItemType.ShieldGamePiece3)
        {
            ShowRewardPopup(_craftedType);
            GameManager.Instance.Settings.User.ShieldGamePieceTrigger = 4;
            GameManager.Instance.Settings.User.ChipUpgrades[(int)StructChipUpgrades.OLDSHIELDPIECE] ++;
        }
        else if (_craftedType == GameData.CraftItemType.ShieldGamePiece4)
        {
            ShowRewardPopup(_craftedType);
            GameManager.Instance.Settings.User.ChipUpgrades[(int)StructChipUpgrades.OLDSHIELDPIECE] ++;
        }
        else if (_craftedType == GameData.CraftItemType.Brush)
            GameManager.Instance.Settings.User.HorseItems[GameData.CraftItemType.Brush]++;
        else if (_craftedType == GameData.CraftItemType.Dynamite)
            GameManager.Instance.Settings.User.AddItem(GameData.ItemType.Dynamite, 1);
        else if (_craftedType == GameData.CraftItemType.Horseshoe)
            GameManager.Instance.Settings.User.HorseItems[GameData.CraftItemType.Horseshoe]++;
        else if (_craftedType == GameData.CraftItemType.Reins)
            GameManager.Instance.Settings.User.HorseItems[GameData.CraftItemType.Reins]++;
        else if (_craftedType == GameData.CraftItemType.PhoenixFeather)
        {
            GameManager.Instance.Settings.User.Feathers ++;
            MelvedexAnalyticsWrapper.AddResource(ItemSlotUIController.ShopRewardType.Pheather.ToString(),1, "Blacksmith", GameData.ShopItemType.PhoenixFeather .ToString());
        }
        else if (_craftedType == GameData.CraftItemType.GoldKey)
        {
            GameManager.Instance.Settings.User.AddItem(GameData.ItemType.gold_treasure_chest_key, 1);
            MelvedexAnalyticsWrapper.AddResource(ItemSlotUIController.ShopRewardType.Key .ToString(),1, "Blacksmith", GameData.ShopItemType.GoldChestKey .ToString());
        }
        else if (_craftedType == GameData.CraftItemType.OilCan)
            GameManager.Instance.Settings.User.AddItem(GameData.ItemType.OilCan, 1);
        else if (_craftedType == GameData.CraftItemType.MorningstarUpgrade)
        {
            ShowRewardPopup(_craftedType);
            GameManager.Instance.Settings.User.PowerUpsUpgradeLevel[GameData.PowerUpType.Morningstar]++;
        }
        else if (_craftedType == GameData.CraftItemType.Saddle)
            GameManager.Instance.Settings.User.HorseItems[GameData.CraftItemType.Saddle]++;
        else if (_craftedType == GameData.CraftItemType.Lantern)
        	GameManager.Instance.Settings.User.Lantern++;
        	
        	
        	
        MapScript map = Camera.main.transform.GetComponent<MapScript>();            
        // Asks the map to recompute quest states, since crafted items and spent resources can
        // change them.
        map.SetMapValue(MapValueType.MVT_UpdateQuestStates, 0, 0.0f, string.Empty, Vector2.zero);
        this.transform.Find("ButtonClose").GetComponent<Button>().enabled = true;
        
        
        // Slots are rebuilt from progress after the reward, which also refreshes the commendation
        // text and picks up newly enabled items such as the morningstar upgrade.
        InitSlots();
        
        if (_needClosePopup)
        {
            _popup.HideForce();
        }
        else
        {
        	
            _popup.UpdatePopup(false);
        }
    }
    
    /// <summary>
    /// Assigns item types to slots in the enumeration order of CraftItemsProgress and marks the
    /// rest as None. The dictionary must hold no more than 16 entries, because Slots[index] is read
    /// without a bounds check.
    /// </summary>
    private void InitSlots()
    {
    	UpdateRoyalCommodation();
    	int index = 0;
        foreach(KeyValuePair<GameData.CraftItemType, SerVect2i> element in GameManager.Instance.Settings.User.CraftItemsProgress)
        {
            BlacksmithSlot s = Slots[index];
            s.InitSlot(element.Key);
            index ++;
        }
        
        
        for (int i = index; i < Slots.Count; i++)
        {
            Slots[i].InitSlot(GameData.CraftItemType.None);
        }
    }
    
    /// <summary>
    /// Rebuilds the slot types from progress before ReInit refreshes the base form and each slot.
    /// </summary>
    public override void Reset()
    {
        InitSlots();
        ReInit();
    }
    
    /// <summary>
    /// Writes the player's current royal commendation count into the panel's text. It runs after
    /// each craft and each InitSlots.
    /// </summary>
    public void UpdateRoyalCommodation()
    {
    	Transform commodation = this.transform.Find("BlacksmithCommodation");
    	Text t = commodation.Find("Text").GetComponent<Text>();
    	t.text = GameManager.Instance.Settings.User.RoyalCommendation.ToString();
    	
    	return;
    }
    
    /// <summary>
    /// Shows the first slot holding the given item and stops there; nothing changes if no slot
    /// holds it.
    /// </summary>
    private void ShowSlot(GameData.CraftItemType itemType)
    {
        for (int i = 0; i < Slots.Count; i++)
        {
            BlacksmithSlot s = Slots[i];
            if (s.ItemType == itemType)
            {
                s.ShowSlot();
                return;
            }
        }
    }
    
    /// <summary>
    /// Hides the first slot holding the given item; slots with other types are untouched.
    /// </summary>
    private void HideSlot(GameData.CraftItemType itemType)
    {
        for (int i = 0; i < Slots.Count; i++)
        {
            BlacksmithSlot s = Slots[i];
            if (s.ItemType == itemType)
            {
                s.HideSlot();
                return;
            }
        }
    }

	public override void ReInit()
    {
    	base.ReInit();
        for (int i = 0; i < Slots.Count; i++)
        {
            Slots[i].ReInit();
        }
    }
    
    // Dialogs
    
    
    
    private void ShowDialog(string dialogName)
	{
		// Speech index starts at -1 because ShowNextSpeech increments before reading, so the first
		// speech shown is index 0.
		_isDialog = true;
		_currentSpeech = -1;
		_canClick = false;
		_dialogName = dialogName;
		DialogsData dialog = GameManager.Instance.GameData.XMLdialogsData[_dialogName];
		_speeches = dialog.Speeches;
		ShowNextSpeech();
	}
	
	/// <summary>
	/// Advances to the next speech or, past the last one, ends the dialog. The text key is the
	/// dialog name, an underscore and the speech's text field.
	/// </summary>
	protected void ShowNextSpeech()
	{
		_currentSpeech ++;
		_canClick = false;
		if (_currentSpeech >= _speeches.Count)
		{
			OnEndDialog();
			return;
		}
		
		Speech speech = _speeches[_currentSpeech];
		
		if ( speech.speaker != null && speech.text != null)
		{
			string localizedText = Localer.GetText (_dialogName + "_" + speech.text);
			float delay = 0.3f;
			// If the previous bubble is still visible, the voice waits 0.6 s instead of 0.3 s,
			// giving the bubble time to change.
			if (IsBubbleShowing())
			{
				delay *= 2;
			}
			ShowText(localizedText, speech.bubbleSize);
            StartCoroutine(PlayVoiceCoroutine(delay, _dialogName, _currentSpeech));
		}
		else
		{
			Debug.LogError("Something wrong with dialogs");
		}
		
	}
	
	/// <summary>
	/// Plays the speech's voice after the delay, then enables clicks. With auto-dialogs on, it
	/// waits the clip's length, or one second if no clip loaded, and advances only if the same
	/// dialog and speech are still current and clickable.
	/// </summary>
	protected IEnumerator PlayVoiceCoroutine(float adelay, string dialogName, int currentSpeech)
    {
        yield return new WaitForSeconds(adelay);
        string file = dialogName + "_" + _speeches[_currentSpeech].text;
        
    	var clip = Resources.Load("Sounds/Dialogs/" + file) 
    						as AudioClip;
		
		
		
		_aSource.clip = clip;
		_aSource.Play();
		_canClick = true;
		
		if (clip != null)
		    yield return new WaitForSeconds(clip.length);
		else
		    yield return new WaitForSeconds(1.0f);
		
		
		if (GameManager.Instance.Settings.User.AutoDialogs) {
            // This check stops a stale coroutine from skipping a later speech after the player has
            // already clicked ahead.
            if (_canClick && _dialogName == dialogName && _currentSpeech == currentSpeech)
            {
                CompleteSpeech();
            }
		}
    }
	
	
	
	/// <summary>
	/// Ends the current speech: stops its voice, hides the bubble, and queues the next speech after
	/// 0.3 s if a bubble was hidden, otherwise after 0.1 s.
	/// </summary>
	protected void CompleteSpeech()
	{
		_canClick = false;
		_aSource.Stop();
		float delay = 0.1f; 
		if (HideBubble())
		{
			delay = 0.3f;
		}
		Invoke("ShowNextSpeech", delay );
	}
	
	/// <summary>
	/// Returns true only when a bubble existed and was showing, which lets CompleteSpeech pick the
	/// longer delay.
	/// </summary>
	public bool HideBubble()
    {
        if (m_Bubble != null && m_Bubble.IsShowing())
        {
            m_Bubble.HideBubble();
            return true;
        }
        return false;
    }
    
    
    /// <summary>
    /// Creates the dialog bubble once and reuses it for all later speeches, so bubbleSize only
    /// names the first instance. Its UIButton and Button are disabled, and speeches are advanced
    /// through Update's mouse check instead.
    /// </summary>
    protected void CreateBubble(string bubbleSize)
    {
        if(m_Bubble != null)
            return;
        
        GameObject eff = null;
        eff = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/Dialogues/DialogBigBubble"));
            
        eff.name = bubbleSize;
        
        m_Bubble = eff.GetComponent<DialogBubble>();
        m_Bubble.GetComponent<UIButton>().enabled = false;
        m_Bubble.GetComponent<Button>().enabled = false;
        
        m_Bubble.InitBubble();
        if (_fliped)
        {
            m_Bubble.Flip();
        }
        m_Bubble.transform.parent = this.transform;
        m_Bubble.transform.localScale = new Vector3(1,1,1);
        m_Bubble.transform.localPosition = new Vector3(190.0f, 128.0f, 0.0f);
    }
                    
      
    public bool IsBubbleShowing()
    {
        if (m_Bubble == null)
            return false;
        
        return m_Bubble.IsShowing();
    }
    
    public void ShowText(string realText, string bubbleSize)
    {
        CreateBubble(bubbleSize);
        
        StartCoroutine(m_Bubble.ShowText(realText));
    }
    
    /// <summary>
    /// Ends a dialog. After the first tutorial dialog the buttons stay disabled and the bomb craft
    /// is forced; after any other dialog the buttons come back, forced mode clears and music volume
    /// is restored over one second.
    /// </summary>
    private void OnEndDialog()
    {
    	_isDialog = false;
    	_canClick = false;
    	if (_dialogName == "KillianDialog_1")
    	{
    		_forceCraftBomb = true;
    		ShowArrowAtBomb();
    	}
    	else
    	{
    		_forceCraftBomb = false;
    		_closeButton.GetComponent<UIButton>().Enable();
    		_tradeButton.GetComponent<UIButton>().Enable();
    		
    	    MusicManager.setMusicVolume(GameManager.Instance.Settings.User.MusicVolume, 1.0f);	
    	}
    }
    
    /// <summary>
    /// Creates the bomb arrow on first use at (-270, 140). Toggling it inactive then active
    /// re-enables the object even if it is already active, so its enable-time logic runs again
    /// before ShowArrow.
    /// </summary>
    private void ShowArrowAtBomb()
    {
    	if (_arrowAtBomb == null)
    	{
    		_arrowAtBomb = Tutor.CreateArrow(true, this.transform);
    	    _arrowAtBomb.SetFromRightToLeft();
    	    _arrowAtBomb.transform.localPosition = new Vector3(-270.0f, 140.0f, 0.0f);
    	}
    	
    	_arrowAtBomb.gameObject.SetActive(false);
    	_arrowAtBomb.gameObject.SetActive(true);
    	_arrowAtBomb.ShowArrow();
    }
    
    private void HideArrowAtBomb()
    {
    	if (_arrowAtBomb != null)
    		_arrowAtBomb.HideArrow();
    }
    
    /// <summary>
    /// Same pattern as the bomb arrow, but placed at (320, -270); CraftItem hides it when the craft
    /// starts.
    /// </summary>
    private void ShowArrowAtButton()
    {
    	if (_arrowAtButton == null)
    	{
    		_arrowAtButton = Tutor.CreateArrow(true, this.transform);
    	    _arrowAtButton.SetFromRightToLeft();
    	    _arrowAtButton.transform.localPosition = new Vector3(320.0f, -270.0f, 0.0f);
    	}
    	
    	_arrowAtButton.gameObject.SetActive(false);
    	_arrowAtButton.gameObject.SetActive(true);
    	_arrowAtButton.ShowArrow();
    }
    
    private void HideArrowAtButton()
    {
    	if (_arrowAtButton != null)
    		_arrowAtButton.HideArrow();
    }
    
    /// <summary>
    /// Stops any voice, announces the hide with this form's id, then slides the panel out. When the
    /// slide completes, it re-enables the map's blacksmith, deactivates the panel and calls
    /// OnHided.
    /// </summary>
    public override void Hide()
    {
        _aSource.Stop();
        _aSource.clip = null;
    	EventData evf = new EventData(EventConsts.OnHideWindowEvent);
        evf.Data["form"] = FormID;
        GameManager.Instance.EventManager.CallOnHideWindowEvent(evf);

        MusicManager.playSound ("menu_slide_in");
        LeanTween.value(this.gameObject, UIConsts.STOP_POSITION ,UIConsts.START_POSITION , UIConsts.HIDE_TWEEN_TIME)
        .setEase(UIConsts.HIDE_EASE)
        .setDelay(UIConsts.HIDE_DELAY_TIME)
        .setOnUpdate((Vector3 val) => {
            this.gameObject.GetComponent<RectTransform>().anchoredPosition3D = val;
        })
        .setOnComplete(() => {
            MapScript map = Camera.main.transform.GetComponent<MapScript>();
            map.EnableBlacksmith();
            this.gameObject.SetActive(false);
            OnHided();
        });
    }
    
    /// <summary>
    /// Fires the event asking listeners to refresh the blacksmith bubble; it is sent only from the
    /// close button.
    /// </summary>
    private void CallUpdateBubble()
    {
        EventData ev = new EventData(EventConsts.OnNeedUpdateBlacksmithBubbleEvent);
        GameManager.Instance.EventManager.CallOnNeedUpdateBlacksmithBubbleEvent(ev);
    }

    /// <summary>
    /// Brings the trade popup to the top of the sibling order and opens it; this runs only when the
    /// trade button is enabled, which it is not during the tutorial.
    /// </summary>
    public void ButtonTradeOnClick()
    {
    	_tradePopup.transform.SetAsLastSibling();
    	_tradePopup.ShowPopup();
    }
   
    
   
}
