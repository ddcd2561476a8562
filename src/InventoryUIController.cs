/*
 * Shows the user's inventory as pages of a 4 by 7 slot grid, plus counters read from the user
 * settings. Start builds the 28 slots and a sprite for every item type in the bandage to
 * main_quest_fail_asic range, then hides the window. Show calls Reset, which returns to the first
 * page and runs InitSlots to refresh the counters and split owned items into pages, then slides
 * the window in. The arrow handlers move _currentPage, and RefillSlots redraws the slots and
 * arrows for that page.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class InventoryUIController : BaseUIController
{
    private List<InventorySlot> Slots { get; set; }
    private GameObject _slotsContainer;

    private int _currentPage;
    /// <summary>
    /// Each page maps item type to count and holds at most Slots.Count entries; after InitSlots the
    /// list always has at least one page.
    /// </summary>
    private List<Dictionary<GameData.ItemType, int>> _pages;

    private const int SLOTS_ROWS = 4;
    private const int SLOTS_COLS = 7;
    /// <summary>
    /// Used as the spacing between neighbouring slots both across and down.
    /// </summary>
    private const float SLOTS_DX_DY = 106.0f;
    private const float SLOTS_START_X = -320f;
    private const float SLOTS_START_Y = 146.0f;

    private Dictionary<GameData.ItemType, Sprite> _sprites;

    private GameObject _leftButton;
	private GameObject _rightButton;

    private Transform _inventoryFon;

    // Use this for initialization
    void Start()
    {
        _currentPage = 0;
        _pages = new List<Dictionary<GameData.ItemType, int>>();
        _leftButton = transform.Find("InventoryButtonLeft").gameObject;
        _rightButton = transform.Find("InventoryButtonRight").gameObject;
        _inventoryFon = transform.Find("InventoryFon");
        CreateSlots();
        CreateSprites();
        gameObject.SetActive(false);
    }

    void CreateSlots()
    {
        Slots = new List<InventorySlot>();
        _slotsContainer = new GameObject();
        _slotsContainer.name = "SlotsContainer";
        _slotsContainer.transform.parent = transform;
        _slotsContainer.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        // The container sits at the grid's top-left, so each slot's position is only its offset
        // from the first slot.
        _slotsContainer.transform.localPosition = new Vector3(SLOTS_START_X, SLOTS_START_Y, 0.0f);

        GameObject slot;

        for (int i = 0; i < SLOTS_ROWS; i++)
        {
            for (int j = 0; j < SLOTS_COLS; j++)
            {
                slot = (GameObject)Instantiate(Resources.Load("Prefabs/UI/inventory/InventorySlot"));
                slot.name = "InventorySlot";
                slot.transform.SetParent(_slotsContainer.transform, false);
                // Rows grow downward, so y is negated; row 1, column 2 lands at (212, -106) inside
                // the container.
                slot.transform.localPosition = new Vector3(SLOTS_DX_DY * j, -(i * SLOTS_DX_DY), 0.0f);
                InventorySlot slotScript = slot.GetComponent<InventorySlot>();
                slotScript.InitSlot();
                // Slots are added row by row, so index 7 is the first slot of the second row, and
                // RefillSlots fills them in that order.
                Slots.Add(slotScript);
            }
        }
        
    }

    public void InventoryButtonCloseOnClick()
    {
        Hide();
    }
    private void InitSlots()
    {
        UpdateRoyalCommodation();
        UpdateStars();
        UpdateBadges();
        UpdateSilverKeys();
        UpdateGoldKeys();
        UpdatePhoenixFeathers();
        UpdateTokens();
        // Tickets get no count; UpdateTickets only hides their counter if it exists.
        UpdateTickets();
        _pages.Clear();
        Dictionary<GameData.ItemType, int> currentPage = new Dictionary<GameData.ItemType, int>();
        foreach (KeyValuePair<GameData.ItemType, int> pair in GameManager.Instance.Settings.User.InventoryItems)
        {
            // The check relies on the enum's ordering and matches the range CreateSprites covers,
            // so every paged item has a sprite.
            if (pair.Key >= GameData.ItemType.bandage && pair.Key <= GameData.ItemType.main_quest_fail_asic)
            {
                int count = pair.Value;
                if (count > 0)
                {
                    currentPage[pair.Key] = count;
                    // A page is closed once it holds 28 entries; for example, 30 owned items give
                    // one page of 28 and one of 2.
                    if (currentPage.Count == Slots.Count)
                    {
                        _pages.Add(currentPage);
                        currentPage = new Dictionary<GameData.ItemType, int>();
                    }
                }
            }
        }
        // The partial last page is kept only if it has entries, so exactly 28 items give one page,
        // not a full page and an empty one.
        if (currentPage.Count > 0)
        {
            _pages.Add(currentPage);
        }
        // With nothing owned, one empty page is added so _pages[_currentPage] stays valid and
        // every slot shows as empty.
        if (_pages.Count == 0) _pages.Add(currentPage);
        RefillSlots();
    }

    private void RefillSlots()
    {
        int index = 0;
        // Slot order follows the dictionary's enumeration order.
        foreach (KeyValuePair<GameData.ItemType, int> pair in _pages[_currentPage])
        {
            InventorySlot slot = Slots[index];
            slot.RefillSlot(pair.Key,pair.Value,_sprites[pair.Key]);
            index++;
        }
        // Remaining slots are cleared with None and a null sprite so items from a previously shown
        // page do not linger.
        for (int i = index; i < Slots.Count; i++)
        {
            InventorySlot slot = Slots[i];
            slot.RefillSlot(GameData.ItemType.None, 0, null);
        }
        UpdateArrowButtons();
    }

    public override void Show()
    {
        Reset();
        MusicManager.playSound("menu_slide_in");
        // The window is snapped to its start position first, so every opening slides from the same
        // place, and the tween writes the position each frame after SHOW_DELAY_TIME.
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
        LeanTween.value(gameObject, UIConsts.START_POSITION, UIConsts.STOP_POSITION,
        UIConsts.SHOW_TWEEN_TIME).setEase(UIConsts.SHOW_EASE).setDelay(UIConsts.SHOW_DELAY_TIME)
        .setOnUpdate((Vector3 val) =>
        {
            gameObject.GetComponent<RectTransform>().anchoredPosition3D = val;
        }
        );

    }

    public override void Reset()
    {
        // The page index is reset before rebuilding because the new page count may be smaller than
        // the old index.
        _currentPage = 0;
        InitSlots();
    }

    public void UpdateRoyalCommodation()
    {
        var t = _inventoryFon.Find("SCommodations");
        t.Find("Text").GetComponent<Text>().text = GameManager.Instance.Settings.User.RoyalCommendation.ToString();
    }

    public void UpdateBadges()
    { 
        var t = _inventoryFon.Find("SBadges");
        t.Find("Text").GetComponent<Text>().text = GameManager.Instance.Settings.User.Badges.ToString();

    }
    public void UpdateStars()
    {
        var t = _inventoryFon.Find("SStars");
        t.Find("Text").GetComponent<Text>().text = GameManager.Instance.Settings.User.Stars.ToString();
    }

    public void UpdateSilverKeys()
    {
        var t = _inventoryFon.Find("SSilverKeys");
        t.Find("Text").GetComponent<Text>().text = GameManager.Instance.Settings.User.GetItemsCount(GameData.ItemType.silver_treasure_chest_key).ToString();
    }
    public void UpdateGoldKeys()
    {
        var t = _inventoryFon.Find("SGoldKeys");
        t.Find("Text").GetComponent<Text>().text =GameManager.Instance.Settings.User.GetItemsCount(GameData.ItemType.gold_treasure_chest_key).ToString();

    }
    public void UpdatePhoenixFeathers()
    {
        var t = _inventoryFon.Find("SPhoenixFeathers");
        t.Find("Text").GetComponent<Text>().text = GameManager.Instance.Settings.User.Feathers.ToString();
    }


    public void UpdateTokens()
    {
        var t = _inventoryFon.Find("STokens");
        t.Find("Text").GetComponent<Text>().text = GameManager.Instance.Settings.User.SlotTokens.ToString();
    }

    public void UpdateTickets()
    {
        var t = _inventoryFon.Find("STickets");
        if (t != null)
        {
            t.gameObject.SetActive(false);
        }
    }

    public void UpdateArrowButtons()
    {
        // With a single page both arrows are hidden; shown arrows are also re-enabled.
        if (_currentPage == 0)
        {
            _leftButton.SetActive(false);
        }
        else
        {
            _leftButton.SetActive(true);
            _leftButton.transform.GetComponent<UIButton>().Enable();
        }
        if (_currentPage >= _pages.Count - 1)
        {
            _rightButton.SetActive(false);
        }
        else
        {
            _rightButton.SetActive(true);
            _rightButton.transform.GetComponent<UIButton>().Enable();
        }
    }


    public void InventoryButtonLeftOnClick()
    {
        // Out-of-range clicks are ignored, so the page index stays within 0 to _pages.Count - 1.
        if (_currentPage > 0)
        {
            _currentPage--;
            RefillSlots();
        }
    }

    public void InventoryButtonRightOnClick()
    {
        if (_currentPage < _pages.Count - 1)
        {
            _currentPage++;
            RefillSlots();
        }
    }

    private void CreateSprites()
    {
        _sprites = new Dictionary<GameData.ItemType, Sprite>();
        // Steps through every enum value in the inclusive range and loads the atlas frame named
        // after the value plus ".png".
        for (GameData.ItemType type = GameData.ItemType.bandage; type <= GameData.ItemType.main_quest_fail_asic; type++)
        {
            _sprites[type] = GameManager.Instance.AtlasFramesCache.CreateSpriteFromAtlas("art/items/items_atlas", type.ToString() + ".png");
        }
    }


}
