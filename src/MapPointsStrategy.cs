/*
 * Map strategy: the map points of the levels and the gates between them. OnCreate builds a
 * MapPoint (from MapScript.AvailablePoints by point type: normal, cave, challenge) for every level
 * the player has reached (every level in the map editor), with its state from the saved
 * MapPointData: won points show their stars and badge, an opened one is active, and a point behind
 * a closed gate stays hidden. Gates (MapGate, from GATE_PREFAB at their MapGateData place) stay
 * closed until their progress is 2; a reached gate (progress 1) can be unlocked with enough stars
 * and badges through GatesPopUp, which sends MVT_GateUnlocked. OnInit fades in newly opened
 * points, puts the tutorial arrow on the first point and then lets the map go on
 * (OnPointsStrategyUpdated). Points and gates are disabled while a dialogue or the first-quest
 * pause runs. The caution marker stands at the current point while the horse is weak.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class MapPointsStrategy : IMapStrategy
{
    public const string GATE_PREFAB = "Prefabs/Map/Gate";
    public const float POINTS_Z = -4f;
    public const float GATES_Z = -4.2f;

    /// <summary>Gates subscribed to the gate popup event by an earlier map, unsubscribed on the next map.</summary>
    private static readonly List<MapGate> s_initedGates = new List<MapGate>();

    private Dictionary<int, MapGate> _gates;
    private List<MapPoint> _toAppear;
    private bool _pausedForQuest;
    private bool _pausedForDialog;
    private GameData.HorseState _horseState;

    public void OnCreate(MapScript map)
    {
        _gates = new Dictionary<int, MapGate>();
        _toAppear = new List<MapPoint>();
        _pausedForQuest = false;
        _pausedForDialog = false;

        UserData user = Singleton<GameManager>.Instance.Settings.User;
        foreach (MapItemData item in Singleton<GameManager>.Instance.GameData.XMLmapData.Items)
        {
            MapPointData data;
            bool reached = user.MapPointsData.TryGetValue(item.Id, out data);
            if (!map.IsEditor && !reached)
            {
                continue;
            }

            MapPoint point = CreatePoint(map, item);
            if (point == null)
            {
                continue;
            }
            if (map.IsEditor)
            {
                point.SetStarsCount(MapConsts.STARS_TO_WIN);
                point.SetState(MapConsts.MPS_WIN, false);
            }
            else
            {
                ApplyState(point, data);
            }
        }

        CreateGates(map);
    }

    public void OnInit(MapScript map)
    {
        if (map.IsEditor)
        {
            return;
        }

        for (int i = 0; i < _toAppear.Count; i++)
        {
            _toAppear[i].AppearPoint();
            Singleton<GameManager>.Instance.Settings.User.MapPointsData[_toAppear[i].GetId()].AnimationShowed = true;
        }

        ShowArrowAtFirstPoint(map);
        _horseState = Singleton<GameManager>.Instance.Settings.User.HorseCurrentState;
        UpdateCaution(map);

        map.Invoke("OnPointsStrategyUpdated", _toAppear.Count > 0 ? 1.1f : 0.1f);
        _toAppear.Clear();
    }

    public void Update(MapScript map, float dt)
    {
        if (map.IsEditor)
        {
            return;
        }

        GameData.HorseState state = Singleton<GameManager>.Instance.Settings.User.HorseCurrentState;
        if (state != _horseState)
        {
            _horseState = state;
            UpdateCaution(map);
        }
    }

    public void OnSetValue(MapScript map, MapValueType type, int id, float value, string str, Vector2 pos)
    {
        switch (type)
        {
            case MapValueType.MVT_GateUnlocked:
                OnGateUnlocked(map, str);
                break;
            case MapValueType.MVT_PauseForFirstQuest:
                _pausedForQuest = str == "off";
                UpdateTemporary(map);
                break;
            case MapValueType.MVT_DialogsStarted:
                _pausedForDialog = true;
                UpdateTemporary(map);
                break;
            case MapValueType.MVT_DialogsEnded:
                _pausedForDialog = false;
                UpdateTemporary(map);
                break;
            case MapValueType.MVT_TutorClosed:
                // a quest held back by a tutorial can now be offered
                map.OnPointsStrategyUpdated();
                break;
            case MapValueType.MVT_RightMouseDown:
                if (map.IsEditor)
                {
                    LogPointsForMapData(map);
                }
                break;
        }
    }

    public void OnMouseDown(MapScript map, Vector2 pos)
    {
    }

    public void OnMouseMove(MapScript map, Vector2 pos)
    {
    }

    public void OnMouseUp(MapScript map, Vector2 pos)
    {
    }

    #region Points

    private MapPoint CreatePoint(MapScript map, MapItemData item)
    {
        GameObject prefab = GetPointPrefab(map, item.Type);
        if (prefab == null)
        {
            Debug.LogError("MapPointsStrategy: no point prefab for type " + item.Type);
            return null;
        }

        GameObject go = GameObject.Instantiate(prefab) as GameObject;
        go.SetActive(true);
        if (map.PointsBaseTransform != null)
        {
            go.transform.SetParent(map.PointsBaseTransform, false);
        }
        go.transform.position = new Vector3(item.X, item.Y, POINTS_Z + item.Dz);

        MapPoint point = go.GetComponent<MapPoint>();
        if (point == null)
        {
            point = go.AddComponent<MapPoint>();
        }
        point.InitPoint(item.Id, item.PrevId, item.Type);
        map.Points[item.Id] = point;
        return point;
    }

    /// <summary>AvailablePoints holds the point prefabs: 0 normal, 1 cave, 2 challenge.</summary>
    private GameObject GetPointPrefab(MapScript map, string pointType)
    {
        if (map.AvailablePoints == null || map.AvailablePoints.Count == 0)
        {
            return null;
        }
        int index = 0;
        if (pointType == MapConsts.MPT_CAVE)
        {
            index = 1;
        }
        else if (pointType == MapConsts.MPT_CHALLENGE)
        {
            index = 2;
        }
        if (index >= map.AvailablePoints.Count || map.AvailablePoints[index] == null)
        {
            index = 0;
        }
        return map.AvailablePoints[index];
    }

    /// <summary>Saved State 2 is a won level, 1 an opened one.</summary>
    private void ApplyState(MapPoint point, MapPointData data)
    {
        bool won = data.State >= 2;
        bool blocked = IsBehindClosedGate(point.GetId());

        point.SetStarsCount(won ? data.Stars : 0);
        point.SetState(won ? MapConsts.MPS_WIN : MapConsts.MPS_ACTIVE, blocked);
        // the badge shows on a point whose level was won with one, and on no other
        point.UpdateBadge();
        if (!won && !blocked && !data.AnimationShowed)
        {
            point.gameObject.SetActive(false);
            _toAppear.Add(point);
        }
    }

    private bool IsBehindClosedGate(string pointId)
    {
        MapGateData gate;
        if (!Singleton<GameManager>.Instance.GameData.XMLmapGatesData.TryGetValue(int.Parse(pointId), out gate))
        {
            return false;
        }
        return GetGateProgress(gate.GateId) < 2;
    }

    private void ShowArrowAtFirstPoint(MapScript map)
    {
        MapPoint first;
        MapPointData data;
        if (!map.Points.TryGetValue("1", out first) ||
            !Singleton<GameManager>.Instance.Settings.User.MapPointsData.TryGetValue("1", out data) || data.State >= 2)
        {
            return;
        }

        ArrowScript arrow = Tutor.CreateArrow(false, first.transform);
        arrow.gameObject.name = "arrow";
        arrow.SetFromTopToBottom();
        arrow.transform.localPosition = new Vector3(MapConsts.ARROW_AT_POINT_X, MapConsts.ARROW_AT_POINT_Y, -0.1f);
        arrow.ShowArrow();
    }

    /// <summary>The caution marker stands at the newest opened point while the horse is malnourished or dying.</summary>
    private void UpdateCaution(MapScript map)
    {
        if (map.Caution == null)
        {
            return;
        }
        MapCaution caution = map.Caution.GetComponent<MapCaution>();
        if (caution == null)
        {
            return;
        }

        MapPoint current = null;
        MapPoint point;
        string id = Singleton<GameManager>.Instance.Settings.User.GetMaxLevel().ToString();
        if (map.Points.TryGetValue(id, out point) && point.gameObject.activeSelf && point.GetPointState() < MapConsts.MPS_WIN)
        {
            current = point;
        }

        bool weak = _horseState == GameData.HorseState.Malnourished || _horseState == GameData.HorseState.Dying;
        if (weak && current != null)
        {
            Vector3 p = current.transform.position;
            caution.Show(new Vector2(p.x + 0.8f, p.y + 0.8f));
        }
        else
        {
            caution.Hide();
        }
    }

    #endregion

    #region Gates

    private int GetGateProgress(int gateId)
    {
        int progress;
        return Singleton<GameManager>.Instance.Settings.User.MapGatesProgress.TryGetValue(gateId, out progress) ? progress : 0;
    }

    private void CreateGates(MapScript map)
    {
        for (int i = 0; i < s_initedGates.Count; i++)
        {
            s_initedGates[i].OnUnInit();
        }
        s_initedGates.Clear();

        GameObject prefab = Resources.Load<GameObject>(GATE_PREFAB);
        if (prefab == null)
        {
            return;
        }

        foreach (MapGateData data in Singleton<GameManager>.Instance.GameData.XMLmapGatesData.Values)
        {
            if (!map.IsEditor && GetGateProgress(data.GateId) >= 2)
            {
                continue;
            }

            GameObject go = GameObject.Instantiate(prefab) as GameObject;
            go.name = "gate_" + data.GateId;
            go.SetActive(true);
            if (map.PointsBaseTransform != null)
            {
                go.transform.SetParent(map.PointsBaseTransform, false);
            }
            go.transform.position = new Vector3(data.X, data.Y, GATES_Z);

            MapGate gate = go.GetComponent<MapGate>();
            if (gate == null)
            {
                gate = go.AddComponent<MapGate>();
            }
            gate.OnInit(data);
            s_initedGates.Add(gate);
            gate.ShowForce();
            _gates[data.LevelId] = gate;
        }
        UpdateGates();
    }

    /// <summary>A reached gate (progress 1) can be unlocked once the player has its stars and badges.</summary>
    private void UpdateGates()
    {
        UserData user = Singleton<GameManager>.Instance.Settings.User;
        foreach (KeyValuePair<int, MapGate> pair in _gates)
        {
            MapGateData data = Singleton<GameManager>.Instance.GameData.XMLmapGatesData[pair.Key];
            bool can = GetGateProgress(data.GateId) == 1 && user.Stars >= data.StarsNeeded && user.Badges >= data.BadgesNeeded;
            pair.Value.SetCanBeUnlocked(can);
        }
    }

    private void OnGateUnlocked(MapScript map, string pointId)
    {
        int levelId;
        if (int.TryParse(pointId, out levelId))
        {
            _gates.Remove(levelId);
        }

        MapPoint point;
        MapPointData data;
        if (map.Points.TryGetValue(pointId, out point) &&
            Singleton<GameManager>.Instance.Settings.User.MapPointsData.TryGetValue(pointId, out data))
        {
            bool won = data.State >= 2;
            point.UnblockPoint();
            point.SetState(won ? MapConsts.MPS_WIN : MapConsts.MPS_ACTIVE, false);
            if (!won)
            {
                point.AppearPoint();
                data.AnimationShowed = true;
            }
        }
        UpdateGates();
    }

    #endregion

    private void UpdateTemporary(MapScript map)
    {
        bool disabled = _pausedForQuest || _pausedForDialog;
        foreach (KeyValuePair<string, MapPoint> pair in map.Points)
        {
            if (disabled)
            {
                pair.Value.DisableTemporary();
            }
            else
            {
                pair.Value.EnableTemporary();
            }
        }
        foreach (KeyValuePair<int, MapGate> pair in _gates)
        {
            if (disabled)
            {
                pair.Value.DisableTemporary();
            }
            else
            {
                pair.Value.EnableTemporary();
            }
        }
    }

    /// <summary>Map editor: prints the points where they now stand, as map data lines.</summary>
    private void LogPointsForMapData(MapScript map)
    {
        foreach (MapItemData item in Singleton<GameManager>.Instance.GameData.XMLmapData.Items)
        {
            MapPoint point;
            if (!map.Points.TryGetValue(item.Id, out point))
            {
                continue;
            }
            Vector3 p = point.transform.position;
            Debug.Log(string.Format(CultureInfo.InvariantCulture,
                "<point Id=\"{0}\" PrevId=\"{1}\" Level=\"{2}\" Type=\"{3}\" X=\"{4:0.##}\" Y=\"{5:0.##}\" />",
                item.Id, item.PrevId, item.Level, item.Type, p.x, p.y));
        }
    }
}
