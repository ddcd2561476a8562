/*
 * Drives one shop slot. InitItemSlot reads the slot's entry from GameData.XMLshopItemsData and
 * maps the item type to a reward category. It then fills the icons, amount, price and localized
 * texts, and hides the price widgets that don't apply to the cost type. UpdateAmounts compares the
 * price with the player's balance to enable or dim the buy button, and can run again whenever
 * balances change. ButtonBuyOnClick spends stone and wood or gold and grants the reward, while
 * OnPurchaseSuccess grants gold after a store purchase; both launch a flying icon and raise events
 * through the GameManager's EventManager. InitItemSlot must run first, since it caches the button,
 * the badge and the type the other methods read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ItemSlotUIController : MonoBehaviour
{
    /// <summary>
    /// Reward category a slot pays out; InitItemSlot picks it from numeric ranges of the item type,
    /// and ButtonBuyOnClick branches on it.
    /// </summary>
    public enum ShopRewardType
    {
        /// <summary>
        /// Stays in place when the item type falls outside every range InitItemSlot checks.
        /// </summary>
        None,
        Gold,
        Pheather,
        Key,
        Token,
        Ticket
    }

    /// <summary>
    /// Key into XMLshopItemsData; its ToString text also drives icon lookup, localization keys and
    /// analytics labels.
    /// </summary>
    private GameData.ShopItemType _shopItemType;
    private ShopRewardType _rewardType = ShopRewardType.None;
    private int _rewardAmount;
    /// <summary>
    /// Float because OnPurchaseSuccess reports it times 100 as a currency amount, while the
    /// gold-spending paths truncate it to int.
    /// </summary>
    private float _rewardCost;
    private int _woodCost;
    private int _stoneCost;
    
    /// <summary>
    /// Parallel lists: the entry whose text equals an item type's ToString selects the sprite at
    /// the same index in AmountIcons and DescrIcons, so all three must stay in the same order.
    /// </summary>
    public List<string> IconsNames;
    public List<Sprite> AmountIcons;
    public List<Sprite> DescrIcons;

    private UIButton _button;
    private GameObject _bestDeal;

    public GameData.ShopItemType GetItemType()
    {
        return _shopItemType;
    }

    public void InitItemSlot(GameData.ShopItemType shopItemType)
    {
        // Both children are found by name, so renaming ButtonBuy or BestDeal in the prefab breaks
        // the slot.
        GameObject child = HelperFunctions.GetChildGameObject(this.gameObject, "ButtonBuy");
        _button = child.GetComponent<UIButton>();
        _bestDeal = HelperFunctions.GetChildGameObject(this.gameObject, "BestDeal");

        _shopItemType = shopItemType;
        // Example: a type with value 7 lies in 6–9 and gets Pheather, and value 12 gets Token. The
        // ranges follow the enum's declared order, so inserting a member there shifts every
        // category after it.
        if ((int) _shopItemType >= 0 && (int) _shopItemType <= 5)
        {
            _rewardType = ShopRewardType.Gold;
        }
        else if ((int) _shopItemType >= 6 && (int) _shopItemType <= 9)
        {
            _rewardType = ShopRewardType.Pheather;
        }
        else if (_shopItemType == GameData.ShopItemType.GoldChestKey)
        {
            _rewardType = ShopRewardType.Key;
        }
        else if ((int) _shopItemType >= 11 && (int) _shopItemType <= 13)
        {
            _rewardType = ShopRewardType.Token;
        }
        else if ((int) _shopItemType >= 14 && (int) _shopItemType <= 16)
        {
            _rewardType = ShopRewardType.Ticket;
        }

        // Indexing the table fails if the type has no entry.
        var itemData = Singleton<GameManager>.Instance.GameData.XMLshopItemsData[_shopItemType];
        _rewardAmount = itemData.Amount;
        _rewardCost = itemData.Cost;
        _stoneCost = itemData.Stone;
        _woodCost = itemData.Wood;
        // The badge is only hidden here, never activated, so the prefab's own state holds for
        // best-deal items.
        if (!itemData.BestDeal)
        {
            _bestDeal.SetActive(false);
        }

        // Either lookup yields null when IconsNames holds no entry for the type.
        transform.Find("AmountImage").GetComponent<Image>().sprite = GetAmountSprite(_shopItemType.ToString());
        transform.Find("DescriptionImage").GetComponent<Image>().sprite = GetDescrSprite(_shopItemType.ToString());
        transform.Find("DescriptionImage").GetComponent<Image>().SetNativeSize();


        // UpdateAmounts, called at the end of this method, overwrites this with an x prefix.
        transform.Find("AmountText").GetComponent<Text>().text = itemData.Amount.ToString();
        // Items priced in "$" show stone and wood costs and hide the gold price; all others show a
        // gold price and hide the stone and wood widgets.
        if (itemData.CostType == "$")
        {
            transform.Find("CostText").gameObject.SetActive(false);
            Text stone = transform.Find("StoneText").GetComponent<Text>();
            stone.text = itemData.Stone.ToString();
            Text wood = transform.Find("WoodText").GetComponent<Text>();
            wood.text = itemData.Wood.ToString();
            transform.Find("GoldBarPrice").gameObject.SetActive(false);
        }
        else
        {
            transform.Find("CostText").GetComponent<Text>().text = itemData.Cost.ToString();
            transform.Find("StoneIcon").gameObject.SetActive(false);
            transform.Find("WoodIcon").gameObject.SetActive(false);
            transform.Find("WoodText").gameObject.SetActive(false);
            transform.Find("StoneText").gameObject.SetActive(false);
            // A price below 10 moves GoldBarPrice 10 units right: cost 9 moves it, cost 10 leaves
            // it in place.
            if (itemData.Cost < 10)
            {
                Vector3 pos = transform.Find("GoldBarPrice").localPosition;
                pos.x += 10f;
                transform.Find("GoldBarPrice").localPosition = pos;
            }
        }
        // UpdateAmounts needs _button, and ReInit needs _button and _bestDeal, so both calls must
        // stay after the lookups above.
        UpdateAmounts();
        ReInit();
    }

    /// <summary>
    /// Re-reads the item entry instead of the cached fields, so the shown amount and button state
    /// follow the current table and the current balances.
    /// </summary>
    public void UpdateAmounts()
    {
        var itemData = Singleton<GameManager>.Instance.GameData.XMLshopItemsData[_shopItemType];
        transform.Find("AmountText").GetComponent<Text>().text = "x" + itemData.Amount.ToString();
        if (itemData.CostType == "$")
        {
            bool check = true;
            // On the map or main menu, stone and wood come from the user's saved resources; in any
            // other scene they come from the resources collected on the current match board.
            if (Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MAP ||
                Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MAINMENU)
            {
                // Each resource is coloured on its own, red when short and dark grey (0.196, about
                // 50 of 255) otherwise, but one shortfall is enough to disable the button.
                if (itemData.Stone > Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Stone])
                {
                    check = false;
                    transform.Find("StoneText").GetComponent<Text>().color = Color.red;
                }
                else
                {
                    transform.Find("StoneText").GetComponent<Text>().color = new Color(0.196f, 0.196f, 0.196f, 1f);
                }
                if (itemData.Wood > Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Wood])
                {
                    check = false;
                    transform.Find("WoodText").GetComponent<Text>().color = Color.red;
                }
                else
                {
                    transform.Find("WoodText").GetComponent<Text>().color = new Color(0.196f, 0.196f, 0.196f, 1f);
                }
            }
            else
            {
                if (itemData.Stone > Singleton<GameManager>.Instance.Player.MatchBoardData.CollectedResources[ResourceType.Stone])
                {
                    check = false;
                    transform.Find("StoneText").GetComponent<Text>().color = Color.red;
                }
                else
                {
                    transform.Find("StoneText").GetComponent<Text>().color = new Color(0.196f, 0.196f, 0.196f, 1f);
                }
                if (itemData.Wood > Singleton<GameManager>.Instance.Player.MatchBoardData.CollectedResources[ResourceType.Wood])
                {
                    check = false;
                    transform.Find("WoodText").GetComponent<Text>().color = Color.red;
                }
                else
                {
                    transform.Find("WoodText").GetComponent<Text>().color = new Color(0.196f, 0.196f, 0.196f, 1f);
                }
            }
            if (!check)
            {
                DisableButton();
            }
            else
            {
                EnableButton();
            }
        }        
        else
        {
            // Only a strictly greater cost disables: cost 20 with 20 gold keeps the button
            // enabled.
            if (itemData.Cost > Singleton<GameManager>.Instance.Settings.User.GetGoldCount())
            {
                DisableButton();
            }
            else
            {
                EnableButton();
            }
        }
    }

    /// <summary>
    /// Halves the button's opacity and blocks input through its CanvasGroup, which must exist on
    /// the button object. The cost text turns red even when it is hidden in "$" mode.
    /// </summary>
    private void DisableButton()
    {
        _button.Disable();
        CanvasGroup cg = _button.GetComponent<CanvasGroup>();
        cg.alpha = 0.5f;
        cg.interactable = false;
        transform.Find("CostText").GetComponent<Text>().color = Color.red;
    }

    /// <summary>
    /// Reverses DisableButton, restoring full opacity, input and the dark grey cost text.
    /// </summary>
    private void EnableButton()
    {
        _button.Enable();
        CanvasGroup cg = _button.GetComponent<CanvasGroup>();
        cg.alpha = 1f;
        cg.interactable = true;
        transform.Find("CostText").GetComponent<Text>().color = new Color(0.196f, 0.196f, 0.196f, 1f);
    }

    /// <summary>
    /// Linear search in which the first matching name wins; AmountIcons must be at least as long as
    /// IconsNames.
    /// </summary>
    private Sprite GetAmountSprite(string str)
    {
        for (int i = 0; i < IconsNames.Count; i++)
        {
            if (IconsNames[i] == str)
            {
                return AmountIcons[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Same lookup as GetAmountSprite, but reading DescrIcons.
    /// </summary>
    private Sprite GetDescrSprite(string str)
    {
        for (int i = 0; i < IconsNames.Count; i++)
        {
            if (IconsNames[i] == str)
            {
                return DescrIcons[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Costs are subtracted here without being compared to balances; the comparison lives in
    /// UpdateAmounts, which disables the button when funds fall short.
    /// </summary>
    public void ButtonBuyOnClick()
    {
        // Gold rewards are paid in stone and wood, taken from the same source UpdateAmounts
        // checked for the current scene.
        if (_rewardType == ShopRewardType.Gold)
        {
            MusicManager.playSound("buy_item_from_shop");
            if ((Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MAP ||
                Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MAINMENU))
            {
                //subtract stone and wood
                Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Stone] -= _stoneCost;
                Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Wood] -= _woodCost;

                // Each event carries the new total for one resource type, not the amount spent.
                var data = new EventData("OnResourceCollectedEvent");
                data.Data["type"] = (int)ResourceType.Stone;
                data.Data["amount"] = (int)Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Stone];
                Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedEvent(data);

                data = new EventData("OnResourceCollectedEvent");
                data.Data["type"] = (int)ResourceType.Wood;
                data.Data["amount"] = (int)Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Wood];
                Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedEvent(data);

                // Only the map refreshes quest states, through the MapScript on the main camera.
                if (Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MAP)
                {
                    MapScript mapScript = Camera.main.transform.GetComponent<MapScript>();
                    mapScript.SetMapValue(MapValueType.MVT_UpdateQuestStates, 0, 0, string.Empty);
                }
            } else {
                //subtract stone and wood
                Singleton<GameManager>.Instance.Player.MatchBoardData.CollectedResources[ResourceType.Stone] -= _stoneCost;
                Singleton<GameManager>.Instance.Player.MatchBoardData.CollectedResources[ResourceType.Wood] -= _woodCost;
                // In a match, both the collected totals and the start totals drop by the cost,
                // which keeps the two in step.
                Singleton<GameManager>.Instance.Player.MatchBoardData.StartResources[ResourceType.Stone] -= _stoneCost;
                Singleton<GameManager>.Instance.Player.MatchBoardData.StartResources[ResourceType.Wood] -= _woodCost;

                var data = new EventData("OnResourceCollectedEvent");
                data.Data["type"] = (int)ResourceType.Stone;
                data.Data["amount"] = (int)Singleton<GameManager>.Instance.Player.MatchBoardData.CollectedResources[ResourceType.Stone];
                Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedEvent(data);

                data = new EventData("OnResourceCollectedEvent");
                data.Data["type"] = (int)ResourceType.Wood;
                data.Data["amount"] = (int)Singleton<GameManager>.Instance.Player.MatchBoardData.CollectedResources[ResourceType.Wood];
                Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedEvent(data);
            }

            CollectRewardAnim(ShopRewardType.Gold);
            Singleton<GameManager>.Instance.Settings.User.AddGold(_rewardAmount);
        }
        else
        {
            // The reward gain is logged once for all non-gold categories; each branch below then
            // logs the gold it spends.
            MelvedexAnalyticsWrapper.AddResource(_rewardType.ToString(), _rewardAmount, "Shop", _shopItemType.ToString());
            MusicManager.playSound("buy_item_from_shop");
            if (_rewardType == ShopRewardType.Pheather)
            {                
                CollectRewardAnim(ShopRewardType.Pheather);
                // The cost is truncated to int before removal, so 12.9 would remove 12.
                Singleton<GameManager>.Instance.Settings.User.RemoveGold((int)_rewardCost);
                MelvedexAnalyticsWrapper.SpendResource(ShopRewardType.Gold.ToString(), (int)_rewardCost, "Shop", _shopItemType.ToString());
                Singleton<GameManager>.Instance.Settings.User.Feathers += _rewardAmount;
            }
            else if (_rewardType == ShopRewardType.Key)
            {                
                CollectRewardAnim(ShopRewardType.Key);
                Singleton<GameManager>.Instance.Settings.User.RemoveGold((int)_rewardCost);
                MelvedexAnalyticsWrapper.SpendResource(ShopRewardType.Gold.ToString(), (int)_rewardCost, "Shop", _shopItemType.ToString());
                Singleton<GameManager>.Instance.Settings.User.AddItem(GameData.ItemType.gold_treasure_chest_key, _rewardAmount);
            }
            else if (_rewardType == ShopRewardType.Token)
            {                
                CollectRewardAnim(ShopRewardType.Token);
                Singleton<GameManager>.Instance.Settings.User.RemoveGold((int)_rewardCost);
                MelvedexAnalyticsWrapper.SpendResource(ShopRewardType.Gold.ToString(), (int)_rewardCost, "Shop", _shopItemType.ToString());
                Singleton<GameManager>.Instance.Settings.User.SlotTokens += _rewardAmount;
            }
            else if (_rewardType == ShopRewardType.Ticket)
            {
                CollectRewardAnim(ShopRewardType.Ticket);
                Singleton<GameManager>.Instance.Settings.User.RemoveGold((int)_rewardCost);
                MelvedexAnalyticsWrapper.SpendResource(ShopRewardType.Gold.ToString(), (int)_rewardCost, "Shop", _shopItemType.ToString());
                Singleton<GameManager>.Instance.Settings.User.TradeTickets += _rewardAmount;
            }
            // Raised without a payload after the non-gold branch, so listeners must re-read the
            // gold count themselves.
            var data = new EventData("OnGoldCountChangedEvent");
            Singleton<GameManager>.Instance.EventManager.CallOnGoldCountChangedEvent(data);
        }
    }

    /// <summary>
    /// Store callback that stops the purchase fader, grants the slot's gold amount and reports
    /// revenue as cost times 100; a cost of 2.5 is sent as 250.
    /// </summary>
    public void OnPurchaseSuccess(Product product)
    {
        MusicManager.playSound("buy_item_from_shop");
        Debug.Log("Purchased:" + product + "; transactionID=" + product.transactionID, this.gameObject);
        Singleton<GameManager>.Instance.EventManager.CallOnHidePurchaseFaderEvent(null);
        CollectRewardAnim(ShopRewardType.Gold);
        Singleton<GameManager>.Instance.Settings.User.AddGold(_rewardAmount);

        MelvedexAnalyticsWrapper.BuyGold("USD", (int)(_rewardCost * 100), _rewardType.ToString(), _shopItemType.ToString(), "Shop");
        MelvedexAnalyticsWrapper.AddResource(_rewardType.ToString(), _rewardAmount, "Shop", _shopItemType.ToString());

        // Any successful purchase turns ads off for the user, and HideShop closes the shop one
        // second later.
        if (Singleton<GameManager>.Instance.Settings.User.ShowAds)
        {
            MelvedexAnalyticsWrapper.RemoveAdsEvent();
            Singleton<GameManager>.Instance.Settings.User.ShowAds = false;
            // Invoke calls the method by name, so renaming HideShop breaks this without a compile
            // error.
            Invoke("HideShop", 1f);
        }

        // Saves settings so the new gold and ad flag persist; a failed save is only logged.
        Singleton<GameManager>.Instance.Settings.Save(delegate(bool success)
        {
            if (success)
            {
            }
            else
            {
                Debug.LogError("Success=false");
            }
        }, false, false);
    }

    /// <summary>
    /// Only logs the failure and removes the fader; nothing is granted or spent.
    /// </summary>
    public void OnPruchaseFailed(Product product, PurchaseFailureReason e)
    {
        Debug.Log("product="+product+"; reason="+e.ToString(), this.gameObject);
        Singleton<GameManager>.Instance.EventManager.CallOnHidePurchaseFaderEvent(null);
    }

    private void HideShop()
    {
        // Takes the first active ShopUIController found in the scene.
        ShopUIController shop = FindObjectOfType<ShopUIController>();
        if (shop != null)
        {
            shop.Hide();
        }
        else
        {
            Debug.Log("ShopNotFound");
        }
    }

    private void CollectRewardAnim(ShopRewardType atype)
    {
        // The start point is converted into the local space of the transform four levels up, the
        // same parent addRewardImage uses, so tweened values can be written straight to
        // localPosition.
        Vector3 start = transform.parent.parent.parent.parent.InverseTransformPoint(transform.position);
        // Fixed target point in that parent's local space.
        Vector3 stop = new Vector3(1024f, 768f, 0f);
        GameObject currentTreasureImage = addRewardImage(start, atype.ToString());

        LeanTween.value(currentTreasureImage, start, stop, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
            .setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE)
            .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
            .setOnUpdate(delegate(Vector3 val)
            {
                currentTreasureImage.transform.localPosition = val;
            })
            .setOnComplete(delegate()
            {
                // Detaching first takes the icon out of the hierarchy at once, since Destroy only
                // completes at the end of the frame.
                currentTreasureImage.transform.SetParent(null);
                Destroy(currentTreasureImage);
            });
        
        // Fired right away with the flight's delay plus duration, so a listener can time its
        // reaction to the icon's arrival.
        var data = new EventData("OnNeedAddItemToBagEvent");
        data.Data["time"] = UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME + UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME;
        Singleton<GameManager>.Instance.EventManager.CallOnNeedAddItemToBagEvent(data);
    }

    private GameObject addRewardImage(Vector3 pos, string itemName)
    {
        GameObject container = new GameObject();
        container.name = "_iconTreasure";
        container.transform.parent = gameObject.transform.parent.parent.parent.parent;
        Image image = container.AddComponent<Image>();
        // The flying icon copies the slot's description sprite.
        image.sprite = transform.Find("DescriptionImage").GetComponent<Image>().sprite;
        image.SetNativeSize();
        // Scale is reset after parenting, because assigning parent keeps world scale and can leave
        // a different local scale.
        image.transform.localScale = new Vector3(1f, 1f, 1f);
        container.transform.localPosition = pos;
        // As the last sibling, the icon draws on top of the other children.
        container.transform.SetAsLastSibling();
        return container;
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Localization keys are built from the enum name, such as ShopItemNameGoldChestKey; calling
    /// this again re-reads all four texts from Localer.
    /// </summary>
    public void ReInit()
    {
        _button.Label = Localer.GetText("buy");
        transform.Find("NameText").GetComponent<Text>().text = Localer.GetText("ShopItemName" + _shopItemType.ToString());
        transform.Find("DescriptionText").GetComponent<Text>().text = Localer.GetText("ShopItemDescr" + _shopItemType.ToString());
        _bestDeal.transform.Find("Text").GetComponent<Text>().text = Localer.GetText("BestDeal");
    }
}
