/*
 * Drives the world-map scene. Awake restores the player's level after a level-list visit and picks
 * the current zone from map data. Start then builds the map (camera bounds, building bubbles,
 * strategy list) and runs InitMap. Each frame, mouse input and Update go to an ordered list of
 * IMapStrategy objects, gated by _pauseType. Other code reaches all strategies at once through
 * SetMapValue, and quest-completed and upgrade-unlocked events become SetMapValue calls. The class
 * also handles tutorial arrows, the first-quest and stamina-popup pause modes, and per-zone cloud
 * objects.
 */
using System.Collections.Generic;
using UnityEngine;
using Prime31.TransitionKit;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class MapScript : MonoBehaviour
{
    public DialogsViewer DialogsViewer   { get; set; }

    public Dictionary<string, MapBubble> QuestBubbles         { get; set; } // bubble that contain completed  quest
    public Dictionary<string, MapBubble> NewQuestBubbles         { get; set; } // bubble that available to accept quest

    public bool IsEditor                                      { get; set; }

    public Dictionary<string, MapPoint> Points                   { get; set; }

    /// <summary>
    /// CreateMap divides the camera's orthographic size by this, so a size of 5 becomes about 7.94
    /// and the map view zooms out by roughly 1.59 times.
    /// </summary>
    protected const    float SCALE_COEF = 0.63f;
    public List<GameObject> AvailablePoints;

    public GameObject UnlockParticlePrefab;
    public GameObject AddQuestPopupParticlePrefab;
    public Camera ACamera;
    public Camera UICamera;
    public AudioClip UnlockClip;
    public GameObject DialogsViewerPrefab;
    public GameObject QuestPopupPrefab;
    public GameObject BlacksmithBubblePrefab;
    public GameObject ArtifactsBubblePrefab;
    public GameObject SlotMachineBubblePrefab;
    public GameObject NewQuestBubblePrefab;
    public GameObject QuestBubblePrefab;
    public GameObject SunburstPrefab;
    public GameObject SunburstQuestPrefab;

    /// <summary>
    /// Last mouse position in screen space, refreshed every frame by UpdateInput.
    /// </summary>
    protected Vector2 _downScreenPos;
    /// <summary>
    /// World position last passed to OnMouseMove; mouse down and up hand this value to the
    /// strategies.
    /// </summary>
    protected Vector2 _downGamePos;

    /// <summary>
    /// Filled by CreateStrategys in a fixed order, and every broadcast walks it in that order. It
    /// is created in CreateMap, which Start runs before the first Update.
    /// </summary>
    protected List<IMapStrategy> _strategys;
    /// <summary>
    /// Flag value. Update only tests the MPT_Strategys bit, while OnMouseMove and LeftMouseDown
    /// require exactly MPT_None. CreateMap starts it at MPT_Interface, so mouse input reaches
    /// strategies only after something calls UnsetPause or CallBlacksmithWindow.
    /// </summary>
    protected MapPauseType _pauseType;

    protected float _width;
    protected float _height;
    /// <summary>
    /// Limits for the camera centre, computed in CreateMap and applied by ValidatePoint.
    /// </summary>
    protected float _minX, _maxX, _minY, _maxY;

    protected MapBubble _blacksmithPopup;
    protected MapBubble _artifactsPopup;
    protected MapBubble _smachinePopup;

    /// <summary>
    /// The three arrows are created on first show and set back to null when hidden, so null means
    /// no arrow is currently up.
    /// </summary>
    private ArrowScript _arrowAtSlotMachine;
    private ArrowScript _arrowAtInventory;
    private ArrowScript _arrowAtRight;

    public int Zone                                           { get; set; }
    public int MaxPoint                                       { get; set; }
    public bool NeedUnlockBlacksmith                          { get; set; }
    public bool FirstQuestPause                               { get; set; }
    public bool WasMoveAfterUpgrade                           { get; set; }
    /// <summary>
    /// Both flags are set by ShowArrowAtRight and cleared by HideArrowAtRight; TryShowTutorial_30
    /// also clears the scroll flag.
    /// </summary>
    public bool Tutor30CheckForPos                            { get; set; }
    public bool Tutor30CheckStartScroll                            { get; set; }

    /// <summary>
    /// Indexed like XMLmapData.Zones. Awake destroys and nulls entries 0 through Zone, so HideCloud
    /// and RemoveCloudForce must skip null entries.
    /// </summary>
    public List<GameObject> Zones;
    public Transform UpgradesBaseTransform;
    public Transform PointsBaseTransform;

    public GameObject BoatUpgrade;
    public GameObject Caution;

    private void Awake()
    {
        // These subscriptions are removed in OnDestroy.
        EventManager.OnUpgradeUnlockedEvent += OnUpgradeUnlocked;
        EventManager.OnQuestCompletedEvent += OnQuestCompleted;

        SceneManager.sceneLoaded += OnSceneLoaded;

        Zone = 0;
        WasMoveAfterUpgrade = false;
        FirstQuestPause = false;

        MaxPoint = Consts.LEVELS_COUNT;
        NeedUnlockBlacksmith = false;

		if (GameManager.Instance)
		{
			// A non-zero restore value makes it the current level and is then reset to 0, so the
			// restore happens once. If the player was on their max level, that level's map point
			// entry is dropped first.
			if (GameManager.Instance.Player.RestoreLevelNumberAfterLevelList != 0)
			{
				if (GameManager.Instance.Player.GetMaxLevel() == GameManager.Instance.Player.CurrentLevelNumber)
				{
					string lvl_str = GameManager.Instance.Player.CurrentLevelNumber.ToString();
					GameManager.Instance.Player.MapPointsData.Remove(lvl_str);
				}

				GameManager.Instance.Player.LastLevelWinTrigger = false;
				GameManager.Instance.Player.CurrentLevelNumber = GameManager.Instance.Player.RestoreLevelNumberAfterLevelList;
				GameManager.Instance.Player.RestoreLevelNumberAfterLevelList = 0;
			}

			// Walks map zones from last to first and stops at the first zone whose PointA is at
			// most max level plus 2. That zone becomes Zone, and its PointB becomes MaxPoint. For
			// example, max level 10 with PointA values 0, 8, 15: index 2 is skipped because 15 >
			// 12, and index 1 is chosen. Each skipped zone gets its children's z set from y / 100,
			// so objects higher up sit at larger z. If nothing matches, Zone stays 0 and MaxPoint
			// stays LEVELS_COUNT. Zones must have an entry for every map zone index visited.
			if (Zones.Count > 0)
			{
				List<MapZoneData> map_zones = GameManager.Instance.GameData.XMLmapData.Zones;
                int max_element = GameManager.Instance.Settings.User.GetMaxLevel();
                int THIS_IS_TMP_SHIT = 2;
				for (int i = map_zones.Count - 1; i >= 0; i--)
				{
					int ind_a = map_zones[i].PointA;

					if (ind_a <= max_element + THIS_IS_TMP_SHIT) 
					{
						Zone = i;
						MaxPoint = map_zones[i].PointB;
						break;
					}
					else
					{
						foreach (Transform child in Zones[i].transform)
						{
							Vector3 vpos = child.localPosition;
							vpos.z = vpos.y / 100f;
							child.localPosition = vpos;
						}
					}
				}

				// Removes every zone object up to and including the chosen one; later lookups
				// check for the null left behind.
				for (int i = 0; i <= Zone; i++)
				{
					Destroy(Zones[i]);
					Zones[i] = null;
				}

				Tutor30CheckForPos = false;
				Tutor30CheckStartScroll = false;
			}
		}
    }

    private void OnDestroy()
    {
        if (_strategys != null)
        {
            _strategys.Clear();
        }

        TransitionKit.onTransitionComplete -= OnTransitionComplete;
        SceneManager.sceneLoaded -= OnSceneLoaded;
        EventManager.OnUpgradeUnlockedEvent -= OnUpgradeUnlocked;
        EventManager.OnQuestCompletedEvent -= OnQuestCompleted;
    }

    public void OnQuestCompleted(EventData e)
    {
        // The event payload must carry the quest id under "quest" as a string.
        string quest = (string)e.Data["quest"];
        SetMapValue(MapValueType.MVT_QuestCompleted, 0, 0.0f, quest, new Vector2());
    }

    public void OnUpgradeUnlocked(EventData e)
    {
        // The payload carries the upgrade id under "upgrade"; every strategy is told before the
        // special cases below run.
        string upgrade = (string)e.Data["upgrade"];
        SetMapValue(MapValueType.MVT_UpgradeUnlocked, 0, 0.0f, upgrade, new Vector2());

        // if Casino unlocked - show tutorial 
        if (upgrade == "Casino")
        {
            GameManager.Instance.ShowTutorialDelayed("23", 3.0f, false);
        }

        // the first quest's reward: the blacksmith opens, and closing it runs EnableBlacksmith
        if (upgrade == "Blacksmith" && NeedUnlockBlacksmith)
        {
            CallBlacksmithWindow();
        }
    }

    /// <summary>
    /// Must run before InitMap and before any input or SetMapValue call, since it creates the
    /// collections and the strategy list those use.
    /// </summary>
    public virtual void CreateMap()
    {
        DialogsViewer = null;
        QuestBubbles = new Dictionary<string, MapBubble>();
        NewQuestBubbles = new Dictionary<string, MapBubble>();

        IsEditor = false;
        Points = new Dictionary<string, MapPoint>();
        _downScreenPos = new Vector2();
        _downGamePos = new Vector2();

        _strategys = new List<IMapStrategy>();
        _pauseType = MapPauseType.MPT_Interface;

        // Both cameras end with the same scaled size, so UI and world zoom stay matched.
        ACamera.orthographicSize = ACamera.orthographicSize / SCALE_COEF;
        UICamera.orthographicSize = ACamera.orthographicSize;

        _width = GameManager.Instance.GameData.XMLmapData.Width;
        _height = GameManager.Instance.GameData.XMLmapData.Height;
        // This is the screen aspect ratio; an orthographic camera's horizontal half-extent is
        // aspect times size. Example: 16:9, size 8, map width 40 gives _minX ≈ 14.2 and _maxX ≈
        // 25.8.
        float hwidth = (float)Screen.width / Screen.height;
        _minX = hwidth * ACamera.orthographicSize;
        _maxX = _width - hwidth * ACamera.orthographicSize;
        _minY = ACamera.orthographicSize;
        _maxY = _height - ACamera.orthographicSize;

        // The last saved map position is clamped so a screen or map size change cannot leave the
        // view outside the map.
        Vector2 validPos = ValidatePoint(new Vector2(GameManager.Instance.Settings.User.MapLastPosX, GameManager.Instance.Settings.User.MapLastPosY));
        ACamera.transform.position = new Vector3(validPos.x, validPos.y, ACamera.transform.position.z);

        CreateBlacksmithPopup();
        CreateArtifactsPopup();
        CreateSlotMachinePopup();
        CreateStrategys();

        // When Mine has a progress of 0 or more, two objects in zone 9 are destroyed at once, not
        // faded as HideSpecificClouds does.
        if (GameManager.Instance.Player.UpgradesProgress.ContainsKey("Mine") && GameManager.Instance.Player.UpgradesProgress["Mine"] >= 0)
        {
            RemoveCloudForce(9, "WMIM_0");
            RemoveCloudForce(9, "WMIM_1");
        }
    }

    public virtual void InitMap()
    {
        InitStrategys();

        // Tutorial 19 is shown once, only after map point "7" exists.
        if (!GameManager.Instance.Settings.User.IsTutorialShowed("19") && GameManager.Instance.Settings.User.MapPointsData.ContainsKey("7"))
        {
            GameManager.Instance.ShowTutorialDelayed("19", 0.1f);
        }

        if (GameManager.Instance.Settings.User.ShowAds)
        {
            GameManager.Instance.Settings.User.ShowAds = !GameManager.Instance.IAPManager.AdsRemoved();
            GameManager.Instance.Settings.User.ShowAds = false; // Ads now disabled
        }
    }

    /// <summary>
    /// Movement is detected on world position, so a camera scroll with a still mouse also counts as
    /// a move. Button checks are an else-if chain, so at most one button event is handled per
    /// frame, in the order shown.
    /// </summary>
    protected virtual void UpdateInput()
    {
        _downScreenPos = Input.mousePosition;
        Vector2 newPos = ACamera.ScreenToWorldPoint(_downScreenPos);
        if (newPos != _downGamePos)
        {
            OnMouseMove(newPos);
        }

        if (Input.GetMouseButtonDown(0))
        {
            // Presses are ignored while a window is open or the pointer is over UI. Releases are
            // always forwarded, so a drag that started on the map still ends over UI.
            if (!GameManager.Instance.GameFlow.IsSomeWindow() && !EventSystem.current.IsPointerOverGameObject())
            {
                LeftMouseDown();
            }
        }
        else if (Input.GetMouseButtonDown(1))
        {
            if (!GameManager.Instance.GameFlow.IsSomeWindow() && !EventSystem.current.IsPointerOverGameObject())
            {
                RightMouseDown();
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            LeftMouseUp();
        }
        else if (Input.GetMouseButtonUp(1))
        {
            RightMouseUp();
        }
    }

    private void Update()
    {
        // Pressing A opens the remove-ads window through the form-open event.
        if (Input.GetKeyDown(KeyCode.A))
        {
            EventData ed = new EventData("OnOpenFormNeededEvent");
            ed.Data["form"] = UIConsts.FORM_ID.REMOVE_ADS_WINDOW;
            GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(ed);
        }

        GameManager.Instance.Settings.UpdateHorseMeters(1f);

        UpdateInput();

        // Strategies get per-frame updates only while the MPT_Strategys bit is clear, even when
        // other pause bits are set.
        if ((_pauseType & MapPauseType.MPT_Strategys) == MapPauseType.MPT_None) 
        {
            for (int i = 0; i < _strategys.Count; i++) 
            {
                _strategys[i].Update(this, Time.deltaTime);
            }
        }
    }

    protected virtual void OnMouseMove(Vector3 pos)
    {
        // Stored before the pause check so mouse down and up always use the current position.
        _downGamePos = pos;
        if (_pauseType == MapPauseType.MPT_None) 
        {
            for (int i = 0; i < _strategys.Count; i++) 
            {
                _strategys[i].OnMouseMove(this, _downGamePos);
            }
        }
    }

    protected virtual void LeftMouseDown()
    {
        if (_pauseType != MapPauseType.MPT_None)
        {
            return;
        }

        if (this.DialogsViewer.IsShowing())
        {
            return;
        }

        // A press on any quest bubble is left to the bubble, so it does not also reach the
        // strategies.
        foreach (KeyValuePair<string, MapBubble> bubble in QuestBubbles)
        {
            if (bubble.Value.IsMouseOver())
            {
                return;
            }
        }

        foreach (KeyValuePair<string, MapBubble> bubble in NewQuestBubbles)
        {
            if (bubble.Value.IsMouseOver())
            {
                return;
            }
        }

        for (int i = 0; i < _strategys.Count; i++) 
        {
            _strategys[i].OnMouseDown(this, _downGamePos);
        }
    }

    protected virtual void LeftMouseUp()
    {
        // Not gated by pause, so strategies can finish whatever a press started.
        for (int i = 0; i < _strategys.Count; i++) 
        {
            _strategys[i].OnMouseUp(this, _downGamePos);
        }
    }

    protected virtual void RightMouseDown()
    {

    }

    protected virtual void RightMouseUp()
    {

    }

    /// <summary>
    /// Clamps a camera centre to the bounds from CreateMap. If the map is smaller than the view,
    /// min exceeds max; since Min is applied last, the max bound wins. For example, _minX = 14 and
    /// _maxX = 10 turn x = 12 into 10.
    /// </summary>
    public Vector2 ValidatePoint(Vector2 point)
    {
        point.x = Mathf.Max(point.x, _minX);
        point.y = Mathf.Max(point.y, _minY);
        point.x = Mathf.Min(point.x, _maxX);
        point.y = Mathf.Min(point.y, _maxY);
        return point;
    }

    protected virtual void Close()
    {
        // Tells the strategies to save their state.
        SetMapValue(MapValueType.MVT_Save, 0, 0.0f, string.Empty, new Vector2());
    }

    protected void DisableButtons()
    {
    }

    protected void EnableButtons()
    {
    }

    protected virtual void CreateStrategys()
    {
        // Adding order sets the order of every later update, input and SetMapValue dispatch.
        _strategys.Add(new MapScrollStrategy());
        _strategys.Add(new MapUpgradesStrategy());
        _strategys.Add(new MapPointsStrategy());
        _strategys.Add(new MapQuestsStrategy());
        _strategys.Add(new MapDialogsStrategy());

        // OnCreate runs only after all five strategies are in the list.
        for (int i = 0; i < _strategys.Count; i++) 
        {
            _strategys[i].OnCreate(this);
        }
    }

    protected virtual void InitStrategys()
    {
        for (int i = 0; i < _strategys.Count; i++) 
        {
            _strategys[i].OnInit(this);
        }
    }

    protected void ClearMapStrategy()
    {

    }

    private void CreateBlacksmithPopup()
    {
        // Each building bubble is spawned at z = -4, then moved to its fixed map position.
        GameObject blacksmithBubbleObject = Instantiate(BlacksmithBubblePrefab, new Vector3(0.0f, 0.0f, -4.0f), Quaternion.identity) as GameObject;
        _blacksmithPopup = blacksmithBubbleObject.GetComponent<MapBubble>();
        _blacksmithPopup.InitBubble("blacksmith", true, true);
        blacksmithBubbleObject.transform.position = MapConsts.BLACKSMITH_POSITION;
        _blacksmithPopup.OnClickBubble += OnBlacksmithClicked;
        
        // Starts hidden until Blacksmith has a progress of 0 or more; EnableBlacksmith reveals it
        // later.
        if (GameManager.Instance.Settings.GetUpgradeProgress("Blacksmith") >= 0) {
            _blacksmithPopup.ShowBubbleForce();
        } else {
            _blacksmithPopup.HideBubbleForce();
        }
    }

    private void CreateArtifactsPopup()
    {
        // At max level 1 or less no bubble is made and _artifactsPopup stays null, though the
        // pause methods below call into it.
        if (GameManager.Instance.Settings.User.GetMaxLevel() > 1) {
            GameObject artifactsBubbleObject = Instantiate(ArtifactsBubblePrefab, new Vector3(0.0f, 0.0f, -4.0f), Quaternion.identity) as GameObject;
            _artifactsPopup = artifactsBubbleObject.GetComponent<MapBubble>();
            _artifactsPopup.InitBubble("artifacts", true, true);
            artifactsBubbleObject.transform.position = MapConsts.ARTIFACTS_POSITION;
            _artifactsPopup.OnClickBubble += OnArtifactsClicked;
            _artifactsPopup.ShowBubbleForce();
        }
    }

    private void CreateSlotMachinePopup()
    {
        GameObject slotMachineBubble = Instantiate(SlotMachineBubblePrefab, new Vector3(0.0f, 0.0f, -4.0f), Quaternion.identity) as GameObject;
        _smachinePopup = slotMachineBubble.GetComponent<MapBubble>();
        _smachinePopup.InitBubble("slot_machine", true, true);
        slotMachineBubble.transform.position = MapConsts.SLOT_MACHINE_POSITION;
        _smachinePopup.OnClickBubble += OnSlotMachineClicked;
        _smachinePopup.ShowBubbleForce();
        // Visible once Casino has progress or tutorial 23 has been seen; otherwise it waits for
        // EnableSlotMachine.
        if (GameManager.Instance.Settings.GetUpgradeProgress("Casino") >= 0 || GameManager.Instance.Settings.User.IsTutorialShowed("23")) {
            _smachinePopup.ShowBubbleForce();
        } else {
            _smachinePopup.HideBubbleForce();
        }
    }

    private void OnBlacksmithClicked(MapBubble bubble)
    {
        EventData ed = new EventData("OnOpenFormNeededEvent");
        ed.Data["form"] = UIConsts.FORM_ID.BLACKSMITH;
        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(ed);
    }

    private void OnArtifactsClicked(MapBubble bubble)
    {
        EventData ed = new EventData("OnOpenFormNeededEvent");
        ed.Data["form"] = UIConsts.FORM_ID.ARTEFACTS_WINDOW;
        ed.Data["ischeck"] = false;
        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(ed);
    }

    private void OnSlotMachineClicked(MapBubble bubble)
    {
        // Clicking removes the tutorial arrow, and the window is opened with "arrow" set to false.
        HideArrowAtSlotMachineBubble();
        EventData ed = new EventData("OnOpenFormNeededEvent");
        ed.Data["form"] = UIConsts.FORM_ID.SLOT_MACHINE;
        ed.Data["arrow"] = false;
        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(ed);
    }

    public void EnableBlacksmith()
    {
        // Runs its body once, after the first quest's blacksmith unlock: it reveals the bubble,
        // lifts the first-quest pause (which saves settings), and queues tutorial 16 one second
        // later.
        if (NeedUnlockBlacksmith)
        {
            NeedUnlockBlacksmith = false;
            _blacksmithPopup.ShowBubble();
            UnsetPauseForFirstQuest();
            GameManager.Instance.ShowTutorialDelayed("16", 1f);
        }
    }

    public void EnableSlotMachine()
    {
        // Adds the unlock tokens on every call, with no guard against repeats.
        GameManager.Instance.Settings.User.SlotTokens += Consts.UNLOCK_TOKENS_COUNT;
        _smachinePopup.ShowBubble();
    }

    public void OnPointsStrategyUpdated()
    {
        // Asks the strategies to try to place a new quest.
        SetMapValue(MapValueType.MVT_TryAddNewQuest, 0, 0.0f, string.Empty, new Vector2());
    }

    public void OnQuestsStrategyUpdated()
    {
        TryGetRewardsForArtifactSets();
        // The pause is kept while the first-quest pause is active; UnsetPauseForFirstQuest lifts
        // it later.
        if (!FirstQuestPause)
        {
            UnsetPause();
        }
    }

    public void TryGetRewardsForArtifactSets()
    {
        EventData ed = new EventData("OnOpenFormNeededEvent");
        ed.Data["form"] = UIConsts.FORM_ID.ARTEFACTS_WINDOW;
        // With "ischeck" set to true, the artifacts form is asked to check set rewards, not opened
        // as on a click.
        ed.Data["ischeck"] = true;
        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(ed);


        TryShowMapTutorials();
    }

    private void TryShowMapTutorials()
    {
        // Each tutorial here fires once, when its map point key exists and it has not been shown.
        if (!GameManager.Instance.Settings.User.IsTutorialShowed("17") && GameManager.Instance.Settings.User.MapPointsData.ContainsKey("5"))
        {
            GameManager.Instance.ShowTutorialDelayed("17", 0.1f);
        }

        if (!GameManager.Instance.Settings.User.IsTutorialShowed("18") && GameManager.Instance.Settings.User.MapPointsData.ContainsKey("7"))
        {
            GameManager.Instance.ShowTutorialDelayed("18", 0.1f);
        }

        if (!GameManager.Instance.Settings.User.IsTutorialShowed("20") && GameManager.Instance.Settings.User.MapPointsData.ContainsKey("14"))
        {
            GameManager.Instance.ShowTutorialDelayed("20", 0.1f);
        }

        if (!GameManager.Instance.Settings.User.IsTutorialShowed("29") && GameManager.Instance.Settings.User.MapPointsData.ContainsKey("9"))
        {
            GameManager.Instance.ShowTutorialDelayed("29", 0.1f);
        }

        // The reminder tutorial needs Casino unlocked, more than 10 map points and a counter of 3
        // or more. The counter is reset to 0, so it must climb to 3 again before the next
        // reminder.
        if (GameManager.Instance.Settings.GetUpgradeProgress("Casino") >= 0 && GameManager.Instance.Player.MapPointsData.Count > 10 && GameManager.Instance.Player.DR_ReminderCounter >= 3)
        {
            GameManager.Instance.Player.DR_ReminderCounter = 0;
            GameManager.Instance.ShowTutorialDelayed("31", 0.5f, true);
        }
    }

    /// <summary>
    /// Every strategy gets every call and decides by type what to do with it.
    /// </summary>
    public void SetMapValue(MapValueType type, int id, float value, string str, Vector2 pos = default(Vector2))
    {
        for (int i = 0; i < _strategys.Count; i++) 
        {
            _strategys[i].OnSetValue(this, type, id, value, str, pos);
        }
    }

    public void SetPause(MapPauseType ptype)
    {
        // Replaces the whole flag value; it does not add to earlier bits.
        _pauseType = ptype;
    }

    public float GetWidth()
    {
        return _width;
    }

    public float GetHeight()
    {
        return _height;
    }

    private void Start()
    {
        // The map is fully built before InitMap runs inside OnTransitionComplete, which also
        // re-enables the component.
        CreateMap();
        this.enabled = false;
        OnTransitionComplete();
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
    }

    void OnTransitionComplete()
    {
        this.enabled = true;
        InitMap();
    }

    public virtual void CreateConnection(MapPoint mapPoint)
    {
    }

    public void UnsetPause()
    {
        // Clears every pause bit, then saves settings. On success the callback asks GameManager to
        // check app requests; on failure it logs an error.
        SetPause(MapPauseType.MPT_None);
        
        if (GameManager.Instance.Settings.User.ShowAds && GameManager.Instance.IAPManager.AdsRemoved())
        {
            GameManager.Instance.Settings.User.ShowAds = false;
        }

        GameManager.Instance.Settings.Save((bool success) => {
			if (success) {
				GameManager.Instance.Facebook.WaitAndCheckAppRequests(false);
			} else {
				Debug.LogError("Success=false");
			}
        });
    }

    public void TryRemoveArrowFromPoint()
    {
        // Needs a point keyed "1"; the dictionary indexer throws if it is missing. Only a child
        // named "arrow" is removed.
        Transform arrowTr = Points["1"].transform.Find("arrow");

        if (arrowTr != null)
        {
            arrowTr.transform.GetComponent<ArrowScript>().HideArrow();
            // The arrow starts hiding first and is destroyed 0.6 seconds later; the other arrow
            // removers use the same delay.
            Destroy(arrowTr.gameObject, 0.6f);
        }
    }

    public void CallBlacksmithWindow()
    {
        
        // Clears the pause before the form opens, so the map reacts again once the window closes.
        SetPause(MapPauseType.MPT_None);

        EventData ed = new EventData("OnOpenFormNeededEvent");
        ed.Data["form"] = UIConsts.FORM_ID.BLACKSMITH;
        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(ed);
    }

    public void ShowArrowAtSlotMachineBubble()
    {
        // Reuses an existing arrow, so repeated calls do not stack arrows.
        if (_arrowAtSlotMachine == null)
        {
            _arrowAtSlotMachine = Tutor.CreateArrow(false, _smachinePopup.transform);
            _arrowAtSlotMachine.gameObject.name = "arrow";  
            _arrowAtSlotMachine.SetFromRightToLeft();
            _arrowAtSlotMachine.transform.localPosition = new Vector3(2f, 1.61f, -0.1f);
        }

        _arrowAtSlotMachine.ShowArrow();

        // move map
        SetMapValue(MapValueType.MVT_MoveMapToPos, 0, 0.0f, string.Empty, _smachinePopup.transform.position);
    }

    private void HideArrowAtSlotMachineBubble()
    {
        if (_arrowAtSlotMachine != null)
        {
            _arrowAtSlotMachine.HideArrow();
            Destroy(_arrowAtSlotMachine.gameObject, 0.6f);
            _arrowAtSlotMachine = null;
        }
    }

    public void ShowArrowAtInventory()
    {
        if (_arrowAtInventory == null)
        {
            // Built under the main menu form, then re-parented to the object tagged
            // InventoryButton. The offset is therefore in that button's local space, and the tag
            // must exist.
            GameObject root = GameManager.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MAP_MAIN_MENU);
            _arrowAtInventory = Tutor.CreateArrow(true, root.transform);
            _arrowAtInventory.gameObject.name = "arrow";  
            _arrowAtInventory.SetFromBottomToTop();
            Transform artefactsButton = GameObject.FindGameObjectWithTag("InventoryButton").transform;
            _arrowAtInventory.transform.SetParent(artefactsButton.transform);
            Vector3 lpos = new Vector3(0f, -110f, -1f);
            _arrowAtInventory.transform.localPosition = lpos;
        }

        _arrowAtInventory.ShowArrow();
    }

    public void HideArrowAtInventory()
    {
        if (_arrowAtInventory != null)
        {
            _arrowAtInventory.HideArrow();
            Destroy(_arrowAtInventory.gameObject, 0.6f);
            _arrowAtInventory = null;
        }
    }

    public void ShowArrowAtRight()
    {
        if (_arrowAtRight == null)
        {
            GameObject root = GameManager.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MAP_MAIN_MENU);
            _arrowAtRight = Tutor.CreateArrow(true, root.transform);
            _arrowAtRight.gameObject.name = "arrow";  
            _arrowAtRight.SetFromLeftToRight();
            _arrowAtRight.transform.localPosition = new Vector3(470f, 0f, -0.1f);
        }

        // These flags stay set until HideArrowAtRight runs.
        Tutor30CheckForPos = true;
        Tutor30CheckStartScroll = true;

        _arrowAtRight.ShowArrow();
        // Each call schedules another check after 10 seconds.
        Invoke("TryShowTutorial_30", 10f);
    }

    public void HideArrowAtRight()
    {
        Debug.Log("HideArrowAtRight");
        Tutor30CheckForPos = false;
        Tutor30CheckStartScroll = false;

        // Marks tutorial 30 as shown, so any pending TryShowTutorial_30 then only clears its flag.
        GameManager.Instance.Settings.User.SetTutorialShowed("30");
        if (_arrowAtRight != null)
        {
            _arrowAtRight.HideArrow();
            Destroy(_arrowAtRight.gameObject, 0.6f);
            _arrowAtRight = null;
        }
    }

    private void TryShowTutorial_30()
    {
        Tutor30CheckStartScroll = false;
        // While a window is open it retries every second until the window closes or the tutorial
        // is marked shown.
        if (!GameManager.Instance.Settings.User.IsTutorialShowed("30"))
        {
            if (GameManager.Instance.GameFlow.IsSomeWindow())
            {
                Invoke("TryShowTutorial_30", 1f);
            }
            else
            {
                GameManager.Instance.ShowTutorial("30");
            }
        }
    }

    public void SetPauseForFirstQuest()
    {
        // Sends "off" to the strategies, hides the map UI, blocks the artifacts bubble and sets
        // MPT_Interface. UnsetPauseForFirstQuest undoes these in the same order.
        SetMapValue(MapValueType.MVT_PauseForFirstQuest, 0, 0.0f, "off", new Vector3(0f, 0f, 0f));

        EventData ed = new EventData("OnToggleMapUINeededEvent");
        ed.Data["on"] = false;
        GameManager.Instance.EventManager.CallOnToggleMapUINeededEvent(ed);

        _artifactsPopup.DisableCollider();

        SetPause(MapPauseType.MPT_Interface);
        FirstQuestPause = true;
    }

    public void UnsetPauseForFirstQuest()
    {
        SetMapValue(MapValueType.MVT_PauseForFirstQuest, 0, 0.0f, "on", new Vector3(0f, 0f, 0f));

        EventData ed = new EventData("OnToggleMapUINeededEvent");
        ed.Data["on"] = true;
        GameManager.Instance.EventManager.CallOnToggleMapUINeededEvent(ed);

        _artifactsPopup.EnableCollider();

        // Goes through UnsetPause, so lifting this pause also saves settings.
        UnsetPause();
        FirstQuestPause = false;
    }

    public void SetPauseForHorseStaminaPopup()
    {
        // Reuses the first-quest message but leaves _pauseType and the map UI unchanged.
        SetMapValue(MapValueType.MVT_PauseForFirstQuest, 0, 0.0f, "off", new Vector3(0f, 0f, 0f));

        _artifactsPopup.DisableCollider();
    }

    public void UnsetPauseForHorseStaminaPopup()
    {
        SetMapValue(MapValueType.MVT_PauseForFirstQuest, 0, 0.0f, "on", new Vector3(0f, 0f, 0f));

        _artifactsPopup.EnableCollider();
    }

    public void HideSpecificClouds(string id)
    {
        // Only "Mine" is handled; any other id does nothing.
        if (id == "Mine")
        {
            HideCloud(9, "WMIM_0");
            HideCloud(9, "WMIM_1");
        }
    }

    private void HideCloud(int zone, string aname)
    {
        if (Zones[zone] == null)
        {
            return;    
        }

        // Find must locate the named child; otherwise accessing gameObject throws. The fade takes
        // 0.5 seconds and leaves the object in place.
        GameObject cloud = Zones[zone].transform.Find(aname).gameObject;
        LeanTween.alpha(cloud, 0f, 0.5f);
    }

    private void RemoveCloudForce(int zone, string aname)
    {
        if (Zones[zone] == null)
        {
            return;    
        }

        GameObject cloud = Zones[zone].transform.Find(aname).gameObject;
        // Detaching first takes the object out of the hierarchy at once, since Unity's Destroy
        // only runs at the end of the frame.
        cloud.transform.SetParent(null);
        Destroy(cloud);
    }

    public void UpdateGold()
    {
        // Raises the gold-changed event with no payload.
        EventData ed = new EventData("OnGoldCountChangedEvent");
        GameManager.Instance.EventManager.CallOnGoldCountChangedEvent(ed);
    }
}
