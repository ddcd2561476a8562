/*
 * Builds and drives a three-tab shop form. On Awake it loads the scroll-rect prefab, then places
 * one slot per shop item from game data into one horizontal container per tab, spaced a fixed slot
 * width apart. OpenForm picks the tab from the event data, snaps every tab to slot 1 and refreshes
 * item amounts. _currentSlotsId records the centred slot for each tab, and the active container is
 * moved to that slot with a tween, an instant snap, or a jump to the nearest slot. Closing may
 * open the resurrect, boots purchase, slot machine or power-up form, depending on how the shop was
 * opened.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopUIController : BaseUIController
{
	private const Int32 TABS_COUNT = 3;
	/// <summary>
	/// Horizontal distance between slot centres; container widths and scroll targets are both
	/// derived from it.
	/// </summary>
	public const float SLOT_WIDTH = 251f;

	private ShopScrollRect _shopScrollRect;

	private enum Direction { Left = 1, Right = -1 }

	private List<GameObject> _itemsSlotsContainers;
	/// <summary>
	/// Slot objects per tab, in the order items appear in game data; a slot's index in its list is
	/// the slot number used by scrolling.
	/// </summary>
	private List<List<GameObject>> _tabsSlots;

	private List<Button> _tabsButtons;

	/// <summary>
	/// Centred slot index for each tab; the arrow and nearest-slot logic keep it between 1 and
	/// Count-2.
	/// </summary>
	private List<Int32> _currentSlotsId;
	
	private GameObject _buttonScrollRight;
	private GameObject _buttonScrollLeft;

	/// <summary>
	/// Stays -1 until the first SetCurrentTab, so that call always passes its change check.
	/// </summary>
	private Int32 _currentTab = -1;

	private String _fromScreen;

	private GameData.PowerUpType _powerupType;

	/// <summary>
	/// Set when the opening event carries a resurrect_patch key; it changes which form
	/// ButtonCloseOnClick requests for power-ups.
	/// </summary>
	private Boolean resurrect_patch = false;

	
	/// <summary>
	/// Gold updates are handled only while the form is active.
	/// </summary>
	private void OnEnable()
	{
		EventManager.OnGoldCountChangedEvent += OnGoldCountChanged;
	}

	private void OnDisable()
	{
		EventManager.OnGoldCountChangedEvent -= OnGoldCountChanged;
	}
	
	protected override void OnDestroy()
	{
		EventManager.OnGoldCountChangedEvent -= OnGoldCountChanged;
	}

	public override Boolean OpenForm(EventData e)
	{
		TryRescale();
		_fromScreen = String.Empty;
		resurrect_patch = e.Data.ContainsKey("resurrect_patch");
		if (e.Data.ContainsKey("fromScreen"))
		{
			_fromScreen = (String)e.Data["fromScreen"];
		}

		_powerupType = GameData.PowerUpType.None;
		if (e.Data.ContainsKey("powerup"))
		{
			_powerupType = (GameData.PowerUpType)e.Data["powerup"];
		}

		Boolean is_story_open = true;
		// Unrecognised tab names fall back to tab 0; SlotToken and misc both select tab 2.
		String _tab = (String)e.Data["tab"];
		if (_tab == "gold")
		{
			SetCurrentTab(0);
		}
		else if (_tab == "feathers")
		{
			if (is_story_open)
			{
				SetCurrentTab(1);
			}
			else
			{
				SetCurrentTab(1);
			}
		}
		else if (_tab == "SlotToken")
		{
			if (is_story_open)
			{
				SetCurrentTab(2);
			}
			else
			{
				SetCurrentTab(2);
			}
		}
		else if (_tab == "misc")
		{
			if (is_story_open)
			{
				SetCurrentTab(2);
			}
			else
			{
				SetCurrentTab(2);
			}
		}
		else
		{
			SetCurrentTab(0);
		}

		// Must run after SetCurrentTab, because ScrollToSlotForce ends with UpdateArrowButtons,
		// which reads _currentTab; each tab reopens at slot 1.
		for (Int32 i = 0; i < TABS_COUNT; i ++)
		{
			ScrollToSlotForce(i, 1);
		}

		// Refreshes amounts and descriptions at once instead of waiting for a gold event.
		OnGoldCountChanged(null);

		return true;
	}

	private void OnGoldCountChanged(EventData e)
	{
		for (Int32 i = 0; i < _tabsSlots.Count; i++)
		{
			for (Int32 j = 0; j < _tabsSlots[i].Count; j++)
			{
				_tabsSlots[i][j].GetComponent<ItemSlotUIController>().UpdateAmounts();
			}
		}

		ReinitTabsDescription();
	}

	void Awake()
	{
		_tabsButtons = new List<Button>();

		_powerupType = GameData.PowerUpType.None;

		_currentSlotsId = new List<int>();
		for (Int32 i = 0; i < TABS_COUNT; i++)
		{
			_currentSlotsId.Add(0);
		}

		// Buttons are looked up as ShopTabButton_1 to ShopTabButton_3, so list index 0 is
		// ShopTabButton_1 and tab 0.
		for (Int32 i = 1; i <= 3; i ++)
		{
			Button tabButton = transform.Find("ShopTabButton_" + i).GetComponent<Button>();
			_tabsButtons.Add(tabButton);
		}

		_buttonScrollRight = transform.Find("ButtonScrollRight").gameObject;
		_buttonScrollLeft = transform.Find("ButtonScrollLeft").gameObject;

		CreateItemSlotsContainer();

		Reset();

		// Non-dynamic forms are built once, then hidden until opened.
		if (!Dynamic)
		{
			gameObject.SetActive(false);
		}
	}

	private void CreateItemSlotsContainer()
	{
		GameObject shopScrollRect = (GameObject)Instantiate(Resources.Load("Prefabs/UI/shop/ShopScrollRect"));
		shopScrollRect.name = "ShopScrollRect";
		shopScrollRect.transform.SetParent(gameObject.transform);
		shopScrollRect.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-2, -88.0f, 0);
		shopScrollRect.transform.localScale = new Vector3(1, 1, 1);

		_shopScrollRect = shopScrollRect.GetComponent<ShopScrollRect>();
		_shopScrollRect.Init(this);

		GameObject itemsMask = _shopScrollRect.ItemsMaskObject;

		_itemsSlotsContainers = new List<GameObject>();
		_tabsSlots = new List<List<GameObject>>();

		// One empty container per tab under the scroll rect's mask; SetCurrentTab later leaves
		// only the current tab's container active.
		for (Int32 i = 0; i < TABS_COUNT; i ++)
		{
			_tabsSlots.Add(new List<GameObject>());

			GameObject itemsContainer = new GameObject();
			itemsContainer.name = "ItemsSlotsContainer_" + i;
			itemsContainer.transform.SetParent(itemsMask.transform);
			itemsContainer.AddComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 0);
			itemsContainer.transform.localScale = new Vector3(1, 1, 1);

			_itemsSlotsContainers.Add(itemsContainer);
		}

		// The first pass counts items per tab; the same list then holds each tab's centring
		// offset.
		List<Single> _itemsSlotsCountPerTab = new List<float>();
		for (Int32 i = 0; i < _itemsSlotsContainers.Count; i++)
		{
			_itemsSlotsCountPerTab.Add(0);
		}

		foreach (var itemInfo in Singleton<GameManager>.Instance.GameData.XMLshopItemsData)
		{
			Int32 tabId = itemInfo.Value.Tab;

			// A Tab value outside 0 to TABS_COUNT-1 makes this indexing throw.
			_itemsSlotsCountPerTab[tabId]++;
		}

		for (Int32 i = 0; i < _itemsSlotsContainers.Count; i++)
		{
			SetRectWidth(_itemsSlotsContainers[i].GetComponent<RectTransform>(),
						 _itemsSlotsCountPerTab[i] * SLOT_WIDTH);
			// The offset is half the row width minus half a slot, which makes slot positions
			// symmetric about zero: 4 items give width 1004 and offset 376.5, so slots sit at
			// -376.5, -125.5, 125.5 and 376.5.
			_itemsSlotsCountPerTab[i] = (_itemsSlotsCountPerTab[i] * SLOT_WIDTH / 2 - (SLOT_WIDTH / 2f));
		}

		foreach (var itemInfo in Singleton<GameManager>.Instance.GameData.XMLshopItemsData)
		{
			GameObject slot = (GameObject)Instantiate(Resources.Load("Prefabs/UI/shop/ItemSlot"));
			slot.name = "ItemSlot";

			Int32 tabId = itemInfo.Value.Tab;
			slot.transform.SetParent(_itemsSlotsContainers[tabId].transform);

			// Count before the Add below is this slot's index within its tab.
			slot.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(SLOT_WIDTH * _tabsSlots[itemInfo.Value.Tab].Count - _itemsSlotsCountPerTab[tabId], 0, 0);

			_tabsSlots[tabId].Add(slot);
			slot.transform.localScale = new Vector3(1, 1, 1);

			ItemSlotUIController itemSlot = slot.GetComponent<ItemSlotUIController>();
			itemSlot.InitItemSlot(itemInfo.Value.Id);
		}
	}

	/// <summary>
	/// Splits the size change between offsetMin and offsetMax by the pivot, so the pivot point
	/// stays put: widening by 100 with pivot x 0.5 moves each side out by 50.
	/// </summary>
	public static void SetRectSize(RectTransform trans, Vector2 newSize)
	{
		Vector2 oldSize = trans.rect.size;
		Vector2 deltaSize = newSize - oldSize;
		trans.offsetMin = trans.offsetMin - new Vector2(deltaSize.x * trans.pivot.x, deltaSize.y * trans.pivot.y);
		trans.offsetMax = trans.offsetMax + new Vector2(deltaSize.x * (1f - trans.pivot.x), deltaSize.y * (1f - trans.pivot.y));
	}

	public static void SetRectWidth(RectTransform trans, Single newSize)
	{
		SetRectSize(trans, new Vector2(newSize, trans.rect.size.y));
	}

	private Boolean IsEnoughGoldForPowerUp(GameData.PowerUpType atype)
	{
		return (Singleton<GameManager>.Instance.Settings.User.GetGoldCount() >= Singleton<GameManager>.Instance.GameData.XMLPowerUpData[atype].GoldBarsCosts);
	}

	public void ButtonCloseOnClick()
	{
		EventData eData = new EventData("OnHideTreasureChestPopupEvent");
		eData.Data["reverse"]=true;
		Singleton<GameManager>.Instance.EventManager.CallOnHideTreasureChestPopupEvent(eData);
		Hide();

		// Follow-up forms open by Invoke after the hide tween time, so the method names passed as
		// strings must match the private methods below.
		if (!String.IsNullOrEmpty(_fromScreen) && _fromScreen == "resurrect")
		{
			if (IsEnoughGoldForPowerUp(GameData.PowerUpType.Boots))
			{
				Invoke("CallBuyBootsWindow", UIConsts.SHOW_TWEEN_TIME);
			}
			else
			{
				Invoke("CallResurrectWindow", UIConsts.SHOW_TWEEN_TIME);
			}
		}
		else if (!String.IsNullOrEmpty(_fromScreen) && _fromScreen == "slotmachine")
		{
			Invoke("CallSlotMachineWindow", UIConsts.SHOW_TWEEN_TIME);
		}
		else if(_powerupType != GameData.PowerUpType.None)
		{
			EventData formData = new EventData("OnOpenFormNeededEvent");

			// Too little gold for boots sends the player back to the resurrect window; otherwise a
			// single-boots purchase is offered.
			if(resurrect_patch)
			{
				if(Singleton<GameManager>.Instance.Player.GetGoldCount() < Singleton<GameManager>.Instance.GameData.XMLPowerUpData[GameData.PowerUpType.Boots].GoldBarsCosts)
				{
					formData.Data["form"] = UIConsts.FORM_ID.RESURRECT_WINDOW;
				}
				else
				{
					formData.Data["form"] = UIConsts.FORM_ID.POWERUP_BUY;
					formData.Data["powerup"] = _powerupType;
					formData.Data["one_boots"] = true;
				}
			}
			else
			{
				formData.Data["form"] = UIConsts.FORM_ID.POWERUP_BUY;
				formData.Data["powerup"] = _powerupType;
			}
			Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(formData);
		}
	}

	private void CallSlotMachineWindow()
	{
		EventData eData = new EventData("OnOpenFormNeededEvent");
		eData.Data["form"] = UIConsts.FORM_ID.SLOT_MACHINE;
		eData.Data["arrow"] = false;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
	}

	private void CallResurrectWindow()
	{
		EventData eData = new EventData("OnOpenFormNeededEvent");
		eData.Data["form"] = UIConsts.FORM_ID.RESURRECT_WINDOW;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
	}

	private void CallBuyBootsWindow()
	{
		EventData eData = new EventData("OnOpenFormNeededEvent");
		eData.Data["form"] = UIConsts.FORM_ID.POWERUP_BUY;
		eData.Data["powerup"] = GameData.PowerUpType.Boots;
		eData.Data["fromScreen"] = "resurrect";
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
	}

	public void ButtonScrollLeftOnClick()
	{
		// The left arrow stops at slot 1, so arrows never centre slot 0.
		Int32 slotNumber = _currentSlotsId[_currentTab];
		slotNumber--;
		if (slotNumber < 1)
		{
			return;
		}
		
		ScrollToSlot(slotNumber);
	}

	public void ButtonScrollRightOnClick()
	{

		Int32 slotNumber = _currentSlotsId[_currentTab];
		slotNumber++;
		// The right arrow stops at Count-2, so the last slot is never centred; with 5 slots the
		// highest slot reachable is 3.
		if (slotNumber >= _tabsSlots[_currentTab].Count - 1)
		{
			return;
		}

		ScrollToSlot(slotNumber);

	}

	private void SetCurrentTab(Int32 newTab)
	{
		// A call for the current tab is ignored, so re-clicking the active tab does nothing.
		if (_currentTab != newTab)
		{

			_shopScrollRect.SetContent(_itemsSlotsContainers[newTab].GetComponent<RectTransform>());

			for (Int32 i = 0; i < _tabsButtons.Count; i ++)
			{
				_tabsButtons[i].enabled = true;
				_tabsButtons[i].transform.GetComponent<ShopTab>().SetNormalState();
			}

			// The selected tab's button is disabled, so it cannot be clicked while it shows as
			// selected.
			_tabsButtons[newTab].enabled = false;
			_tabsButtons[newTab].transform.GetComponent<ShopTab>().SetSelectedState();

			for (Int32 i = 0; i < _itemsSlotsContainers.Count; i++)
			{
				_itemsSlotsContainers[i].SetActive(false);
			}
			_itemsSlotsContainers[newTab].SetActive(true);

			_currentTab = newTab;

			UpdateArrowButtons();

			ReinitTabsDescription();
		}
	}

	public void ShopTabButton_1OnClick()
	{
		if(_currentTab != 0)
		{
			MusicManager.playSound("shop_change_tabs");
		}		
		SetCurrentTab(0);
	}

	public void ShopTabButton_2OnClick()
	{
		if(_currentTab != 1)
		{
			MusicManager.playSound("shop_change_tabs");
		}		
		SetCurrentTab(1);
	}

	public void ShopTabButton_3OnClick()
	{
		if(_currentTab != 2)
		{
			MusicManager.playSound("shop_change_tabs");
		}		
		SetCurrentTab(2);
	}

	private void UpdateArrowButtons()
	{
		// Arrow visibility follows the limits in the click handlers: left is hidden at slot 1 or
		// below, right at Count-2 or above.
		if (_currentSlotsId[_currentTab] <= 1)
		{
			_buttonScrollLeft.SetActive(false);
		}
		else if (!_buttonScrollLeft.activeSelf)
		{
			_buttonScrollLeft.SetActive(true);
		}
		
		if (_currentSlotsId[_currentTab] >= _tabsSlots[_currentTab].Count - 2)
		{
			_buttonScrollRight.SetActive(false);
		}
		else if (!_buttonScrollRight.activeSelf)
		{
			_buttonScrollRight.SetActive(true);
		}
	}

	public override void ReInit()
	{
		base.ReInit();

		for (Int32 i = 0; i < _tabsSlots.Count; i++)
		{
			for (Int32 j = 0; j < _tabsSlots[i].Count; j++)
			{
				_tabsSlots[i][j].GetComponent<ItemSlotUIController>().ReInit();
			}
		}

		ReinitTabsDescription();
	}

	private void ReinitTabsDescription()
	{
		// The text key ends with the tab index, e.g. ShopTabsDescription1 for tab 1.
		transform.Find("ShopTabsDescription").GetComponent<Text>().text = Localer.GetText("ShopTabsDescription" + _currentTab);

		// The remove-ads line shows only on tab 0 while ads are on; otherwise it is cleared.
		if (Singleton<GameManager>.Instance.Settings.User.ShowAds && _currentTab == 0)
		{
			transform.Find("ShopTabsRemoveAds").GetComponent<Text>().text = Localer.GetText("ShopTab0RemoveAds");
		}
		else
		{
			transform.Find("ShopTabsRemoveAds").GetComponent<Text>().text = String.Empty;
		}
	}

	public void ScrollToNearest()
	{
		// Starting threshold; a slot is picked only if its distance is below it.
		const Single SMALL_NUMBER = 6666;
		Single minDistance = SMALL_NUMBER;
		Int32 minDistanceIndex = -1;
		for (Int32 i = 0; i < _tabsSlots[_currentTab].Count; i ++)
		{
			// Distance is measured from world x = 0, using each slot's world position.
			Single currDistance = Mathf.Abs(_tabsSlots[_currentTab][i].transform.position.x);
			if (currDistance < minDistance)
			{
				minDistance = currDistance;
				minDistanceIndex = i;
			}
		}

		// The index is clamped to 1 to Count-2, like the arrows; if no slot passed the threshold,
		// -1 becomes 1.
		if (minDistanceIndex < 1)
		{
			minDistanceIndex = 1;
		}
		else if (minDistanceIndex >=  _tabsSlots[_currentTab].Count - 1)
		{
			minDistanceIndex = _tabsSlots[_currentTab].Count - 2;
		}
		ScrollToSlot(minDistanceIndex);
	}

	private void ScrollToSlot(Int32 slotNumber)
	{
		_currentSlotsId[_currentTab] = slotNumber;

		// Stops any running tween on this container, so a new scroll does not fight an old one.
		LeanTween.cancel(_itemsSlotsContainers[_currentTab]);
		Vector3 startPos = _itemsSlotsContainers[_currentTab].GetComponent<RectTransform>().anchoredPosition3D;
		// The target is the negative of slot k's anchored x, cancelling its offset: with 4 items
		// and slot 1, -251 + 502 - 125.5 = 125.5, which moves slot 1 from -125.5 to 0.
		Vector3 endPos = new Vector3(SLOT_WIDTH * -slotNumber + (_itemsSlotsContainers[_currentTab].GetComponent<RectTransform>().rect.width) / 2f - ((SLOT_WIDTH) / 2f), 0, 0);

		// The tab is captured, so the tween keeps moving the container it started on even if the
		// tab changes mid-tween.
		Int32 tweenTab = _currentTab;
		LeanTween.value(_itemsSlotsContainers[tweenTab], startPos, endPos, UIConsts.SCROLL_TIME).setEase(UIConsts.SCROLL_EASE).setOnUpdate((Vector3 val) =>
		{
			_itemsSlotsContainers[tweenTab].GetComponent<RectTransform>().anchoredPosition3D = val;
		});

		UpdateArrowButtons();
	}

	/// <summary>
	/// Instant version used on open; it sets the position without a tween and works for any tab,
	/// not only the current one.
	/// </summary>
	private void ScrollToSlotForce(Int32 tab, Int32 slotNumber)
	{
		_currentSlotsId[tab] = slotNumber;

		Vector3 endPos = new Vector3(SLOT_WIDTH * -slotNumber + (_itemsSlotsContainers[tab].GetComponent<RectTransform>().rect.width) / 2f - ((SLOT_WIDTH) / 2f), 0, 0);
		_itemsSlotsContainers[tab].GetComponent<RectTransform>().anchoredPosition3D = endPos;

		// Arrows are updated for _currentTab, not for the tab passed in.
		UpdateArrowButtons();
	}
}
