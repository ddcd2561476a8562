/*
 * Keeps a vertical stack of slots, one for each collected obstacle-unlocking item. Collecting adds
 * a slot below the existing ones and flies the item's icon from the event point into it while
 * shrinking it to 0.6. Using an item removes its slot and flies it to the screen centre at full
 * scale. It then raises the unlock-animation event with the obstacle id, and the remaining slots
 * slide up. The dictionary and the key list must change together, because list order gives each
 * slot's row. Save writes the item names to the saved level data, and Load replays the collect
 * without animation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ObstacleUnlockingItemsDock : MonoBehaviour
{
    /// <summary>
    /// Maps an item name to its slot object.
    /// </summary>
    Dictionary<string, GameObject> _ObstacleUnlockingItemsContainerList;
    /// <summary>
    /// Item names in row order. Index i is drawn in row i.
    /// </summary>
    List<string> _obstaclesKeysList;

    GameObject _dock;
    float _dockHeight;
    /// <summary>
    /// The most recently created slot. GetNextSlotPosition measures it, so at least one item must
    /// have been collected before that call.
    /// </summary>
    GameObject _obstacleUnlockingItemsContainer;
    float _itemSlotHeight;
    /// <summary>
    /// The centre of the top row: half the dock height minus half a slot height. It is recomputed
    /// on each collect.
    /// </summary>
    Vector2 _basePos;

    private static float ITEMS_SCALE_IN_SLOT = 0.6f;

    // Use this for initialization
    void Start()
    {
        _ObstacleUnlockingItemsContainerList = new Dictionary<string, GameObject>();
        _obstaclesKeysList = new List<string>();
        _dock = gameObject;
        // The dock height is read once, so any later resize is not reflected in slot positions.
        _dockHeight = _dock.GetComponent<RectTransform>().rect.height;
    }

    void Awake()
    {
        EventManager.OnObstacleItemCollectedEvent += OnObstacleItemCollectedEvent;
        EventManager.OnObstacleItemUsedEvent += OnObstacleItemUsedEvent;
        EventManager.OnObstacleItemSaveLoadEvent += OnObstacleItemSaveLoadEvent;
    }

    void OnDestroy()
    {
        EventManager.OnObstacleItemCollectedEvent -= OnObstacleItemCollectedEvent;
        EventManager.OnObstacleItemUsedEvent -= OnObstacleItemUsedEvent;
        EventManager.OnObstacleItemSaveLoadEvent -= OnObstacleItemSaveLoadEvent;
    }

    void OnObstacleItemSaveLoadEvent(EventData e)
    {
        if (e.Data.ContainsKey("Save"))
        {
            // Save appends every slot name to the saved list without clearing it first.
            foreach (KeyValuePair<string, GameObject> obstacle in _ObstacleUnlockingItemsContainerList)
            {
                Singleton<GameManager>.Instance.Player.SavedLevelData.CollectedOBItems.Add(obstacle.Key);
            }
        }
        else if (e.Data.ContainsKey("Load"))
        {
            // Load rebuilds each slot through the collect handler, with no animation and a zero
            // origin. It also adds the inventory item, which the collect handler does not do.
            foreach (string item in Singleton<GameManager>.Instance.Player.SavedLevelData.CollectedOBItems)
            {
                EventData eventData = new EventData("ObstacleItemCollectedEvent");
                eventData.Data["NoAnim"] = true;
                eventData.Data["itemName"] = item;
                eventData.Data["x"] = 0f;
                eventData.Data["y"] = 0f;
                OnObstacleItemCollectedEvent(eventData);
                Singleton<GameManager>.Instance.Player.ObstacleItems.Add(GameData.GetInventoryItemFromString(item));
            }
        }
    }

    void OnObstacleItemUsedEvent(EventData e)
    {
        if (_ObstacleUnlockingItemsContainerList.Count <= 0)
        {
            return;
        }

        string itemName = (string)e.Data["itemName"];

        if (!_ObstacleUnlockingItemsContainerList.ContainsKey(itemName))
        {
            return;
        }

        GameObject currentObstacle = _ObstacleUnlockingItemsContainerList[itemName];

        //disable item base during fly
        currentObstacle.GetComponent<Image>().CrossFadeAlpha(1f, 0f, true);
        currentObstacle.GetComponent<Image>().CrossFadeAlpha(0f, 0.1f, true);

        Vector3 tweenPos = currentObstacle.GetComponent<RectTransform>().anchoredPosition3D;
        // The target is half the design width and half the design height, in the slot's anchored
        // space.
        Vector3 newPos = new Vector3(UIConsts.DESIGN_RESOLUTION.x / 2, UIConsts.DESIGN_RESOLUTION.y / 2, 0);

        // The slot leaves both collections before relocation, so the remaining rows renumber. The
        // local variable keeps the object for the tweens.
        _ObstacleUnlockingItemsContainerList[itemName] = null;
        _ObstacleUnlockingItemsContainerList.Remove(itemName);
        _obstaclesKeysList.Remove(itemName);

        GameObject obstacleImage = HelperFunctions.GetChildGameObject(currentObstacle, "Image");

        // Grows the icon from the in-slot scale back to full size during the flight.
        LeanTween.value(obstacleImage, ITEMS_SCALE_IN_SLOT, 1f, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
            .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
            .setOnUpdate((float val) =>
            {
                obstacleImage.GetComponent<RectTransform>().localScale = new Vector3(val, val, 1);
            });

        LeanTween.value(currentObstacle, tweenPos, newPos, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
            .setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE)
            .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
            .setOnUpdate((Vector3 val) => { currentObstacle.GetComponent<RectTransform>().anchoredPosition3D = val; }, null)
            .setOnComplete(() =>
            {
                // The obstacle id is read from the captured event only when the flight ends.
                int obstacleId = (int)e.Data["obstacleId"];

                //notify board to show return animation
                EventData donation = new EventData("OnPlayObstacleUnlockAnimEvent");
                donation.Data["obstacleId"] = obstacleId;
                Singleton<GameManager>.Instance.EventManager.CallOnPlayObstacleUnlockAnimEvent(donation);

                // Detaching removes the slot from the dock hierarchy at once, because Destroy
                // takes effect only at the end of the frame.
                currentObstacle.transform.SetParent(null);
                Destroy(currentObstacle);
            });
        // Starts right away, and the slot tweens apply their own delay.
        RelocationObstacleIcon();
    }

    /// <summary>
    /// Slides row i to y = base - i * slot height. Each slot is made first sibling in order, so row
    /// 0 ends up last among them and is drawn on top.
    /// </summary>
    void RelocationObstacleIcon()
    {
        for (int i = 0; i < _ObstacleUnlockingItemsContainerList.Count; i++)
        {
            GameObject currentObstacle = _ObstacleUnlockingItemsContainerList[_obstaclesKeysList[i]];
            currentObstacle.transform.SetAsFirstSibling();
            Vector3 tweenPos = currentObstacle.GetComponent<RectTransform>().anchoredPosition3D;
            Vector3 newPos = new Vector3(0f, _basePos.y - i * _itemSlotHeight, 0f);
            LeanTween.value(currentObstacle, tweenPos, newPos, UIConsts.EFFECTS_RELOCATION_OBSTACLE_TWEEN_TIME)
                .setEase(UIConsts.EFFECTS_RELOCATION_OBSTACLE_EASE).setDelay(UIConsts.EFFECTS_RELOCATION_OBSTACLE_DELAY_TIME)
                .setOnUpdate((Vector3 val) => { currentObstacle.GetComponent<RectTransform>().anchoredPosition3D = val; }, null);
        }
    }

    /// <summary>
    /// Overwrites _itemSlotHeight. Its base adds half a slot where the collect handler subtracts
    /// one, so the result is one slot higher than the real next row, offset by half a slot width.
    /// Example: a dock of 600, slot height h and two items gives y = 300 + h/2 - 2h.
    /// </summary>
    public Vector3 GetNextSlotPosition()
    {
        _itemSlotHeight = _obstacleUnlockingItemsContainer.GetComponent<RectTransform>().rect.height +
                          UIConsts.EFFECTS_FLY_OBSTACLE_DELTA_HEIGHT;
        float _itemSlotWidth = _obstacleUnlockingItemsContainer.GetComponent<RectTransform>().rect.width;
        Vector2 _basePosition = new Vector2(0f, _dockHeight / 2f + _itemSlotHeight / 2);
        Vector3 pos = new Vector3(_itemSlotWidth / 2, _basePosition.y - _ObstacleUnlockingItemsContainerList.Count * _itemSlotHeight, 0f);
        return pos;
    }

    void OnObstacleItemCollectedEvent(EventData e)
    {
        string itemName = (string)e.Data["itemName"];

        // A name already in the dock is ignored, so each item has at most one slot.
        if (_ObstacleUnlockingItemsContainerList.ContainsKey(itemName))
        {
            return;
        }

        // Loads and instantiates the slot prefab from Resources on every new item.
        _obstacleUnlockingItemsContainer =
            (GameObject)Instantiate(Resources.Load("Prefabs/UI/match_3_main_menu/ObstacleUnlockingItemsContainer"));
        _obstacleUnlockingItemsContainer.name = "ObstacleSlot_" + itemName;
        _obstacleUnlockingItemsContainer.transform.SetParent(_dock.transform, false);

        _itemSlotHeight = _obstacleUnlockingItemsContainer.GetComponent<RectTransform>().rect.height +
                          UIConsts.EFFECTS_FLY_OBSTACLE_DELTA_HEIGHT;
        _basePos = new Vector2(0f, _dockHeight / 2f - _itemSlotHeight / 2);

        // The row index is the count before adding. Example: a 600 dock with 120 slots gives base
        // 240, so the third item goes to 240 - 240 = 0.
        _obstacleUnlockingItemsContainer.GetComponent<RectTransform>().anchoredPosition3D =
            new Vector3(0f, _basePos.y - _ObstacleUnlockingItemsContainerList.Count * _itemSlotHeight, 0f);
        _obstacleUnlockingItemsContainer.transform.localScale = new Vector3(1, 1, 1);

        _ObstacleUnlockingItemsContainerList.Add(itemName, _obstacleUnlockingItemsContainer);
        _obstaclesKeysList.Add(itemName);

        // The start point is in the icon's anchored space inside the slot, and the flight ends at
        // the slot centre.
        Vector3 fromPos = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0);
        Vector3 toPos = new Vector3(0, 0, 0);

        GameObject currentObstacle = _ObstacleUnlockingItemsContainerList[itemName];

        //hack for image for obstacle to show base transparent at start
        currentObstacle.GetComponent<Image>().CrossFadeAlpha(0f, 0f, true);
        // Jumps to 0 at once, then fades to full over 0.2 s.
        currentObstacle.GetComponent<Image>().CrossFadeAlpha(1f, 0.2f, true);

        var currentSprite = Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas(MatchConsts.ITEMS_ATLAS,
                                                                                                    itemName + ".png");

        GameObject obstacleImage = HelperFunctions.GetChildGameObject(currentObstacle, "Image");
        RectTransform imageTransform = obstacleImage.GetComponent<RectTransform>();
        imageTransform.anchoredPosition3D = fromPos;
        var obstacleImageImageComponent = obstacleImage.GetComponent<UnityEngine.UI.Image>();

        obstacleImageImageComponent.sprite = currentSprite;
        var color = obstacleImageImageComponent.color;
        // The icon stays invisible until it lands. The completion handler then sets it to white,
        // which restores full alpha and clears any tint.
        color.a = 0f;
        obstacleImageImageComponent.color = color;
        obstacleImageImageComponent.SetNativeSize();

        if (!e.Data.ContainsKey("NoAnim"))
        {
            LeanTween.value(obstacleImage, 1f, ITEMS_SCALE_IN_SLOT, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
                .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
                .setOnUpdate((float val) =>
                {
                    obstacleImage.GetComponent<RectTransform>().localScale = new Vector3(val, val, 1);
                });

            LeanTween.value(obstacleImage, fromPos, toPos, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
                .setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE)
                .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
                .setOnUpdate((Vector3 val) => { obstacleImage.GetComponent<RectTransform>().anchoredPosition3D = val; }, null)
                .setOnComplete(() =>
                {
                    obstacleImageImageComponent.color = Color.white;
                });
        }
        else
        {
            // Without animation, the icon is placed at once at slot scale and centre.
            obstacleImage.GetComponent<RectTransform>().localScale = new Vector3(ITEMS_SCALE_IN_SLOT, ITEMS_SCALE_IN_SLOT, 1);
            obstacleImage.GetComponent<RectTransform>().anchoredPosition3D = toPos;
            obstacleImageImageComponent.color = Color.white;
        }
    }
}
