/*
 * Drives a match level in a Unity scene. Start shows the loader, preloads atlases and asks
 * MapLoader for the current level. TryCallOnMapLoaded waits for the UI creator, then OnMapLoaded
 * gives the MatchBoard strategies chosen by level type and initialises it; 0.1 seconds later
 * _mapInitialized lets Update run. Update turns the first touch, or the left mouse button in the
 * editor, into press, release and move calls on MouseState, diverts input that lands on UI, then
 * advances the board. Handlers subscribed in Awake and removed in OnDestroy cover resurrect
 * choices, finishing, saving, quick restart and stopping updates.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchManager : MonoBehaviour
{
    public MapLoader Map;
    public GameObject BoardGameObject;
    public GameObject BoardBackgroundObject;
    public Camera Camera;

    /// <summary>
    /// Replaced by a fresh instance on quick restart, after the old one is uninitialised.
    /// </summary>
    private MatchBoard _gameBoard;
    private Canvas _canvas;

    /// <summary>
    /// Seconds since the last board mouse-up, used for double-click detection; -1 means a double
    /// click just fired and timing is paused until the next mouse-up.
    /// </summary>
    private float _lastMouseUpEventTimer;
    private Vector2 _lastMouseUpPosition;

    private bool _mapInitialized;
    private GUIStyle _debugStyle;

    /// <summary>
    /// Set only by quick restart and passed to the background and start/end strategies when the
    /// board is rebuilt.
    /// </summary>
    private bool _reloaded = false;
    /// <summary>
    /// Holds the load start time until OnMapLoaded turns it into the elapsed load time in seconds.
    /// </summary>
    private float _loadTimer;


    // mobile touch

    private bool _isTouch;
    private int _touchId;
    /// <summary>
    /// Touch state from the previous frame; comparing it with _isTouch gives press and release
    /// edges.
    /// </summary>
    private bool _wasTouch;
    private Vector2 _touchPos;

    void Awake()
    {
        _loadTimer = 0.0f;

        _debugStyle = new GUIStyle();
        _debugStyle.normal.textColor = Color.white;

        _mapInitialized = false;

        _gameBoard = new MatchBoard();

        // OnDestroy removes these handlers by building equal delegates for the same methods, which
        // delegate removal matches.
        EventManager.OnQuickRestartLevelPressed += new EventController.MethodContainer(OnQuickRestartLevelPressed);
        EventManager.OnFinishLevelButtonPressed += new EventController.MethodContainer(OnFinishLevelButtonPressed);
        EventManager.OnEventFromResurrectWindowEvent += new EventController.MethodContainer(OnEventFromResurrectWindowEvent);
        EventManager.OnNeedSaveLevelEvent += new EventController.MethodContainer(OnNeedSaveLevelEvent);
        EventManager.Tutor8HintEvent += ShowTutor8Hint;
        EventManager.OnStopUpdateBoard += StopUpdateBoard;

        _reloaded = false;

        if (Application.isEditor)
        {
            MatchCheats.IsCheatEnabled = true;
        }

        MatchCheats.InputCheatcode = string.Empty;

        _isTouch = false;
        _wasTouch = false;
        _touchId = 0;
        _touchPos = Vector2.zero;
        Singleton<GameManager>.Instance.PrefabsCache = GetComponent<MatchPrefabsCache>();
    }

    void OnDestroy()
    {
        EventManager.OnQuickRestartLevelPressed -= new EventController.MethodContainer(OnQuickRestartLevelPressed);
        EventManager.OnFinishLevelButtonPressed -= new EventController.MethodContainer(OnFinishLevelButtonPressed);
        EventManager.OnEventFromResurrectWindowEvent -= new EventController.MethodContainer(OnEventFromResurrectWindowEvent);
        EventManager.OnNeedSaveLevelEvent -= new EventController.MethodContainer(OnNeedSaveLevelEvent);
        EventManager.Tutor8HintEvent -= ShowTutor8Hint;
        EventManager.OnStopUpdateBoard -= StopUpdateBoard;

        _gameBoard.UnInit();
        _gameBoard = null;
    }

    private void OnEventFromResurrectWindowEvent(EventData e)
    {
        var command = (string)e.Data["command"];
        if (command == "resurrect")
        {
            _gameBoard.BoardState = GameBoardState.GBS_Default;
            _gameBoard.PauseType = BoardPauseType.BPT_None;
        }
        else if (command == "exitorretry_resurrect")
        {
            // this is needed to not cause confusion because of moving bonus tile forward 
            // when we try finalize level after "lose"
            _gameBoard.MatchBoardData.BadgeStatistic.Badge = false;
            _gameBoard.MatchBoardData.BadgeStatistic.GroundTilesCollected = 0;
            _gameBoard.MatchBoardData.BadgeStatistic.TrasureChestsOpened = 0;
            _gameBoard.MatchBoardData.BadgeStatistic.ResourceVeinsDepleted = 0;
            _gameBoard.MatchBoardData.BadgeStatistic.ItemsInStonesCollected = 0;
            _gameBoard.MatchBoardData.BadgeStatistic.ClearedCrates = 0;
            _gameBoard.MatchBoardData.Scores.StarPoints = 0;
        }
    }

    public void OnFinishLevelButtonPressed(EventData data)
    {
        _gameBoard.FinishLevel(BoardValueType.BVT_AllLevelStuffCleared);
    }

    public void OnNeedSaveLevelEvent(EventData data)
    {
        _gameBoard.SaveCurrentLevel();
    }

    public void OnQuickRestartLevelPressed(EventData data)
    {
        // Remembered so the rebuilt board's background and start/end strategies receive true.
        _reloaded = true;
        _gameBoard.SetBoardValue(BoardValueType.BVT_QuickReloadLevel);

        // Unity's Invoke calls the rebuild by method name 0.3 seconds later.
        Invoke("ReloadLevelAfterAnimation", 0.3f);        
    }

    private void ReloadLevelAfterAnimation()
    {
        // The new map goes through the same UI-readiness wait as the first load.
        _gameBoard.UnInit();
        _gameBoard = new MatchBoard();

        Map.LoadMap(Singleton<GameManager>.Instance.Settings.User.GetCurrentLevelName(), (X_UniTMX.Map map) =>
        {
            TryCallOnMapLoaded(map);
        });
    }

    void Start()
    {
        Singleton<GameManager>.Instance.EventManager.CallOnShowLoaderEvent(null);
        Singleton<GameManager>.Instance.AtlasFramesCache.PreloadAtlasFrames(MatchConsts.ITEMS_ATLAS);
        Singleton<GameManager>.Instance.AtlasFramesCache.PreloadAtlasFrames(MatchConsts.CELLS_ATLAS);
        Singleton<GameManager>.Instance.AtlasFramesCache.PreloadAtlasFrames(MatchConsts.CHIPS_ATLAS);

        Singleton<GameManager>.Instance.Settings.User.LastLevelWinTrigger = false;
        // Load timing uses real seconds, so time scale does not affect it.
        _loadTimer = Time.realtimeSinceStartup;

        // load map
        if (Map)
        {
            Map.LoadMap(Singleton<GameManager>.Instance.Settings.User.GetCurrentLevelName(), (X_UniTMX.Map map) =>
            {
                TryCallOnMapLoaded(map);
            });
        }
        else
        {
            Debug.LogError("Map is not set to MatchManager component!");
        }
    }

    public void OnMouseUp()
    {

    }

    void StopUpdateBoard(EventData eData)
    {
        _gameBoard.DoNotUpdate = true;
    }

    void Update()
    {
        // StopUpdateBoard halts both input handling and board updates by setting DoNotUpdate.
        if (_mapInitialized && !_gameBoard.DoNotUpdate)
        {
            float dt = Time.deltaTime;

            MatchCheats.CheckMatchCheats(_gameBoard);
         
            if (_gameBoard != null)
            {
                // Only the first touch is tracked; its fingerId lets the UI check below test that
                // finger, and 0 is used when nothing touches.
                _isTouch = Input.touchCount > 0;
                if (_isTouch)
                {
                    _touchPos = Input.touches[0].position;
                    _touchId = Input.touches[0].fingerId;
                }
                else
                {
                    _touchId = 0;
                }

                // In the editor the left mouse button replaces touch state; once released,
                // _touchPos keeps the last pressed position.
                if (Application.isEditor)
                {
                    _isTouch = Input.GetMouseButton(0);
                    if(_isTouch)
                    {
                        _touchPos = Input.mousePosition;
                    }
                }

                // Input is routed only while a MouseState exists and the board is not
                // input-paused, yet _wasTouch still updates. A press held through an input pause
                // therefore gives no MouseDown once the pause ends.
                if (_gameBoard.MouseState != null && _gameBoard.PauseType != BoardPauseType.BPT_Input)
                {
                    // The pointer counts as over UI when an EventSystem object is under it or any
                    // game window is open; in the editor the parameterless check, meaning the
                    // mouse, is used.
                    bool isOverUI = UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(_touchId) || Singleton<GameManager>.Instance.GameFlow.IsSomeWindow();

                    if (Application.isEditor)
                    {
                        isOverUI = UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject() || Singleton<GameManager>.Instance.GameFlow.IsSomeWindow();
                    }

                    if (!isOverUI)
                    {
                        // The double-click timer advances only while input reaches the board and
                        // stays frozen at -1 after a double click.
                        if (_lastMouseUpEventTimer >= 0)
                        {
                            _lastMouseUpEventTimer += dt;
                        }

                        // Press and release are edges against the previous frame; every other
                        // frame, even with nothing pressed, sends a move with the last known
                        // position.
                        if (_isTouch && !_wasTouch)
                        {
                            MouseDown(_touchPos, 0);
                        }
                        else if (!_isTouch && _wasTouch)
                        {
                            MouseUp(_touchPos, 0);
                        }
                        else
                        {
                            MouseMove(_touchPos);
                        }
                    }
                    else if (isOverUI)
                    {
                        // A press that starts on UI only notifies the board; no MouseDown is sent.
                        if (_isTouch && !_wasTouch)
                        {
                            _gameBoard.SetBoardValue(BoardValueType.BVT_OnUIClicked);
                        }

                        if (!_isTouch && _wasTouch)
                        {
                            MouseUp(_touchPos, 1);   // 1 is just to not rise minevents
                        }
                    }
                }

                _gameBoard.Update(dt);
                _wasTouch = _isTouch;
            }
        }
    }

    void TryCallOnMapLoaded(X_UniTMX.Map map)
    {
        bool areReady = false;
        // Retries every 0.1 seconds through LeanTween until GameFlow exists and reports its UI
        // creator ready, with no limit on retries.
        if (Singleton<GameManager>.Instance.GameFlow != null)
        {
            areReady = Singleton<GameManager>.Instance.GameFlow.IsUICreatorReady();
        }

        if (areReady)
        {
            OnMapLoaded(map);
            return;
        }
        else
        {
            LeanTween.delayedCall(0.1f, () =>
            {
                TryCallOnMapLoaded(map);
            });
        }
    }

    void OnMapLoaded(X_UniTMX.Map map)
    {
        LevelType levelType = LevelType.Normal;     
        // Reuses a shaker already on the board object and adds one only if none is there.
        _gameBoard.BoardShaker = BoardGameObject.GetComponent<MatchBoardShaker>();
        if (_gameBoard.BoardShaker == null)
        {
            _gameBoard.BoardShaker = BoardGameObject.AddComponent<MatchBoardShaker>();
        }

        _gameBoard.EffectsContainer.transform.parent = this.gameObject.transform;

        // there are less strategies for cave level mode
        if (map.HasProperty("leveltype"))
        {
            // Only cave and challenge change the default Normal type.
            var typeStr = map.GetPropertyAsString("leveltype");
            if (typeStr == "cave")
            {
                levelType = LevelType.Cave;
            }
            else if(typeStr == "challenge")
            {
                levelType = LevelType.Challenge;
            }
        }
     
        _gameBoard.AddBoardStrategy(new SaveLoadStrategy());
        _gameBoard.AddBoardStrategy(new CrateStrategy());
        _gameBoard.AddBoardStrategy(new StatisticStrategy());
        _gameBoard.AddBoardStrategy(new BackgroundStrategy(BoardBackgroundObject, _reloaded));
        _gameBoard.AddBoardStrategy(new ObstaclesStrategy(BoardGameObject));
        _gameBoard.AddBoardStrategy(new PortalStrategy());
        _gameBoard.AddBoardStrategy(new SignalsStrategy());
        _gameBoard.AddBoardStrategy(new TreasureChestStrategy());
        _gameBoard.AddBoardStrategy(new ResourcesStrategy());
        _gameBoard.AddBoardStrategy(new ResourceVeinStrategy());
        _gameBoard.AddBoardStrategy(new PowerUpStrategy());
        _gameBoard.AddBoardStrategy(new StartEndSequenceStrategy(_reloaded));
        _gameBoard.AddBoardStrategy(new EffectsStrategy());


        // For normal and cave modes
        if (levelType == LevelType.Normal || levelType == LevelType.Cave)
        {
            _gameBoard.AddBoardStrategy(new BoardItemsStrategy());
        }

        // For normal mode only
        if (levelType == LevelType.Normal)
        {
            _gameBoard.AddBoardStrategy(new ItemInRockStrategy());
            // The glow cursor is added only on normal levels, and only when the player has the
            // dowsing rod.
            if (Singleton<GameManager>.Instance.Player.DowsingRod)
            {
                _gameBoard.AddBoardStrategy(new GlowCursorStrategy());
            }
        }

        // For cave mode only
        if (levelType == LevelType.Cave)
        {
            _gameBoard.AddBoardStrategy(new CaveLevelStrategy());
            // Cave levels also call OnCaveLevel on the ScoreDock child of the main match-3 form.
            Singleton<GameManager>.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MATCH3_MAIN_MENU).transform.Find("ScoreDock").GetComponent<ScoreDock>().OnCaveLevel();
        }

        if (levelType == LevelType.Challenge)
        {
            _gameBoard.AddBoardStrategy(new ChallengeLevelStrategy());
            _gameBoard.AddBoardStrategy(new ChallengeDialogsStrategy());
        }

        // The canvas is found by the name UICanvas and passed as null if absent.
        GameObject go = GameObject.Find("UICanvas");
        if (go != null)
        {
            _canvas = go.GetComponent<Canvas>();
        }
        else
        {
            _canvas = null;
        }

        MelvedexAnalyticsWrapper.LevelStarted(Singleton<GameManager>.Instance.Settings.User.GetCurrentLevelName());
        _gameBoard.Init(map, Camera, _canvas, levelType);
        _loadTimer = Time.realtimeSinceStartup - _loadTimer;

        // A saved run is restored by raising BVT_RestoreLevel after Init.
        if (Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved())
        {
            _gameBoard.SetBoardValue(BoardValueType.BVT_RestoreLevel);
        }

        Invoke("SetMapInitialized", 0.1f);
    }

    void SetMapInitialized()
    {
        _mapInitialized = true;
        Singleton<GameManager>.Instance.EventManager.CallOnHideLoaderEvent(null);
    }

    void MouseDown(Vector3 pos, int button)
    {
        // The position is stored and the board updated with zero dt, so it processes the new
        // position before the press is signalled, without time passing.
        _gameBoard.MousePos = pos;
        _gameBoard.Update(0);

        _gameBoard.SetBoardValue(BoardValueType.BVT_OnMouseDown);
        // The pause is checked again here because the update and board value above run first.
        if (_gameBoard.PauseType != BoardPauseType.BPT_Input)
        {
            _gameBoard.MouseState.MouseDown(pos, button);
        }
    }

    void MouseUp(Vector3 pos, int button)
    {
        // A release within 1.5 seconds and 30 units of the last recorded release is a double
        // click. E.g. releases at (100,100) and, 0.8 s later, (110,120) are about 22.4 apart, so
        // the second fires MouseDoubleClick; -1 stops a third release from chaining.
        if (_lastMouseUpEventTimer <= 1.5f && _lastMouseUpEventTimer >= 0
            && Vector3.Distance(pos, (Vector3)_lastMouseUpPosition) <= 30.0f)
        {
            _gameBoard.MouseState.MouseDoubleClick(pos);
            _lastMouseUpEventTimer = -1;
        }
        else
        {
            _lastMouseUpEventTimer = 0;
            _lastMouseUpPosition = pos;
        }

        if (_gameBoard.PauseType != BoardPauseType.BPT_Input)
        {
            _gameBoard.MouseState.MouseUp(pos, button);
        }
    }

    void MouseMove(Vector3 pos)
    {
        if (_gameBoard.PauseType != BoardPauseType.BPT_Input)
        {
            // While input is paused, moves neither update MousePos nor reach MouseState.
            _gameBoard.MousePos = pos;
            _gameBoard.MouseState.MouseMove(pos);
        }
    }

    void ShowTutor8Hint(EventData e = null)
    {
        int type = 1; // show effect
        if (e.Data.ContainsKey("hide"))
        {
            type = -1; // hide effect
        }
        _gameBoard.ShowHintForTutor8(type); 
    }
}
