/*
 * Runs the map in editor mode. CreateMap resets every collection and field, sets the camera limits
 * from the map data and builds the strategies. InitMap (called from Start) initialises the
 * strategies and, 0.5 s later, creates an arrow connection for every point. Input arrives through
 * OnMouseMove and the left and right button handlers. While a point is being dragged it follows
 * the cursor and its arrows are refitted; otherwise the input is passed to the strategies in the
 * order they were added. InitMap depends on the list that CreateMap creates, so CreateMap has to
 * run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapEditorScript : MapScript
{
    public GameObject ArrowPrefab;
    /// <summary>
    /// The point being dragged. DownOnPoint sets it through each point's OnDown delegate, and a
    /// left mouse release clears it.
    /// </summary>
    private MapPoint _drag;
    private Vector2 _currentBoardPos;
    /// <summary>
    /// Offset from the cursor to the dragged point, taken at the moment of the press so the point
    /// keeps its grip offset. For example, a point at (5,3) pressed with the cursor at (4,3) stores
    /// (1,0); moving the cursor to (6,2) then places the point at (7,2).
    /// </summary>
    private Vector2 _dragDxDy;
    private bool _connectionsActive;

    // [pointId, ArrowData]
    private Dictionary<string, MapConnection> _connections;


    #region Public Methods
    /// <summary>
    /// Reinitialises all the state that Update, the input handlers and InitMap read.
    /// </summary>
    public override void CreateMap()
    {
        _drag = null;
        _currentBoardPos = new Vector2();
        _dragDxDy = new Vector2();

        _connectionsActive = true;
        _connections = new Dictionary<string, MapConnection>();

        DialogsViewer = null;
        QuestBubbles = new Dictionary<string, MapBubble>();
        NewQuestBubbles = new Dictionary<string, MapBubble>();
        IsEditor = true;
        Points = new Dictionary<string, MapPoint>();
        _downScreenPos = new Vector2();
        _downGamePos = new Vector2();
        _strategys = new List<IMapStrategy>();
        _pauseType = MapPauseType.MPT_None;

        // даем добавочку камере
        ACamera.orthographicSize /= SCALE_COEF;

        _width = Singleton<GameManager>.Instance.GameData.XMLmapData.Width;
        _height = Singleton<GameManager>.Instance.GameData.XMLmapData.Height;
        // The aspect ratio turns the vertical half-height (orthographicSize) into the horizontal
        // half-width.
        float factor = (float)Screen.width / (float)Screen.height;

        // горизонт ограничения "объектива"
        _minX = factor * ACamera.orthographicSize;
        // The camera centre is kept half a view away from each map edge. For example, width 40,
        // aspect 16/9 and size 5 give a half-width of about 8.9, so x stays within [8.9, 31.1].
        _maxX = _width - factor * ACamera.orthographicSize;

        _minY = ACamera.orthographicSize;
        _maxY = _height - ACamera.orthographicSize;

        // The start position is taken from the map data and the camera's z is kept; no clamping to
        // the limits happens here.
        ACamera.transform.position = new Vector3
        (
            Singleton<GameManager>.Instance.GameData.XMLmapData.StartX,
            Singleton<GameManager>.Instance.GameData.XMLmapData.StartY,
            ACamera.transform.position.z
            );

        // начало работы, создаем функции
        CreateStrategys();
    }

    public override void InitMap()
    {
        // завершение работы, создаем все функции, привязываем и показываем
        InitStrategys();

        // Invoke finds the method by its string name, so renaming ShowAllPoints requires changing
        // this string too.
        Invoke("ShowAllPoints", 0.5f);
    }

    void Update()
    {
        UpdateInput();

        // When the MPT_Strategys flag is set, strategy updates pause, but UpdateInput above still
        // runs.
        if ((_pauseType & MapPauseType.MPT_Strategys) == 0)
        {
            for (int i = 0; i < _strategys.Count; i++)
            {
                _strategys[i].Update(this, Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Subscribes the point for dragging and shows it as won with full stars. It then creates an
    /// arrow from the point's previous point (z = -4.5) and fits that arrow at once.
    /// </summary>
    public override void CreateConnection(MapPoint mapPoint)
    {
        mapPoint.OnDown += DownOnPoint;
        mapPoint.SetStarsCount(MapConsts.STARS_TO_WIN);
        mapPoint.SetState(MapConsts.MPS_WIN, false);

        MapConnection mc = new MapConnection();
        mc.pointA = GetPointById(mapPoint.GetPrevId());
        mc.pointB = mapPoint;

        GameObject arrow = Instantiate(ArrowPrefab, new Vector3(0f, 0f, -4.5f), Quaternion.identity) as GameObject;
        arrow.SetActive(true);
        mc.arrow = arrow;
        // The arrow is keyed by the id of the point it ends at, so a dragged point can find its
        // own incoming arrow.
        _connections.Add(mapPoint.GetId(), mc);

        UpdateConnection(mc);
    }

    #endregion


    #region Protected Methods
    /// <summary>
    /// pos is the cursor in game coordinates. It is stored as both the down position and the
    /// current board position.
    /// </summary>
    protected override void OnMouseMove(Vector3 pos)
    {
        _downGamePos = pos;
        _currentBoardPos = _downGamePos;

        // if point is pressing
        if (_drag != null)
        {

            // update current position of point
            Vector3 point = _drag.transform.position;
            point.x = _currentBoardPos.x + _dragDxDy.x;
            point.y = _currentBoardPos.y + _dragDxDy.y;
            _drag.transform.position = point;

            // update conncetions
            UpdateConnection(_connections[_drag.GetId()]);

            // The map data lists further ids tied to the dragged point. Each is looked up in
            // _connections, so every listed id must already have gone through CreateConnection, or
            // the indexer throws.
            List<string> ids = Singleton<GameManager>.Instance.GameData.XMLmapData.Connections[_drag.GetId()];
            for (int i = 0; i < ids.Count; i++)
            {
                UpdateConnection(_connections[ids[i]]);
            }
        }
        else
        {
            // With no drag in progress, the movement goes to each strategy instead.
            for (int i = 0; i < _strategys.Count; i++)
            {
                _strategys[i].OnMouseMove(this, _downGamePos);
            }
        }
    }

    protected override void LeftMouseDown()
    {
        // While a point is being dragged, presses are not passed to the strategies.
        if (_drag != null)
            return;

        _currentBoardPos = _downGamePos;

        for (int i = 0; i < _strategys.Count; i++)
        {
            _strategys[i].OnMouseDown(this, _downGamePos);
        }
    }

    protected override void LeftMouseUp()
    {
        // The drag ends before the strategies receive the release.
        _drag = null;

        for (int i = 0; i < _strategys.Count; i++)
        {
            _strategys[i].OnMouseUp(this, _downGamePos);
        }
    }

    protected override void RightMouseDown()
    {
        _currentBoardPos = _downGamePos;

        // A right press is reported through SetMapValue together with the cursor position; the
        // numeric and string arguments are left at 0 and empty.
        SetMapValue(MapValueType.MVT_RightMouseDown, 0, 0f, string.Empty, _downGamePos);
    }

    void Start()
    {
        InitMap();
    }
    #endregion


    #region Additional functions

    /// <summary>
    /// Reached through MapPoint.OnDown. It stores the point's offset from the last recorded board
    /// position, which OnMouseMove then adds back while dragging.
    /// </summary>
    public void DownOnPoint(MapPoint mapPoint)
    {
        if (_drag)
        {
            _drag = null;
        }

        _drag = mapPoint;
        Vector2 v2 = _drag.transform.position;
        _dragDxDy = v2 - _currentBoardPos;
    }

    /// <summary>
    /// Creates one connection per entry in Points.
    /// </summary>
    void ShowAllPoints()
    {
        foreach (KeyValuePair<string, MapPoint> item in Points)
        {
            CreateConnection(item.Value);
        }
    }

    /// <summary>
    /// Fits an arrow sprite between pointB and pointA. It is rotated toward A, centred at the
    /// midpoint, and its x scale is set to the distance between the points. For example, B at (0,0)
    /// and A at (2,2) give an angle of 45°, a centre of (1,1) and a scale of about 2.83.
    /// </summary>
    private void UpdateConnection(MapConnection mc)
    {
        // it's start point
        if (mc.pointA == null)
        {
            // A point with no previous point keeps its arrow object, but the arrow is fully
            // transparent.
            Helpers.SetAlpha(mc.arrow, 0f);
            return;
        }
        else
        {
            Helpers.SetAlpha(mc.arrow, 1f);
        }

        // [1] Мы обновляем угол:
        Vector3 pB = mc.pointB.transform.position;
        Vector3 pA = mc.pointA.transform.position;
        float angle = GetAngleBetweenPoints(pB, pA);
        mc.arrow.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, angle));

        // [2] Мы обновляем позицию:
        Vector2 newPos = new Vector2((pB.x + pA.x) / 2f, (pB.y + pA.y) / 2f);
        mc.arrow.transform.position = new Vector3(newPos.x, newPos.y, -4.5f);

        // [3] Мы обновляем длину:
        float dist = Vector2.Distance(pB, pA);
        mc.arrow.transform.localScale = new Vector3(dist * (1f * (1f / 1f)), 1, 1);
    }

    /// <summary>
    /// Returns null for unknown ids, which leaves pointA null and hides that arrow.
    /// </summary>
    private MapPoint GetPointById(string id)
    {
        if (Points.ContainsKey(id))
            return Points[id];
        return null;
    }

    /// <summary>
    /// Returns the angle in degrees of the vector from a to b, measured counter-clockwise from +x,
    /// in the range -180 to 180.
    /// </summary>
    private float GetAngleBetweenPoints(Vector2 a, Vector2 b)
    {
        float y = Mathf.Atan2(b.y - a.y, b.x - a.x);
        return (y * 180f / Mathf.PI);
    }

    /// <summary>
    /// Flips the visibility of every arrow that already exists.
    /// </summary>
    public void ToggleConnections()
    {
        _connectionsActive = !_connectionsActive;
        foreach (KeyValuePair<string, MapConnection> item in _connections)
        {
            item.Value.arrow.SetActive(_connectionsActive);
        }
    }

    protected override void Close()
    {
    }

    /// <summary>
    /// The order of the Add calls sets the order in which the strategies receive updates and mouse
    /// events.
    /// </summary>
    protected override void CreateStrategys()
    {
        _strategys.Add(new MapUpgradesStrategy());
        _strategys.Add(new MapPointsStrategy());
        _strategys.Add(new MapScrollStrategy());

        for (int i = 0; i < _strategys.Count; i++)
        {
            _strategys[i].OnCreate(this);
        }
    }

    protected override void InitStrategys()
    {
        for (int i = 0; i < _strategys.Count; i++)
        {
            _strategys[i].OnInit(this);
        }
    }

    #endregion
}
