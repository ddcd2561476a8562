/*
 * Runs the match-3 in-game HUD. ReInit finds its docks by child name, Awake subscribes to
 * collection events and OnDestroy removes those same handlers. Each collect event spawns a
 * temporary image that LeanTween moves and fades and that is then destroyed. Gold, inventory and
 * obstacle items fly from the event's x/y to a dock through CollectItem, while
 * OnItemCollectedShowAnimaion builds a caption-and-sunburst popup in place. Artifacts whose user
 * count has just reached 1 are queued in _artifactsCollected and become artifact windows once no
 * other window is open. The board's FlyingItemToInventory flag is cleared along that path.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System;
using System.Collections.Generic;

public class Match3MainMenuWindowUIController : BaseUIController
{
	private GameObject _sunburstPrefab;
	private GameObject _itemNamePrefab;
	private GameObject _levelSelectButton;
    private GameObject _goldDock;
    private GameObject _btnInventory;
    private GameObject _obstacleContainer;
    /// <summary>
    /// Artifacts waiting for an artifact-collected window. CollectItem's completion callback fills
    /// it and TryCallArtifactCollectedWindow empties it, and the Contains check keeps each type in
    /// it at most once.
    /// </summary>
    private List<GameData.ItemType> _artifactsCollected;

    /// <summary>
    /// Seconds the popup in OnItemCollectedShowAnimaion lives and moves; the container is destroyed
    /// when this tween ends.
    /// </summary>
    public static float COLLECT_ANIMATION_TIME = 2f;
    /// <summary>
    /// Upward distance in local UI units the popup rises when the event's moveup is true.
    /// </summary>
    public static float MIN_ITEM_POSITION_TO_FLY = 70;

    /// <summary>
    /// Added in Start on this panel; OnNeedTutor37 flips its blocksRaycasts to turn clicks on the
    /// whole HUD off and on.
    /// </summary>
    private CanvasGroup _canvasGroup;

	void Start()
	{
		// ReInit runs before the list and prefabs are set up, so the dock references exist by the
		// end of Start; _artifactsCollected exists only from this point on.
		ReInit();
        _artifactsCollected = new List<GameData.ItemType>();
        _sunburstPrefab = Resources.Load("Prefabs/Effects/Sunburst/SunburstMatch3", typeof(GameObject)) as GameObject;
		_itemNamePrefab = Resources.Load("Prefabs/Match3/Board/Effects/CollectingItemCaption", typeof(GameObject)) as GameObject;

		if (Consts.SWITCH_MUSIC_IN_START) 
		{
			MusicManager.PlayMatch3Tracks();
		}

		// Ui blocker
		_canvasGroup = gameObject.AddComponent<CanvasGroup>();
	}

	/// <summary>
	/// Polls the cheat flag every frame and shows or hides the debug level button to match. The
	/// null checks cover frames before ReInit has looked the button up, because Awake sets it to
	/// null.
	/// </summary>
	void Update()
	{
		// Level selection
		if (MatchCheats.IsCheatEnabled && _levelSelectButton != null && !_levelSelectButton.activeSelf)
		{
			_levelSelectButton.SetActive(true);
		}
		if (!MatchCheats.IsCheatEnabled && _levelSelectButton != null && _levelSelectButton.activeSelf)
		{
			_levelSelectButton.SetActive(false);
		}
	}

	public void ButtonInventoryOnClick()
	{
        Singleton<GameManager>.Instance.GameFlow.ShowFormFromID(UIConsts.FORM_ID.INVENTORY);
	}

	public void ButtonMenuOnClick()
	{
		// Options are requested through the event manager with a scene tag rather than through
		// GameFlow directly.
		EventData eventData = new EventData("OnOpenFormNeededEvent");
        eventData.Data["form"] = UIConsts.FORM_ID.OPTIONS_WINDOW;
        eventData.Data["scene"] = "match3";
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
    }

	public void ButtonSelectLevelOnClick()
	{
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.DEBUG_LEVELLIST);
	}

	public override void Show()
	{
		// Show and Hide move the panel between two fixed positions instead of deactivating it, so
		// the object and its event subscriptions stay alive.
		gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.STOP_POSITION;
	}

	public override void Hide()
	{
		gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
	}

    /// <summary>
    /// Reads x, y, moveup, count and item (an int cast to ItemType) from the event. Timeline: the
    /// container fades in over 0.5 s; the sunburst grows 0→1 over 1 s, then shrinks and fades from
    /// 1.5 s to 2 s; the caption fades over that same span; the container's 2 s move ends by
    /// destroying it along with all its children.
    /// </summary>
    void OnItemCollectedShowAnimaion(EventData e)
    {
        Vector3 pos = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0);
        bool moveup = (bool)e.Data["moveup"];
        int count = (int)e.Data["count"];
        // For example, x=300, y=200 with the panel at local (100, 50) gives (200, 150).
        pos = TransformPositionFromScreenToLocalUI(pos);

        GameData.ItemType itype = (GameData.ItemType)((int)e.Data["item"]);
        string itemName = GameData.GetStringFromInventoryItem(itype);

        RectTransform rt;
        GameObject floatingIconContainer = new GameObject();
        floatingIconContainer.name = "FloatingIcon_" + itemName;
        floatingIconContainer.transform.SetParent(gameObject.transform, false);
        rt = floatingIconContainer.AddComponent<RectTransform>();
        rt.pivot = new Vector2(0.5f, 0.5f);
        rt.anchorMin = new Vector2(0.5f, 0.5f);
        rt.anchorMax = new Vector2(0.5f, 0.5f);
        // A zero-size, centre-anchored container makes anchoredPosition an offset from the panel
        // centre.
        rt.sizeDelta = new Vector2(0, 0);
        rt.anchoredPosition = pos;
        floatingIconContainer.transform.localScale = Vector3.one;
        
        CanvasGroup itemGroup = floatingIconContainer.AddComponent<CanvasGroup>();
        // Starts invisible and is faded in by the tween below; with blocksRaycasts off the popup
        // never takes clicks.
        itemGroup.alpha = 0;
        itemGroup.blocksRaycasts = false;

        GameObject sunburst = Instantiate(_sunburstPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        sunburst.transform.SetParent(floatingIconContainer.transform, false);
        sunburst.transform.localScale = Vector3.zero;
        LeanTween.scale(sunburst, Vector3.one, 1f);
        LeanTween.value(sunburst, 1f, 0f, 0.5f).setDelay(1.5f).setOnUpdate((float val) =>
        {
            sunburst.GetComponent<CanvasGroup>().alpha = val;
        });
        LeanTween.scale(sunburst, Vector3.zero, 0.5f).setDelay(1.5f);

        GameObject itemName_ = Instantiate(_itemNamePrefab, Vector3.zero, Quaternion.identity) as GameObject;
        itemName_.transform.SetParent(floatingIconContainer.transform, false);
        string text = Localer.GetText(itemName);
        // With count 3, the plural key is used and the caption reads "3 " followed by that text.
        if (count > 1)
        {
            text = Localer.GetText(itemName + "_plural");
            text = String.Format("{0} {1}", count, text);
        }
        // The caption prefab must have a child named "Text".
        itemName_.transform.Find("Text").GetComponent<Text>().text = text;
        LeanTween.value(itemName_, 1f, 0f, 0.5f).setDelay(1.5f).setOnUpdate((float val) =>
        {
            itemName_.GetComponent<CanvasGroup>().alpha = val;
        });

        GameObject itemIconContainer = addTreasureImage(Vector3.zero, itemName);
        // Because SetParent does not keep world position here, the icon's zero anchored position
        // puts it at the container centre.
        itemIconContainer.transform.SetParent(floatingIconContainer.transform, false);
        if (GameData.IsItemArtefact(itype))
        {
            // Artifacts are drawn at 70% size, the same as in CollectItem.
            itemIconContainer.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        }

        Vector3 topPos = pos + new Vector3(0, MIN_ITEM_POSITION_TO_FLY, 0);

        LeanTween.value(floatingIconContainer, 0f, 1f, 0.5f).setOnUpdate((float val) =>
        {
            itemGroup.alpha = val;
        });

        if (moveup)
        {
            LeanTween.moveLocalY(floatingIconContainer, topPos.y, COLLECT_ANIMATION_TIME).setDestroyOnComplete(true);
        }
        else
        {
            // The target is the current y, so the popup stays still; the tween still acts as its
            // 2-second lifetime and destroys it on completion.
            LeanTween.moveLocalY(floatingIconContainer, floatingIconContainer.transform.localPosition.y, COLLECT_ANIMATION_TIME).setDestroyOnComplete(true);
        }
    }

    Vector3 TransformPositionFromScreenToLocalUI(Vector3 startPos)
    {
        // Only subtracts the panel's local position; no scaling or camera conversion is applied.
        Vector3 localPos = startPos - base.transform.localPosition;
        return localPos;
    }

    private void OnGoldBarCollectedEvent(EventData e)
    {
        Vector3 pos = _goldDock.transform.localPosition;
        CollectItem(e, pos);
    }

    private void OnInvenoryItemCollectedEvent(EventData e)
    {
        // Target sits 50 units left of and 20 units above the inventory button.
        Vector3 pos = _btnInventory.transform.localPosition - new Vector3(50, -20, 0);
        CollectItem(e, pos);
    }

	private void OnObstacleItemCollectedEvent(EventData e)
	{
		ObstacleUnlockingItemsDock dock = _obstacleContainer.GetComponent<ObstacleUnlockingItemsDock>();
		// Target is the obstacle dock plus the offset of its next free slot. openBag is false, so
		// no bag event is raised.
		Vector3 pos = _obstacleContainer.transform.localPosition + dock.GetNextSlotPosition();
		CollectItem(e, pos, false);
	}

    /// <summary>
    /// Unlike the popup handler, this reads the item as a string name. The move waits
    /// EFFECTS_FLY_OBSTACLE_DELAY_TIME and then eases over EFFECTS_FLY_OBSTACLE_TWEEN_TIME. Fade
    /// and shrink start at the tween time counted from this call and last 0.5 s, and the end of the
    /// shrink destroys the image.
    /// </summary>
    private void CollectItem(EventData e, Vector3 stopPos, bool openBag = true)
    {
        Vector3 startpos = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0);
        string itemName = (string)e.Data["itemName"];
        GameObject itemRect = addTreasureImage(startpos, itemName);
        Image image = itemRect.GetComponent<Image>();
        bool isArtifact = GameData.IsItemArtefact(itemName);
        if (isArtifact)
        {
            image.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        }
        LeanTween.value(itemRect, startpos, stopPos, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).setEase(LeanTweenType.easeInOutCubic).setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME).setOnUpdate((Vector3 val) =>
        {
            itemRect.GetComponent<RectTransform>().anchoredPosition3D = val;
        });
        LeanTween.value(itemRect, 1f, 0f, .5f).setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).setOnUpdate((float val) =>
        {
            Color color = image.color;
            color.a = val;
            image.color = color;
        });
        LeanTween.scale(itemRect, Vector3.zero, .5f).setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).setOnComplete(() =>
        {
            // Detaching first takes the image out of the hierarchy at once, since Destroy only
            // takes effect at the end of the frame.
            itemRect.transform.SetParent(null);
            Destroy(itemRect);
            if (isArtifact)
            {
                // itemName must match an ItemType name exactly, or Enum.Parse throws.
                GameData.ItemType itemType = (GameData.ItemType)Enum.Parse(typeof(GameData.ItemType), itemName);
                // Queues the artifact only if it is not already queued and the user's count for it
                // is exactly 1. Otherwise the flag is cleared right away. Non-artifacts leave the
                // flag untouched.
                if (!_artifactsCollected.Contains(itemType) && Singleton<GameManager>.Instance.Settings.User.GetArtifactsCount(itemType) == 1)
                {
                    _artifactsCollected.Add(itemType);
                    TryCallArtifactCollectedWindow();
                }
                else
                {
                    Singleton<GameManager>.Instance.Player.MatchBoardData.FlyingItemToInventory = false;
                }
            }
        });

        if (openBag)
        {
            EventData eventData = new EventData("OnNeedAddItemToBagEvent");
            // Tween time plus 0.5 s is the moment the shrink finishes, counted from this call.
            eventData.Data["time"] = UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME + .5f;
            Singleton<GameManager>.Instance.EventManager.CallOnNeedAddItemToBagEvent(eventData);
        }
    }

    /// <summary>
    /// An empty queue just clears the flag. If no window is open, or the open one is itself an
    /// artifact window, it raises one open-form event per queued artifact in order, then clears the
    /// queue and the flag. Otherwise it retries by name every 0.1 s until a window closes, so
    /// renaming the method breaks the retry.
    /// </summary>
    void TryCallArtifactCollectedWindow()
    {
        if (_artifactsCollected.Count == 0)
        {
            Singleton<GameManager>.Instance.Player.MatchBoardData.FlyingItemToInventory = false;
            return;
        }
        if (!Singleton<GameManager>.Instance.GameFlow.IsSomeWindow() || GameFlow.CurrentActiveWindowId == UIConsts.FORM_ID.ARTIFACT_COLLECTED)
        {
            for (int i = 0; i < _artifactsCollected.Count; i++)
            {
                EventData eventData = new EventData("OnOpenFormNeededEvent");
                eventData.Data["form"] = UIConsts.FORM_ID.ARTIFACT_COLLECTED;
                eventData.Data["artifact"] = _artifactsCollected[i];
                Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
            }
            _artifactsCollected.Clear();
            Singleton<GameManager>.Instance.Player.MatchBoardData.FlyingItemToInventory = false;
        }
        else
        {
            Invoke("TryCallArtifactCollectedWindow", 0.1f);
        }
    }

    /// <summary>
    /// Builds a centre-anchored Image child whose sprite is itemName plus ".png" from the items
    /// atlas, at native size. It is placed at pos in the panel's anchored space.
    /// </summary>
    private GameObject addTreasureImage(Vector3 pos, string itemName)
    {
        RectTransform rt;
        GameObject container = new GameObject();
        container.name = "_iconTreasure";
        var g = container.AddComponent<CanvasGroup>();
        g.blocksRaycasts = false;
        // Setting parent directly keeps world position, so the anchored position and scale are set
        // again afterwards to land exactly at pos with scale 1.
        container.transform.parent = gameObject.transform;
        rt = container.AddComponent<RectTransform>();
        var image = container.AddComponent<Image>();
        var sprite = (Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas(MatchConsts.ITEMS_ATLAS, itemName + ".png"));
        image.sprite = sprite;
        rt.anchoredPosition3D = new Vector3(0, 0, 0);
        rt.pivot = new Vector2(0.5f, 0.5f);
        rt.anchorMin = new Vector2(0.5f, 0.5f);
        rt.anchorMax = new Vector2(0.5f, 0.5f);
        rt.sizeDelta = new Vector2(0, 0);
        rt.anchoredPosition3D = pos;
        image.SetNativeSize();
        image.transform.localScale = new Vector3(1f, 1f, 1f);
        return container;
    }

    #region BaseUIController

    /// <summary>
    /// Children are looked up by exact name, and .gameObject throws if any of them is missing. Each
    /// call adds another CursorController object and another start-level animation.
    /// </summary>
    public override void ReInit()
    {
        base.ReInit();
        _goldDock = transform.Find("GoldDock").gameObject;
        _btnInventory = transform.Find("ButtonInventory").gameObject;
        _obstacleContainer = transform.Find("ObstacleUnlockingItemsDock").gameObject;

        // level name table
        GameObject LevelNameFlag = HelperFunctions.GetChildGameObject(gameObject, "LevelNameFlag");
        GameObject flagChild = HelperFunctions.GetChildGameObject(LevelNameFlag, "Text");
        Text flagText = flagChild.GetComponent<Text>();
        // Shows the localized "level" word followed by the current level number.
        flagText.text = String.Format("{0} {1}", Localer.GetText("level"),Singleton<GameManager>.Instance.Player.CurrentLevelNumber); ;

        // catching mouse clicks for playing soundfx
        GameObject clickCatcher = new GameObject();
        clickCatcher.name = typeof(CursorController).Name;
        clickCatcher.AddComponent<CursorController>();
        clickCatcher.transform.SetParent(gameObject.transform, false);

        // start level animation
        GameObject startLevelAnim = MatchAnimFabrik.InstantiateObjectWithName("StartLevelAnim", gameObject, true);
        // Made the last sibling so it draws over the rest of the HUD.
        startLevelAnim.transform.SetAsLastSibling();
        startLevelAnim.transform.localScale = Vector3.one;

        // debug button
        _levelSelectButton = HelperFunctions.GetChildGameObject(gameObject, "ButtonSelectLevel");
        // Kept hidden until Update sees that cheats are enabled.
        _levelSelectButton.SetActive(false);
    }

    protected override void Awake()
    {
        base.Awake();

        // These handlers live on static events, so the unsubscriptions in OnDestroy must mirror
        // this list.
        EventManager.OnGoldBarCollectedEvent += OnGoldBarCollectedEvent;
        EventManager.OnInvenoryItemCollectedEvent += OnInvenoryItemCollectedEvent;
        EventManager.OnItemCollectedShowAnimaion += OnItemCollectedShowAnimaion;
		EventManager.OnObstacleItemCollectedEvent += OnObstacleItemCollectedEvent;
        EventManager.OnNeedTutor37Event += OnNeedTutor37;

        _levelSelectButton = null;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventManager.OnGoldBarCollectedEvent -= OnGoldBarCollectedEvent;
        EventManager.OnInvenoryItemCollectedEvent -= OnInvenoryItemCollectedEvent;
        EventManager.OnItemCollectedShowAnimaion -= OnItemCollectedShowAnimaion;
        EventManager.OnObstacleItemCollectedEvent -= OnObstacleItemCollectedEvent;
        EventManager.OnNeedTutor37Event -= OnNeedTutor37;
    }

    protected override void OnDeactivate()
    {
        // The docks are found by name on every call, and their triggers are switched together with
        // the menu's enable state.
        transform.Find("PowerUpsDock").GetComponent<PowerUpsDock>().DeactivateTriggers();
        transform.Find("ScoreDock").GetComponent<ScoreDock>().DeactivateTriggers();
    }

    protected override void OnActivate()
    {
        transform.Find("PowerUpsDock").GetComponent<PowerUpsDock>().ActivateTriggers();
        transform.Find("ScoreDock").GetComponent<ScoreDock>().ActivateTriggers();
    }

    /// <summary>
    /// Turns a top-left-origin point with y pointing down into a centre-origin point with y
    /// pointing up: (0, 0) becomes (-W/2, H/2) for a design resolution W×H.
    /// </summary>
    private Vector3 localToFixed(Vector3 pos)
    {
        pos.x = (UIConsts.DESIGN_RESOLUTION.x / 2 - pos.x) * -1;
        pos.y = UIConsts.DESIGN_RESOLUTION.y / 2 - pos.y;
        return pos;
    }

	public void DisableMenu()
	{
		// Sends "Disable" to every component on this object and its children, then turns off the
		// dock triggers.
		BroadcastMessage("Disable");
        OnDeactivate();
    }

	public void EnableMenu()
	{
		BroadcastMessage("Enable");
        OnActivate();
    }

	#endregion BaseUIController

    #region Tutorial

    private void OnNeedTutor37(EventData e)
    {
        // Only the presence of the "close" key matters, not its value. Without it, the HUD stops
        // taking clicks until a later event that carries "close".
        bool bIsForClose = e.Data.ContainsKey("close");
        if (bIsForClose)
        {
            _canvasGroup.blocksRaycasts = true;
        }
        else
        {
            _canvasGroup.blocksRaycasts = false;
        }
    }
    #endregion
}
