/*
 * Map strategy: scrolls the world map by dragging it with the mouse (Input.mousePosition while
 * the button is held after a press on the map), keeping the camera inside the map's bounds
 * (MapScript.ValidatePoint). A drag that moves the map sends MVT_MapScrollStart,
 * MVT_Scroll with the camera position on each step and MVT_MapScrollEnd on release.
 * MVT_MoveMapToPos glides the camera to a position over MapConsts.MAP_MOVE_TIME seconds, and
 * MVT_Save (and every drag's end) stores the camera position in the player's data.
 */
using UnityEngine;

public class MapScrollStrategy : IMapStrategy
{
    /// <summary>Screen pixels the mouse must travel before a press becomes a drag.</summary>
    private const float DRAG_THRESHOLD = 8f;

    private bool _pressed;
    private bool _dragging;
    private Vector2 _pressScreenPos;
    private Vector2 _lastScreenPos;

    private bool _moving;
    private Vector2 _moveFrom;
    private Vector2 _moveTo;
    private float _moveTime;

    /// <summary>Camera x when the tutorial 30 arrow asked to scroll right.</summary>
    private float _tutor30StartX = float.NaN;

    public void OnCreate(MapScript map)
    {
        _pressed = false;
        _dragging = false;
        _moving = false;
    }

    public void OnInit(MapScript map)
    {
    }

    public void Update(MapScript map, float dt)
    {
        if (_pressed)
        {
            UpdateDrag(map);
        }

        if (_moving)
        {
            _moveTime += dt;
            float t = MapConsts.MAP_MOVE_TIME > 0f ? Mathf.Clamp01(_moveTime / MapConsts.MAP_MOVE_TIME) : 1f;
            // ease in and out
            float k = t * t * (3f - 2f * t);
            SetCameraPos(map, _moveFrom + (_moveTo - _moveFrom) * k);
            if (t >= 1f)
            {
                _moving = false;
                SavePosition(map);
            }
        }

        CheckTutor30(map);
    }

    public void OnSetValue(MapScript map, MapValueType type, int id, float value, string str, Vector2 pos)
    {
        if (type == MapValueType.MVT_MoveMapToPos)
        {
            if (_dragging)
            {
                return;
            }
            _moveFrom = map.ACamera.transform.position;
            _moveTo = map.ValidatePoint(pos);
            _moveTime = 0f;
            _moving = true;
        }
        else if (type == MapValueType.MVT_Save)
        {
            SavePosition(map);
        }
    }

    public void OnMouseDown(MapScript map, Vector2 pos)
    {
        _pressed = true;
        _dragging = false;
        _pressScreenPos = Input.mousePosition;
        _lastScreenPos = _pressScreenPos;
    }

    public void OnMouseMove(MapScript map, Vector2 pos)
    {
    }

    public void OnMouseUp(MapScript map, Vector2 pos)
    {
        if (_dragging)
        {
            map.SetMapValue(MapValueType.MVT_MapScrollEnd, 0, 0f, string.Empty, map.ACamera.transform.position);
            SavePosition(map);
        }
        _pressed = false;
        _dragging = false;
    }

    /// <summary>
    /// The map follows the mouse while the button is held: the screen movement since the last
    /// frame, in world units of the orthographic camera, moves the camera the other way.
    /// </summary>
    private void UpdateDrag(MapScript map)
    {
        Vector2 screenPos = Input.mousePosition;
        if (!_dragging)
        {
            if ((screenPos - _pressScreenPos).magnitude < DRAG_THRESHOLD)
            {
                return;
            }
            _dragging = true;
            _moving = false;
            if (map.Tutor30CheckStartScroll)
            {
                map.HideArrowAtRight();
            }
            map.SetMapValue(MapValueType.MVT_MapScrollStart, 0, 0f, string.Empty, map.ACamera.transform.position);
        }

        Vector2 delta = _lastScreenPos - screenPos;
        _lastScreenPos = screenPos;
        if (delta == Vector2.zero)
        {
            return;
        }
        float worldPerPixel = 2f * map.ACamera.orthographicSize / Screen.height;
        Vector2 camPos = map.ACamera.transform.position;
        SetCameraPos(map, camPos + delta * worldPerPixel);
        map.SetMapValue(MapValueType.MVT_Scroll, 0, 0f, string.Empty, map.ACamera.transform.position);
    }

    private void SetCameraPos(MapScript map, Vector2 pos)
    {
        Vector2 valid = map.ValidatePoint(pos);
        Transform cam = map.ACamera.transform;
        cam.position = new Vector3(valid.x, valid.y, cam.position.z);
    }

    private void SavePosition(MapScript map)
    {
        if (map.IsEditor)
        {
            return;
        }
        Vector3 camPos = map.ACamera.transform.position;
        Singleton<GameManager>.Instance.Settings.User.MapLastPosX = camPos.x;
        Singleton<GameManager>.Instance.Settings.User.MapLastPosY = camPos.y;
    }

    /// <summary>
    /// While tutorial 30 waits for the player to look right, reaching half a screen to the right
    /// of where the arrow appeared (or the right edge) hides the arrow.
    /// </summary>
    private void CheckTutor30(MapScript map)
    {
        if (!map.Tutor30CheckForPos)
        {
            _tutor30StartX = float.NaN;
            return;
        }

        float x = map.ACamera.transform.position.x;
        if (float.IsNaN(_tutor30StartX))
        {
            _tutor30StartX = x;
            return;
        }

        float halfWidth = map.ACamera.orthographicSize * Screen.width / Screen.height;
        float rightEdge = map.ValidatePoint(new Vector2(float.MaxValue, 0f)).x;
        if (x >= _tutor30StartX + halfWidth || (x > _tutor30StartX && x >= rightEdge))
        {
            _tutor30StartX = float.NaN;
            map.HideArrowAtRight();
        }
    }
}
