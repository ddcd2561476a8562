/*
 * Controls one level point on the map. It manages the point's visual state (blocked, unlocked,
 * active or won), its star row and badge, and a hover highlight that fades in and out. Mouse
 * events move _mouseState between Normal, Over and Down. A press fires OnDown, and a release that
 * began on this point fires OnClicked for active or won points. Such a release also raises an
 * event that opens the matching play window, and for normal levels that on refilling the
 * leaderboard. InitPoint has to run before the other methods, and temporary disabling saves and
 * restores clickability around other interactions.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class MapPoint : MonoBehaviour
{
    public delegate void OnDownDelegate(MapPoint mpoint);
    public delegate void OnClickedDelegate(MapPoint mpoint);

    public GameObject IconNormal;
    public GameObject IconGrayed;
    public GameObject IconOver;
    public GameObject Badge;
    /// <summary>
    /// Fired on a left press on a clickable point; the map editor uses it to start dragging.
    /// </summary>
    public OnDownDelegate OnDown;
    public OnClickedDelegate OnClicked;

    private MouseState _mouseState;
    /// <summary>
    /// Parsed with int.Parse in OnMouseUp, so the id of a clickable point must be numeric.
    /// </summary>
    public string _id;
    private string _prevId;
    private string _pointType;
    /// <summary>
    /// Keeps the requested state even when the point is shown as blocked. OnMouseUp compares it
    /// against MPS_ACTIVE.
    /// </summary>
    private int _pointState;
    /// <summary>
    /// Time for a full 0 to 1 highlight fade; partial fades take a proportional share of it.
    /// </summary>
    private float _overSpeed;
    private bool _canBeClicked;
    private bool _blocked;

    private bool _prevCanBeClicked;
    private bool _temporaryDisabled;
    /// <summary>
    /// The open-form event waiting to be raised by callFormPlayWindow.
    /// </summary>
    private EventData _eventDataForLeaderboard;

    public List<GameObject> StarsNormal = new List<GameObject>();
    public List<GameObject> StarsGrayed = new List<GameObject>();

    #region Public methods
    /// <summary>
    /// Sets the scale and object name, and leaves the point unclickable until SetState, SetBlocked
    /// or UnblockPoint changes that.
    /// </summary>
    public void InitPoint(string id, string prevId, string pointType)
    {
        transform.localScale = new Vector3(MapConsts.MAP_POINTS_SCALE, MapConsts.MAP_POINTS_SCALE, 1f);
        gameObject.name = "point_" + id;

        _id = id;
        _prevId = prevId;
        _blocked = false;
        _pointType = pointType;

        _mouseState = MouseState.Normal;
        _canBeClicked = false;

        Helpers.SetAlpha(IconOver, 0f);
        _overSpeed = 0.25f;
    }

    public bool IsBlocked()
    {
        return _blocked;
    }

    /// <summary>
    /// Clickability always becomes the opposite of blocked.
    /// </summary>
    public void SetBlocked(bool blocked)
    {
        _blocked = blocked;
        _canBeClicked = !blocked;
    }

    public string GetId()
    {
        return _id;
    }

    public string GetPrevId()
    {
        return _prevId;
    }

    public int GetPointState()
    {
        return _pointState;
    }

    /// <summary>
    /// A count of zero or less hides every star. Otherwise the first count stars are shown as
    /// normal and the rest as grayed; for example, with 3 stars, a count of 2 gives normal, normal,
    /// grayed. Both lists need at least STARS_TO_WIN entries, and count must not exceed
    /// STARS_TO_WIN, or the list index throws.
    /// </summary>
    public void SetStarsCount(int count)
    {
        // A point without stars in its prefab skips all star handling.
        if (StarsNormal.Count == 0)
            return;

        if (count <= 0)
        {
            for (int i = 0; i < MapConsts.STARS_TO_WIN; i++)
            {
                StarsNormal[i].SetActive(false);
                StarsGrayed[i].SetActive(false);
            }
        }
        else
        {
            int i = 0;
            for (i = 0; i < count; i++)
            {
                StarsNormal[i].SetActive(true);
                StarsGrayed[i].SetActive(false);
            }
            for (int j = i; j < MapConsts.STARS_TO_WIN; j++)
            {
                StarsNormal[j].SetActive(false);
                StarsGrayed[j].SetActive(true);
            }
        }
    }

    public void UpdateBadge()
    {
        if (Badge != null)
        {
            Badge.SetActive(Singleton<GameManager>.Instance.Settings.User.MapPointsData[_id].Badge);
        }
    }

    /// <summary>
    /// Shows the point and makes it clickable without changing _pointState.
    /// </summary>
    public void UnblockPoint()
    {
        gameObject.SetActive(true);
        _blocked = false;
        _canBeClicked = true;
    }

    /// <summary>
    /// The state is stored before the blocked override replaces it. A state that matches no case
    /// leaves the visuals unchanged.
    /// </summary>
    public void SetState(int state, bool isBlocked)
    {
        _pointState = state;

        if (isBlocked == true)
        {
            state = MapConsts.MPS_BLOCKED;
            _blocked = true;
        }

        switch (state)
        {
            case MapConsts.MPS_BLOCKED:
                {
                    SetInactiveState();
                    break;
                }
            case MapConsts.MPS_UNLOCKED:
                {
                    SetPreActiveState();
                    break;
                }
            case MapConsts.MPS_ACTIVE:
                {
                    SetActiveState();
                    break;
                }
            case MapConsts.MPS_WIN:
                {
                    SetWinState();
                    break;
                }
        }
    }

    private void SetInactiveState()
    {
        gameObject.SetActive(false);
        _canBeClicked = false;
    }

    private void SetPreActiveState()
    {
        gameObject.SetActive(true);
        IconNormal.SetActive(false);
        IconGrayed.SetActive(true);
        _canBeClicked = false;
    }

    /// <summary>
    /// Turns the collider back on, since AppearPoint may have switched it off.
    /// </summary>
    private void SetActiveState()
    {
        gameObject.SetActive(true);
        IconNormal.SetActive(false);
        IconGrayed.SetActive(true);
        _canBeClicked = true;
        gameObject.GetComponent<CircleCollider2D>().enabled = true;
    }

    private void SetWinState()
    {
        gameObject.SetActive(true);
        IconNormal.SetActive(true);
        IconGrayed.SetActive(false);
        _canBeClicked = true;
    }

    // Красиво появляем точку
    public void AppearPoint()
    {
        gameObject.SetActive(true);

        // Как только точка откроется, мы ей сразу не даем
        // возможность кликать.
        gameObject.GetComponent<CircleCollider2D>().enabled = false;

        // В готове покажем серый
        IconNormal.SetActive(false);
        IconGrayed.SetActive(true);

        // Плавно показываем серую точку, чтобы она появилась очень красиво!
        Helpers.SetAlpha(IconGrayed, 0f);
        LeanTween.alpha(IconGrayed, 1f, 1f);

        // после того как точка появилась врубаем коллайдер
        Invoke("EnableCollider", 1.05f);
    }

    void EnableCollider()
    {
        gameObject.GetComponent<CircleCollider2D>().enabled = true;
    }
    #endregion


    #region Private methods
    /// <summary>
    /// The fade-in time scales with the remaining alpha. For example, from alpha 0.4 with
    /// _overSpeed 0.25 it takes (1 - 0.4) × 0.25 = 0.15 s.
    /// </summary>
    private void ToOver()
    {
        _mouseState = MouseState.Over;
        LeanTween.cancel(IconOver);
        float alphaFrom = IconOver.GetComponent<SpriteRenderer>().color.a;
        float speed = (1f - alphaFrom) * _overSpeed / 1f;
        LeanTween.alpha(IconOver, 1f, speed);
    }

    /// <summary>
    /// The fade-out time scales with the current alpha, so a half-visible highlight fades in half
    /// the full time.
    /// </summary>
    private void ToNormal()
    {
        _mouseState = MouseState.Normal;
        LeanTween.cancel(IconOver);
        float alphaFrom = IconOver.GetComponent<SpriteRenderer>().color.a;
        float speed = alphaFrom * _overSpeed / 1f;
        LeanTween.alpha(IconOver, 0f, speed);
    }

    /// <summary>
    /// Uses the same fade-out as ToNormal but records the Down state that OnMouseUp checks for.
    /// </summary>
    private void ToDown()
    {
        _mouseState = MouseState.Down;
        LeanTween.cancel(IconOver);
        float alphaFrom = IconOver.GetComponent<SpriteRenderer>().color.a;
        float speed = alphaFrom * _overSpeed / 1f;
        LeanTween.alpha(IconOver, 0f, speed);
    }

    /// <summary>
    /// Ignored while the pointer is over the map menu, a window or UI. Only the left button counts,
    /// and unclickable points do nothing.
    /// </summary>
    private void OnMouseDown()
    {
        GameObject map = Singleton<GameManager>.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MAP_MAIN_MENU);
        if (map != null)
        {
            BaseUIController ctrl = map.GetComponent<BaseUIController>();
            if (ctrl != null)
            {
                if (ctrl.IsOver())
                {
                    return;
                }
            }
        }

        if (Singleton<GameManager>.Instance.GameFlow.IsSomeWindow() ||
            EventSystem.current.IsPointerOverGameObject())
            return;

        if (Input.GetKey("mouse 0"))
        {
            if (_canBeClicked == false)
                return;

            if (OnDown != null)
            {
                OnDown(this);
            }
            ToDown();
        }
    }

    /// <summary>
    /// Acts only when the press began on this point, because leaving the point resets the state to
    /// Normal. The form is chosen from the point type, and only normal levels involve the
    /// leaderboard.
    /// </summary>
    private void OnMouseUp()
    {
        GameObject map = Singleton<GameManager>.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MAP_MAIN_MENU);
        if (map != null)
        {
            BaseUIController ctrl = map.GetComponent<BaseUIController>();
            if (ctrl != null)
            {
                if (ctrl.IsOver())
                {
                    return;
                }
            }
        }

        bool needCheckLeaderboard = false;
        if (_mouseState == MouseState.Down)
        {
            ToOver();
            if (_pointState >= MapConsts.MPS_ACTIVE)
            {
                if (OnClicked != null)
                {
                    OnClicked(this);
                }

                EventData evd = new EventData("OnOpenFormNeededEvent");
                evd.Data["level"] = int.Parse(_id);
                evd.Data["type"] = _pointType;
                evd.Data["x"] = transform.position.x;
                evd.Data["y"] = transform.position.y;
                if (_pointType == MapConsts.MPT_CHALLENGE)
                {
                    evd.Data["form"] = UIConsts.FORM_ID.CHALLENGE_PLAY_WINDOW;
                }                
                else if (_pointType == MapConsts.MPT_CAVE)
                {
                    evd.Data["form"] = UIConsts.FORM_ID.SPECIAL_PLAY_WINDOW;
                }
                else
                {
                    evd.Data["form"] = UIConsts.FORM_ID.PLAY_WINDOW;
                    needCheckLeaderboard = true;
                }

                // When logged in, a normal level subscribes to the refill event, opens the window
                // and requests the leaderboard position; the handler later refills the window.
                // When not logged in, the window opens and the handler runs at once.
                if (Singleton<GameManager>.Instance.Facebook.IsLoggedIn())
                {
                    if (needCheckLeaderboard)
                    {
                        EventManager.OnLeaderboardRefilledEvent += OnOnLeaderboardRefilledEvent;
                        _eventDataForLeaderboard = evd;

                        callFormPlayWindow();
                        Debug.Log("PRESSED ON POINT WITH ID=" + _id);
                        LeaderBoard.LeaderboardManager.getLeaderboardPositionByGroup(int.Parse(_id));
                    }
                    else
                    {
                        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(evd);
                        Camera.main.transform.GetComponent<MapScript>().TryRemoveArrowFromPoint();
                    }
                }
                else
                {
                    _eventDataForLeaderboard = evd;
                    callFormPlayWindow();

                    OnOnLeaderboardRefilledEvent(evd);
                }
            }
        }
    }

    /// <summary>
    /// Unsubscribes itself, so each subscription is handled once. It then refills and shows the
    /// leaderboard of the play_window object, and does nothing if no object by that name exists.
    /// </summary>
    void OnOnLeaderboardRefilledEvent(EventData e)
    {
        EventManager.OnLeaderboardRefilledEvent -= OnOnLeaderboardRefilledEvent;

        GameObject formPlayWindow = GameObject.Find("play_window");
        if(formPlayWindow != null)
        {
            PlayWindowUIController playWindow = GameObject.Find("play_window").GetComponent<PlayWindowUIController>();
            playWindow.Refill();
            playWindow.SetVisibleLeaderboard(true);
        }        
    }

    /// <summary>
    /// Raises the stored open-form event and asks the main camera's MapScript to remove its arrow
    /// from the point.
    /// </summary>
    void callFormPlayWindow()
    {
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(_eventDataForLeaderboard);
        Camera.main.transform.GetComponent<MapScript>().TryRemoveArrowFromPoint();
    }

    private void OnMouseEnter()
    {
        GameObject map = Singleton<GameManager>.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MAP_MAIN_MENU);
        if (map != null)
        {
            BaseUIController ctrl = map.GetComponent<BaseUIController>();
            if (ctrl != null)
            {
                if (ctrl.IsOver())
                {
                    return;
                }
            }
        }

        if (Singleton<GameManager>.Instance.GameFlow.IsSomeWindow() ||
            EventSystem.current.IsPointerOverGameObject())
            return;

        if (_mouseState == MouseState.Normal)
        {
            ToOver();
        }
    }

    /// <summary>
    /// Leaving from either Over or Down returns the point to Normal, which cancels a pending click.
    /// </summary>
    private void OnMouseExit()
    {
        if (_mouseState == MouseState.Over)
        {
            ToNormal();            
        }
        else if (_mouseState == MouseState.Down)
        {
            ToNormal();
        }
    }
    
    public bool IsMouseOver()
    {
        return _mouseState == MouseState.Over || _mouseState == MouseState.Down;
    }

    /// <summary>
    /// Restores the clickability and collider state saved by DisableTemporary; does nothing if the
    /// point is not temporarily disabled.
    /// </summary>
    public void EnableTemporary()
    {
        if (_temporaryDisabled == false)
        {
            return;
        }

        _canBeClicked = _prevCanBeClicked;
        gameObject.GetComponent<CircleCollider2D>().enabled = _prevCanBeClicked;
        _temporaryDisabled = false;
    }

    /// <summary>
    /// The guard keeps the first saved value when this is called more than once.
    /// </summary>
    public void DisableTemporary()
    {
        if (_temporaryDisabled)
        {
            return;
        }

        _temporaryDisabled = true;
        _prevCanBeClicked = _canBeClicked;
        gameObject.GetComponent<CircleCollider2D>().enabled = false;
        _canBeClicked = false;
    }
    #endregion
}
